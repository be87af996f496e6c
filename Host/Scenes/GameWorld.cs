// The Game scene, world part: the island prefab the WorldGenerator spawns (generator, water, volcanoes, colours, coast,
// fish) and the fish school, WaterDangers, the AreaGenerator, SeasonManager, the main camera's controller, the debug
// keys, the loading screen, GlobalFaith's values and the Map's references, folders and values.
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	internal sealed partial class GameScene
	{
		public SeasonManager seasonManager;
		public CameraTransform cameraTransform;
		public CameraController cameraController;
		public GameObject islandPrefab;
	}

	public static partial class Scenes
	{
		static partial void GameWorld(GameScene g)
		{
			// ---- GlobalFaith (on the Map object) ----
			Build.Set(g.map.GetComponent<GlobalFaith>(), "values", Build.Asset<GlobalFaithValues>("Values/GlobalFaithValues"));

			// ---- Island prefab: spawned 1-3 times by the WorldGenerator; Island.Awake finds its parts ----
			// The island meshes' colliders are on the Terrain layer: the coast grid and the fish spawns cast against it.
			int terrain = LayerMask.NameToLayer("Terrain");
			var terrainMask = new LayerMask { value = 1 << terrain };
			g.islandPrefab = Build.Prefab("Island", go =>
			{
				go.AddComponent<Island>();
				Build.Add<FlatIslandGenerator>(go, "layer", terrain);
				go.AddComponent<WaterGenerator>();
				go.AddComponent<VolcanoGenerator>();
				go.AddComponent<Colors>();
				go.AddComponent<NewWater>();
				Build.Add<IslandFishManager>(go, "fishValues", Build.Asset<FishValues>("Values/FishValues"), "rayCastLayerMask", terrainMask);
				Build.Add<CoastGrid>(go, "tileSize", 4f, "islandLayer", terrainMask);
			});
			Build.Set(g.worldGenerator, "islandPrefab", g.islandPrefab);

			// ---- Fish school prefab: spawned by each island's IslandFishManager off the coast ----
			g.map.fishSchoolPrefab = Build.Prefab("FishSchool", go =>
			{
				var fish = new GameObject[3];
				for (int i = 0; i < fish.Length; i++) fish[i] = Build.Obj("Fish " + i, go.transform);
				var gulls = new System.Collections.Generic.List<GameObject>();
				for (int i = 0; i < 2; i++) gulls.Add(Build.Obj("Seagull " + i, go.transform));
				Build.Add<FishSchool>(go, "fishVisualObjects", fish, "seagullsVisualObjects", gulls);
			});

			// ---- WaterDangers: waves and storms around the islands that followers at sea must avoid ----
			Build.Add<WaterDangers>(g.world.gameObject, "world", g.world,
				"wavePrefab", Build.Prefab("Wave", go => { }), "stormPrefab", Build.Prefab("Storm", go => { }));

			// ---- AreaGenerator: the volcanic areas' shapes ----
			Build.Add<AreaGenerator>(Build.Obj("AreaGenerator"), "useRandomSeed", true, "fillPercent", 40);

			// ---- SeasonManager ----
			g.seasonManager = Build.Obj("SeasonManager").AddComponent<SeasonManager>();
			g.context.seasonManager = g.seasonManager;

			// ---- Main camera: CameraController and CameraTransform ----
			var cam = g.camera.gameObject;
			cam.transform.SetPositionAndRotation(new Vector3(0f, 80f, -80f), Quaternion.Euler(45f, 0f, 0f));
			g.cameraController = cam.AddComponent<CameraController>();
			g.cameraTransform = cam.AddComponent<CameraTransform>();
			g.context.camera = g.cameraTransform;

			// ---- DebugControls: the debug keys (F1 commandments, F2 a new city, F3 births, F11 logs the followers, ...) ----
			Build.Add<DebugControls>(Build.Obj("DebugControls"), "map", g.map, "world", g.world, "camera", g.cameraController,
				"canvases", new[] { g.canvas.GetComponent<Canvas>() });

			// ---- Loading screen ----
			var loading = Build.Ui("LoadingScreen", g.canvas);
			var bar = Build.Ui("Progress", loading.transform).AddComponent<Image>();
			var subBar = Build.Ui("SubProgress", loading.transform).AddComponent<Image>();
			Build.Add<LoadingScreen>(loading, "progressBar", bar, "progressText", Build.Label("ProgressText", loading.transform),
				"subProgressBar", subBar, "subProgressText", Build.Label("SubProgressText", loading.transform));

			// ---- Map: references, values and folders ----
			var map = g.map;
			map.world = g.world;
			map.antelopeValues = Values.antelopeValues;
			map.lionValues = Values.lionValues;
			map.hyenaValues = Values.hyenaValues;
			map.ostrichValues = Values.ostrichValues;
			map.hippoValues = Values.hippoValues;
			Build.Set(map, "cameraTransform", g.cameraTransform);
			Build.Set(map, "seasonManager", g.seasonManager);
			var folders = Build.Obj("Folders").transform;
			map.farmFolder = Build.Obj("Farms", folders).transform;
			map.constructionSiteFolder = Build.Obj("ConstructionSites", folders).transform;
			map.deathHutFolder = Build.Obj("DeathHuts", folders).transform;
			map.cityFolder = Build.Obj("Cities", folders).transform;
			map.oreFolder = Build.Obj("Metal", folders).transform;
			map.gemFolder = Build.Obj("Gems", folders).transform;
			map.goldFolder = Build.Obj("Gold", folders).transform;
			map.obsidianFolder = Build.Obj("Obsidian", folders).transform;
			map.berryBushFolder = Build.Obj("BerryBushes", folders).transform;
			map.antelopeFolder = Build.Obj("Antelopes", folders).transform;
			map.hyenaFolder = Build.Obj("Hyenas", folders).transform;
			map.lionFolder = Build.Obj("Lions", folders).transform;
			map.ostrichFolder = Build.Obj("Ostriches", folders).transform;
			map.fishFolder = Build.Obj("Fish", folders).transform;
			map.hippoFolder = Build.Obj("Hippos", folders).transform;
		}
	}
}
