using System;

/// <summary>
/// Makes Maybe values: Maybe.Nothing (which becomes a Maybe of any type) and Maybe.Just(value).
/// </summary>
public sealed class Maybe
{
	public static readonly Maybe Nothing = new Maybe();

	private Maybe()
	{
	}

	public static Maybe<T> Just<T>(T value)
	{
		return new Maybe<T>(value);
	}

	/// <summary>
	/// Just the value that the function gives, or Nothing when it gives null.
	/// </summary>
	public static Maybe<T> Try<T>(Func<T> function)
	{
		T value = function();
		return value != null ? Just(value) : (Maybe<T>)Nothing;
	}
}
