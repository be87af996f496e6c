/*
 * Keeps a city's shared stocks as saved fields and caps each stock at a per-follower limit times
 * the city's current follower count. GiveResource and AddFood add and clamp. TakeResource and
 * RemoveFood remove at most what is stored and return the amount removed. Prosperity and
 * production each average two stocks and clamp the result to their own cap. Awake must have found
 * the City before any member that counts followers runs.
 */
using System;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The city's common store of food, metal, gems, gold, obsidian and wealth. The StorageValues limits are per
/// follower, so the city holds as much as its followers together may have.
/// </summary>
[ProtoContract]
public class CityStorage : MonoBehaviour
{
	/// <summary>
	/// These numbers are the field tags in saved data, so renumbering a field breaks loading saves
	/// already written.
	/// </summary>
	[ProtoMember(1)]
	public float wealth;

	[ProtoMember(2)]
	public int totalMetal;

	[ProtoMember(3)]
	public int totalGems;

	[ProtoMember(4)]
	public int totalGold;

	[ProtoMember(5)]
	public int totalObsidian;

	[ProtoMember(6)]
	public float food;

	/// <summary>
	/// Both events start with an empty handler, so they can be raised without a null check.
	/// </summary>
	public event Action<float> OnFoodGained = amount => { };
	public event Action<float> OnMiningMaterialAmountChanged = amount => { };

	City city;

	void Awake()
	{
		city = GetComponent<City>();
	}

	/// <summary>
	/// This reads the follower list live, so every cap falls when followers leave; stocks are only
	/// cut down to a lower cap on their next addition.
	/// </summary>
	int FollowerCount => city.followers.Count;

	public float prosperityMax => (Values.storage.foodMax + Values.storage.gemsMax) / 2 * FollowerCount;

	/// <summary>
	/// The cast comes before the division, so metalMax 3 and wealthMax 4 give 3.5 per follower
	/// rather than 3.
	/// </summary>
	public float productionMax => (float)(Values.storage.metalMax + Values.storage.wealthMax) / 2 * FollowerCount;

	public void AddFood(int amount)
	{
		// The food cap is a flat city limit, not per follower; the event reports the amount
		// offered even when the cap dropped part of it.
		food = Mathf.Min(food + amount, Values.storage.maxStoredFoodInCity);
		OnFoodGained(amount);
	}

	/// <summary>
	/// Takes up to the amount from the store and returns what was taken.
	/// </summary>
	public float RemoveFood(float amount)
	{
		// A negative request clamps to 0, so this never adds food.
		float taken = Mathf.Clamp(amount, 0f, food);
		food -= taken;
		return taken;
	}

	public void GainedMiningMaterial(float amount)
	{
		OnMiningMaterialAmountChanged(amount);
	}

	public void GiveResource(int amount, Resource resource)
	{
		var values = Values.storage;
		switch (resource)
		{
			case Resource.Food:
				AddFood(amount);
				break;
			case Resource.Metal:
				// Adding to a stock that is already above a lowered cap pulls it down to that cap.
				totalMetal = Mathf.Min(totalMetal + amount, values.metalMax * FollowerCount);
				break;
			case Resource.Gems:
				totalGems = Mathf.Min(totalGems + amount, values.gemsMax * FollowerCount);
				break;
			case Resource.Gold:
				totalGold = Mathf.Min(totalGold + amount, values.goldMax * FollowerCount);
				break;
			case Resource.Obsidian:
				totalObsidian = Mathf.Min(totalObsidian + amount, values.obsidianMax * FollowerCount);
				break;
			case Resource.Wealth:
				wealth = Mathf.Min(wealth + amount, values.wealthMax * FollowerCount);
				break;
		}
	}

	/// <summary>
	/// Takes up to the amount from the store and returns what was taken.
	/// </summary>
	public int TakeResource(int amount, Resource resource)
	{
		// GetAmount truncates food and wealth, so with 2.7 food and a request of 5, 2 is taken and
		// 0.7 stays.
		int taken = Mathf.Clamp(amount, 0, GetAmount(resource));
		switch (resource)
		{
			case Resource.Food:
				food -= taken;
				break;
			case Resource.Metal:
				totalMetal -= taken;
				break;
			case Resource.Gems:
				totalGems -= taken;
				break;
			case Resource.Gold:
				totalGold -= taken;
				break;
			case Resource.Obsidian:
				totalObsidian -= taken;
				break;
			case Resource.Wealth:
				wealth -= taken;
				break;
		}
		return taken;
	}

	int GetAmount(Resource resource)
	{
		switch (resource)
		{
			case Resource.Food: return (int)food;
			case Resource.Metal: return totalMetal;
			case Resource.Gems: return totalGems;
			case Resource.Gold: return totalGold;
			case Resource.Obsidian: return totalObsidian;
			case Resource.Wealth: return GetWealth();
			default: return 0;
		}
	}

	int GetMax(Resource resource)
	{
		var values = Values.storage;
		switch (resource)
		{
			// The cap is truncated after multiplying, so foodMax 2.5 with 3 followers gives 7.
			case Resource.Food: return (int)(values.foodMax * FollowerCount);
			case Resource.Metal: return values.metalMax * FollowerCount;
			case Resource.Gems: return values.gemsMax * FollowerCount;
			case Resource.Gold: return values.goldMax * FollowerCount;
			case Resource.Obsidian: return values.obsidianMax * FollowerCount;
			case Resource.Wealth: return values.wealthMax * FollowerCount;
			default: return 0;
		}
	}

	public bool IsResourceAboveSatisfied(Resource resource)
	{
		// The amount must be strictly greater: with a cap of 20 and satisfiedPercentage 0.5, 11
		// passes and 10 does not.
		return GetAmount(resource) > GetMax(resource) * Values.storage.satisfiedPercentage;
	}

	public bool IsResourceAboveAbundant(Resource resource)
	{
		return GetAmount(resource) > GetMax(resource) * Values.storage.abundancePercentage;
	}

	public int GetWealth()
	{
		return (int)wealth;
	}

	/// <summary>
	/// The food in the store and in the followers' own stores.
	/// </summary>
	public float GetTotalFood()
	{
		float total = food;
		foreach (Follower follower in city.followers)
		{
			total += follower.food;
		}
		return total;
	}

	public float GetMetalsPerFollower()
	{
		// With no followers this returns 0 instead of dividing by zero.
		return FollowerCount > 0 ? (float)totalMetal / FollowerCount : 0f;
	}

	public int GetTotalGems()
	{
		return totalGems;
	}

	public int GetTotalGold()
	{
		return totalGold;
	}

	public int GetTotalObsidian()
	{
		return totalObsidian;
	}

	public float GetProsperity()
	{
		// This uses the total food, including the followers' own stores, not only the city's
		// store.
		return Mathf.Clamp((GetTotalFood() + totalGems) / 2, 0, prosperityMax);
	}

	public float GetProduction()
	{
		return Mathf.Clamp((totalMetal + wealth) / 2, 0, productionMax);
	}
}
