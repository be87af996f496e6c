// The Testers scene: the developers' test bench. One island is generated when the scene has loaded; the camera looks
// down on it. The tile testers follow the mouse over the island (AStarTester: 1/2 pick start or goal with the middle
// button, Space paints the path; LineTester: a line between two middle clicks; TypeTester: 0-9 pick a type, T/G the
// size, the middle button paints; WaterTester); RandomBiasTest draws numbers from a curve and counts them;
// PrefabPoolTest borrows and releases pooled objects (its Borrow and Release buttons). Their results are their OnGUI.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Crest.Host
{
	public static partial class Scenes
	{
		static void Testers()
		{
			Build.Obj("EventSystem").AddComponent<EventSystem>();
			var time = Build.Obj("GameTime");
			time.AddComponent<GameTime>();
			Build.Add<GameTimeSpeeds>(time, "timeScales", new[] { 0f, 1f, 2f, 3f }, "defaultSpeed", 1);
			var camera = Build.Obj("Main Camera", null, "MainCamera").AddComponent<Camera>();
			Build.Obj("SeasonManager").AddComponent<SeasonManager>();
			// the map the island's fish manager spawns its fish schools with
			var map = Build.Obj("Map").AddComponent<Map>();
			map.fishFolder = Build.Obj("Fish").transform;
			map.fishSchoolPrefab = Build.Prefab("FishSchool", go => Build.Add<FishSchool>(go, "fishVisualObjects", new[] { Build.Obj("Fish", go.transform) },
				"seagullsVisualObjects", new System.Collections.Generic.List<GameObject> { Build.Obj("Seagull", go.transform) }));

			// the island, as the World's island prefab, but in the scene
			int terrain = LayerMask.NameToLayer("Terrain");
			var terrainMask = new LayerMask { value = 1 << terrain };
			var islandObject = Build.Obj("Island");
			var island = islandObject.AddComponent<Island>();
			Build.Add<FlatIslandGenerator>(islandObject, "layer", terrain);
			islandObject.AddComponent<WaterGenerator>();
			islandObject.AddComponent<VolcanoGenerator>();
			islandObject.AddComponent<Colors>();
			islandObject.AddComponent<NewWater>();
			Build.Add<IslandFishManager>(islandObject, "fishValues", Build.Asset<FishValues>("Values/FishValues"), "rayCastLayerMask", terrainMask);
			Build.Add<CoastGrid>(islandObject, "tileSize", 4f, "islandLayer", terrainMask);

			Build.Add<AStarTester>(Build.Obj("AStarTester"), "island", island, "layerMask", terrainMask);
			Build.Add<LineTester>(Build.Obj("LineTester"), "island", island, "layerMask", terrainMask);
			var shape = typeof(TesterBase).GetNestedType("Shape", System.Reflection.BindingFlags.NonPublic);
			Build.Add<TypeTester>(Build.Obj("TypeTester"), "layerMask", terrainMask, "size", 2, "shape", System.Enum.Parse(shape, "FilledCircle"),
				"type", Tile.Type.Desert);
			Build.Add<WaterTester>(Build.Obj("WaterTester"), "layerMask", terrainMask, "size", 3, "shape", System.Enum.Parse(shape, "Circle"));

			var bias = new RandomBias.Int { curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f) };
			Build.Set(bias, "minMax", new MinMaxInt(1, 6));
			Build.Add<RandomBiasTest>(Build.Obj("RandomBiasTest"), "testInt", bias);
			var poolObject = Build.Obj("PrefabPoolTest");
			Build.Add<PrefabPool>(poolObject, "prefab", Build.Prefab("Pooled", go => { }), "prefillCount", 2);
			poolObject.AddComponent<PrefabPoolTest>();

			// when the scene has loaded the island is generated, and the camera looks down on its middle
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> loaded = null;
			loaded = (scene, mode) =>
			{
				SceneManager.sceneLoaded -= loaded;
				island.StartCoroutine(island.Generate(0, 1, 0));
				var middle = island.transform.position + new Vector3(island.size, 0f, island.size) * 0.5f;
				camera.transform.SetPositionAndRotation(middle + new Vector3(0f, 60f, -35f), Quaternion.Euler(60f, 0f, 0f));
			};
			SceneManager.sceneLoaded += loaded;
		}
	}
}
