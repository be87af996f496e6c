using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		/// <summary>
		/// The localized key.
		/// </summary>
		public string localizedKey = "INSERT_KEY_HERE";

		Text textObject;

void Start()
		{
			// Cached before subscribing because the handler writes to it.
			textObject = GetComponent<Text>();

			// Subscribe to change language event
			LanguageManager languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage += OnChangeLanguage;

			// Applied once now so the text matches the current language before any change event
			// fires.
			OnChangeLanguage(languageManager);
		}

void OnDestroy()
		{
			// Only unsubscribes when a manager still exists during teardown.
			if(LanguageManager.HasInstance)
			{
				LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
			}
		}

		// Callback for when the language has been changed in the SLLanguageManager
void OnChangeLanguage(LanguageManager languageManager)
		{
			// Update the text object, when the language changes
			textObject.text = global::LocalizationUtility.GetTextValue(localizedKey);
		}
	}
}
