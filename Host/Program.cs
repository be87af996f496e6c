// The start of Crest: `dotnet run --project Host -- [--scene Boot|Menu|Game|...] [--seed N] [--frames N]
// [--input FILE] [--data DIR]`. Plays Unity's part: registers the scene builders, loads the first scene and runs
// the frame loop until the frames are spent or the game quits.
using System;
using System.IO;
using UnityEngine;

namespace Crest.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var options = new RunOptions();
			for (int i = 0; i < args.Length; i++)
			{
				string value = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i])
				{
					case "--scene": options.scene = value; i++; break;
					case "--seed": options.seed = int.Parse(value); i++; break;
					case "--frames": options.frames = int.Parse(value); i++; break;
					case "--input": options.input = value; i++; break;
					case "--data": options.data = value; i++; break;
					default:
						Console.Error.WriteLine("usage: Crest [--scene Boot|Menu|Game|EndScreen|Underworld|Testers] [--seed N] [--frames N] [--input FILE] [--data DIR]");
						return 2;
				}
			}
			Session.Start(options);
			int frames = Engine.Run(options.frames);
			Engine.Shutdown();
			Console.WriteLine("(run ended after " + frames + " frames)");
			return 0;
		}
	}

	public class RunOptions
	{
		public string scene = "Boot";
		public int seed = 1;
		public int frames = 1000;
		public string input;
		public string data = Path.Combine(Path.GetTempPath(), "crest-data");
	}

	/// <summary>One run of the player: what Main does before the frame loop, for the tests too.</summary>
	public static class Session
	{
		public static void Start(RunOptions options)
		{
			Engine.PersistentDataPath = Path.GetFullPath(options.data);
			Directory.CreateDirectory(Engine.PersistentDataPath);
			Engine.Reset();
			Scenes.Register();
			Build.RegisterPlaceholderSprites();
			UnityEngine.Random.InitState(options.seed);
			if (options.input != null) UnityEngine.Input.PlayFile(options.input);
			if (options.scene != "Boot")
			{
				// Behind the Steam check, as the editor plays a later scene: what Startup sets up, without Steam.
				Startup.SetupInput();
				global::Options.Load();
				SaveData.Init();
				ChroniclerSaveData.Init();
				SmartLocalization.LanguageManager.SetDontDestroyOnLoad();
			}
			if (options.scene == "Game")
			{
				// Playing the Game scene starts a new game, as the menu's New Game does.
				Engine.LoadScene("Empty");
				GameInitializer.SwitchNewGame();
			}
			else
			{
				Engine.LoadScene(options.scene);
			}
		}
	}
}
