// Replacement for Smooth.Foundations' QueuePool (plugin): a pool that really reuses queues, cleared on release; only the members Crest calls.
using System.Collections.Generic;

namespace Smooth.Pools
{
	public static class QueuePool<T>
	{
		private static readonly Pool<Queue<T>> instance = new Pool<Queue<T>>(() => new Queue<T>(), queue => queue.Clear());

		public static Pool<Queue<T>> Instance
		{
			get { return instance; }
		}
	}
}
