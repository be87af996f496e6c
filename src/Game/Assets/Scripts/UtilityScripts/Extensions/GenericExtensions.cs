/*
 * Extension methods that write a value, or whatever a selector derives from it, to the Unity
 * console at log, warning or error level, then hand back the untouched source so the call can sit
 * inside an expression chain.
 */
using System;
using UnityEngine;

public static class GenericExtensions {

	public static T Log<T>(this T source) {

		return source.Log(s => s);
	}

	/// <summary>
	/// The selector runs once, and only its result is printed.
	/// </summary>
	public static TSource Log<TSource, TLog>(this TSource source, Func<TSource, TLog> selector) {

		Debug.Log(selector(source));

		return source;
	}

	public static T LogWarning<T>(this T source) {

		return source.LogWarning(s => s);
	}

	public static TSource LogWarning<TSource, TLog>(this TSource source, Func<TSource, TLog> selector) {

		Debug.LogWarning(selector(source));

		return source;
	}

	public static T LogError<T>(this T source) {

		return source.LogError(s => s);
	}

	public static TSource LogError<TSource, TLog>(this TSource source, Func<TSource, TLog> selector) {

		Debug.LogError(selector(source));

		return source;
	}
}
