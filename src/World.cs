/*
 * Holds the world's island list and builds it. Generate first has the sibling WorldGenerator fill
 * the list, then generates each island in turn as a coroutine, choosing how many volcanic areas
 * each receives from the configured generation state. FindSeaPath passes the list and its tuning
 * fields to SeaPaths for routes between islands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using ProtoBuf;

using Smooth.Pools;
using Smooth.Slinq;

using UnityEngine;

[ProtoContract]
public class World : MonoBehaviour {
	private static World instance;

	[NonSerialized]
	[ProtoMember(1, AsReference = true)]
	public List<Island> islands;

	[NonSerialized]
	public WorldGenerator generator;

	public const string TAG = "World";

	/// <summary>
	/// Looks the World up by tag on first call and caches it; OnDestroy clears the cache so a later
	/// call searches again.
	/// </summary>
	public static World GetInstance()
	{
		if(!instance)
		{
			instance = Tag.GetComponent<World>(TAG);
		}

		return instance;
	}

    void Awake()
	{
		generator = GetComponent<WorldGenerator>();
		islands = Memory.New<List<Island>>();
	}

    void OnDestroy()
    {
        instance = null;
    }

    [Conditional("DEBUG_TILE_POINT")]
	public void PingTile(Tile tile)
	{

	}

	[Conditional("DEBUG_TILE_POINT")]
	public void PingTiles(IEnumerable<Tile> tileList)
	{
		if(tileList == null)
		{
			foreach(var island in islands)
			{

			}

			return;
		}

		var tileListDict = DictionaryPool<Island, List<Tile>>.Instance.Borrow();

		foreach(var island in islands)
		{
			var list = ListPool<Tile>.Instance.Borrow();

			tileListDict.Add(island, list);
		}

		foreach(var tile in tileList)
		{
			var list = tileListDict[tile.island];

			list.Add(tile);
		}

		foreach(var keypair in tileListDict)
		{
			var island = keypair.Key;

			ListPool<Tile>.Instance.Release(keypair.Value);
		}

		DictionaryPool<Island, List<Tile>>.Instance.Release(tileListDict);
	}

    [SerializeField]
    private float seaPathMoveMultiplier = 1.2f;
    [SerializeField]
    private int seaPathIterations = 2;

    public IEnumerator Generate()
	{
		generator.Generate(islands);

		var globalVolcanicSpawnsCurrent = 0;
		// In Global mode one total of volcanic areas is drawn up front and shared out across
		// islands; the other modes draw a count per island.
		var globalVolcanicSpawnsTarget = Values.island.state == IslandValues.GenerationState.Global ? Values.island.globalIslands.volcanicAreas.RandomValue() : 0;
		var islandCount = islands.Count;

		for(int i = 0; i < islandCount; i++)
		{ 
			var island = islands[i];
			
			switch(Values.island.state)
			{
				case IslandValues.GenerationState.Isolated:
				{
					yield return island.Generate(i, islandCount, Values.island.isolatedIsland.volcanicAreas.RandomValue());
				}
				break;

				case IslandValues.GenerationState.Specific:
				{
					yield return island.Generate(i, islandCount, Values.island.specificIslands[i].volcanicAreas.RandomValue());
				}
				break;
				
				case IslandValues.GenerationState.Global:
				{
					var remainingPossibleVolcanic = globalVolcanicSpawnsTarget - globalVolcanicSpawnsCurrent;
					var lastIndex = i == islands.Count - 1;
					// Each island but the last takes a random share of what remains and the last
					// takes the rest, so the shares sum to the target; e.g. target 5: island 0
					// draws Range(0, 5) = 2, island 1 draws Range(0, 3) = 1, island 2 gets 2.
					var volcanicSpawnsThisIsland = lastIndex ? remainingPossibleVolcanic : UnityEngine.Random.Range(0, remainingPossibleVolcanic);
					
					globalVolcanicSpawnsCurrent += volcanicSpawnsThisIsland;

					yield return island.Generate(i, islandCount, volcanicSpawnsThisIsland);
				}
				break;
			}
		}
	}

    public void FindSeaPath(Island fromIsland, Vector2 fromPos, Island toIsland, Vector2 toPos, List<Vector2> path)
    {
        SeaPaths.GeneratePath(islands, fromIsland, fromPos, toIsland, toPos, path, seaPathMoveMultiplier, seaPathIterations);
    }
}
