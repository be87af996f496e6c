/*
 * Draws an immediate-mode GUI for testing two ways of loading each listed scene additively,
 * showing each load's progress. Three lists, indexed alike per scene, record whether a load was
 * started, whether its cameras were handled, and the load operation itself. The first test holds
 * activation back until the user opens the scene. The second lets the load finish, hides the new
 * scene's camera, and offers a button that swaps it with the starting camera.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class AdditiveLoadingTester : MonoBehaviour { 
    ReadSceneNames readSceneNames;
    Camera mainSceneCamera;
    Camera loadedCamera;
    GameObject LoadedWorld;
    /// <summary>
    /// One entry per scene, in the same order as the scene names; Start must fill these before
    /// OnGUI indexes them by i.
    /// </summary>
    List<bool> isCached = new List<bool>();
    List<bool> isLoaded = new List<bool>();
    List<AsyncOperation> cache = new List<AsyncOperation>();
    void Start()
    {
        // Kept here because Camera.main stops finding this camera once the switch button
        // deactivates it.
        mainSceneCamera = Camera.main;
        readSceneNames = new ReadSceneNames();
        for (int i = 0; i < readSceneNames.scenes.Length; i++)
        {
            isCached.Add(false);
            isLoaded.Add(false);
            cache.Add(new AsyncOperation());
        }
    }
    void OnGUI()
    {
        GUILayout.BeginVertical();
        GUILayout.Label("(Test 1) CacheAdditive");
        for (int i = 0; i < readSceneNames.scenes.Length; i++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(readSceneNames.scenes[i]);
            if (GUILayout.Button(" --  Pre Load"))
            {
                isCached[i] = true;
                cache[i] = SceneManager.LoadSceneAsync(readSceneNames.scenes[i], LoadSceneMode.Additive);
                // With activation off, Unity holds progress at 0.9 until activation is allowed, so
                // the 0.8 check below shows Open Scene once loading has finished.
                cache[i].allowSceneActivation = false;
            }
            if (isCached[i])
            {
                GUILayout.Label("Progress:  "+cache[i].progress.ToString());
            } 
            if (isCached[i] && cache[i].progress >= .8f && GUILayout.Button("  --- Open Scene"))
            {
                cache[i].allowSceneActivation = true;
            }
            GUILayout.EndHorizontal();
        }

        GUILayout.Label("\n \n \n \n");

		GUILayout.Label("(Test2) Load and switch camera");
		for (int i = 0; i < readSceneNames.scenes.Length; i++)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(readSceneNames.scenes[i]);
			if (GUILayout.Button(" --  Load but keep camera"))
			{
				isCached[i] = true;
				cache[i] = SceneManager.LoadSceneAsync(readSceneNames.scenes[i], LoadSceneMode.Additive);
            }
			if (isCached[i])
			{
				GUILayout.Label("Progress:  " + cache[i].progress.ToString());
			}
			// isLoaded limits this to one pass per scene. Every MainCamera-tagged object other
			// than the starting camera is hidden, so loadedCamera ends up as the last one found.
			if (isCached[i] && cache[i].isDone && !isLoaded[i])
			{
				isLoaded[i] = true;
				List<GameObject> allCameras = new List<GameObject>(GameObject.FindGameObjectsWithTag("MainCamera"));
				for (int j = 0; j < allCameras.Count; j++)
				{
					if (allCameras[j] != mainSceneCamera.gameObject)
					{
						loadedCamera = allCameras[j].GetComponent<Camera>();
						loadedCamera.gameObject.SetActive(false);
					}
				}
			}

			if (isCached[i] && cache[i].progress >=1 && GUILayout.Button("  --- Switch Camera"))
			{
				// Searches again when loadedCamera was never set by the one-time pass above.
				if (loadedCamera == null)
				{
                    List<GameObject> allCameras = new List<GameObject>(GameObject.FindGameObjectsWithTag("MainCamera"));
                    for (int j = 0; j < allCameras.Count; j++)
                    {
                        if (allCameras[j] != mainSceneCamera.gameObject)
                        {
                            loadedCamera = allCameras[j].GetComponent<Camera>();
                            loadedCamera.gameObject.SetActive(false);
                        }
                    }
                }
                // Both cameras are flipped, so while one is active and the other inactive, each
                // click swaps which one renders.
                loadedCamera.gameObject.SetActive(!loadedCamera.gameObject.activeInHierarchy);
                mainSceneCamera.gameObject.SetActive(!mainSceneCamera.gameObject.activeInHierarchy);
            }
			GUILayout.EndHorizontal();
		}

		GUILayout.EndVertical();
    }

    public class ReadSceneNames : Object
    {
        public string[] scenes;
        public ReadSceneNames()
        {
        }
    }
}
