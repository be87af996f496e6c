// Replacement for Smooth.Foundations' DictionaryPool (plugin): a pool that really reuses dictionaries, cleared on release; only the members Crest calls.
using System.Collections.Generic;

namespace Smooth.Pools
{
	public static class DictionaryPool<K, V>
	{
		private static readonly Pool<Dictionary<K, V>> instance = new Pool<Dictionary<K, V>>(() => new Dictionary<K, V>(), dictionary => dictionary.Clear());

		public static Pool<Dictionary<K, V>> Instance
		{
			get { return instance; }
		}
	}
}
