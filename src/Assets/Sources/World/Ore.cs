using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// An ore deposit: chunks of metal, gems, gold or obsidian that followers mine once they have built a mine on it.
/// The chunks grow back with the ages.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class Ore : MonoBehaviour, ITarget, IClaimable
{
	private static int[] counters = new int[Enum.GetValues(typeof(OreType)).Length];

	[ProtoMember(1)]
	public Tile centerTile { get; private set; }

	[ProtoMember(2)]
	private List<Tile> areaTiles;

	[ProtoMember(3)]
	public Lode lode;

	[ProtoMember(4)]
	public OreType oreType;

	[ProtoMember(5)]
	public int chunks { get; private set; }

	[ProtoMember(6)]
	public bool hasMine;

	[ProtoMember(7)]
	public bool hadMine;

	[ProtoMember(8)]
	public Mine mine;

	[ProtoMember(9)]
	public bool isClaimed { get; set; }

	[ProtoMember(10)]
	private Mine.MineBuildingState mineBuildingState;

	[ProtoMember(11)]
	private bool burning;

	private OreMesh oreMesh;

	public static Ore Create(SerializationContext context)
	{
		var saveData = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<Ore>(saveData.map.orePrefab, saveData.map.oreFolder);
	}

	/// <summary>Restarts the numbering of the ores, for a new or loaded game</summary>
	public static void ResetCounters()
	{
		Array.Clear(counters, 0, counters.Length);
	}

	public static Word OreTypeToWord(OreType oreType)
	{
		switch (oreType)
		{
			case OreType.Metal:
				return Word.Metals;
			case OreType.Gem:
				return Word.Gems;
			case OreType.Gold:
				return Word.Gold;
			case OreType.Obsidian:
				return Word.Obsidian;
			default:
				return Word.Unassigned;
		}
	}

	public void Initialize(Tile tile, List<Tile> area, Lode lode, OreType oreType)
	{
		this.centerTile = tile;
		this.areaTiles = area;
		this.lode = lode;
		this.oreType = oreType;

		var mapValues = Values.map;
		chunks = UnityEngine.Random.Range(mapValues.oreMinStartChunks, mapValues.oreMaxChunks + 1);

		// Nothing else is built on the ore field
		foreach (var areaTile in area)
		{
			areaTile.isObstructed = true;
		}

		Setup(Map.current);
	}

	public void OnDeserialized(Map map)
	{
		transform.SetParent(map.GetFolderByOreType(oreType));
		Setup(map);
	}

	private void Setup(Map map)
	{
		name = string.Format("{0} Ore {1}", oreType, ++counters[(int)oreType]);
		transform.position = centerTile.point;

		oreMesh = map.CreateOreMeshOfType(oreType, transform);
		oreMesh.SetChunks(chunks);
		oreMesh.SetMineBuildingState(mineBuildingState);
		oreMesh.ShowFireParticles(burning);
		UpdateOvergrowthVisual();
	}

	/// <summary>The ore grows a chunk</summary>
	public void AgeUpdate()
	{
		AddChunks(1);
	}

	public void AddChunks(int amount)
	{
		chunks = Mathf.Clamp(chunks + amount, 0, Values.map.oreMaxChunks);
		oreMesh.SetChunks(chunks);
	}

	public void OnFirstMineBuilt()
	{
		hadMine = true;
	}

	public void SetMineBuildingState(Mine.MineBuildingState state)
	{
		mineBuildingState = state;
		oreMesh.SetMineBuildingState(state);

		if (state != Mine.MineBuildingState.DestroyedBuilding)
		{
			ShowFireParticles(false);
		}
	}

	public void ShowFireParticles(bool show)
	{
		burning = show;
		oreMesh.ShowFireParticles(show);
	}

	/// <summary>Shows the plants of the biome around the ore growing over it</summary>
	public void UpdateOvergrowthVisual()
	{
		oreMesh.SetOvergrowth(centerTile.overgrowth);
	}
}
