using System;
using System.Linq;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Texts of the current language (SmartLocalization's LanguageManager).
/// </summary>
public static class LocalizationUtility
{
	/// <summary>
	/// Comma separated words that names given by the player must not contain.
	/// </summary>
	private const string ProhibitedWordsKey = "PROHIBITED_WORDS";

	/// <summary>
	/// The text of the key in the current language. A key that the language does not have is logged
	/// and shown as the key itself.
	/// </summary>
	public static string GetTextValue(string key)
	{
		// No lookup is made for an empty key.
		if (string.IsNullOrEmpty(key))
			return string.Empty;

		var text = LanguageManager.Instance.GetTextValue(key);
		if (text == null)
		{
			Debug.LogWarningFormat("Missing language text for key {0}", key);
			// Showing the key keeps the gap visible on screen instead of leaving it blank.
			return key;
		}
		return text;
	}

	/// <summary>
	/// Whether the text holds one of the prohibited words (whole words, any case).
	/// </summary>
	public static bool ContainsProhibitedWords(string text)
	{
		// Spaces around each entry are dropped, so "a, b" gives "A" and "B".
		var prohibited = GetTextValue(ProhibitedWordsKey).Split(',').Select(word => word.Trim().ToUpperInvariant());
		var words = text.ToUpperInvariant().Split(new[] { ' ', '\t', '\n', '-', '_', '.', ',' }, StringSplitOptions.RemoveEmptyEntries);
		// Only whole split words are compared, so a prohibited word inside a longer word does not
		// match.
		return words.Any(word => prohibited.Contains(word));
	}
}
