/*
 * The monument in the scene, driven by CityMonument. Init hides it, and Erect moves it to the tile
 * and shows tier 0. SetTier leaves only that tier's model active. AddNextTierCosts reads
 * CurrentTier, so the cost asked for is always that of the tier after the one shown.
 */
using System;
using UnityEngine;

/// <summary>
/// The monument standing in the world: one model per tier, and what it costs to build each tier.
/// Selecting it opens the monument page of the select popup.
/// </summary>
public class MonumentObject : SelectableObject
{
	[Serializable]
	struct Tier
	{
		public GameObject model;
		public int gemsCost;
		public int goldCost;
		public int obsidianCost;
	}

	[Tooltip("Tier 0 is the erected monument, the last tier the fully built one")]
	[SerializeField]
	private Tier[] tiers = { new Tier(), new Tier { gemsCost = 20 }, new Tier { gemsCost = 20, goldCost = 20 } };

	public CityMonument CityMonument { get; private set; }

	public int CurrentTier { get; private set; }

	/// <summary>
	/// With three tiers, the monument counts as fully built once CurrentTier is 2.
	/// </summary>
	public bool IsFullyBuilt => CityMonument.IsErected && CurrentTier == tiers.Length - 1;

	public void Init(CityMonument cityMonument)
	{
		CityMonument = cityMonument;
		CurrentTier = 0;
		gameObject.SetActive(false);
	}

	public void Erect(Tile tile)
	{
		transform.position = tile.point;
		gameObject.SetActive(true);
		SetTier(0);
	}

	public void SetTier(int tier)
	{
		CurrentTier = tier;
		for (int i = 0; i < tiers.Length; i++)
		{
			// Tiers without a model are skipped. A tier number outside the array hides every
			// model.
			if (tiers[i].model)
				tiers[i].model.SetActive(i == tier);
		}
	}

	public void AddNextTierCosts(BuildingProject project)
	{
		Tier next = tiers[CurrentTier + 1];
		// Zero costs are left out, so the project lists only the resources the tier actually
		// needs.
		if (next.gemsCost > 0)
			project.AddResourceCost(Resource.Gems, next.gemsCost);
		if (next.goldCost > 0)
			project.AddResourceCost(Resource.Gold, next.goldCost);
		if (next.obsidianCost > 0)
			project.AddResourceCost(Resource.Obsidian, next.obsidianCost);
	}

	public override void Select()
	{
		base.Select();
		SelectPopup.instance.Open(this, SelectPopup.Mode.Monument);
	}
}
