/*
 * Creates objects, arrays, lists and dictionaries and hands each to Track before returning it.
 * Track carries Conditional("ENABLE_MEMORY_TRACKER"), so every call to it is removed at compile
 * time unless that symbol is defined.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

public static class Memory
{
	public static T New<T>() where T : class, new()
	{
		T t = new T();
		Track(t);
		return t;
	}

	public static T[] NewArray<T>(int count)
	{
		T[] array = new T[count];
		Track(array);
		return array;
	}

	public static T[,] NewArray<T>(int count1, int count2)
	{
		T[,] array = new T[count1, count2];
		Track(array);
		return array;
	}

	/// <summary>
	/// No new array is made here: a caller passing an existing array gets that same array back.
	/// </summary>
	public static T[] NewArray<T>(params T[] items)
	{
		Track(items);
		return items;
	}

	public static List<T> NewList<T>(int capacity)
	{
		List<T> list = new List<T>(capacity);
		Track(list);
		return list;
	}

	public static Dictionary<TKey, TValue> NewDictionary<TKey, TValue>(int capacity)
	{
		Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>(capacity);
		Track(dictionary);
		return dictionary;
	}

	[Conditional("ENABLE_MEMORY_TRACKER")]
	public static void Track<T>(T obj) where T : class
	{
	}
}
