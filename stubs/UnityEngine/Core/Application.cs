// Stand-in for UnityEngine.Application (Unity engine): Quit ends the run after the current frame;
// persistentDataPath is the folder the host chooses (--data); OpenURL only logs.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string persistentDataPath
		{
			get { return Engine.PersistentDataPath; }
		}

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static void Quit()
		{
			Engine.RequestQuit();
		}

		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
		}
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}
}
