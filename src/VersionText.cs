/*
 * Shows a localized prefix, the literal "1.2", and a localized suffix in a Text component. The
 * text is rebuilt whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour {
    public string prefixKey;
    public string suffixKey;

    private Text textObject;

	private void Start() {
        textObject = GetComponent<Text>();
        LanguageManager languageManager = LanguageManager.Instance;
        // Subscribes first, then fills the text once directly so it is correct before any language
        // change.
        languageManager.OnChangeLanguage += OnChangeLanguage;
        OnChangeLanguage(languageManager);
	}

    private void OnDestroy() {
        // Unsubscribes only while a LanguageManager instance exists.
        if (LanguageManager.HasInstance) {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    private void OnChangeLanguage(LanguageManager languageManager) {
        string prefixText = LocalizationUtility.GetTextValue(prefixKey);
        string suffixText = LocalizationUtility.GetTextValue(suffixKey);
        textObject.text = string.Format("{0}{1}{2}", prefixText, "1.2", suffixText);
    }
}
