/*
 * Writes the texts of the non-empty keys, in the current language, into the sibling Text, and
 * writes them again each time LanguageManager reports a language change; Start subscribes, and
 * OnDestroy unsubscribes only while a LanguageManager instance still exists.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text made of several localized keys, joined by the separator.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedTextMultiKey : MonoBehaviour
{
    public string[] localizedKeys = new string[2];
    [SerializeField] private string separator = " ";

    private Text textObject;

    void Start()
    {
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
        UpdateText();
    }

    void OnDestroy()
    {
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    void OnChangeLanguage(LanguageManager languageManager)
    {
        UpdateText();
    }

    public void UpdateText()
    {
        // Fetched here rather than in Start, since UpdateText is public and can run first.
        if (textObject == null)
        {
            textObject = GetComponent<Text>();
        }
        textObject.text = string.Join(separator, localizedKeys
            .Where(key => !string.IsNullOrEmpty(key))
            .Select(key => LocalizationUtility.GetTextValue(key)));
    }
}
