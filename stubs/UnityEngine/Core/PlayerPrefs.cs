// Stand-in for UnityEngine.PlayerPrefs (Unity engine): the values live in PlayerPrefs.txt under persistentDataPath,
// one "key<TAB>type<TAB>value" line each, written at the end of a frame that changed them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Values are kept in a dictionary that is filled from the file on first use and rewritten
	/// whole by Flush, sorted by key. If persistentDataPath changes, the next get or set reloads
	/// from the new folder and drops unsaved changes.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static bool dirty;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		internal static void Reload()
		{
			values.Clear();
			dirty = false;
			loadedFrom = FilePath;
			if (!File.Exists(loadedFrom)) return;
			foreach (var line in File.ReadAllLines(loadedFrom))
			{
				var parts = line.Split('\t');
				if (parts.Length != 3) continue;
				var v = Uri.UnescapeDataString(parts[2]);
				switch (parts[1])
				{
					case "int": values[parts[0]] = int.Parse(v, CultureInfo.InvariantCulture); break;
					case "float": values[parts[0]] = float.Parse(v, CultureInfo.InvariantCulture); break;
					default: values[parts[0]] = v; break;
				}
			}
		}

		static void EnsureLoaded()
		{
			if (loadedFrom != FilePath) Reload();
		}

		static T Get<T>(string key, T defaultValue)
		{
			EnsureLoaded();
			return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
		}

		static void Set(string key, object value)
		{
			EnsureLoaded();
			values[key] = value;
			dirty = true;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		internal static void Flush()
		{
			if (!dirty) return;
			dirty = false;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p =>
				p.Key + "\t" + (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" +
				Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}
	}
}
