// Replacement for Smooth.Foundations' Pool (plugin): the static ClearAll that empties every pool, as Crest's Startup calls it.
using System;
using System.Collections.Generic;

namespace Smooth.Pools
{
	public static class Pool
	{
		private static readonly List<WeakReference<IClearablePool>> pools = new List<WeakReference<IClearablePool>>();

		/// <summary>Drops the released objects every pool holds; objects still borrowed can be released later.</summary>
		public static void ClearAll()
		{
			lock (pools)
			{
				for (int i = pools.Count - 1; i >= 0; i--)
				{
					IClearablePool pool;
					if (pools[i].TryGetTarget(out pool))
					{
						pool.Clear();
					}
					else
					{
						pools.RemoveAt(i);
					}
				}
			}
		}

		internal static void Register(IClearablePool pool)
		{
			lock (pools)
			{
				pools.Add(new WeakReference<IClearablePool>(pool));
			}
		}
	}

	internal interface IClearablePool
	{
		void Clear();
	}
}
