// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): Load reads the data files shipped with the game
// (Resources/<path>.json, .txt or .bytes next to the program): a ScriptableObject is filled from JSON by JsonUtility,
// a TextAsset holds the text. Prefabs the host registers by path load too. Loaded assets are cached like Unity's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		internal static void ClearCache()
		{
			cache.Clear();
			registered.Clear();
		}

		internal static IEnumerable<Object> LoadedAssets()
		{
			return cache.Values.Concat(registered.Values).Where(o => o);
		}

		/// <summary>Host side: makes an object built in code loadable under a resource path.</summary>
		public static void Register(string path, Object asset)
		{
			registered[path] = asset;
		}

		static string FindFile(string path)
		{
			foreach (var ext in new[] { ".json", ".txt", ".bytes", "" })
			{
				var file = Path.Combine(Engine.ResourcesPath, path + ext);
				if (File.Exists(file)) return file;
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type type)
		{
			if (registered.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
			var key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out asset)) return asset;
			var file = FindFile(path);
			if (file == null) return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
			{
				var so = ScriptableObject.CreateInstance(type);
				JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
				asset = so;
			}
			else if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				asset = new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
			}
			else
			{
				return null;
			}
			asset.name = Path.GetFileName(path);
			cache[key] = asset;
			return asset;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.FindObjects(typeof(T), true).Cast<T>().ToArray();
		}
	}

	public class TextAsset : Object
	{
		readonly string content;
		readonly byte[] data;

		public TextAsset() : this("", new byte[0])
		{
		}

		internal TextAsset(string text, byte[] bytes)
		{
			content = text;
			data = bytes;
		}

		public string text
		{
			get { return content; }
		}

		public override string ToString()
		{
			return content;
		}
	}
}
