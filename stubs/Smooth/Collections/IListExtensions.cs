// Replacement for Smooth.Foundations' list extensions (plugin): Random and Shuffle on lists and arrays, drawing from UnityEngine.Random so the game's seed makes runs repeatable.
using System.Collections.Generic;
using Smooth.Algebraics;

namespace Smooth.Collections
{
	public static class IListExtensions
	{
		/// <summary>A random element, or None when the list is empty.</summary>
		public static Option<T> Random<T>(this IList<T> list)
		{
			if (list.Count == 0)
			{
				return Option<T>.None;
			}
			return new Option<T>(list[UnityEngine.Random.Range(0, list.Count)]);
		}

		/// <summary>Shuffles the list in place (Fisher-Yates).</summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			int count = list.Count;
			for (int i = 0; i < count - 1; i++)
			{
				int j = UnityEngine.Random.Range(i, count);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}
	}
}
