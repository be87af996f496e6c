/*
 * The rules and saved state of a city's monument. Its MonumentObject shows the model and lists the
 * costs. Initialize is used for a new monument, while OnDeserialized rebuilds the model from the
 * saved erected flag and tier. AgeUpdate counts ages towards BuildIsPossible. ChooseTiles fixes
 * the site once, after which Erect, StartBuildingProject and AdvanceMonumentTier move the tier
 * forward. The tier is kept both here and in MonumentObject.CurrentTier, and the next tier's costs
 * are read from the latter.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// A city's monument: once the city is old and rich enough, followers choose its tiles, erect it and raise it
/// tier by tier with gems, gold and obsidian. Each step lifts the city's esteem; a fully built monument makes its
/// followers happier every age.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class CityMonument : MonoBehaviour, ITarget, IClaimable
{
	/// <summary>
	/// Starts as an empty lambda, so invoking it never meets null. Listeners join with +=, whereas
	/// a plain assignment would drop every earlier listener.
	/// </summary>
	public static Action<CityMonument> OnAnyMonumentCreated = a => { };

	[SerializeField]
	private MonumentObject monumentObject;

	[Tooltip("Radius of the area the monument takes up")]
	[SerializeField]
	private int radius = 2;

	[ProtoMember(1)]
	public Tile centerTile { get; private set; }

	/// <summary>
	/// The tiles are stored as references, so a Tile already written elsewhere in the same save
	/// comes back as one shared object rather than as a copy.
	/// </summary>
	[ProtoMember(2, AsReference = true)]
	private List<Tile> tiles = Memory.New<List<Tile>>();

	[ProtoMember(3)]
	public bool isClaimed { get; set; }

	[ProtoMember(4)]
	public bool IsErected { get; private set; }

	[ProtoMember(5)]
	private int tier;

	[ProtoMember(6)]
	public BuildingProject buildingProject;

	[ProtoMember(7)]
	private int agesPassed;

	public City city { get; private set; }

	public MonumentObject MonumentObject => monumentObject;

	public bool IsInitialized { get; private set; }

	public bool AreTilesSet => centerTile != null;

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so an erected monument always passes. Otherwise both tests
	/// must hold: with 3 ages required, 3 passed, 2 abundant resources required and 2 present, the
	/// result is true.
	/// </summary>
	public bool BuildIsPossible =>
		IsErected || agesPassed >= Values.map.agesRequiredForMonument && AbundantResourceCount() >= Values.map.abundantResourcesRequiredForMonument;

	/// <summary>
	/// AbundantResourceCount checks each of these six resources, so the count is between 0 and 6.
	/// </summary>
	static readonly Resource[] resources = { Resource.Food, Resource.Metal, Resource.Gems, Resource.Gold, Resource.Obsidian, Resource.Wealth };

	public void Initialize()
	{
		city = GetComponent<City>();
		monumentObject.Init(this);
		IsInitialized = true;
	}

	public void OnDeserialized()
	{
		city = GetComponent<City>();
		monumentObject.Init(this);
		// Erect sets the model to tier 0, so SetTier must follow it to restore the saved tier.
		if (IsErected)
		{
			monumentObject.Erect(centerTile);
			monumentObject.SetTier(tier);
		}
		IsInitialized = true;
	}

	public void AgeUpdate()
	{
		agesPassed++;
	}

	int AbundantResourceCount()
	{
		int count = 0;
		foreach (Resource resource in resources)
		{
			if (city.cProps.storage.IsResourceAboveAbundant(resource))
				count++;
		}
		return count;
	}

	public void ChooseTiles()
	{
		if (AreTilesSet)
			return;

		Tile center;
		// Fills tiles and sets center. When no site is found, the list is cleared so no partial
		// circle stays behind; AreTilesSet then stays false, and a later call tries again.
		city.FindBestBuildableTileCircle(out center, tiles, radius);
		if (center == null)
		{
			tiles.Clear();
			return;
		}

		centerTile = center;
		city.obstructions.AddObstructionTiles(tiles);
	}

	/// <summary>
	/// A project for the next tier of the monument.
	/// </summary>
	public void StartBuildingProject()
	{
		// Replaces any earlier project. The costs come from the tier after
		// MonumentObject.CurrentTier: just after Erect (tier 0), the project gets tier 1's gems
		// cost.
		buildingProject = new MonumentProject(this);
		monumentObject.AddNextTierCosts(buildingProject);
	}

	public void Erect()
	{
		IsErected = true;
		tier = 0;
		monumentObject.Erect(centerTile);
		city.needs.ActionDoneForAll(Need.Esteem, Values.map.erectedEsteemModifier);
		// Raised only on a fresh erection; loading an erected monument through OnDeserialized does
		// not raise it.
		OnAnyMonumentCreated(this);
	}

	public void AdvanceMonumentTier(bool silent)
	{
		tier++;
		monumentObject.SetTier(tier);

		if (!silent)
		{
			var mapValues = Values.map;
			// Tier 1 uses its own esteem modifier, and every higher tier uses the tier 2 modifier.
			// A silent advance moves the model without any esteem change.
			city.needs.ActionDoneForAll(Need.Esteem, tier == 1 ? mapValues.tier1EsteemModifier : mapValues.tier2EsteemModifier);
		}
	}

	public void AddHappinessFromMonument()
	{
		// Every follower of the city gets the same amount, read once before the loop.
		float happiness = Values.map.happinessCompleteMonument;
		foreach (Follower follower in city.followers)
		{
			follower.AddHappiness(happiness);
		}
	}
}
