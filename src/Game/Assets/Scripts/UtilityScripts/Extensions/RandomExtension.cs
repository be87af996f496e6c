using System.Collections.Generic;

public static class RandomExtension
{
	/// <summary>
	/// A random element, or the default value when there is none.
	/// </summary>
	public static T RandomElementOrDefault<T>(this IList<T> list)
	{
		return list.Count == 0 ? default(T) : list[UnityEngine.Random.Range(0, list.Count)];
	}
}
