/// <summary>
/// A value that becomes known later, set by the owner of the future.
/// </summary>
public class Future<T>
{
	private bool hasValue;
	private T value;

	public static Owner Create()
	{
		return new Owner();
	}

	/// <summary>
	/// The value once it has been set, else the default value.
	/// </summary>
	public T GetValue(T defaultValue)
	{
		return hasValue ? value : defaultValue;
	}

	/// <summary>
	/// The side of the future that sets its value.
	/// </summary>
	public class Owner : Future<T>
	{
		public void SetValue(T value)
		{
			this.value = value;
			hasValue = true;
		}
	}
}
