// Stand-in for UnityEngine.SceneManagement (Unity engine): LoadScene and LoadSceneAsync call the scene builder that
// the host registered for the name at the end of the frame, then raise sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name)
		{
			sceneName = name;
		}

		public string name
		{
			get { return sceneName; }
		}

		public bool isLoaded
		{
			get { return sceneName != null; }
		}

		public GameObject[] GetRootGameObjects()
		{
			var n = this.sceneName;
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(Engine.SceneRoots(), g => g.scene.name == n));
		}
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void ResetEvents()
		{
			sceneLoaded = null;
		}

		internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			sceneLoaded?.Invoke(scene, mode);
		}

		static string[] LoadedScenes()
		{
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(
				System.Linq.Enumerable.Where(Engine.SceneRoots(), g => !g.dontDestroyOnLoad), g => g.sceneName)));
		}

		public static int sceneCount
		{
			get { return System.Math.Max(1, LoadedScenes().Length); }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(Engine.activeSceneName);
		}

		public static Scene GetSceneAt(int index)
		{
			var scenes = LoadedScenes();
			// An index at or past the number of loaded scenes gives the active scene in this stub,
			// where Unity throws an ArgumentException for an index out of range.
			return index < scenes.Length ? new Scene(scenes[index]) : GetActiveScene();
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.QueueLoad(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			return Engine.QueueLoad(sceneName, mode);
		}
	}
}
