using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches between the scenes of the game and starts what each one shows:
/// the menu, a new or a loaded game, the end screen of a finished game.
/// </summary>
public static class GameInitializer
{
	public const string MenuScene = "Menu";
	public const string GameScene = "Game";
	public const string EndScreenScene = "EndScreen";

	public static void SwitchMenu()
	{
		LoadScene(MenuScene, null);
	}

	public static void SwitchNewGame()
	{
		LoadScene(GameScene, () => SaveDataContext.Get().NewGame());
	}

	/// <summary>Continues the game saved last</summary>
	public static void SwitchContinue()
	{
		SwitchLoadGame(SaveFile.Get().GetLastSavePath());
	}

	private static void SwitchLoadGame(string savePath)
	{
		LoadScene(GameScene, () =>
		{
			var context = SaveDataContext.Get();
			context.savePath = savePath;
			context.LoadGame();
		});
	}

	/// <summary>Shows the end screen of the game that just ended</summary>
	public static void SwitchGameOverEndScreen(string graveyardFilePath)
	{
		SwitchEndScreen(graveyardFilePath);
	}

	/// <summary>Shows the end screen of a game from the graveyard</summary>
	public static void SwitchGraveyardEndScreen(string graveyardFilePath)
	{
		SwitchEndScreen(graveyardFilePath);
	}

	private static void SwitchEndScreen(string graveyardFilePath)
	{
		LoadScene(EndScreenScene, () => UnityEngine.Object.FindObjectOfType<EndScreen>().Initialize(graveyardFilePath, SwitchMenu));
	}

	private static void LoadScene(string scene, Action onLoaded)
	{
		Debug.LogFormat("Switching to scene {0}", scene);

		if (onLoaded != null)
		{
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded = null;
			sceneLoaded = (loadedScene, mode) =>
			{
				if (loadedScene.name == scene)
				{
					SceneManager.sceneLoaded -= sceneLoaded;
					onLoaded();
				}
			};
			SceneManager.sceneLoaded += sceneLoaded;
		}

		SceneManager.LoadScene(scene);
	}
}
