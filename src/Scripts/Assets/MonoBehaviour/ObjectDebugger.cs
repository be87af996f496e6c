/*
 * Writes a text listing of every loaded Unity object, with its type name, name and instance ID. It
 * does this once at Start and again after each scene load, to files 0.txt, 1.txt and so on.
 */
using System.IO;
using Smooth.Pools;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public class ObjectDebugger : MonoBehaviour
{
	private int count;

	private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
	{
		var builder = StringBuilderPool.Instance.Borrow();
		builder.AppendFormat("-- BEGIN LIST \"{0}\" --\n", scene.name);

		var list = Resources.FindObjectsOfTypeAll<Object>();
		foreach (var i in list) {
			builder.AppendFormat("{0} {1} ({2})\n", i.GetType().Name, i.name, i.GetInstanceID());
		}

		builder.AppendLine("-- END LIST --");

		System.IO.File.WriteAllText(string.Format("{0}.txt", count++), builder.ToString());

		StringBuilderPool.Instance.Release(builder);
	}

	private void Start()
	{
		// Surviving scene changes keeps the sceneLoaded handler alive across loads.
		DontDestroyOnLoad(gameObject);

		count = 0;

		SceneManager.sceneLoaded += SceneManager_sceneLoaded;

		// The scene already active at Start is listed directly, producing 0.txt.
		SceneManager_sceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}
}
