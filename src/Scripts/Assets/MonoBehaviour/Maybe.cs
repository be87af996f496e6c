using System;

/// <summary>
/// Optional value. HasValue says whether Value is meaningful; when it is false, Value is always
/// default(T).
/// </summary>
[Serializable]
public class Maybe<T>
{
	public Maybe()
	{
		HasValue = false;
		Value = default(T);
	}

	public Maybe(T value)
	{
		HasValue = true;
		Value = value;
	}

	public T Value {
		get;
		private set;
	}

	public bool HasValue {
		get;
		private set;
	}

	public void Clear()
	{
		HasValue = false;
		Value = default(T);
	}

	public void Set(T value)
	{
		HasValue = true;
		Value = value;
	}

	/// <summary>
	/// Lets the non-generic Maybe.Nothing convert to any Maybe&lt;T&gt;. The argument is ignored,
	/// so the result is always an empty Maybe&lt;T&gt;.
	/// </summary>
	public static implicit operator Maybe<T>(Maybe a)
	{
		return new Maybe<T>();
	}

	public Maybe<TResult> Select<TResult>(Func<T, TResult> f)
	{
		// f runs only when a value is present; an empty input maps to an empty Maybe<TResult>.
		return HasValue ? Maybe.Just<TResult>(f(Value)) : (Maybe<TResult>)Maybe.Nothing;
	}

	public Maybe<TResult> SelectMaybe<TResult>(Func<T, Maybe<TResult>> f)
	{
		// Unlike Select, f returns its own Maybe, so the result can be empty even when this one
		// holds a value.
		return HasValue ? f(Value) : (Maybe<TResult>)Maybe.Nothing;
	}

	public void Do(Action ifNothing)
	{
		Do(ifNothing, (T _) => { });
	}

	public void Do(Action<T> ifValue)
	{
		Do(() => { }, ifValue);
	}

	public void Do(Action ifNothing, Action<T> ifValue)
	{
		if (!HasValue) {
			ifNothing();
		} else {
			ifValue(Value);
		}
	}

	public T FromMaybe(T defaultValue)
	{
		return HasValue ? Value : defaultValue;
	}

	public T FromMaybe(Func<T> defaultValue)
	{
		return HasValue ? Value : defaultValue();
	}

	/// <summary>
	/// Same as FromMaybe, use whichever reads best for you.
	/// </summary>
	public T Otherwise(T value)
	{
		return FromMaybe(value);
	}

	public T Otherwise(Func<T> func)
	{
		return FromMaybe(func());
	}

	public override string ToString()
	{
		return HasValue ? "Just(" + Value.ToString() + ")" : "Nothing";
	}

	public override int GetHashCode()
	{
		if (HasValue) {
			// Equal Maybes must hash alike. Empty gives 0, and a held value hashes as itself, so
			// Just(5) hashes like 5.
			return Value.GetHashCode();
		}
		return 0;
	}

	public override bool Equals(object obj)
	{
		// Cast from object to known type so we can use the equality operator
		return this == (Maybe<T>)obj;
	}

	public static bool operator ==(Maybe<T> x, Maybe<T> y)
	{
		// For null-valued args, don't risk throwing exception with x.x.Value on null
		if (object.ReferenceEquals(x, null) && object.ReferenceEquals(y, null)) {
			/* e.g. Maybe<int> x = null; Maybe<int> y = null; */
			return true;
		}
		if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) {
			/* e.g. Maybe<int> x = null; Maybe<int> y = Nothing; */
			return false;
		}

		// Two empty Maybes are equal whatever their Value. object.Equals copes with null values.
		return (!x.HasValue && !y.HasValue) || (x.HasValue == y.HasValue && object.Equals(x.Value, y.Value));
	}

	public static bool operator !=(Maybe<T> x, Maybe<T> y)
	{
		// For null-valued args, don't risk throwing exception with x.x.Value on null
		if (object.ReferenceEquals(x, null) && object.ReferenceEquals(y, null)) {
			/* e.g. Maybe<int> x = null; Maybe<int> y = null; */
			return false;
		}
		if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) {
			/* e.g. Maybe<int> x = null; Maybe<int> y = Nothing; */
			return true;
		}

		return x.HasValue != y.HasValue || (!object.Equals(x.Value, y.Value));
	}
}
