using System.Collections.Generic;

public static class DictionaryExtension
{
	/// <summary>
	/// The value of the key, or Nothing.
	/// </summary>
	public static Maybe<TValue> Lookup<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
	{
		TValue value;
		return dictionary.TryGetValue(key, out value) ? Maybe.Just(value) : (Maybe<TValue>)Maybe.Nothing;
	}
}
