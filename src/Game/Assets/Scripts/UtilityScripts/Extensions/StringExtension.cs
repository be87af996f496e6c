using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

public static class StringExtension
{
	/// <summary>
	/// "NEW YORK" and "new york" become "New York".
	/// </summary>
	public static string ToCapitalizedWords(string text)
	{
		return text.Words().Select(word => char.ToUpper(word[0]) + word.Substring(1).ToLower()).Unwords();
	}

	/// <summary>
	/// The text with its first letter in upper case.
	/// </summary>
	public static string UppercaseFirstLetter(this string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;

		return char.ToUpper(text[0]) + text.Substring(1);
	}

	/// <summary>
	/// "NewestFirst" becomes "Newest First".
	/// </summary>
	public static string CamelToTitle(this string text)
	{
		var builder = new StringBuilder(text.Length + 4);
		for (int i = 0; i < text.Length; i++)
		{
			if (i > 0 && char.IsUpper(text[i]) && !char.IsUpper(text[i - 1]))
				builder.Append(' ');
			builder.Append(text[i]);
		}
		return builder.ToString();
	}

	/// <summary>
	/// The words of the text, split at white space.
	/// </summary>
	public static string[] Words(this string text)
	{
		return text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// The words joined with single spaces.
	/// </summary>
	public static string Unwords(this IEnumerable<string> words)
	{
		return string.Join(" ", words);
	}

	/// <summary>
	/// The lines of the text, empty lines included.
	/// </summary>
	public static string[] Lines(this string text)
	{
		return text.Replace("\r\n", "\n").Split('\n');
	}

	/// <summary>
	/// Runs of spaces become one space; spaces at the start and end of each line and of the text go.
	/// </summary>
	public static string TrimSpaces(this string text)
	{
		text = Regex.Replace(text, "[ \t]+", " ");
		text = Regex.Replace(text, " ?\n ?", "\n");
		return text.Trim(' ', '\t');
	}

	/// <summary>
	/// The enum value of that name, or Nothing.
	/// </summary>
	public static Maybe<T> ReadEnum<T>(this string text) where T : struct
	{
		T value;
		return Enum.TryParse(text, out value) && Enum.IsDefined(typeof(T), value) ? Maybe.Just(value) : (Maybe<T>)Maybe.Nothing;
	}
}
