/*
 * Keeps the sibling Tooltip's text set to the current language's text of one key, or empty when
 * the key is empty, and refreshes it on Start, on SetKey and on each language change.
 */
using SmartLocalization;
using UnityEngine;

[RequireComponent(typeof(Tooltip))]
public class LocalizedTooltip : MonoBehaviour {

    [SerializeField]
    private string key;

    private Tooltip tooltip;

    private void Start() {
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
        UpdateText();
    }

    private void OnDestroy() {
        if (LanguageManager.HasInstance) {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    public void SetKey(string p_key) {
        key = p_key;
        UpdateText();
    }

    private void OnChangeLanguage(LanguageManager languageManager) {
        UpdateText();
    }

    private void UpdateText() {
        // Fetched on first use, since SetKey can run before Start.
        if (tooltip == null) { tooltip = GetComponent<Tooltip>(); }
        tooltip.text = string.IsNullOrEmpty(key) ? string.Empty : LocalizationUtility.GetTextValue(key);
    }
}
