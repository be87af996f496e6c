/*
 * Owns every fish school on one island: it lays out spawn positions along the coast, spawns and
 * ages the schools, and switches schools on and off with the seasons. Initialize builds the
 * positions, then spawns the starting schools plus restricted rain-season extras; each period one
 * more school spawns while a free position remains. Each age update ages every school, blocks
 * empty ones and, every few ages, applies one queued restriction and one queued unrestriction.
 * Season changes only fill those queues, so schools appear and vanish gradually. Awake publishes
 * the values asset statically for FishSchool to read.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class IslandFishManager : GameTimeSystem, IAgeUpdate, IPeriodUpdate
{
	[SerializeField]
	private FishValues fishValues;

	/// <summary>
	/// Unity skips this list, but protobuf saves it as references to the same school objects.
	/// </summary>
	[NonSerialized]
	[ProtoMember(1, AsReference = true)]
	public List<FishSchool> fishSchools = Memory.New<List<FishSchool>>();

	[ProtoMember(7)]
	private SeasonType currentSeason;

	[ProtoMember(2)]
	private List<KeyValuePair<Tile, Vector3>> spawnPositions = new List<KeyValuePair<Tile, Vector3>>();

	/// <summary>
	/// The free and reserved lists split the spawnPositions indexes between them: spawning moves an
	/// index from free to reserved, and removal moves it back.
	/// </summary>
	[ProtoMember(3, IsPacked = true)]
	private List<int> freeSpawnPositionIndexes = Memory.New<List<int>>();

	[ProtoMember(4, IsPacked = true)]
	private List<int> reservedSpawnPositionIndexes = Memory.New<List<int>>();

	[SerializeField]
	private LayerMask rayCastLayerMask;

	[NonSerialized]
	[ProtoMember(5)]
	public List<FishSchool> schoolsOrderedForRestrict = Memory.New<List<FishSchool>>();

	[NonSerialized]
	[ProtoMember(6)]
	public List<FishSchool> schoolsOrderedForUnrestrict = Memory.New<List<FishSchool>>();

	/// <summary>
	/// The number of ages between restriction steps, and the counter that counts up to it.
	/// </summary>
	[ProtoMember(8)]
	private int ageUntilRestriction;

	[ProtoMember(9)]
	private int restrictAgeIndex;

	private List<FishSchool> schoolsForRemoval = Memory.New<List<FishSchool>>();

	private Island island;

	private Map map;

	private SeasonManager seasonManager;

	private const float SpawnRaycastDistance = 8f;

	public static FishValues values { get; private set; }

	private void Awake()
	{
		island = GetComponent<Island>();
		map = Map.current;
		seasonManager = SeasonManager.instance;
		seasonManager.OnSeasonChange += OnNewSeason;
		// Every FishSchool reads its tuning through this static, so this Awake must run before any
		// school is initialised.
		values = fishValues;
	}

	private void OnDestroy()
	{
		seasonManager.OnSeasonChange -= OnNewSeason;
	}

	/// <summary>
	/// Loading writes the package count into the backing field, which skips the setter's visual
	/// update, so the visuals are refreshed here.
	/// </summary>
	public void OnDeserialized()
	{
		foreach (FishSchool fishSchool in fishSchools)
		{
			fishSchool.UpdateVisualsToFoodAmount();
		}
	}

	public void Initialize()
	{
		ageUntilRestriction = values.restrictionAgeCooldown.RandomValue();
		CreateSpawnPoints();
		SpawnFishScools(values.startingSchoolCount, startOfGame: true);
		SpawnFishScools(values.rainSeasonExtraSchoolCount, startOfGame: true, startRestricted: true);
	}

	private void OnNewSeason(SeasonType newSeason)
	{
		if (currentSeason == newSeason)
		{
			return;
		}
		// The season being left is undone first, then the new one is applied. Example, Rain to Dry
		// with defaults: ten schools are queued for restriction to undo the rain extras, then ten
		// more for the dry season, since schools already queued are skipped.
		switch (currentSeason)
		{
		case SeasonType.Dry:
			OrderRestrictions(restrict: false, values.drySeasonSchoolRestrictionCount);
			break;
		case SeasonType.Rain:
			OrderRestrictions(restrict: true, values.rainSeasonExtraSchoolCount);
			break;
		}
		switch (newSeason)
		{
		case SeasonType.Dry:
			OrderRestrictions(restrict: true, values.drySeasonSchoolRestrictionCount);
			break;
		case SeasonType.Rain:
			OrderRestrictions(restrict: false, values.rainSeasonExtraSchoolCount);
			break;
		}
		currentSeason = newSeason;
	}

	private void OrderRestrictions(bool restrict, int count)
	{
		// Candidates are schools not yet in the requested state and not already queued for it. Up
		// to count of them are drawn at random into the queue, or fewer if too few qualify, and
		// the borrowed list goes back to the pool.
		List<FishSchool> list = ListPool<FishSchool>.Instance.Borrow();
		foreach (FishSchool fishSchool in fishSchools)
		{
			if (restrict)
			{
				if (!fishSchool.restricted && !schoolsOrderedForRestrict.Contains(fishSchool))
				{
					list.Add(fishSchool);
				}
			}
			else if (fishSchool.restricted && !schoolsOrderedForUnrestrict.Contains(fishSchool))
			{
				list.Add(fishSchool);
			}
		}
		for (int i = 0; list.Count > 0 && i < count; i++)
		{
			FishSchool item = list.TakeRandom();
			if (restrict)
			{
				schoolsOrderedForRestrict.Add(item);
			}
			else
			{
				schoolsOrderedForUnrestrict.Add(item);
			}
		}
		ListPool<FishSchool>.Instance.Release(list);
	}

	private void CreateSpawnPoints()
	{
		List<Tile> coastEdgeTiles = Memory.New<List<Tile>>();
		List<Tile> tiles = island.tiles;
		foreach (Tile item in tiles)
		{
			if (item.type == Tile.Type.CoastSeaEdge)
			{
				coastEdgeTiles.Add(item);
			}
		}
		// Picks random coast-edge tiles until enough positions exist, no usable tiles remain, or
		// one round passes 500 attempts. A success removes every edge tile within radius 4 so
		// positions stay spread out; a failure drops only the tile tried.
		bool gaveUp = false;
		while (spawnPositions.Count < values.spawnPointCount + values.rainSeasonExtraSchoolCount && !gaveUp && coastEdgeTiles.Count > 0)
		{
			bool added = false;
			int attempts = 0;
			int maxAttempts = 500;
			while (!added)
			{
				// Fewer than two tiles leave no neighbour to pick, so the list is emptied, which
				// also ends the outer loop.
				if (coastEdgeTiles.Count <= 1)
				{
					coastEdgeTiles.Clear();
					break;
				}
				int index = UnityEngine.Random.Range(0, coastEdgeTiles.Count);
				int neighborIndex = ((index == 0) ? (index + 1) : (index - 1));
				Tile coastEdgeTile = coastEdgeTiles[index];
				Tile neighborTile = coastEdgeTiles[neighborIndex];
				added = AttemptAddSpawnPosFromTile(coastEdgeTile, neighborTile, values.distanceFromCoast);
				if (added)
				{
					List<Tile> nearbyTiles = Memory.New<List<Tile>>();
					IslandGetters.GetFilledCircle(island, nearbyTiles, coastEdgeTile.x, coastEdgeTile.y, 4);
					foreach (Tile nearbyTile in nearbyTiles)
					{
						if (coastEdgeTiles.Contains(nearbyTile))
						{
							coastEdgeTiles.Remove(nearbyTile);
						}
					}
				}
				else
				{
					coastEdgeTiles.Remove(coastEdgeTile);
				}
				attempts++;
				if (attempts > maxAttempts)
				{
					gaveUp = true;
					break;
				}
			}
		}
		for (int i = 0; i < spawnPositions.Count; i++)
		{
			freeSpawnPositionIndexes.Add(i);
		}
	}

	private void SpawnFishScools(int amount, bool startOfGame, bool startRestricted = false)
	{
		for (int i = 0; i < amount; i++)
		{
			bool spawned = SpawnFishSchool(startOfGame, startRestricted);
			if (!spawned)
			{
				break;
			}
		}
	}

	private bool AttemptAddSpawnPosFromTile(Tile coastEdgeTile, Tile neighborTile, float distance)
	{
		int radius = 1;
		Tile tile = null;
		List<Tile> list = Memory.New<List<Tile>>();
		// Widens a ring around the coast tile until it finds a tile that is neither coast nor
		// below sea; the direction from that tile to the coast, flattened to the ground plane,
		// points out to sea.
		while (true)
		{
			IslandGetters.GetCircle(island, list, coastEdgeTile.x, coastEdgeTile.y, radius++);
			foreach (Tile item in list)
			{
				if (item.type != Tile.Type.Coast && item.type != Tile.Type.CoastSeaEdge && item.height != Tile.Height.BelowSea)
				{
					tile = item;
					break;
				}
			}
			if (tile != null)
			{
				break;
			}
		}
		Vector3 coastPoint = coastEdgeTile.point;
		coastPoint.y = 0f;
		Vector3 inlandPoint = tile.point;
		inlandPoint.y = 0f;
		Vector3 normalized = (coastPoint - inlandPoint).normalized;
		Vector3 spawnPosition = coastEdgeTile.point + normalized * distance;
		// A downward ray 8 units long, cast from 4 units above the candidate, rejects it if
		// anything on the mask layers is there.
		Vector3 origin = spawnPosition + new Vector3(0f, 4f, 0f);
		Ray ray = new Ray(origin, Vector3.down);
		if (Physics.Raycast(ray, out RaycastHit hitInfo, SpawnRaycastDistance, rayCastLayerMask))
		{
			return false;
		}
		spawnPositions.Add(new KeyValuePair<Tile, Vector3>(coastEdgeTile, spawnPosition));
		return true;
	}

	private bool SpawnFishSchool(bool startOfGame, bool startRestricted = false)
	{
		// Returns false once no free position is left, which ends a SpawnFishScools batch early.
		Option<int> option = freeSpawnPositionIndexes.Random();
		if (!option.isSome)
		{
			return false;
		}
		int spawnPosIndex = option.value;
		KeyValuePair<Tile, Vector3> keyValuePair = spawnPositions[spawnPosIndex];
		Vector3 spawnPosition = keyValuePair.Value;
		reservedSpawnPositionIndexes.Add(spawnPosIndex);
		freeSpawnPositionIndexes.Remove(spawnPosIndex);
		GameObject fishSchoolPrefab = map.fishSchoolPrefab;
		FishSchool fishSchool = PrefabHelper.Spawn<FishSchool>(fishSchoolPrefab, map.fishFolder);
		int foodPackages = (startOfGame ? values.startingFoodPackagesGameStart.RandomValue() : values.startingFoodPackagesDuringGame.RandomValue());
		fishSchool.Init(foodPackages, keyValuePair.Key);
		fishSchool.spawnPosIndex = spawnPosIndex;
		fishSchool.gameObject.name = "Fish School " + spawnPosIndex;
		// Keeps the spawn position's x and z but takes the height from the prefab.
		fishSchool.transform.position = new Vector3(spawnPosition.x, fishSchoolPrefab.transform.position.y, spawnPosition.z);
		fishSchools.Add(fishSchool);
		if (startRestricted)
		{
			fishSchool.SetRestricted();
		}
		return true;
	}

	private void OrderFishSchoolRemoval(FishSchool school)
	{
		// The school leaves the active list at once, so it stops ageing; its position is freed and
		// its object destroyed only in RemoveFishSchoolsOrderedForRemoval.
		schoolsForRemoval.Add(school);
		fishSchools.Remove(school);
	}

	public void AgeUpdate()
	{
		foreach (FishSchool fishSchool in fishSchools)
		{
			fishSchool.AgeUpdate();
		}
		// Runs after the schools age; schools that are already blocked keep their remaining count
		// and are not reset.
		CheckFishSchoolsForRecovery();
		UpdateFishSchoolRestrictions();
	}

	private void UpdateFishSchoolRestrictions()
	{
		if (schoolsOrderedForRestrict.Count == 0 && schoolsOrderedForUnrestrict.Count == 0)
		{
			return;
		}
		// The counter advances only while something is queued. Example: with a cooldown of 3 it
		// goes 1, 2, 0 and acts on the third age, then a new cooldown is rolled.
		restrictAgeIndex = (restrictAgeIndex + 1) % ageUntilRestriction;
		if (restrictAgeIndex == 0)
		{
			ageUntilRestriction = values.restrictionAgeCooldown.RandomValue();
			if (schoolsOrderedForRestrict.Count > 0)
			{
				int index = UnityEngine.Random.Range(0, schoolsOrderedForRestrict.Count);
				schoolsOrderedForRestrict[index].SetRestricted();
				schoolsOrderedForRestrict.RemoveAt(index);
			}
			if (schoolsOrderedForUnrestrict.Count > 0)
			{
				int index2 = UnityEngine.Random.Range(0, schoolsOrderedForUnrestrict.Count);
				schoolsOrderedForUnrestrict[index2].SetRestricted(restricted: false);
				schoolsOrderedForUnrestrict.RemoveAt(index2);
			}
		}
	}

	public void PeriodUpdate()
	{
		if (freeSpawnPositionIndexes.Count > 0)
		{
			SpawnFishSchool(startOfGame: false);
		}
	}

	private void CheckFishSchoolsForRecovery()
	{
		for (int i = 0; i < fishSchools.Count; i++)
		{
			FishSchool fishSchool = fishSchools[i];
			if (!fishSchool.HasFish && !fishSchool.IsReplenishBlocked)
			{
				fishSchool.StartReplenishBlock();
			}
		}
	}

	private void RemoveFishSchoolsOrderedForRemoval()
	{
		for (int i = 0; i < schoolsForRemoval.Count; i++)
		{
			FishSchool fishSchool = schoolsForRemoval[i];
			freeSpawnPositionIndexes.Add(fishSchool.spawnPosIndex);
			reservedSpawnPositionIndexes.Remove(fishSchool.spawnPosIndex);
			UnityEngine.Object.Destroy(fishSchool.gameObject, 0f);
		}
		schoolsForRemoval.Clear();
	}
}
