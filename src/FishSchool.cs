/*
 * Tracks one fish school's stock of food packages, its regrowth each age and the work time
 * followers reserve against it, and keeps the fish and seagull objects in step with how full it
 * is. Followers reserve packages with ReserveWorkTime, spend them with CatchFish or DestroyFish,
 * and hand back unused time with ReturnReservedTime. AgeUpdate regrows stock only while nothing is
 * reserved, scaled by a multiplier that use lowers, feeding raises and each unblocked age eases
 * back toward 1. A replenish block, counted down in ages, halts regrowth after a school is emptied
 * or destroyed.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Smooth.Collections;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class FishSchool : MonoBehaviour, ITarget, IClaimable
{
	[SerializeField]
	private GameObject[] fishVisualObjects;

	[SerializeField]
	private List<GameObject> seagullsVisualObjects = new List<GameObject>();

	[ProtoMember(1)]
	private int _currentFoodPackages;

	[ProtoMember(7)]
	public int reservedWorkTime { get; private set; }

	[ProtoMember(8)]
	public bool restricted { get; private set; }

	[NonSerialized]
	[ProtoMember(2)]
	public int spawnPosIndex;

	/// <summary>
	/// Name, local position and local rotation are saved and restored through these properties,
	/// which read and write the GameObject directly.
	/// </summary>
	[ProtoMember(9)]
	private string objectName
	{
		get
		{
			return base.gameObject.name;
		}
		set
		{
			base.gameObject.name = value;
		}
	}

	[ProtoMember(10)]
	private Vector3 objectPosition
	{
		get
		{
			return base.transform.localPosition;
		}
		set
		{
			base.transform.localPosition = value;
		}
	}

	[ProtoMember(11)]
	private Quaternion objectRotation
	{
		get
		{
			return base.transform.localRotation;
		}
		set
		{
			base.transform.localRotation = value;
		}
	}

	[ProtoMember(3)]
	private Tile tile;

	[ProtoMember(4)]
	private int blockForAges;

	[ProtoMember(5)]
	private float foodPackageAddBuffer;

	[ProtoMember(6)]
	private float replenishMultiplier;

	[ProtoMember(12)]
	public bool isClaimed { get; set; }

	/// <summary>
	/// This is the number of packages not yet promised to a follower. Example: 10 packages with 4
	/// reserved leave 6, so ReserveWorkTime(8) grants only 6.
	/// </summary>
	public int availableWorkTime => currentFoodPackages - reservedWorkTime;

	public static FishSchool Create(SerializationContext context)
	{
		SaveDataContext saveDataContext = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<FishSchool>(saveDataContext.map.fishSchoolPrefab, saveDataContext.map.fishFolder);
	}

	public void Init(int foodPackages, Tile closeToSeaTile)
	{
		FishValues fishValues = IslandFishManager.values;
		tile = closeToSeaTile;
		foodPackageAddBuffer = 0f;
		currentFoodPackages = foodPackages;
		blockForAges = 0;
		restricted = false;
		replenishMultiplier = 1f;
		seagullsVisualObjects.Shuffle();
		UpdateVisualsToFoodAmount();
	}

	public int currentFoodPackages
	{
		get
		{
			return _currentFoodPackages;
		}
		set
		{
			// Every write is capped at maxFoodPackages and refreshes the visuals.
			_currentFoodPackages = Mathf.Min(value, IslandFishManager.values.maxFoodPackages);
			UpdateVisualsToFoodAmount();
		}
	}

	public void AgeUpdate()
	{
		UpdateReplenishFish();
	}

	private void UpdateReplenishFish()
	{
		// Regrowth, multiplier recovery and the block countdown all pause while any work time is
		// reserved.
		if (reservedWorkTime > 0)
		{
			return;
		}
		AttemptRecoverReplenishMultiplier();
		if (IsReplenishBlocked)
		{
			blockForAges--;
			// When the block has just run out, exactly one package is added so the school has fish
			// again.
			if (!IsReplenishBlocked)
			{
				AddFoodPackages(byAgeAmount: false, 1);
			}
		}
		else if (currentFoodPackages < IslandFishManager.values.maxFoodPackages)
		{
			AddFoodPackages(byAgeAmount: true);
		}
	}

	private void AddFoodPackages(bool byAgeAmount, int customAmount = 0)
	{
		if (byAgeAmount)
		{
			// Fractional growth builds up in the buffer, and only whole packages move into the
			// stock. With an increase of 1 and a multiplier of 1, the first age leaves the buffer
			// at exactly 1, which fails the strict check; the next age brings it to 2, adding two
			// packages and leaving 0.
			foodPackageAddBuffer += IslandFishManager.values.foodPackageIncreasePerAge * replenishMultiplier;
			if (foodPackageAddBuffer > 1f)
			{
				int wholePackages = Mathf.FloorToInt(foodPackageAddBuffer);
				foodPackageAddBuffer %= 1f;
				currentFoodPackages = Mathf.Min(currentFoodPackages + wholePackages, IslandFishManager.values.maxFoodPackages);
			}
		}
		else if (customAmount != 0)
		{
			currentFoodPackages = Mathf.Min(currentFoodPackages + customAmount, IslandFishManager.values.maxFoodPackages);
		}
	}

	public void UpdateVisualsToFoodAmount()
	{
		// Shows a share of the objects matching how full the school is, with at least one while
		// any food remains. Example: with a max of 30 and ten objects, 3 packages show 1 object,
		// and 1 package (10 × 0.033 truncates to 0) still shows 1.
		float fullness = (float)currentFoodPackages / (float)IslandFishManager.values.maxFoodPackages;
		int minVisible = ((fullness > 0f) ? 1 : 0);
		int visibleCount = Mathf.Max((int)((float)fishVisualObjects.Length * fullness), minVisible);
		for (int i = 0; i < fishVisualObjects.Length; i++)
		{
			fishVisualObjects[i].SetActive(i < visibleCount);
		}
		minVisible = ((fullness > 0f) ? 1 : 0);
		visibleCount = Mathf.Max((int)((float)seagullsVisualObjects.Count * fullness), minVisible);
		for (int j = 0; j < seagullsVisualObjects.Count; j++)
		{
			seagullsVisualObjects[j].SetActive(j < visibleCount);
		}
	}

	public float CatchFish(Follower fishingFollower)
	{
		FishValues values = IslandFishManager.values;
		float foodPerUpdateByFollowerSkill = Skynet.Actions.FishAtSea.GetFoodPerUpdateByFollowerSkill(fishingFollower);
		// Takes at most one package; the food returned is that count times the follower's
		// per-package yield, so an empty school yields 0.
		int packages = AttemptGetFoodPackages(1);
		currentFoodPackages -= packages;
		reservedWorkTime -= packages;
		return (float)packages * foodPerUpdateByFollowerSkill;
	}

	public void DestroyFish(int amount)
	{
		// Takes up to amount packages, limited by the current stock, and starts the
		// destruction-length block.
		int packages = AttemptGetFoodPackages(amount);
		StartReplenishBlock(byOverfishing: false);
		currentFoodPackages -= packages;
		reservedWorkTime -= packages;
	}

	public void FeedFish()
	{
		ChangeReplenishMultiplier(IslandFishManager.values.foodReplenishFeedingMultiplierAdd);
	}

	/// <summary>
	/// Updates needed to destroy the unreserved stock, rounded up: 10 available at 3 per update
	/// needs 4.
	/// </summary>
	public int GetUpdateCountToFullyDestroy => Mathf.CeilToInt((float)availableWorkTime / (float)IslandFishManager.values.packagesDestroyedPerUpdate);

	public int GetUpdateCountToMaxReplenish => Mathf.FloorToInt((IslandFishManager.values.foodReplenishMultiplierClamp.max - replenishMultiplier) / IslandFishManager.values.foodReplenishFeedingMultiplierAdd);

	private int AttemptGetFoodPackages(int amount)
	{
		return Mathf.Min(currentFoodPackages, amount);
	}

	public int ReserveWorkTime(int requestedTime)
	{
		int reserved = Mathf.Min(availableWorkTime, requestedTime);
		reservedWorkTime += reserved;
		return reserved;
	}

	public void RegisterUse()
	{
		ChangeReplenishMultiplier(IslandFishManager.values.foodReplenishUseMultiplierAdd);
	}

	private void AttemptRecoverReplenishMultiplier()
	{
		if (!IsReplenishBlocked && replenishMultiplier != 1f)
		{
			replenishMultiplier = Mathf.MoveTowards(replenishMultiplier, 1f, IslandFishManager.values.foodReplenishRecoveringMultiplierAdd);
		}
	}

	private void ChangeReplenishMultiplier(float change)
	{
		replenishMultiplier = Mathf.Clamp(replenishMultiplier + change, IslandFishManager.values.foodReplenishMultiplierClamp.min, IslandFishManager.values.foodReplenishMultiplierClamp.max);
	}

	public void ReturnReservedTime(int time)
	{
		int remaining = Mathf.Max(reservedWorkTime - time, 0);
		reservedWorkTime = remaining;
	}

	public void StartReplenishBlock(bool byOverfishing = true)
	{
		blockForAges = ((!byOverfishing) ? IslandFishManager.values.foodReplenishBlockAfterDestruction : IslandFishManager.values.foodReplenishBlockAfterOverfishing);
	}

	public void SetRestricted(bool restricted = true)
	{
		this.restricted = restricted;
		// Deactivating the GameObject hides a restricted school, and CanBeFishedFrom reports false
		// while it is restricted.
		base.gameObject.SetActive(!restricted);
	}

	public int GetFishPackages => currentFoodPackages;

	public bool HasFish => currentFoodPackages > 0;

	public bool IsReplenishBlocked => blockForAges > 0;

	public bool CanBeFishedFrom => HasFish && !restricted;

	public bool ReplenishAtMaximum => replenishMultiplier == IslandFishManager.values.foodReplenishMultiplierClamp.max;

	public Tile centerTile => tile;

	public override string ToString()
	{
		return "Fish School (x " + centerTile.x + "  y" + centerTile.y + ")";
	}
}
