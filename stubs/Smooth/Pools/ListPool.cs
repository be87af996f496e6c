// Replacement for Smooth.Foundations' ListPool (plugin): a pool that really reuses lists, cleared on release; only the members Crest calls.
using System.Collections.Generic;

namespace Smooth.Pools
{
	public static class ListPool<T>
	{
		private static readonly Pool<List<T>> instance = new Pool<List<T>>(() => new List<T>(), list => list.Clear());

		public static Pool<List<T>> Instance
		{
			get { return instance; }
		}
	}
}
