using System;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Pools;
using UnityEngine;

/// <summary>
/// An island of the world: its tiles, and the parts that generate and run them
/// (generator, water, volcanoes, colors, coast and fish).
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Island : MonoBehaviour
{
	[Flags]
	public enum DirtyMode
	{
		Colors = 1,
		Paths = 2,
		All = Colors | Paths
	}

	// Walking cost of a tile the followers avoid when they respect it
	private const int AvoidCost = 8;

	[NonSerialized]
	[ProtoMember(1)]
	public List<Tile> tiles;

	[NonSerialized]
	public List2D<Tile> tiles2D;

	[NonSerialized]
	[ProtoMember(2)]
	public int widthCount;

	[NonSerialized]
	[ProtoMember(3)]
	public int heightCount;

	[NonSerialized]
	public Tile.Type[] tileTypes;

	[NonSerialized]
	public Tile.Flag[] tileFlags;

	[NonSerialized]
	[ProtoMember(4)]
	public List<City> cities;

	[NonSerialized]
	[ProtoMember(5)]
	public List<Lode> lodes;

	[NonSerialized]
	[ProtoMember(6)]
	public bool isInhabited;

	[NonSerialized]
	[ProtoMember(7)]
	public bool isVolcanic;

	[NonSerialized]
	[ProtoMember(8)]
	private int index;

	[NonSerialized]
	[ProtoMember(9)]
	private int mainLandIndex;

	[NonSerialized]
	[ProtoMember(10, AsReference = false)]
	public NewWater water;

	[NonSerialized]
	[ProtoMember(11, AsReference = false)]
	public IslandFishManager fishManager;

	[NonSerialized]
	public CoastGrid coast;

	[ProtoMember(12)]
	private Vector3 position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	/// <summary>Radius of the circle the island lies in, in world units</summary>
	public int size { get; private set; }

	public int totalTileCount
	{
		get { return widthCount * heightCount; }
	}

	private IIslandGenerator generator;
	private WaterGenerator waterGenerator;
	private VolcanoGenerator volcanoGenerator;
	private Colors colors;

	private List<Mesh> meshes;
	private List<int> meshFirstTiles;

	private List2D<int> costs;
	private List2D<int> avoidCosts;
	private AStar astar;
	private AStar avoidAStar;

	private bool ready;

	public static Island Create(SerializationContext context)
	{
		var saveData = (SaveDataContext)context.Context;
		return saveData.world.generator.CreateIsland(Vector3.zero);
	}

	private void Awake()
	{
		generator = GetComponent<IIslandGenerator>();
		waterGenerator = GetComponent<WaterGenerator>();
		volcanoGenerator = GetComponent<VolcanoGenerator>();
		colors = GetComponent<Colors>();
		water = GetComponent<NewWater>();
		fishManager = GetComponent<IslandFishManager>();
		coast = GetComponent<CoastGrid>();

		cities = Memory.New<List<City>>();
		lodes = Memory.New<List<Lode>>();

		if (!generator.parent)
		{
			generator.parent = transform;
		}
		size = Mathf.CeilToInt(generator.islandSize * generator.tileDistance * 0.5f * Mathf.Sqrt(2f));
	}

	private void Update()
	{
		if (ready)
		{
			colors.UpdateTiles();
		}
	}

	/// <summary>Generates the island: terrain, water and rivers, volcanoes, then what needs the finished terrain</summary>
	public IEnumerator Generate(int index, int islandCount, int volcanicAreas)
	{
		this.index = index;
		name = "Island " + index;
		LoadingScreen.SetSubProgress((float)index / islandCount, name);

		meshes = Memory.New<List<Mesh>>();
		generator.Generate(out tiles, out tiles2D, meshes, out mainLandIndex);
		SetupTiles();
		colors.Setup(meshes);

		yield return waterGenerator.GenerateCoroutine();

		volcanoGenerator.GenerateVolcanoes(this, volcanicAreas, Values.island.volcanoRadius.RandomValue());

		SetupPaths();
		coast.Setup(size * 2f, size * 2f);
		fishManager.Initialize();

		ready = true;
	}

	/// <summary>Rebuilds what is not saved: the meshes, the tiles' places and the parts that work on them</summary>
	[ProtoAfterDeserialization]
	private void OnDeserialized()
	{
		name = "Island " + index;

		// The generator builds the same meshes again; the saved tiles take the places of the new ones
		meshes = Memory.New<List<Mesh>>();
		List<Tile> generatedTiles;
		List2D<Tile> generatedTiles2D;
		int generatedMainLandIndex;
		generator.Generate(out generatedTiles, out generatedTiles2D, meshes, out generatedMainLandIndex);

		tiles2D = new List2D<Tile>(generatedTiles2D.Width, generatedTiles2D.Height);
		for (int i = 0; i < tiles.Count; i++)
		{
			var tile = tiles[i];
			var generated = generatedTiles[i];
			tile.index = i;
			tile.a = generated.a;
			tile.b = generated.b;
			tile.c = generated.c;
			tile.point = generated.point;
			tiles2D[tile.x, tile.y] = tile;
		}

		SetupTiles();
		colors.Setup(meshes);
		waterGenerator.OnDeserialized();
		SetupPaths();
		coast.Setup(size * 2f, size * 2f);
		fishManager.OnDeserialized();

		ready = true;
	}

	private void SetupTiles()
	{
		widthCount = tiles2D.Width;
		heightCount = tiles2D.Height;

		int count = tiles.Count;
		tileTypes = Memory.NewArray<Tile.Type>(count);
		tileFlags = Memory.NewArray<Tile.Flag>(count);
		meshFirstTiles = Memory.New<List<int>>();

		for (int i = 0; i < count; i++)
		{
			var tile = tiles[i];
			tile.island = this;
			tileTypes[i] = tile.type;
			tileFlags[i] = tile.flags;

			if (tile.meshIndex == meshFirstTiles.Count)
			{
				meshFirstTiles.Add(i);
			}
		}
	}

	private void SetupPaths()
	{
		costs = new List2D<int>(widthCount, heightCount);
		avoidCosts = new List2D<int>(widthCount, heightCount);
		foreach (var tile in tiles)
		{
			UpdatePathCost(tile);
		}
		astar = new AStar(costs);
		avoidAStar = new AStar(avoidCosts);
	}

	private void UpdatePathCost(Tile tile)
	{
		bool walkable = TileHelpers.IsWalkable(tile);
		costs[tile.x, tile.y] = walkable ? 1 : -1;
		avoidCosts[tile.x, tile.y] = !walkable ? -1 : tile.ShouldAvoid() ? AvoidCost : 1;
	}

	/// <summary>The tile changed: its color and walking cost are brought up to date</summary>
	public void SetDirty(Tile tile, DirtyMode mode = DirtyMode.All)
	{
		if ((mode & DirtyMode.Colors) != 0)
		{
			colors.SetDirty(tile);
		}
		if ((mode & DirtyMode.Paths) != 0 && costs != null)
		{
			UpdatePathCost(tile);
		}
	}

	public void SetDirty(IEnumerable<Tile> tiles, DirtyMode mode = DirtyMode.All)
	{
		foreach (var tile in tiles)
		{
			SetDirty(tile, mode);
		}
	}

	public bool TileIsOnMainLand(Tile tile)
	{
		return tile.isleIndex == mainLandIndex;
	}

	public void FillListWithMainLandTiles(List<Tile> list)
	{
		foreach (var tile in tiles)
		{
			if (TileIsOnMainLand(tile))
			{
				list.Add(tile);
			}
		}
	}

	/// <summary>The tile at the point, or null outside the island</summary>
	public Tile GetTile(Point point)
	{
		if (point.x < 0 || point.x >= widthCount || point.y < 0 || point.y >= heightCount)
		{
			return null;
		}
		return tiles2D[point.x, point.y];
	}

	/// <summary>The tile of a triangle of a mesh, as a raycast hits it (the mesh objects are the generator parent's first children)</summary>
	public Tile GetTile(int meshIndex, int triangleIndex)
	{
		return tiles[meshFirstTiles[meshIndex] + triangleIndex];
	}

	/// <summary>
	/// Fills the result with the path from one tile to the other, both included, or leaves it empty when there is none.
	/// Unless ignoreAvoid, the path goes round the tiles to avoid where it can.
	/// </summary>
	public void FindPath(Point from, Point to, List<Point> result, bool ignoreAvoid = true)
	{
		(ignoreAvoid ? astar : avoidAStar).FindPath(from, to, result);
	}

	public bool IsPathPossible(Tile from, Tile to, bool ignoreAvoid = true)
	{
		var path = ListPool<Point>.Instance.Borrow();
		FindPath(from, to, path, ignoreAvoid);
		bool possible = path.Count > 0;
		ListPool<Point>.Instance.Release(path);
		return possible;
	}

	public void FindSeaPath(Vector2 from, Island to, Vector2 toPosition, List<Vector2> path)
	{
		World.GetInstance().FindSeaPath(this, from, to, toPosition, path);
	}
}
