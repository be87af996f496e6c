/*
 * Spawns and names cities, and restores their unsaved references after a load. CreateCity picks a
 * symbol from a shuffled permutation of symbol indices and spawns the city prefab. It then marks
 * tiles around the center and the hut centers as obstructed, initializes the city, names it, sets
 * its start wealth, links relations with the other cities and posts a bulletin. Naming draws
 * localization keys for area names and records the choices in two serialized collections, so later
 * cities avoid repeats. Init must run for a new game before CreateCity, because it fills cityIDs
 * and the key lists. After a load, OnDeserialized refetches the area keys, which are not saved.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using SmartLocalization;
using Smooth.Collections;
using Smooth.Pools;

[System.Serializable]
public class CitySymbol
{
	public string symbolName;
	public Color colorA;
	public Color colorB;
	public Sprite sprite;
	public Material symbolBorderMaterial;
}

[ProtoContract(AsReferenceDefault = true)]
public class CityCreator : MonoBehaviour
{
	public const string TAG = "CityCreator";
	/// <summary>
	/// Cached singleton, found lazily through the tag lookup in GetInstance and cleared in
	/// OnDestroy.
	/// </summary>
	static CityCreator instance;

	public FeedbackControls feedbackControls;
	[SerializeField]
	private GameObject cityPrefab;
	[SerializeField]
	private CitySymbol[] citySymbolSprites;
	[SerializeField]
	private AdvisorManager advisorManager;
	[Header("Naming")]
	[SerializeField]
	private string citySymbolNameKey;
	[SerializeField]
	private string cityAreaNameKey;
	[SerializeField]
	private string cityAreaDefaultKey;
	[Tooltip("Words that the city can be named after")]
	[SerializeField]
	private Word[] cityNameableWords;
	[Tooltip("Tile Types that the city can be named after")]
	[SerializeField]
	private Tile.Type[] cityNameableTileTypes;
	[Tooltip("Tile Flags that the city can be named after")]
	[SerializeField]
	private Tile.Flag[] cityNameableTileFlags;

	/// <summary>
	/// Maps a city symbol name key to the area name keys already given to cities with that symbol.
	/// </summary>
	[ProtoMember(1)]
	ProtoWrap.Dictionary<string, List<string>> UsedCityNames;

	LanguageManager languageManager;
	/// <summary>
	/// Not serialized, so Init and OnDeserialized both refill it from the language manager.
	/// </summary>
	List<string> allCityAreaNameKeys = Memory.New<List<string>>();

	/// <summary>
	/// Index into cityIDs, advanced before each use, so the first city reads cityIDs[1] and the
	/// index wraps to 0 after Length - 1.
	/// </summary>
	[ProtoMember(2)]
	private int currentCityId = 0;
	/// <summary>
	/// Random permutation of 0..citySymbolSprites.Length-1, so consecutive cities get different
	/// symbols until the permutation wraps.
	/// </summary>
	[ProtoMember(3, IsPacked = true)]
	private int[] cityIDs;
	/// <summary>
	/// Area name keys taken by any city, whatever its symbol, so the same area name is not picked
	/// twice while alternatives exist.
	/// </summary>
	[ProtoMember(4)]
	List<string> usedCityAreaNameKeys;

	public static CityCreator GetInstance()
	{
		if (!instance)
		{
			instance = Tag.GetComponent<CityCreator>(TAG);
		}
		return instance;
	}

	void Awake()
	{
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		instance = null;
	}


	public void Init()
	{
		languageManager = LanguageManager.Instance;

		currentCityId = 0;

		UsedCityNames = new ProtoWrap.Dictionary<string, List<string>>();

		// Every key in the area name category becomes a naming candidate, and GetAreaNameKey
		// filters them by substring.
		allCityAreaNameKeys = languageManager.GetKeysWithinCategory(cityAreaNameKey);
		usedCityAreaNameKeys = Memory.New<List<string>>();

		ShuffleIDs();
	}

	[ProtoAfterDeserialization]
	void OnDeserialized()
	{
		if (UsedCityNames == null)
		{
			UsedCityNames = new ProtoWrap.Dictionary<string, List<string>>();
		}

		languageManager = LanguageManager.Instance;
		allCityAreaNameKeys = languageManager.GetKeysWithinCategory(cityAreaNameKey);
	}


	public City CreateCity(Transform p_parent, Map p_map, Island island, Tile p_centerTile, List<Tile> p_cityTiles, TileDomain p_domain, bool addHistoryEvent = true)
	{
		// With 4 symbols and currentCityId 3, the id becomes 4 % 4 = 0, so the fifth city reuses
		// the symbol of cityIDs[0].
		currentCityId = (++currentCityId) % citySymbolSprites.Length;

		MapValues mapValues = Values.map;
		int citySymbolId = cityIDs[currentCityId];
		CitySymbol citySymbol = citySymbolSprites[citySymbolId];

		City city = PrefabHelper.Spawn<City>(cityPrefab, p_parent);

		// Obstructs a filled circle of radius 3 around the center and radius 2 around each hut
		// center.
		city.obstructions.AddObstructionAroundTile(p_centerTile, 3, island);
		foreach (Tile hutCenterTile in p_domain.GetHutCenterTiles())
		{	// Add obstruction for hut centers
			city.obstructions.AddObstructionAroundTile(hutCenterTile, 2, island);
		}

		// tiles will be given to followers when they are spawned near the domainTiles
		city.worldFeedbackObjectDomain = p_map.GetWorldFeedbackObjectDomain(p_centerTile, p_domain);
		city.followerDomain = p_domain;

		city.Initialize(citySymbolId, p_centerTile, p_cityTiles, p_map, island, p_map.cmdManager, feedbackControls, citySymbol.sprite, advisorManager, citySymbol.symbolBorderMaterial);
		city.cProps.doctrine.GiveBlankDoctrine();
		
		city.name = "City " + currentCityId;
		// Runs after Initialize because the name key is built from city.cityID and the area search
		// uses the city's surroundings.
		GenerateCityName(city);

		SetCityStartValues(city);

		if (addHistoryEvent)
		{
			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCity(HistoryEvents.EventType.CityBuilt, city));
		}

		// The new city first lists the existing cities, then every city in Map.current.cities gets
		// a relation entry for the new one.
		city.cityRelations.AddAllExistingCitiesToRelationsList();
		AddNewCityToRelationships(city);

		BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.City,
			KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYCREATED_TITLE")),
			KeyString.FromParams(KeyString.Text(city.CityName), KeyString.Key(city.HasHarbor ? "BULLETIN_MSG_CITYCREATED_HARBOURTEXT" : "BULLETIN_MSG_CITYCREATED_TEXT")),
			city.citySymbolSprite, BulletinBoard.instance.citySymbolSpriteSize, city.SelectAndSnapTo, GlobalSFXStore.StoreUI.notificationPositive));

		return city;
	}

	public void SetCityStartValues(City city)
	{
		city.cProps.storage.wealth = Values.storage.wealthStart;
	}

	void AddNewCityToRelationships(City city)
	{
		for (int i = 0; i < Map.current.cities.Count; i++)
		{
			Map.current.cities[i].cityRelations.AddNewCityRelationToRelationsList(city);
		}
	}

	void SetTilesToTerraformed(List<Tile> tiles)
	{
		for (int i = 0; i < tiles.Count; i++)
		{
			tiles[i].terraformed = true;
		}
	}

	/// <summary>
	/// Initialize all variables on city that are not serializable and would otherwise be null. Also sets serializable data that might have not been serialized to good values.
	/// </summary>
	public void OnDeserialized(City city, Map map)
	{
		// city.cityID is used directly as an index into citySymbolSprites, so it has to be a valid
		// symbol index.
		CitySymbol citySymbol = citySymbolSprites[city.cityID];
		city.OnDeserialized(map, map.cmdManager, feedbackControls, citySymbol.sprite, advisorManager, citySymbol.symbolBorderMaterial);
	}

	void ShuffleIDs()
	{
		// Fills the array with 0..Length-1 in order, then shuffles it in place.
		cityIDs = Memory.NewArray<int>(citySymbolSprites.Length);
		for (int i = 0; i < cityIDs.Length; i++)
		{
			cityIDs[i] = i;
		}
		cityIDs.Shuffle();
	}

	public void GenerateCityName(City city)
	{
		// City id 0 gives the key prefix followed by "1", because the symbol name keys are
		// numbered from 1.
		string cityNameKey = citySymbolNameKey + (city.cityID + 1); // City symbol name

		string cityAreaNameKey = GetAreaNameKey(city, cityNameKey);

		city.SetCityName(cityNameKey, cityAreaNameKey);
	}

	/// <summary>
	/// Collects area keys whose text contains the upper-case name of a nearby Word (temp) or Tile
	/// type or flag (roughResult). It drops keys already used, then picks one uniformly from both
	/// lists together. With useUsed true, only the per-symbol filter applies.
	/// </summary>
	public string GetAreaNameKey(City city, string cityNameKey, bool useUsed = false)
	{
		List<string> temp = ListPool<string>.Instance.Borrow();
		List<string> roughResult = ListPool<string>.Instance.Borrow();
		List<string> refinedSearch = ListPool<string>.Instance.Borrow();

		string result = string.Empty;
		bool skipAdding = false;

		// Runs up to the longest of the three nameable arrays, and each branch checks its own
		// array length before indexing.
		for (int nameChance = 0; nameChance < (cityNameableWords.Length > cityNameableTileTypes.Length ? (cityNameableWords.Length > cityNameableTileFlags.Length ? cityNameableWords.Length : cityNameableTileFlags.Length) : (cityNameableTileTypes.Length > cityNameableTileFlags.Length ? cityNameableTileTypes.Length : cityNameableTileFlags.Length)); nameChance++)
		{
			if (nameChance < cityNameableWords.Length && city.IsCloseTo(cityNameableWords[nameChance]))
			{
				// Important!!! Word type must be without underscores or spaces!
				refinedSearch = RefineSearch(cityNameableWords[nameChance].ToString().ToUpper(), allCityAreaNameKeys);
				for (int i = 0; i < refinedSearch.Count; i++)
				{
					temp.Add(refinedSearch[i]);
				}
			}

			if (nameChance < cityNameableTileTypes.Length && city.IsCloseTo(cityNameableTileTypes[nameChance]))
			{
				// Important!!! Word type must be without underscores or spaces!
				refinedSearch = RefineSearch(cityNameableTileTypes[nameChance].ToString().ToUpper(), allCityAreaNameKeys);
				for (int i = 0; i < refinedSearch.Count; i++)
				{
					roughResult.Add(refinedSearch[i]);
				}
			}

			if (nameChance < cityNameableTileFlags.Length && city.IsCloseTo(cityNameableTileFlags[nameChance]))
			{
				// Important!!! Word type must be without underscores or spaces!
				refinedSearch = RefineSearch(cityNameableTileFlags[nameChance].ToString().ToUpper(), allCityAreaNameKeys);
				for (int i = 0; i < refinedSearch.Count; i++)
				{
					roughResult.Add(refinedSearch[i]);
				}
			}
		}

		// Drops keys already given to this symbol. A key found in temp is removed there only, and
		// one occurrence is removed per entry.
		if (UsedCityNames.ContainsKey(cityNameKey))
		{
			List<string> list = UsedCityNames[cityNameKey];
			for (int i = 0; i < list.Count; i++)
			{
				string key = list[i];
				if (temp.Contains(key))
				{
					temp.Remove(key);
				}else if (roughResult.Contains(key))
				{
					roughResult.Remove(key);
				}
			}
		}

		// First pass also excludes keys any city has used. If nothing survives, the recursive call
		// with useUsed true chooses and records the result, and skipAdding stops this call from
		// recording it again.
		if (!useUsed)
		{
			if (temp.Count != 0)
			{
				for (int i = temp.Count - 1; i >= 0; i--)
				{
					if (usedCityAreaNameKeys.Contains(temp[i]))
					{
						temp.RemoveAt(i);
					}
				}
			}

			if (roughResult.Count != 0)
			{
				for (int i = roughResult.Count - 1; i >= 0; i--)
				{
					if (usedCityAreaNameKeys.Contains(roughResult[i]))
					{
						roughResult.RemoveAt(i);
					}
				}
			}

			if (temp.Count == 0 && roughResult.Count == 0)
			{
				result = GetAreaNameKey(city, cityNameKey, true);
				skipAdding = true;
			}
		}

		// After a recursive call both lists are empty, so used is false and the result is not
		// added a second time below.
		bool used = temp.Count > 0 || roughResult.Count > 0;

		if (!skipAdding)
		{
			if (!used)
			{
				// Fallback: a random default area key, which is not recorded, so default names may
				// repeat.
				refinedSearch = RefineSearch(cityAreaDefaultKey, allCityAreaNameKeys);
				for (int i = 0; i < refinedSearch.Count; i++)
				{
					temp.Add(refinedSearch[i]);
				}
				result = temp[Random.Range(0, temp.Count)];
			}
			else
			{
				// With 2 word matches and 3 tile matches, pick is drawn from 0..4, and pick 3
				// gives roughResult[3 - 2] = roughResult[1].
				int pick = Random.Range(0, temp.Count + roughResult.Count);
				if (pick < temp.Count)
				{
					result = temp[pick];
				}
				else
				{
					result = roughResult[pick - temp.Count];
				}
			}

			// Creates the per-symbol list so the Add below has a list to write into.
			if (!UsedCityNames.ContainsKey(cityNameKey))
			{
				List<string> newList = Memory.New<List<string>>();
				UsedCityNames.Add(cityNameKey, newList);
			}
		}

		if (used)
		{
			usedCityAreaNameKeys.Add(result);
			UsedCityNames[cityNameKey].Add(result);
		}

		ListPool<string>.Instance.Release(temp);
		ListPool<string>.Instance.Release(roughResult);
		ListPool<string>.Instance.Release(refinedSearch);

		return result;
	}

	/// <summary>
	/// Case-sensitive substring match that returns a new list and leaves searchList unchanged.
	/// </summary>
	List<string> RefineSearch(string searchTerm, List<string> searchList)
	{
		List<string> result = Memory.New<List<string>>();
		for (int i = 0; i < searchList.Count; i++)
		{
			if (searchList[i].Contains(searchTerm))
			{
				result.Add(searchList[i]);
			}
		}
		return result;
	}
}
