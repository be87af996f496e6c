// Replacement for SmartLocalization's LanguageManager (plugin): a singleton that reads the game's language file
// (Resources/Localization/English.txt, one KEY=text line each, \n for a line break) and answers its keys.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager : MonoBehaviour
	{
		public const string DefaultLanguage = "English";
		static LanguageManager instance;
		readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		public ChangeLanguageEventHandler OnChangeLanguage;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
				}
				return instance;
			}
		}

		public static bool HasInstance
		{
			get { return instance != null; }
		}

		public static void SetDontDestroyOnLoad()
		{
			DontDestroyOnLoad(Instance.gameObject);
		}

		public string CurrentlyLoadedLanguage { get; private set; }

		void Awake()
		{
			if (instance == null) instance = this;
			EnsureLoaded();
		}

		void OnDestroy()
		{
			if (instance == this) instance = null;
		}

		public void ChangeLanguage(string language)
		{
			var file = Resources.Load<TextAsset>("Localization/" + language);
			if (file == null)
			{
				Debug.LogError("LanguageManager: no language file for " + language);
				return;
			}
			texts.Clear();
			foreach (var line in file.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq <= 0 || line.StartsWith("#")) continue;
				texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
			}
			CurrentlyLoadedLanguage = language;
			OnChangeLanguage?.Invoke(this);
		}

		void EnsureLoaded()
		{
			if (CurrentlyLoadedLanguage == null) ChangeLanguage(DefaultLanguage);
		}

		/// <summary>The text of the key, or null when the language file does not have it.</summary>
		public string GetTextValue(string key)
		{
			EnsureLoaded();
			return key != null && texts.TryGetValue(key, out var text) ? text : null;
		}

		/// <summary>Every key that begins with the category, in file order.</summary>
		public List<string> GetKeysWithinCategory(string category)
		{
			EnsureLoaded();
			return texts.Keys.Where(k => k.StartsWith(category)).ToList();
		}
	}
}
