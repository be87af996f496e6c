// The Game scene: the objects every part of the game finds (GameTime, SaveDataContext, World, Map, the main camera,
// the UI canvas), then each part's objects and prefabs (Game*.cs beside this file), in this order.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Crest.Host
{
	/// <summary>What the parts of the Game scene share while it is built.</summary>
	internal sealed partial class GameScene
	{
		public GameTime gameTime;
		public GameTimeSpeeds speeds;
		public SaveDataContext context;
		public World world;
		public WorldGenerator worldGenerator;
		public Map map;
		public Camera camera;
		public Transform canvas;
		public readonly List<Hotkeys.Hotkey> hotkeys = new List<Hotkeys.Hotkey>(); // every part's keys, in the one Hotkeys
	}

	public static partial class Scenes
	{
		static void Game()
		{
			var g = new GameScene();
			Build.Obj("EventSystem").AddComponent<EventSystem>();
			var time = Build.Obj("GameTime");
			g.gameTime = time.AddComponent<GameTime>();
			g.speeds = Build.Add<GameTimeSpeeds>(time, "timeScales", new[] { 0f, 1f, 2f, 3f }, "defaultSpeed", 1);
			var worldObject = Build.Obj("World", null, "World");
			g.world = worldObject.AddComponent<World>();
			g.worldGenerator = worldObject.AddComponent<WorldGenerator>();
			g.world.generator = g.worldGenerator;
			var mapObject = Build.Obj("Map");
			g.map = mapObject.AddComponent<Map>();
			mapObject.AddComponent<War>();
			mapObject.AddComponent<GlobalFaith>();
			g.camera = Build.Obj("Main Camera", null, "MainCamera").AddComponent<Camera>();
			g.canvas = Build.Canvas("Canvas").transform;
			g.context = Build.Add<SaveDataContext>(Build.Obj("SaveDataContext", null, SaveDataContext.TAG),
				"gameTime", g.gameTime, "gameTimeSpeeds", g.speeds, "world", g.world, "map", g.map);
			GameWorld(g);
			GameLife(g);
			GameCommandments(g);
			GameRelations(g);
			GameSave(g);
			GameSound(g);
		}

		static partial void GameWorld(GameScene g);

		static partial void GameLife(GameScene g);

		static partial void GameCommandments(GameScene g);

		static partial void GameRelations(GameScene g);

		static partial void GameSave(GameScene g);

		static partial void GameSound(GameScene g);
	}
}
