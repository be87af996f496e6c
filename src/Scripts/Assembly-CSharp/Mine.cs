/*
 * Ties a built mine to its Ore and derives the mine's terrain from the tiles around it. The
 * constructor gathers neighboring biome tiles once and runs first-build setup on the ore.
 * AgeUpdate then refreshes the dominant overgrowth and decays the threat. Workers reserve time,
 * consume chunks with Work and give back unused time. The reserved count is always clamped to the
 * ore's remaining chunks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ProtoBuf;
using Smooth.Pools;

[ProtoContract(AsReferenceDefault = true)]
public class Mine : ITarget, IWorkable, IWordApplicable, IDangerous, IClaimable
{
	[ProtoMember(1)] public Ore ore;

	[ProtoMember(4)] int _reservedWorkTime;

	[ProtoMember(7)] public bool isRaized;

	[ProtoMember(12)] public int raizeTimer;

	[ProtoMember(8)] public Island island;
	public Map map;

	/// <summary>
	/// Filled by the constructor and serialized, so later overgrowth recounts use the same tiles.
	/// </summary>
	[ProtoMember(9)] public List<Tile> neighborTiles = Memory.New<List<Tile>>();
	[ProtoMember(11)] int threat;

	/// <summary>
	/// Scratch counts for DeterminePredominantBiome; it is emptied before and after each use.
	/// </summary>
	Dictionary<Tile.Overgrowth, int> domination = Memory.New<Dictionary<Tile.Overgrowth, int>>();

	/// <summary>
	/// Not serialized, so it starts false on every loaded instance and keeps OnDeserialized to a
	/// single run.
	/// </summary>
	bool deserializeInit;

	public Mine()
	{ }

	public Mine(Ore setOre, Island setIsland, Map setMap)
	{
		ore = setOre;
		island = setIsland;
		map = setMap;

		ore.hasMine = true;
		ore.mine = this;

		List<Tile> centerTiles = ListPool<Tile>.Instance.Borrow();
		// For a center at (7, 10), (7-2) & ~1 gives 4, so the rectangle spans x 4 to 9 and y 9 to
		// 11, always starting on an even column.
		IslandGetters.GetFilledRectangle(island, centerTiles, (centerTile.x-2)&(~1) /* bitwise AND operation to get rid of the less significant bit */, centerTile.y-1, 6, 3);

		List<Tile> closeNeighbors = ListPool<Tile>.Instance.Borrow();
		foreach (Tile rectTile in centerTiles)
		{
			closeNeighbors.Clear();
			IslandGetters.GetCloseNeighbors(island, closeNeighbors, rectTile.x, rectTile.y);

			// Contains keeps tiles shared by adjacent rectangle tiles from being counted twice,
			// and non-biome tiles are dropped.
			foreach (Tile closeNeighbor in closeNeighbors)
				if (!neighborTiles.Contains(closeNeighbor) && closeNeighbor.isBiomeType)
					neighborTiles.Add(closeNeighbor);
		}

		ListPool<Tile>.Instance.Release(centerTiles);
		ListPool<Tile>.Instance.Release(closeNeighbors);

		DeterminePredominantBiome();

		// destroyMine clears hadMine, so building on the same ore again repeats this first-build
		// setup.
		if (!ore.hadMine)
		{
			ore.OnFirstMineBuilt();
			CreateMineShaft(centerTile.x, centerTile.y);
		}
	}

	public int availableWorkTime
	{
		// With 5 chunks and 3 reserved, 2 remain available.
		get { return ore.chunks - reservedWorkTime; }
	}

	public int reservedWorkTime
	{
		get { return _reservedWorkTime; }
		// Clamping to [0, ore.chunks] also pulls the reserved count down whenever chunks fall
		// below it.
		set { _reservedWorkTime = Mathf.Clamp(value, 0, ore.chunks); }
	}

	public Tile centerTile
	{
		get { return ore.centerTile; }
	}

	[ProtoMember(10)]
	public Tile.Overgrowth overgrowth { get; private set; }

	public bool isClaimed
	{
		get { return ore.isClaimed; }
		set { ore.isClaimed = value; }
	}

	public bool IsDangerous { get { return threat > 0; } }

	#region Life Cycle
	public void AgeUpdate()
	{
		DeterminePredominantBiome();
		UpdateThreat();
	}

	void DeterminePredominantBiome()
	{
		domination.Clear();

		foreach (Tile tile in neighborTiles)
		{
			if (domination.ContainsKey(tile.overgrowth))
				domination[tile.overgrowth]++;
			else
				domination.Add(tile.overgrowth, 1);
		}

		// With no neighbor tiles the result stays None. Because only a strictly greater count
		// replaces the leader, a tie goes to whichever overgrowth the dictionary enumerates first.
		overgrowth = Tile.Overgrowth.None;

		int timesTop = 0;

		foreach (KeyValuePair<Tile.Overgrowth, int> kv in domination)
		{
			if (kv.Value > timesTop)
			{
				timesTop = kv.Value;
				overgrowth = kv.Key;
			}
		}

		domination.Clear();
	}
	#endregion

	public void destroyMine()
	{
		ore.SetMineBuildingState(MineBuildingState.NoBuilding);
		ore.hasMine = false;
		ore.hadMine = false;
		ore.mine = null;
	}

	/// <summary>
	/// The map is not serialized, so it is restored here. hasMine is set again only for a mine that
	/// is not razed.
	/// </summary>
	public void OnDeserialized(Map setMap)
	{
		if (!deserializeInit)
		{
			deserializeInit = true;
			map = setMap;

			CreateMineShaft(centerTile.x, centerTile.y);

			if (!isRaized)
				ore.hasMine = true;

			DeterminePredominantBiome();
		}
	}

	public bool CanBeWorkedByOvergrowth
	{
		get { return ore.centerTile.overgrowth != Tile.Overgrowth.Extreme; }
	}

	public int GetPredictedTimeUnitUpdatesByOvergrowth(int requestedTimeUnits)
	{
		switch (ore.centerTile.overgrowth)
		{
			case Tile.Overgrowth.Extreme:
				// Extreme overgrowth returns int.MaxValue, matching CanBeWorkedByOvergrowth being
				// false there.
				return int.MaxValue;

			case Tile.Overgrowth.Moderate:
				return (int)(requestedTimeUnits / Values.map.moderateOvergrowthWorkTimeMultiplier);

			case Tile.Overgrowth.Slight:
				return (int)(requestedTimeUnits / Values.map.slightOvergrowthWorkTimeMultiplier);

			default:
				return requestedTimeUnits;
		}
	}

	public int ReserveWorkTime(int maxTime)
	{
		// With maxTime 4 and only 2 available, this reserves and returns 2.
		int grabbedWorkTime = Mathf.Min(maxTime, availableWorkTime);
		reservedWorkTime += grabbedWorkTime;
		return grabbedWorkTime;
	}

	/// <summary>Removes one chunk of Ore and returns whether or not there are remaining chunks. Automatically lowers reserved work time by one.</summary>
	public bool Work()
	{
		// The chunk is removed first, so the decrement that follows is clamped against the new
		// chunk count.
		ore.AddChunks(-1);
		reservedWorkTime--;
		return ore.chunks > 0;
	}

	public void ReturnWorkTime(int workTime)
	{
		if (workTime == 0)
			return;

		// With 5 reserved, returning 2 leaves 3, while returning 7 floors at 0; a workTime of 0
		// exits early without touching the count.
		int toReturn = Mathf.Min(Mathf.Max(reservedWorkTime - workTime, 0), ore.chunks);
		reservedWorkTime = toReturn;
	}

	public enum MineBuildingState
	{
		NoBuilding = 0,
		WholeBuilding = 1,
		DestroyedBuilding = 2
	}

	public void Raze()
	{
		// ore.mine still points here and hasMine is not changed, so the razed mine stays reachable
		// from its ore until UnRaze or destroyMine.
		ore.SetMineBuildingState (MineBuildingState.DestroyedBuilding);
		ore.mine = this;
		isRaized = true;
		raizeTimer = 0;
	}

	public void UnRaze()
	{
		ore.SetMineBuildingState (MineBuildingState.WholeBuilding);
		ore.hasMine = true;
		isRaized = false;
	}

	void CreateMineShaft(int tileX, int tileY)
	{
		// The tile coordinates are not read; the only effect is marking the ore's building as
		// whole.
		ore.SetMineBuildingState (MineBuildingState.WholeBuilding);
	}	

	public void ShowFireParticles(bool show)
	{
		ore.ShowFireParticles(show);
	}

	public bool IsApplicable(Word word)
	{
		switch (word)
		{
			case Word.Savannah:
				return ore.centerTile.type == Tile.Type.Savannah;
			case Word.Desert:
				return ore.centerTile.type == Tile.Type.Desert;
			case Word.Jungle:
				return centerTile.type.IsJungle();
		}

		// Any word other than the three terrain words matches only if it equals the word mapped
		// from the ore type.
		return Ore.OreTypeToWord(ore.oreType) == word;
	}

	public void SetAsThreat()
	{
		// With scaredForAges of 3, IsDangerous stays true for three AgeUpdate calls, since
		// UpdateThreat lowers the value by one each age and stops at 0.
		threat = Values.follower.scaredForAges;
	}

	public void UpdateThreat()
	{
		threat = Mathf.Max(threat - 1, 0);
	}
}
