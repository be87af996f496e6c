using System.Text;

/// <summary>
/// A part of a message: either a language key, looked up when the message is shown, or a text as it is.
/// </summary>
public class KeyString
{
	private readonly string value;
	private readonly bool isKey;

	private KeyString(string value, bool isKey)
	{
		this.value = value;
		this.isKey = isKey;
	}

	/// <summary>
	/// A part shown as the text of the language key.
	/// </summary>
	public static KeyString Key(string key)
	{
		return new KeyString(key, true);
	}

	/// <summary>
	/// A part shown as it is (names, numbers, punctuation).
	/// </summary>
	public static KeyString Text(string text)
	{
		return new KeyString(text, false);
	}

	/// <summary>
	/// Returns the array the call built; if an array is passed directly, that same array is
	/// returned, not a copy.
	/// </summary>
	public static KeyString[] FromParams(params KeyString[] parts)
	{
		return parts;
	}

	/// <summary>
	/// The message in the current language: the parts one after the other.
	/// </summary>
	public static string ToString(KeyString[] parts)
	{
		var builder = new StringBuilder();
		for (int i = 0; i < parts.Length; i++)
		{
			var part = parts[i];
			// Keys are looked up on every call, so the result follows the current language. A null
			// or empty key adds nothing.
			builder.Append(part.isKey ? LocalizationUtility.GetTextValue(part.value) : part.value);
		}
		return builder.ToString();
	}
}
