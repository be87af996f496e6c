/*
 * Holds the world's live game objects (cities, followers, farms, ores and mines, berry bushes and
 * five kinds of animal habitats) in per-kind lists. It drives them through two clocks:
 * TimeUnitUpdate runs each time unit and AgeUpdate runs each age. Initialize is a coroutine that
 * places the first city on the first island able to hold one, carves lodes and habitats on every
 * island, fills lodes with ores and plants berry clusters. Cities, farms and mines leave their
 * lists through queues (citiesToRemove, farmsToRemove, raidedFarms, minesToRemove) that later
 * ticks drain, and dead followers are taken from deadFollowers at the end of each time unit. After
 * protobuf loading, OnDeserialized rewires each restored object to this map in a fixed order and
 * rebuilds the tile-to-farm lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;
using Smooth.Collections;
using Smooth.Pools;
using UnityEngine.Events;
using Tutorial;
using Smooth.Dispose;
using Smooth.Algebraics;
using ProtoBuf;

[ProtoContract]
public class Map : GameTimeSystem, ITimeUnitUpdate, IAgeUpdate
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
	/// is destroyed.
	/// </summary>
	public static Map current { get; private set; }
	public Vector3 FirstCityPosition { get; private set; }
	/// <summary>
	/// Starts with an empty handler so Initialize can raise it without a null check; it is raised
	/// once the world is built, just before FirstCityPosition is set.
	/// </summary>
	public event Action OnWorldFinishedLoading = () => { };

	[HeaderAttribute("References")]
	public World world;
	public CommandmentManager cmdManager;
	[SerializeField] private FeedbackControls feedbackControls;

	[HeaderAttribute("Values")]
	public AnimalValues antelopeValues;
	public AnimalValues lionValues;
	public AnimalValues hyenaValues;
	public AnimalValues ostrichValues;
	public AnimalValues hippoValues;

	[HeaderAttribute("Prefabs")]
	public GameObject cityPrefab;
	public GameObject followerHutPrefab;
	public GameObject deathHutPrefab;
	public GameObject followerPrefab;
	public GameObject simpleFollowerPrefab;
	public GameObject orePrefab;
	public GameObject metalMeshPrefab;
	public GameObject gemMeshPrefab;
	public GameObject goldMeshPrefab;
	public GameObject obsidianMeshPrefab;
	public GameObject berryBushPrefab;
	public GameObject constructionSitePrefab;
	public GameObject antelopePrefab;
	public GameObject hyenaPrefab;
	public GameObject lionPrefab;
	public GameObject ostrichPrefab;
	public GameObject hippoPrefab;
	public GameObject fishSchoolPrefab;
	public GameObject faithWorldObjectPrefab;
	public GameObject productionWorldObjectPrefab;
	public GameObject prosperityWorldObjectPrefab;
	public List<GameObject> harbourBuildingSimplePrefabs;
	public List<GameObject> harbourBuildingDeckPrefabs;
	public List<GameObject> harbourBuildingWaterPrefabs;
	public GameObject farmHousePrefab;
	public GameObject abandonedFarmHousePrefab;
	public GameObject fireParticle;
	public GameObject smallCropPrefab;
	public GameObject mediumCropPrefab;
	public int mediumCropThreshold;
	public GameObject bigCropPrefab;
	public int bigCropThreshold;
	public int maxCropPerTile;
	public bool spawnIndividualWaterBuildings;

	[HeaderAttribute("Folders")]
	public Transform farmFolder;
	public Transform constructionSiteFolder;
	public Transform deathHutFolder;
	public Transform cityFolder;
	public Transform oreFolder;
	public Transform gemFolder;
	public Transform goldFolder;
	public Transform obsidianFolder;
	public Transform berryBushFolder;
	public Transform antelopeFolder;
	public Transform hyenaFolder;
	public Transform lionFolder;
	public Transform ostrichFolder;
	public Transform fishFolder;
	public Transform hippoFolder;

	[HeaderAttribute("Start Camera")]
	[SerializeField]	private CameraTransform cameraTransform;
	/// <summary>
	/// The ProtoMember fields marked NonSerialized are still saved by protobuf-net, which reads
	/// ProtoMember; NonSerialized only keeps them out of Unity's own serialization.
	/// </summary>
	[ProtoMember(11), NonSerialized] public int upcomingCities;

	[ProtoMember(5)]	private int oreUpdateTimer;
	[ProtoMember(13), NonSerialized]	public War war;
	[ProtoMember(14), NonSerialized]	public GlobalFaith globalFaith;

	[ProtoMember(15), NonSerialized]	public int citiesCreated;
	/// <summary>
	/// Count of cities currently in the razed state; TimeUnitUpdate raises and lowers it as cities
	/// raze and unraze, and GetUnrazedCityCount subtracts it from cities.Count.
	/// </summary>
	[ProtoMember(16)]	private int razedCities;

	[HeaderAttribute("Miscellaneous References")]
	[ProtoMember(19), SerializeField]	private CalendarProgressionSystem calendarProgression;
	[ProtoMember(20), SerializeField]	private ChallengeSystem	challengeSystem;
	[ProtoMember(21), SerializeField]	private HistoryManager	historyManager;
	[ProtoMember(22), SerializeField]	private Notifier cmdTabletNotifyer;
	[ProtoMember(23), SerializeField]	private Notifier wordTabletNotifyer;
	[ProtoMember(24), SerializeField]	private WordDiscovery	wordDiscovery;
	[ProtoMember(25), SerializeField]	private AdvisorManager	advisorManager;
	[ProtoMember(27), SerializeField]	private InformationPanel	informationPanel;
	[ProtoMember(28), SerializeField]	private CityCreator	cityCreator;
	[ProtoMember(33), SerializeField]	private SeasonManager seasonManager;
	[ProtoMember(40), SerializeField]	private GodCurrency	godCurrency;
	[ProtoMember(47), SerializeField]	private TutorialManager	tutorialManager;

	[System.NonSerialized]
	public List<Follower> followers = Memory.New<List<Follower>>();
	[System.NonSerialized]
	public List<Follower> deadFollowers = Memory.New<List<Follower>>();
	/// <summary>
	/// AsReference keeps object identity in protobuf-net, so a city referenced from several places
	/// is restored as a single instance.
	/// </summary>
	[ProtoMember(1, AsReference = true)]
	public List<City> cities = Memory.New<List<City>>();
	[ProtoMember(3, AsReference = true), NonSerialized]	public List<Farm> farms = Memory.New<List<Farm>>();
	/// <summary>
	/// Farms flagged during UpdateFarms; they are destroyed after the update loop ends and the list
	/// is then cleared.
	/// </summary>
	[ProtoMember(31)]	private List<Farm> farmsToRemove = Memory.New<List<Farm>>();
	/// <summary>
	/// Farms in their pillage phase; UpdateFarms advances each raizeTimer and fully destroys the
	/// farm once it reaches pillageTime.
	/// </summary>
	[ProtoMember(32)]	private List<Farm> raidedFarms = Memory.New<List<Farm>>();
	[ProtoMember(6, AsReference = true), NonSerialized]	public List<Ore> metalOres = Memory.New<List<Ore>>();
	[ProtoMember(17, AsReference = true), NonSerialized]	public List<Ore> gemOres = Memory.New<List<Ore>>();
	[ProtoMember(34, AsReference = true), NonSerialized]	public List<Ore> goldOres = Memory.New<List<Ore>>();
	[ProtoMember(35, AsReference = true), NonSerialized]	public List<Ore> obsidianOres = Memory.New<List<Ore>>();
	[ProtoMember(7, AsReference = true), NonSerialized]	public List<Mine> metalMines = Memory.New<List<Mine>>();
	[ProtoMember(18, AsReference = true), NonSerialized]	public List<Mine> gemMines = Memory.New<List<Mine>>();
	[ProtoMember(36, AsReference = true), NonSerialized]	public List<Mine> goldMines = Memory.New<List<Mine>>();
	[ProtoMember(37, AsReference = true), NonSerialized]	public List<Mine> obsidianMines = Memory.New<List<Mine>>();
	[ProtoMember(8), NonSerialized]	public List<Habitat> antelopeHabitats = Memory.New<List<Habitat>>();
	[ProtoMember(9), NonSerialized]	public List<Habitat> lionHabitats = Memory.New<List<Habitat>>();
	[ProtoMember(10), NonSerialized]	public List<Habitat> ostrichHabitats = Memory.New<List<Habitat>>();
	[ProtoMember(38), NonSerialized]	public List<Habitat> hyenaHabitats = Memory.New<List<Habitat>>();
	[ProtoMember(39), NonSerialized]	public List<Habitat> hippoHabitats = Memory.New<List<Habitat>>();
	[ProtoMember(12, AsReference = true), NonSerialized]	public List<SimpleFollower>	simpleFollowers	= Memory.New<List<SimpleFollower>>();

	/// <summary>
	/// Razed mines waiting out their burning time; UpdateMines removes each from here and from its
	/// ore-type mine list when razedMineBurningTime is reached.
	/// </summary>
	[ProtoMember(30)]	private List<Mine> minesToRemove = Memory.New < List<Mine> >();
	/// <summary>
	/// Thriving flags per animal kind, written only by CheckAnimalsThriving and read through
	/// GetThrivingByAnimalType.
	/// </summary>
	[ProtoMember(41), NonSerialized]	public bool antelopesThriving;
	[ProtoMember(42), NonSerialized]	public bool lionsThriving;
	[ProtoMember(43), NonSerialized]	public bool ostrichesThriving;
	[ProtoMember(44), NonSerialized]	public bool hyenasThriving;
	[ProtoMember(45), NonSerialized]	public bool hipposThriving;

	[ProtoMember(46, AsReference = true), NonSerialized]	public List<BerryBush> berryBushes = new List<BerryBush>();

	/// <summary>
	/// Invoked at the end of any TimeUnitUpdate that leaves followers empty, so it fires again on
	/// each later tick while the count stays zero.
	/// </summary>
	public readonly UnityEngine.Events.UnityEvent OnZeroFollowers = new UnityEngine.Events.UnityEvent();

	[System.NonSerialized]
	public List<string> names = new List<string>() { "Harry", "Niclas", "Michael", "Ben", "Jerry", "Alonzo", "Will", "Baldrick", "Nasir", "Tom", "Jenina", "Latasha", "Sarah", "Josie", "Lisa", "Felicity", "Nina", "Anne", "Joan", "Melinda" };

	private static Action apl;

	/// <summary>
	/// Publishes this instance through current and caches the War and GlobalFaith components from
	/// the same GameObject; Initialize relies on globalFaith being set here.
	/// </summary>
	private void Awake()
	{
		current = this;
		war = GetComponent<War>();
		globalFaith = GetComponent<GlobalFaith>();
	}

	/// <summary>
	/// Releases PointerChecker state and clears current so no stale map stays reachable through the
	/// static property.
	/// </summary>
	void OnDestroy()
	{
		PointerChecker.CleanUp();
		current = null;
	}

	/// <summary>
	/// Builds a new world over several frames: resets counters, initializes the subsystems and runs
	/// InitializeIsland for each island. Only if a starting city exists does it go on to generate
	/// ores and berry bushes, move the camera to the first city and raise OnWorldFinishedLoading.
	/// With no city placed it hands control to GameInitializer.SwitchNewGame and stops.
	/// </summary>
	public System.Collections.IEnumerator Initialize()
	{

		int stepsDone = 0;

		// Reports progress as stepsDone / 5 and then increments it, so the five steps show 0, 0.2,
		// 0.4, 0.6 and 0.8; returning null makes each yield wait one frame.
		Func<string, System.Collections.IEnumerator> nextStep = (string text) =>
		{
			LoadingScreen.SetSubProgress(stepsDone++ / 5f, text);
			return null;
		};

		citiesCreated = 0;
		razedCities = 0;
		upcomingCities = 0;
		oreUpdateTimer = 0;

		yield return nextStep("systems");

		globalFaith.Initialize(this);
		wordDiscovery.Init();
		advisorManager.Init();
		informationPanel.Init();
		// cityCreator is initialized here, before InitializeIsland calls CreateCity, which builds
		// cities through it.
		cityCreator.Init();
		calendarProgression.Initialize();
		challengeSystem.Initialize();
		godCurrency.Initialize();

		yield return nextStep("islands");

		foreach (var island in world.islands)
		{
			InitializeIsland(island);
		}

		// InitializeIsland only places a city while none exists, so an empty list here means no
		// island offered a city location; ore and berry generation are then skipped.
		if (cities.Count == 0)
		{
			Debug.LogWarning("Can't place starting city");
			GameInitializer.SwitchNewGame();
			yield break;
		}

		yield return nextStep("ores");

		GenerateAllOres();

		yield return nextStep("planting berries");

		GenerateBerryBushes();

		yield return nextStep("finishing");

		// cities[0] is the starting city placed by InitializeIsland; the count check above
		// guarantees it exists.
		CameraController.instance.TeleportTo(cities[0].gameObject.transform.position);

		OnWorldFinishedLoading();

		FirstCityPosition = cities[0].transform.position;
	}

	/// <summary>
	/// Sets up one island. If no city exists yet, it places the starting city with four followers
	/// and start values; it then splits the island into lodes and generates habitats. The habitat
	/// calls run in a fixed order because a carnivore's candidate tiles come from habitats of its
	/// eatTargets already on this island, so a prey kind generated later would not be considered.
	/// </summary>
	private void InitializeIsland(Island island)
	{
		if (cities.Count < 1)
		{
			Maybe<Smooth.Algebraics.Tuple<Tile, IEnumerable<Tile>>> cityLocation = IslandGetters.FindAnyCityLocation(island);

			if (cityLocation.HasValue)
			{
				Tile centerTile = cityLocation.Value._1;
				// FindAnyCityLocation yields the center tile and the tiles the city covers; the
				// enumerable is materialized once into a list for CreateCity.
				List<Tile> cityTiles = cityLocation.Value._2.ToList();
				TileDomain domain = CreateFollowerDomain(centerTile);
				City city = CreateCity(island, centerTile, cityTiles, domain, false);

				// Four BirthFollower calls give the starting city four followers, whose attributes
				// are then overwritten with the first-follower start values below.
				city.BirthFollower();
				city.BirthFollower();
				city.BirthFollower();
				city.BirthFollower();

				city.cProps.storage.wealth = Values.follower.firstCityWealthStart;
				// The cast truncates the random value before it is multiplied by followers.Count,
				// the map-wide list: a roll of 2.7 with four followers there gives 2 * 4 = 8
				// metal.
				city.cProps.storage.totalMetal = (int)Values.follower.firstFollowersMetalStart.RandomValue() * followers.Count;

				foreach (var follower in city.followers)
				{
					follower.food = Values.follower.firstFollowersFoodStart.RandomValue();
					follower.age = Mathf.FloorToInt(Values.follower.firstFollowersAgeStart.RandomValue());
					follower.hunger = Values.follower.firstFollowersHungerStart.RandomValue();
					follower.fertility = Values.follower.firstFollowersFertilityStart.RandomValue();
					follower.socialActiveness = Values.follower.firstFollowersSocialActivenessStart.RandomValue();
					follower.SetStamina(follower.MaxStamina * Values.follower.FollowerStaminaEfficiency(follower));
				}
			}
		}

		GenerateLodeAreas(island, Values.island.lodesPerIsland);
		GenerateAnimalHabitats(island, antelopeValues, antelopeHabitats, antelopePrefab);
		GenerateAnimalHabitats(island, ostrichValues, ostrichHabitats, ostrichPrefab);
		GenerateAnimalHabitats(island, hippoValues, hippoHabitats, hippoPrefab);
		GenerateAnimalHabitats(island, hyenaValues, hyenaHabitats, hyenaPrefab);
		GenerateAnimalHabitats(island, lionValues, lionHabitats, lionPrefab);
	}

	/// <summary>
	/// Splits the island's mainland into areaCount lodes, Voronoi style. First, areaCount distinct
	/// random center tiles are chosen; then each other mainland tile that passes the terrain filter
	/// joins the lode whose center is nearest by squared world distance. Any lodes the island had
	/// before are replaced.
	/// </summary>
	private void GenerateLodeAreas(Island island, int areaCount)
	{
		island.lodes = new List<Lode>(areaCount);
		List<Tile> centerTiles = new List<Tile>(areaCount);
		List<Tile> mainLandTiles = ListPool<Tile>.Instance.Borrow();
		island.FillListWithMainLandTiles(mainLandTiles);

		for (int i = 0; i < areaCount; ++i)
		{
			Lode lode = Memory.New<Lode>();
			lode.island = island;
			island.lodes.Add(lode);
			Tile centerTile = null;

			// Draws until a tile not already used as a center comes up; the mainland must hold at
			// least areaCount tiles, or this loop never ends.
			do
			{
				centerTile = mainLandTiles.Random().value;

				if (centerTiles.Contains(centerTile))
				{
					centerTile = null;
				}
			} while (centerTile == null);

			centerTiles.Add(centerTile);
			// Each center joins its own lode here, which is why the second pass skips centers:
			// they would otherwise be added twice.
			lode.tiles.Add(centerTile);
		}

		foreach (var tile in mainLandTiles)
		{
			int closestCenterIndex = -1;
			float closestSqrMagnitude = float.MaxValue;

			// Strict < keeps the first center on ties; two centers both at squared distance 4
			// leave the tile with the lower-index lode.
			for (int j = 0; j < areaCount; ++j)
			{
				Tile centerTile = centerTiles[j];
				float sqrMagnitude = Vector3.SqrMagnitude(tile.point - centerTile.point);

				if (sqrMagnitude < closestSqrMagnitude)
				{
					closestSqrMagnitude = sqrMagnitude;
					closestCenterIndex = j;
				}
			}

			// Tiles failing this filter are still measured but join no lode: heights that cast to
			// a negative value, mountains, coast, rivers, lakes and city tiles.
			if (centerTiles.Contains(tile) == false
				&& (int)tile.height >= 0
				&& tile.type != Tile.Type.Mountain
				&& tile.type != Tile.Type.Coast
				&& tile.type != Tile.Type.CoastSeaEdge
				&& tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake) == false
				&& tile.IsCity() == false)
			{
				island.lodes[closestCenterIndex].tiles.Add(tile);
			}
		}

		// The borrowed list goes back to the pool; each lode keeps the tiles in its own tiles
		// list, so nothing here still points at the pooled list.
		ListPool<Tile>.Instance.Release(mainLandTiles);
	}

	/// <summary>
	/// protobuf-net calls this after loading. It runs in this order: global faith, a pre-city pass
	/// over simple followers, cities through cityCreator, a post-city pass over simple followers,
	/// farms, ores and mines, berry bushes, animals in each habitat, then the UI panels.
	/// </summary>
	[ProtoAfterDeserialization]
	private void OnDeserialized()
	{
		globalFaith.OnDeserialized(this);

		foreach (SimpleFollower follower in simpleFollowers)
		{
			follower.OnDeserializedPreCity();
		}

		foreach (City city in cities)
		{
			cityCreator.OnDeserialized(city, this);
		}

		foreach (SimpleFollower follower in simpleFollowers)
		{
			follower.OnDeserializedPostCity();
		}

		// tileFarmDictionary has no ProtoMember, so it is rebuilt from the restored farms; two
		// farms sharing a center tile would make Add throw.
		foreach (Farm farm in farms)
		{
			tileFarmDictionary.Add(farm.centerTile, farm);
		}

		DeserializeOresAndMines();
		DeserializeBerryBushes();

		// Each inhabitant gets its habitat and this map back; unlike the ore and mine lists, the
		// habitat lists are not saved AsReference.
		OnDeserializedHabitats(ostrichHabitats);
		OnDeserializedHabitats(antelopeHabitats);
		OnDeserializedHabitats(lionHabitats);
		OnDeserializedHabitats(hyenaHabitats);
		OnDeserializedHabitats(hippoHabitats);

		informationPanel.OnDeserialized();
		feedbackControls.OnDeserialized();
		calendarProgression.OnDeserialized();
	}

	private void DeserializeOresAndMines()
	{
		foreach (Ore ore in metalOres)
		{
			ore.OnDeserialized(this);
		}

		foreach (Ore ore in gemOres)
		{
			ore.OnDeserialized(this);
		}

		foreach (Ore ore in goldOres)
		{
			ore.OnDeserialized(this);
		}

		foreach (Ore ore in obsidianOres)
		{
			ore.OnDeserialized(this);
		}

		foreach (Mine mine in metalMines)
		{
			mine.OnDeserialized(this);
		}

		foreach (Mine mine in gemMines)
		{
			mine.OnDeserialized(this);
		}

		foreach (Mine mine in goldMines)
		{
			mine.OnDeserialized(this);
		}

		foreach (Mine mine in obsidianMines)
		{
			mine.OnDeserialized(this);
		}
	}

	private void OnDeserializedHabitats(List<Habitat> habitats)
	{
		foreach (var habitat in habitats)
		{
			foreach (var animal in habitat.inhabitants)
			{
				animal.OnDeserialized(habitat, this);
			}
		}
	}

	private void DeserializeBerryBushes()
	{
		foreach (var berry in berryBushes)
		{
			berry.OnDeserialized();
		}
	}

	/// <summary>
	/// Runs one time unit: cities first, then ore visuals, farms and mines. Dead followers are
	/// taken out of cities, living followers updated, and each city's homes, death huts and raze
	/// state refreshed. Dead followers are then finalized, queued cities destroyed, and
	/// OnZeroFollowers raised if none remain.
	/// </summary>
	public void TimeUnitUpdate()
	{
		foreach (var city in cities)
		{
			city.TimeUnitUpdate();
		}

		OreTimeUnitUpdate();
		UpdateFarms();
		UpdateMines();

		// DeathStep 1: Remove dead followers from city.followers list immediately. Remove dead inhabitants (with random movement) from city.inhabitants
		int cityCount = cities.Count;

		for (int i = 0; i < cityCount; i++)
		{
			cities[i].RemoveDeadFollowers();
		}

		// Updating followers if they are not dead yet (DeathStep 1.5)
		for (int i = followers.Count, j = 0; j < i; j++)
		{
			var follower = followers[j];

			if (follower.CheckDeath() == false)
			{
				follower.TimeUnitUpdate();
			}
		}

		// Update cities for birth and death
		cityCount = cities.Count;

		for (int i = 0; i < cityCount; i++)
		{
			var city = cities[i];

			// DeathStep 2: Remove dead from homed followers list via updating follower capacity.
			city.RemoveDeadFollowers();

			// BirthStep 3: Find new homes for followers that immigrated to this city.
			city.AddNewFollowers();

			var hutCount = city.deathHuts.Count;

			for (int j = 0; j < hutCount; j++)
			{
				// Death huts are re-enabled through the city's feedback controls on every tick,
				// not only when they are created.
				city.feedbackControls.deathHuts.EnableDeathHut(city.deathHuts[j]);
			}

			int numMovingIn = city.MovingInFollowers.Count();

			// Raze state machine, checked in order. An empty, unrazed city with no one moving in
			// is razed and counted. An empty razed city keeps razing even with followers on the
			// way, because that branch comes first. An empty unrazed city with arrivals has its
			// despawn timer reset. A razed city with followers again is unrazed and uncounted.
			if (city.followers.Count == 0 && !city.isRazed && numMovingIn == 0)
			{
				city.RazeCity();
				razedCities++;

				if (OnCityRaized != null)
				{
					OnCityRaized(city);
				}
			}
			else if (city.followers.Count == 0 && city.isRazed)
			{
				city.UpdateRazingOfCity();
			}
			else if(numMovingIn != 0 && city.followers.Count == 0)
			{
				city.razeDespawnTimer = 0;
			}
			else if (city.isRazed)
			{
				city.UnrazeCity();

				if (OnCityUnraized != null)
				{
					OnCityUnraized(city);
				}

				razedCities--;
			}
		}

		// DeathStep 4: Remove dead citizens from world list (Used to update the numbers)
		int deadCount = deadFollowers.Count;

		// Each dead follower is finalized once: Die, removal from the world list, immediate
		// destruction of its home hut, and destruction of its own object after deathDestroyDelay
		// seconds.
		for (int f = 0; f < deadCount; f++)
		{
			Follower follower = deadFollowers[f];
			follower.Die();

			followers.Remove(follower);

			UnityEngine.Object.Destroy(follower.homeHut.gameObject);
			UnityEngine.Object.Destroy(follower.gameObject, follower.deathDestroyDelay);
		}

		deadFollowers.Clear();

		// Remove Cities
		int citiesCount = citiesToRemove.Count;

		// Cities queued by RemoveCity leave the map and island lists only here, after this tick's
		// loops over cities have finished.
		for (int j = 0; j < citiesCount; j++)
		{
			City city = citiesToRemove[j];
			city.cProps.faith.TurnOff(); // Also resets Faith.LifeValues and xFeedbackLines
			cities.Remove(city);
			city.island.cities.Remove(city);

			UnityEngine.Object.Destroy(city.gameObject);
		}

		citiesToRemove.Clear();

		if (followers.Count == 0)
		{
			OnZeroFollowers.Invoke();
		}
	}

	/// <summary>
	/// Refreshes the overgrowth visual of all four ore kinds every time unit; ore AgeUpdate runs
	/// separately, on AgeUpdate's own timer.
	/// </summary>
	private void OreTimeUnitUpdate()
	{
		foreach (var ore in metalOres)
		{
			ore.UpdateOvergrowthVisual();
		}

		foreach (var ore in gemOres)
		{
			ore.UpdateOvergrowthVisual();
		}

		foreach (var ore in goldOres)
		{
			ore.UpdateOvergrowthVisual();
		}

		foreach (var ore in obsidianOres)
		{
			ore.UpdateOvergrowthVisual();
		}
	}

	/// <summary>
	/// Runs once per age. It updates commandments, ores every oreUpdateFrequency ages, all mines,
	/// followers, cities and habitats, and then drops habitats left without inhabitants.
	/// </summary>
	public void AgeUpdate()
	{
		// Handle commandment updates
		cmdManager.AgeUpdate();

		++oreUpdateTimer;

		// With oreUpdateFrequency 3 the timer goes 1, 2, 3 and resets at 3, so ores age on every
		// third call.
		if (oreUpdateTimer == Values.map.oreUpdateFrequency)
		{
			oreUpdateTimer = 0;

			foreach (var ore in metalOres)
			{
				ore.AgeUpdate();
			}

			foreach (var ore in gemOres)
			{
				ore.AgeUpdate();
			}

			foreach (var ore in goldOres)
			{
				ore.AgeUpdate();
			}

			foreach (var ore in obsidianOres)
			{
				ore.AgeUpdate();
			}
		}

		foreach (var mine in metalMines)
		{
			mine.AgeUpdate();
		}

		foreach (var mine in gemMines)
		{
			mine.AgeUpdate();
		}

		foreach (var mine in goldMines)
		{
			mine.AgeUpdate();
		}

		foreach (var mine in obsidianMines)
		{
			mine.AgeUpdate();
		}

		// The count is read once, as in TimeUnitUpdate, so followers added during this loop are
		// not aged until the next age.
		for (int i = followers.Count, j = 0; j < i; j++)
		{
			followers[j].AgeUpdate();
		}

		for (int i = cities.Count, j = 0; j < i; j++)
		{
			cities[j].AgeUpdate();
		}

		foreach (var antelopeHabitat in antelopeHabitats)
		{
			antelopeHabitat.OnAgeUpdate();
		}

		foreach (var ostrichHabitat in ostrichHabitats)
		{
			ostrichHabitat.OnAgeUpdate();
		}

		foreach (var hyenaHabitat in hyenaHabitats)
		{
			hyenaHabitat.OnAgeUpdate();
		}

		foreach (var lionHabitat in lionHabitats)
		{
			lionHabitat.OnAgeUpdate();
		}

		foreach (var hippoHabitat in hippoHabitats)
		{
			hippoHabitat.OnAgeUpdate();
		}

		// Runs after all habitat updates, so a habitat emptied during this age is dropped in the
		// same age.
		RemoveEmptyHabitats(antelopeHabitats);
		RemoveEmptyHabitats(lionHabitats);
		RemoveEmptyHabitats(hippoHabitats);
		RemoveEmptyHabitats(hyenaHabitats);
		RemoveEmptyHabitats(ostrichHabitats);
	}

	/// <summary>
	/// Removes habitats with no inhabitants in place. The index advances only when nothing is
	/// removed, so the element shifted into the slot is checked too. For habitats whose values make
	/// followers avoid them, the avoidable flag is cleared from their tiles first.
	/// </summary>
	private static void RemoveEmptyHabitats(List<Habitat> habitats)
	{
		int habitatIndex = 0;

		while (habitatIndex < habitats.Count)
		{
			var habitat = habitats[habitatIndex];

			if (habitat.inhabitants.Count == 0)
			{
				if (habitat.AnimalValues.followersAvoidHabitat)
				{
					TileHelpers.RemoveAvoidableFlag(habitat.Tiles);
				}
				
				habitats.RemoveAt(habitatIndex);
			}
			else
			{
				++habitatIndex;
			}
		}
	}

	/// <summary>
	/// Squared Euclidean distance in tile coordinates, with no square root taken; from (2,3) to
	/// (5,7) it is 3*3 + 4*4 = 25.
	/// </summary>
	public static int GetSqrDistance(Point start, Point goal)
	{
		int sizeX = goal.x - start.x;
		int sizeY = goal.y - start.y;

		return sizeX * sizeX + sizeY * sizeY;
	}
	
	private void AddTileToNeighborList(List<Tile> list, Tile tile)
	{
		if (tile != null)
		{
			list.Add(tile);
		}
	}

	/// <summary>
	/// Returns true when any ore of the four kinds has its center on one of the tiles
	/// IslandGetters.GetNeighbors reports for tile. The using block returns the pooled list to the
	/// pool even on the early returns.
	/// </summary>
	public bool DoesNeighboursContainOre(Island island, Tile tile)
	{
		using (Disposable<List<Tile>> disposableTileList = ListPool<Tile>.Instance.BorrowDisposable())
		{
			List<Tile> neighbors = disposableTileList.value;
			IslandGetters.GetNeighbors(island, neighbors, tile.x, tile.y);

			for (int i = 0; i < this.metalOres.Count; ++i)
			{
				if (neighbors.Contains(this.metalOres[i].centerTile))
				{
					return true;
				}
			}

			for (int j = 0; j < this.gemOres.Count; ++j)
			{
				if (neighbors.Contains(this.gemOres[j].centerTile))
				{
					return true;
				}
			}

			for (int k = 0; k < this.goldOres.Count; ++k)
			{
				if (neighbors.Contains(this.goldOres[k].centerTile))
				{
					return true;
				}
			}

			for (int l = 0; l < this.obsidianOres.Count; ++l)
			{
				if (neighbors.Contains(this.obsidianOres[l].centerTile))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// For each island, GetDonut with 1 and 60 around the middle of the grid supplies tiles, and
	/// the valid berry tiles among them become possible cluster centers. A random number of
	/// clusters is spawned. clusterCenters shrinks as each cluster uses tiles, so later clusters
	/// avoid earlier ones, and a draw that yields null is skipped.
	/// </summary>
	private void GenerateBerryBushes()
	{
		var islands = world.islands;

		foreach (Island island in islands)
		{
			Tile centerTile = island.tiles2D[island.widthCount / 2, island.heightCount / 2];
			List<Tile> islandPossibleTiles = ListPool<Tile>.Instance.Borrow();
			IslandGetters.GetDonut(island, islandPossibleTiles, centerTile.x, centerTile.y, 1, 60);

			List<Tile> clusterCenters = islandPossibleTiles.FindAll(TileHelpers.isValidBerryBushTile);
			MinMaxInt spawnCounts = Values.berries.spawnClustersCount;
			spawnCounts.Randomize();

			for (int i = 0; i < spawnCounts.value; i++)
			{
				Tile clusterTile = clusterCenters.Random().value;

				if (clusterTile != null)
				{
					SpawnBerryBushesInCluster(island, clusterTile, clusterCenters);
				}
			}

			ListPool<Tile>.Instance.Release(islandPossibleTiles);
		}
	}

	/// <summary>
	/// Spawns fully grown bushes on random valid tiles within a filled circle of 4 around
	/// clusterTile, removing each bush's close neighbors from the candidates to keep bushes apart.
	/// The loop stops at the target or when i reaches the shrinking candidate count. With target 4
	/// and 5 candidates, if the first bush removes itself and two neighbors, 2 remain; the second
	/// bush leaves at most 1, and with i at 2 the loop ends.
	/// </summary>
	private void SpawnBerryBushesInCluster(Island island, Tile clusterTile, List<Tile> possibleTiles)
	{
		List<Tile> possibleClusterTiles = ListPool<Tile>.Instance.Borrow();
		IslandGetters.GetFilledCircle(island, possibleClusterTiles, clusterTile.x, clusterTile.y, 4);
		List<Tile> clusterBushTiles = possibleClusterTiles.FindAll(TileHelpers.isValidBerryBushTile);

		MinMaxInt spawnCounts = Values.berries.spawnCountPerCluster;
		spawnCounts.Randomize();

		for (int i = 0; i < spawnCounts.value && i < clusterBushTiles.Count; i++)
		{
			int clusterIndex = UnityEngine.Random.Range(0, clusterBushTiles.Count);
			Tile bushTile = clusterBushTiles[clusterIndex];
			// The bush gets a random yaw in whole degrees from 0 to 359, since the int overload of
			// Random.Range excludes its upper bound.
			BerryBush bush = PrefabHelper.Spawn<BerryBush>(berryBushPrefab, bushTile.point, Quaternion.Euler(0f, UnityEngine.Random.Range(0, 360), 0f), berryBushFolder);
			bush.Initialize(bushTile);
			bush.SetToFullyGrown();

			AddBerryBush(bush);

			clusterBushTiles.RemoveAt(clusterIndex);
			possibleTiles.Remove(bushTile);

			List<Tile> surroundingTiles = ListPool<Tile>.Instance.Borrow();
			IslandGetters.GetCloseNeighbors(island, surroundingTiles, bushTile.x, bushTile.y);

			foreach (Tile tile in surroundingTiles)
			{
				if(clusterBushTiles.Contains(tile))
				{
					clusterBushTiles.Remove(tile);
				}

				if (possibleTiles.Contains(tile))
				{
					possibleTiles.Remove(tile);
				}
			}

			ListPool<Tile>.Instance.Release(surroundingTiles);
		}

		// The remaining valid tiles of this cluster leave the shared candidate list as well, so no
		// later cluster is centered inside this one.
		foreach (Tile tile in clusterBushTiles)
		{
			possibleTiles.Remove(tile);
		}

		ListPool<Tile>.Instance.Release(possibleClusterTiles);
	}

	/// <summary>
	/// Additions and removals go through these two methods so the starting-island bush count is
	/// recomputed each time.
	/// </summary>
	public void AddBerryBush(BerryBush bush)
	{
		berryBushes.Add(bush);
		CheckBerryBushTutorialNudge();
	}

	public void RemoveBerryBush(BerryBush bush)
	{
		berryBushes.Remove(bush);
		CheckBerryBushTutorialNudge();
	}

	void CheckBerryBushTutorialNudge()
	{
		Island island = world.islands[0];

		int bushCount = 0;

		foreach (var bush in berryBushes)
		{
			bool inStartingIsland = bush.centerTile.island == island;

			if (inStartingIsland)
			{
				bushCount++;
			}
		}
		
	}

	/// <summary>
	/// Appends every inhabitant of every habitat of the given kind to to, without clearing it
	/// first. type must be one of the five listed; any other leaves habitats null, and
	/// habitats.Count throws.
	/// </summary>
	public void AddAnimalsOfTypeTo(AnimalType type, List<Animal> to)
	{
		List<Habitat> habitats = null;

		switch (type)
		{
			case AnimalType.Antelope:
				habitats = antelopeHabitats;
				break;
			case AnimalType.Ostrich:
				habitats = ostrichHabitats;
				break;
			case AnimalType.Lion:
				habitats = lionHabitats;
				break;
			case AnimalType.Hyena:
				habitats = hyenaHabitats;
				break;
			case AnimalType.Hippo:
				habitats = hippoHabitats;
				break;
		}

		for (int i = 0; i < habitats.Count; ++i)
		{
			to.AddRange(habitats[i].inhabitants);
		}
	}

	/// <summary>
	/// Places up to habitatsStart habitats of one animal kind on island and spawns their animals.
	/// Carnivores take candidate centers from tiles within twice their habitatRadius of this
	/// island's prey habitats; herbivores use any mainland tile at height zero or more whose type
	/// is preferred. Generation stops at the goal, at the first failed TryGetHabitatArea, or when
	/// LoopControl trips.
	/// </summary>
	public void GenerateAnimalHabitats(Island island, AnimalValues animalValues, List<Habitat> habitatListToFill, GameObject animalPrefab)
	{
		Tile centerTile;

		List<Tile> possibleTiles = Memory.New<List<Tile>>();
		List<Tile> habitatTiles = Memory.New<List<Tile>>();
		List<Tile> borderTiles = Memory.New<List<Tile>>();
		
		int amountHabitats = 0;
		int amountAnimals;
		int amountInhabitants = 0;

		int goalHabitats = animalValues.habitatsStart.RandomValue();
		AnimalType type = Animal.GetAnimalTypeFromWord(animalValues.identityWord);

		if (animalValues.isCarnivore)
		{
			List<Tile> neighbors = ListPool<Tile>.Instance.Borrow();
			List<Habitat> herbivoreHabitats = ListPool<Habitat>.Instance.Borrow();

			foreach (AnimalType eatType in animalValues.eatTargets)
			{
				herbivoreHabitats.AddRange(GetHabitatsByAnimalType(eatType).Where(habitat => habitat.island == island));
			}

			for (int i = 0; i < herbivoreHabitats.Count; ++i)
			{
				Habitat herbivoreHabitat = herbivoreHabitats[i];
				neighbors.Clear();

				// Overlapping prey circles add the same tile more than once, which raises its
				// chance of being drawn as a center.
				IslandGetters.GetCircle(island, neighbors, herbivoreHabitat.centerTile.x, herbivoreHabitat.centerTile.y, animalValues.habitatRadius * 2);
				foreach (Tile neighbor in neighbors)
				{
					if (neighbor.height != Tile.Height.BelowSea && neighbor.OnMainLand)
					{
						possibleTiles.Add(neighbor);
					}
				}
			}

			amountAnimals = animalValues.inhabitantsPerHabitatStart.RandomValue();
			possibleTiles.Shuffle();

			ListPool<Habitat>.Instance.Release(herbivoreHabitats);
			ListPool<Tile>.Instance.Release(neighbors);
		}
		else
		{
			List<Tile> possibleHabitatIslandTiles = ListPool<Tile>.Instance.Borrow();

			int typeCount = animalValues.habitatPreferredTypes.Length;

			foreach (Tile tile in island.tiles)
			{
				bool tileHasValidType = tile.OnMainLand && (int)tile.height > -1 && animalValues.habitatPreferredTypes.Any(preferredType => preferredType == tile.type);

				if (tileHasValidType)
				{
					possibleHabitatIslandTiles.Add(tile);
				}
			}

			possibleHabitatIslandTiles.Shuffle();
			possibleTiles.AddRange(possibleHabitatIslandTiles);
			amountAnimals = animalValues.inhabitantsPerHabitatStart.RandomValue();

			ListPool<Tile>.Instance.Release(possibleHabitatIslandTiles);
		}

		LoopControl.StartupControl();

		while (amountHabitats < goalHabitats)
		{
			if (LoopControl.CheckControl("while (amountHabitats < goalHabitats) in MapAnimals"))
			{
				break;
			}

			habitatTiles.Clear();
			borderTiles.Clear();

			if (TryGetHabitatArea(island, possibleTiles, animalValues, out centerTile, habitatTiles, borderTiles))
			{
				Habitat habitat = Memory.New<Habitat>();
				habitat.Init(type);
				habitat.SetTiles(centerTile, habitatTiles);

				amountInhabitants = 0;

				// Animals spawn on walkable tiles in shuffled order until amountAnimals are placed
				// or the tiles run out, so a habitat can hold fewer animals than that.
				foreach (Tile tile in habitat.Tiles.ShuffleEnumerable())
				{
					if (TileHelpers.IsWalkable(tile))
					{
						Animal animal = PrefabHelper.Spawn<Animal>(animalPrefab);
						animal.Initialize(tile, habitat, this, type);
						animal.Randomize();

						habitat.inhabitants.Add(animal);
						amountInhabitants++;
					}

					if (amountInhabitants == amountAnimals)
					{
						break;
					}
				}

				// The habitat is added even when no tile was walkable and it has no inhabitants;
				// RemoveEmptyHabitats then drops it on the next AgeUpdate.
				habitatListToFill.Add(habitat);
				amountHabitats++;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Draws random centers from areaTiles until one gives a valid habitat. After below-sea and
	/// off-mainland tiles are dropped, the filled circle of habitatRadius must have at least
	/// maxAnimalsInHabitat tiles, no city or mountain tile, at most half lake tiles, and
	/// habitatPreferredTilesRequired tiles of a preferred type. On success the whole area leaves
	/// areaTiles and habitatBorder gets the GetCircle tiles of that radius; on failure only the
	/// center leaves. Returns false when areaTiles empties or the loop limit is hit.
	/// </summary>
	public bool TryGetHabitatArea(Island island, List<Tile> areaTiles, AnimalValues animalValues, out Tile centerTile, List<Tile> habitatTiles, List<Tile> habitatBorder)
	{
		bool candidateIsValid = false;

		int typeCount = animalValues.habitatPreferredTypes.Length;

		LoopControl.StartupControl(3000);

		while (!candidateIsValid)
		{
			if (areaTiles.Count == 0)
			{
				break;
			}
			if (LoopControl.CheckControl("finding habitat area"))
			{
				break;
			}

			centerTile = areaTiles[UnityEngine.Random.Range(0, areaTiles.Count)];

			habitatTiles.Clear();
			IslandGetters.GetFilledCircle(island, habitatTiles, centerTile.x, centerTile.y, animalValues.habitatRadius);

			RemoveInvalidHabitatTiles(habitatTiles);

			// A center rejected for size stays in areaTiles and can be drawn again; only the
			// LoopControl limit set above ends repeated picks of it.
			if (habitatTiles.Count < animalValues.maxAnimalsInHabitat)
			{
				continue;
			}

			int lakeTiles = 0;
			int wantedTilesHit = 0;
			int habitatTilesCount = habitatTiles.Count;

			for (int h = 0; h < habitatTilesCount; h++)
			{
				Tile habitatTile = habitatTiles[h];

				if (habitatTile.IsCity() || habitatTile.type == Tile.Type.Mountain)
				{
					candidateIsValid = false;
					break;
				}

				if (habitatTile.HasFlagAll(Tile.Flag.Lake))
				{
					lakeTiles++;

					// Integer halving: with 21 tiles the candidate fails at the 11th lake tile,
					// since 11 > 10.
					if (lakeTiles > habitatTilesCount / 2)
					{
						candidateIsValid = false;
						break;
					}
				}

				// Once enough preferred tiles are found, this count stops, but the scan still
				// checks later tiles for city, mountain and lake, which can still reject the
				// candidate. With habitatPreferredTilesRequired at 0, this test never passes and
				// no candidate becomes valid.
				if (wantedTilesHit < animalValues.habitatPreferredTilesRequired)
				{
					for (int typesI = 0; typesI < typeCount; typesI++)
					{
						Tile.Type type = animalValues.habitatPreferredTypes[typesI];

						if (habitatTile.type == type)
						{
							wantedTilesHit++;

							if (wantedTilesHit >= animalValues.habitatPreferredTilesRequired)
							{
								candidateIsValid = true;
							}
						}
					}
				}
			}

			if (candidateIsValid)
			{
				for (int i = 0; i < habitatTilesCount; ++i)
				{
					areaTiles.Remove(habitatTiles[i]);
				}

				IslandGetters.GetCircle(island, habitatBorder, centerTile.x, centerTile.y, animalValues.habitatRadius);
				RemoveInvalidHabitatTiles(habitatBorder);
				return true;
			}
			else
			{
				areaTiles.Remove(centerTile);
			}
		}

		centerTile = null;

		return false;
	}

	/// <summary>
	/// Removes in place; i-- after RemoveAt keeps the next tile, which shifts into slot i, from
	/// being skipped.
	/// </summary>
	private void RemoveInvalidHabitatTiles(List<Tile> tileList)
	{
		for (int i = 0; i < tileList.Count; ++i)
		{
			Tile tile = tileList[i];

			if (tile.height == Tile.Height.BelowSea || !tile.OnMainLand)
			{
				tileList.RemoveAt(i--);
			}
		}
	}

	/// <summary>
	/// Both must be on the same island, and the tile distance between their centers must not exceed
	/// cityInfluenceRange plus the animal's habitatRadius; with 5 and 3, up to 8 counts as in
	/// range.
	/// </summary>
	public static bool AnimalInFollowerRange(Animal animal, Follower follower)
	{
		if (animal.island != follower.island)
		{
			return false;
		}

		int habitatRadius = Values.map.cityInfluenceRange + animal.aValues.habitatRadius;
		int dist = TileHelpers.RealDistance(animal.centerTile, follower.centerTile);

		return dist <= habitatRadius;
	}

	/// <summary>
	/// Measures from each animal of the word's kind on tile's island rather than from habitat
	/// centers. Non-animal words log a warning and return false, which also guarantees the switch
	/// below assigns habitats.
	/// </summary>
	public bool TileInRangeOfAnimalTypeByWord(Tile tile, Word animalWord)
	{
		if (animalWord != Word.Antelope && animalWord != Word.Lion && animalWord != Word.Ostrich && animalWord != Word.Hyena && animalWord != Word.Hippo)
		{
			Debug.LogWarning("trying to get follower range of animal word, but the word is no animal");
			return false;
		}

		List<Habitat> habitats = null;
		int habitatRadius = Values.map.cityInfluenceRange;

		switch (animalWord)
		{
			case Word.Antelope:
				habitats = antelopeHabitats;
				habitatRadius += Values.antelopeValues.habitatRadius;
				break;
			case Word.Lion:
				habitats = lionHabitats;
				habitatRadius += Values.lionValues.habitatRadius;
				break;
			case Word.Ostrich:
				habitats = ostrichHabitats;
				habitatRadius += Values.ostrichValues.habitatRadius;
				break;
			case Word.Hyena:
				habitats = hyenaHabitats;
				habitatRadius += Values.hyenaValues.habitatRadius;
				break;
			case Word.Hippo:
				habitats = hippoHabitats;
				habitatRadius += Values.hippoValues.habitatRadius;
				break;
		}

		if (habitats.Count == 0)
		{
			return false;
		}

		foreach (var habitat in habitats)
		{
			if (habitat.centerTile.island != tile.island)
			{
				continue;
			}

			List<Animal> animals = habitat.inhabitants;

			foreach (var animal in animals)
			{
				int distance = TileHelpers.RealDistance(tile, animal.centerTile);

				if (distance <= habitatRadius) // animal instead of habitat tiles in circle to count distance from outside the area
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// inRangeOfFish is compared against a squared distance, so a value of 25 covers schools up to
	/// 5 tiles away.
	/// </summary>
	public bool TileInRangeOfFish(Tile tile)
	{
		var schools = tile.island.fishManager.fishSchools;

		foreach (var school in schools)
		{
			float squareDist = GetSqrDistance(tile, school.centerTile);

			if (squareDist <= Values.follower.inRangeOfFish)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Parents an animal's transform under the folder for its kind; an unlisted type leaves folder
	/// null, and SetParent then moves the animal to the scene root.
	/// </summary>
	public void RegisterNewAnimal(Transform transform, AnimalType type)
	{
		Transform folder = null;

		switch (type)
		{
			case AnimalType.Antelope:
				folder = antelopeFolder;
				break;
			case AnimalType.Lion:
				folder = lionFolder;
				break;
			case AnimalType.Ostrich:
				folder = ostrichFolder;
				break;
			case AnimalType.Hyena:
				folder = hyenaFolder;
				break;
			case AnimalType.Hippo:
				folder = hippoFolder;
				break;
		}

		transform.SetParent(folder);
	}

	/// <summary>
	/// Returns read-only wrappers over the live lists, so later habitat changes show through them;
	/// returns null for an unlisted type.
	/// </summary>
	public ReadOnlyCollection<Habitat> GetHabitatsByAnimalType(AnimalType type)
	{
		switch (type)
		{
			case AnimalType.Antelope:
				return antelopeHabitats.AsReadOnly();
			case AnimalType.Lion:
				return lionHabitats.AsReadOnly();
			case AnimalType.Ostrich:
				return ostrichHabitats.AsReadOnly();
			case AnimalType.Hyena:
				return hyenaHabitats.AsReadOnly();
			case AnimalType.Hippo:
				return hippoHabitats.AsReadOnly();
			default:
				return null;
		}
	}

	/// <summary>
	/// Recomputes the thriving flag for a kind. Empty habitats are ignored; the kind thrives when
	/// at least two habitats have animals and all but at most one of them are full. A flag that was
	/// true is only dropped when some non-full habitat holds no more than half of
	/// maxAnimalsInHabitat, rounded up. With max 6 (threshold 3), counts [0,6,6,2] give 3 valid and
	/// 2 full, so the kind thrives. With [6,5,5] it does not thrive now, but no habitat is at 3 or
	/// below, so a previous true is kept.
	/// </summary>
	public void CheckAnimalsThriving(AnimalType type)
	{
		bool prevThriving = GetThrivingByAnimalType(type);
		float thresholdFactor = 0.5f;

		bool foundBelowThresholdHabitat = false;
		var habitats = GetHabitatsByAnimalType(type);

		int emptyHabitatCount = 0;
		int fullHabitatCount = 0;

		int maxAnimalsInHabitat = Values.GetAnimalValuesByType(type).maxAnimalsInHabitat;
		int thresholdInhabitants = Mathf.CeilToInt(maxAnimalsInHabitat * thresholdFactor);

		foreach (var habitat in habitats)
		{
			if (habitat.inhabitants.Count == 0)
			{
				emptyHabitatCount++;
			}
			else if (habitat.inhabitants.Count == maxAnimalsInHabitat)
			{
				fullHabitatCount++;
			}
			else if (habitat.inhabitants.Count <= thresholdInhabitants)
			{
				foundBelowThresholdHabitat = true;
				// don't break the loop, because we want to know if other habitats are full
			}
		}

		int validHabitats = habitats.Count - emptyHabitatCount;
		bool singularHabitat = validHabitats <= 1;

		bool nowThriving = (singularHabitat == false) && (fullHabitatCount >= validHabitats - 1);

		bool animalsThriving = true;

		if (prevThriving && nowThriving == false && foundBelowThresholdHabitat == false)
		{
			animalsThriving = false;
		}

		if (animalsThriving)
		{
			switch (type)
			{
				case AnimalType.Antelope:
					antelopesThriving = nowThriving;
					break;
				case AnimalType.Lion:
					lionsThriving = nowThriving;
					break;
				case AnimalType.Ostrich:
					ostrichesThriving = nowThriving;
					break;
				case AnimalType.Hyena:
					hyenasThriving = nowThriving;
					break;
				case AnimalType.Hippo:
					hipposThriving = nowThriving;
					break;
			}
		}
	}

	public bool GetThrivingByAnimalType(AnimalType type)
	{
		switch (type)
		{
			case AnimalType.Antelope:
				return antelopesThriving;
			case AnimalType.Lion:
				return lionsThriving;
			case AnimalType.Ostrich:
				return ostrichesThriving;
			case AnimalType.Hyena:
				return hyenasThriving;
			case AnimalType.Hippo:
				return hipposThriving;
			default:
				return false;
		}
	}

	#region Cities

	public event Action<City> OnCityCreated;
	public event Action<City> OnCityRemoved;
	public event Action<City> OnCityRaized;
	public event Action<City> OnCityUnraized;

	private List<City> citiesToRemove = new List<City>(4);

	/// <summary>
	/// A tile qualifies when it is neither below sea nor at mountain height, holds no ore, is not
	/// to be avoided, and is desert, dry jungle, jungle, savannah or volcanic.
	/// </summary>
	public static bool IsValidCityLocation(Tile tile)
	{
		return !IsInvalidCityLocation(tile);
	}

	public static bool IsInvalidCityLocation(Tile tile)
	{
		return tile.height == Tile.Height.BelowSea
			|| tile.height == Tile.Height.Mountain
			|| tile.HasOre() || tile.ShouldAvoid()
			|| (tile.type != Tile.Type.Desert
			&& tile.type != Tile.Type.DryJungle
			&& tile.type != Tile.Type.Jungle
			&& tile.type != Tile.Type.Savannah
			&& tile.type != Tile.Type.Volcanic);
	}

	/// <summary>
	/// Places followerCap hut tiles evenly around an ellipse whose x radius is twice its y radius.
	/// Each angle turns the unit x vector about z, and the tile sits at center + (2·dx,
	/// dy)·(cityBoundariesCircle − hutStepsFrom). With radius 6, hutStepsFrom 2, four huts and no
	/// offset, the tiles land near (+8,0), (0,+4), (−8,0) and (0,−4) from the center. The int cast
	/// truncates, so float error just below a whole number moves a point one tile down. tiles2D is
	/// indexed directly, so the ellipse must fit inside the island grid.
	/// </summary>
	public TileDomain CreateFollowerDomain(Tile cityCenterTile)
	{
		var mapValues = Values.map;
		Island island = cityCenterTile.island;

		List<Tile> hutTiles = Memory.New<List<Tile>>();
		float circRadius = mapValues.cityBoundariesCircle;
		float hutSteps = circRadius - mapValues.hutStepsFrom;
		float dividedAngle = 360f / mapValues.followerCap;

		for (int i = 0; i < mapValues.followerCap; i++)
		{
			float hutAngle = mapValues.hutAngleOffset + dividedAngle * i;
			Vector3 rotated = Quaternion.AngleAxis(hutAngle, Vector3.forward) * new Vector3(1, 0);
			Vector2 direction = rotated;

			direction.Normalize();

			Vector2 tilePos = new Vector2(cityCenterTile.x, cityCenterTile.y) + new Vector2(direction.x * 2 * hutSteps, direction.y * hutSteps);
			Tile hutTile = island.tiles2D[(int)tilePos.x, (int)tilePos.y];
			hutTiles.Add(hutTile);
		}

		TileDomain domain = new TileDomain(hutTiles);

		return domain;
	}

	/// <summary>
	/// Uses the same elliptical layout as CreateFollowerDomain: feedbackObjectCap points starting
	/// at angle 0, at radius worldFeedbackBuildingsSteps plus a per-index offset for the indices
	/// listed in worldFeedbackBuildingStepOffsets. Each chosen tile is marked claimed.
	/// </summary>
	public List<Tile> GetWorldFeedbackObjectDomain(Tile cityCenterTile, TileDomain followerDomain)
	{
		var mapValues = Values.map;
		Island island = cityCenterTile.island;

		List<Tile> hutTiles = new List<Tile>(mapValues.feedbackObjectCap);

		for (int i = 0; i < mapValues.feedbackObjectCap; i++)
		{
			float circAngle = Mathf.PI * 2 / mapValues.feedbackObjectCap * i;

			Vector2 direction = new Vector2(Mathf.Cos(circAngle) * 2, Mathf.Sin(circAngle));

			// We need some manual offset for the first and second point so that they do not land on a follower hut domain point
			float offset = i < mapValues.worldFeedbackBuildingStepOffsets.Length ? mapValues.worldFeedbackBuildingStepOffsets[i] : 0;

			Vector2 tilePos = new Vector2(cityCenterTile.x, cityCenterTile.y) + direction * (mapValues.worldFeedbackBuildingsSteps + offset);
			Tile hutTile = island.tiles2D[(int)tilePos.x, (int)tilePos.y];
			hutTile.isClaimed = true;

			hutTiles.Add(hutTile);
		}

		return hutTiles;
	}

	/// <summary>
	/// Builds the city through cityCreator, registers it in the map and island lists, raises
	/// OnCityCreated and hands it to feedback controls. It also sets tutorial flags for a second
	/// city and for a harbour, and points DynamicTargetFinder at the newest city.
	/// </summary>
	public City CreateCity(Island island, Tile centerTile, List<Tile> cityTiles, TileDomain domain, bool addHistoryEvent = true)
	{
		City city = cityCreator.CreateCity(cityFolder, this, island, centerTile, cityTiles, domain, addHistoryEvent);

		citiesCreated++;

		cities.Add(city);
		island.cities.Add(city);

		if (OnCityCreated != null)
		{
			OnCityCreated(city);
		}

		FeedbackControls feedbackControls = CityCreator.GetInstance().feedbackControls;
		feedbackControls.AddCity(city);
		
		if (cities.Count >= 2)
		{
			TutorialFlags.Set(TutorialFlags.Flag.HavingTwoCities);
		}
		
		if (city.HasHarbor)
		{
			TutorialFlags.Set(TutorialFlags.Flag.CityWithHarbourBuilt);
		}

		DynamicTargetFinder.instance.SetCity(city.gameObject); // Must be set to any city for UI to make sense

		return city;
	}

	/// <summary>
	/// Tears down the city's filler and death huts, commandments, harbour and challenges right
	/// away, but only queues the city itself. TimeUnitUpdate later turns off its faith, removes it
	/// from both lists and destroys its GameObject.
	/// </summary>
	public void RemoveCity(City city)
	{
		if (OnCityRemoved != null)
		{
			OnCityRemoved(city);
		}
		
		razedCities--;
		city.fillerHuts.DestroyAllHuts();

		List<DeathHut> deathHuts = city.deathHuts;

		for (int i = 0; i < deathHuts.Count; i--, i++)
		{
			UnityEngine.Object.Destroy(deathHuts[i].gameObject);
			deathHuts.RemoveAt(i);
		}

		city.cProps.associations.StopFollowingAllCommandments();

		if (city.HasHarbor)
		{
			city.harbour.DestroyHarbour();
		}

		challengeSystem.RemoveAllChallengesByCity(city, 1, false);

		feedbackControls.RemoveCity(city);
		citiesToRemove.Add(city); // Is destroyed in the next TimeUnitUpdate
		deathHuts.Clear();
	}

	public int GetRazedCityCount()
	{
		return razedCities;
	}

	/// <summary>
	/// Cities waiting in citiesToRemove are still in cities and count here until the next
	/// TimeUnitUpdate.
	/// </summary>
	public int GetUnrazedCityCount()
	{
		return cities.Count - razedCities;
	}

	public void HighlightAllCities(City.HighlightedBy highlightType, bool p_highlight = true)
	{
		for (int i = 0; i < this.cities.Count; ++i) 
		{
			City city = cities[i];

			// Unity's overloaded bool treats destroyed cities as false, so they are skipped.
			if (city)
			{
				city.HighlightCity(highlightType, p_highlight);
			}
		}
	}

	#endregion //Cities

	#region Farms

	public int GetTotalFarmWork()
	{
		var workTime = 0;

		for (int i = farms.Count, j = 0; j < i; j++)
		{
			workTime += farms[j].availableWorkTime;
		}

		return workTime;
	}

	/// <summary>
	/// Maps each center tile to its farm. CreateFarm and DestroyFarm keep it in step with farms,
	/// and OnDeserialized rebuilds it; a raided farm leaves it as soon as it is raided.
	/// </summary>
	private Dictionary<Tile, Farm> tileFarmDictionary = new Dictionary<Tile, Farm>();

	public Farm GetFarm(Tile tile)
	{
		if (!tileFarmDictionary.TryGetValue(tile, out Farm farm))
		{
			farm = null;
		}

		return farm;
	}

	/// <summary>
	/// Turns targetTile into a farm and extraTiles into farm extras, marking each tile dirty, then
	/// registers the farm under its center tile. The farm drains a filled circle of
	/// farmDrainRadius. A center tile that already holds a farm makes Dictionary.Add throw.
	/// </summary>
	public Farm CreateFarm(Tile targetTile, List<Tile> extraTiles)
	{
		var island = targetTile.island;

		targetTile.SetType(Tile.Type.Farm);
		island.SetDirty(targetTile, Island.DirtyMode.All);

		var mapValues = Values.map;

		List<Tile> levelOneRingTiles = Memory.New<List<Tile>>();
		IslandGetters.GetFilledCircle(island, levelOneRingTiles, targetTile.x, targetTile.y, mapValues.farmDrainRadius);

		Farm f = new Farm(targetTile, levelOneRingTiles, mapValues.maxCrops, mapValues.cropDecayFrequency);

		for (int i = extraTiles.Count, j = 0; j < i; j++)
		{
			Tile t = extraTiles[j];
			f.extraTiles.Add(t);
			t.SetType(Tile.Type.FarmExtra);
			island.SetDirty(t, Island.DirtyMode.All);
		}

		f.UpdateDecoration();

		farms.Add(f);
		tileFarmDictionary.Add(targetTile, f);

		return f;
	}

	/// <summary>
	/// With raided set, the farm switches to its pillaged visuals and moves to raidedFarms, leaving
	/// farms and the lookup; UpdateFarms later calls this again without raided to finish it. The
	/// plain path reverts the center and extra tiles to desert, destroys all farm visuals and
	/// crops, and unregisters the farm. Unregistering a second time changes nothing, because both
	/// removes ignore missing entries.
	/// </summary>
	public bool DestroyFarm(Farm farm, bool raided = false)
	{
		if (farm == null)
		{
			Debug.Log("failed to destroy farm. farm is null.");
			return false;
		}

		if (raided)
		{
			farm.isRaized = true;
			farm.pillagedFarmObject.SetActive(true);
			farm.fireParticles.SetActive(true);
			farm.farmObject.SetActive(false);
			raidedFarms.Add(farm);
			tileFarmDictionary.Remove(farm.centerTile);
			RemoveFarm(farm);
		}
		else
		{
			for (int i = farm.extraTiles.Count, j = 0; j < i; j++)
			{
				Tile t = farm.extraTiles[j];
				t.SetType(Tile.Type.Desert);
				t.SetDirty(Island.DirtyMode.All);
			}

			if (farm.farmObject != null)
			{
				Destroy(farm.farmObject);
			}

			if (farm.pillagedFarmObject != null)
			{
				Destroy(farm.pillagedFarmObject);
			}

			if (farm.fireParticles != null)
			{
				Destroy(farm.fireParticles);
			}

			foreach(var go in farm.cropObjects)
			{
				Destroy(go);
			}

			farm.cropObjects.Clear();

			farm.centerTile.SetType(Tile.Type.Desert);
			farm.centerTile.SetDirty(Island.DirtyMode.All);

			farm.ClearDecoration();

			tileFarmDictionary.Remove(farm.centerTile);

			RemoveFarm(farm);
		}

		return true;
	}

	private void RemoveFarm(Farm farm)
	{
		farms.Remove(farm);

		foreach (City city in cities)
		{
			if (city)
			{
				city.RemoveFarm(farm);
			}
		}
	}

	/// <summary>
	/// Each tick a non-raided farm is removed if its tile is no longer a farm, its abandonTimer has
	/// reached farmTimeUnitsBeforeAbandoned, or it lacks energy. Otherwise a running abandonTimer
	/// counts up, and a failed Fertilize starts it at 1. With a limit of 5, the failure sets 1, the
	/// next four ticks reach 5, and the tick after that removes the farm.
	/// </summary>
	private void UpdateFarms()
	{
		var mapValues = Values.map;
		var followerValues = Values.follower;

		// Update farms
		foreach (Farm farm in farms)
		{
			if (farm.isRaized)
			{
				continue;
			}

			if (farm.centerTile.type != Tile.Type.Farm || farm.abandonTimer >= mapValues.farmTimeUnitsBeforeAbandoned || !farm.EnoughEnergyToExist())
			{
				farmsToRemove.Add(farm);
			}
			else if (farm.abandonTimer > 0)
			{
				farm.abandonTimer++;
			}
			else if (!farm.Fertilize())
			{
				farm.abandonTimer = 1;
				farm.decorationNeedsUpdate = true;
			}

			farm.UpdateDecoration();
		}

		// Destroyed after the loop because DestroyFarm removes from farms, which the foreach above
		// is reading.
		foreach (Farm farm in farmsToRemove)
		{
			DestroyFarm(farm);
		}

		farmsToRemove.Clear();

		// Runs backwards so RemoveAt leaves unvisited indices in place. With pillageTime 10 and
		// raizeTimer counting up from 0, ticks 1 to 4 keep fire and pillaged visuals on, ticks 5
		// to 9 turn the fire off and clear crops, and tick 10 destroys the farm.
		for (int i = raidedFarms.Count - 1; i >= 0; i--)
		{
			Farm farm = raidedFarms[i];

			farm.raizeTimer++;

			if (farm.raizeTimer >= followerValues.pillageTime)
			{
				DestroyFarm(farm);
				raidedFarms.RemoveAt(i);
			}
			else if (farm.raizeTimer >= 0.5f * followerValues.pillageTime)
			{
				farm.fireParticles.SetActive(false);

				for (int k = farm.cropObjects.Count - 1; k >= 0; k--)
				{
					foreach (var go in farm.cropObjects)
					{
						Destroy(go);
					}
				}

				farm.cropObjects.Clear();
			}
			else
			{
				farm.pillagedFarmObject.SetActive(true);
				farm.fireParticles.SetActive(true);
				farm.farmObject.SetActive(false);
			}
		}
	}

	#endregion

	#region Ores

	/// <summary>
	/// Fills lodes with ores according to Values.island.state. Isolated applies one setting to
	/// every island; Global draws counts once and picks lodes across all islands; Specific uses
	/// specificIslands[i] for world.islands[i], so it needs one entry per island. Obsidian goes
	/// first and needs lodes with minObsidianVolcanicTiles volcanic tiles. Each filled lode is
	/// marked used, so the candidate list is rebuilt for every lode.
	/// </summary>
	private void GenerateAllOres()
	{
		var mapValues = Values.map;

		switch (Values.island.state)
		{
			case IslandValues.GenerationState.Isolated:
			{
				foreach (Island island in world.islands)
				{
					IslandValues.IslandSettings value = Values.island.isolatedIsland;
					int lodesToGen = value.obsidianLodes.RandomValue();

					for (int i = 0; i < lodesToGen; ++i)
					{
						GenerateOresAtRequiredTileTypeLode(OreType.Obsidian, mapValues.obsidianOresPerLode.RandomValue(), Tile.Type.Volcanic, mapValues.minObsidianVolcanicTiles, true, GetPossibleLodesByIsland(island));
					}

					lodesToGen = value.metalLodes.RandomValue();

					for (int i = 0; i < lodesToGen; ++i)
					{
						GenerateOresAtRandomLode(OreType.Metal, mapValues.metalOresPerLode.RandomValue(), GetPossibleLodesByIsland(island));
					}

					lodesToGen = value.gemLodes.RandomValue();

					for (int i = 0; i < lodesToGen; ++i)
					{
						GenerateOresAtRandomLode(OreType.Gem, mapValues.gemOresPerLode.RandomValue(), GetPossibleLodesByIsland(island));
					}

					lodesToGen = value.goldLodes.RandomValue();

					for (int i = 0; i < lodesToGen; ++i)
					{
						GenerateOresAtRandomLode(OreType.Gold, mapValues.goldOresPerLode.RandomValue(), GetPossibleLodesByIsland(island));
					}
				}

				break;
			}
			case IslandValues.GenerationState.Global:
			{
				IslandValues.IslandSettings value = Values.island.globalIslands;
				int lodesToGen = value.obsidianLodes.RandomValue();

				for (int i = 0; i < lodesToGen; ++i)
				{
					GenerateOresAtRequiredTileTypeLode(OreType.Obsidian, mapValues.obsidianOresPerLode.RandomValue(), Tile.Type.Volcanic, mapValues.minObsidianVolcanicTiles, true, GetPossibleLodesAllIslands());
				}

				int oreCount = value.metalLodes.RandomValue();

				for (int i = 0; i < oreCount; ++i)
				{
					GenerateOresAtRandomLode(OreType.Metal, mapValues.metalOresPerLode.RandomValue(), GetPossibleLodesAllIslands());
				}

				oreCount = value.gemLodes.RandomValue();

				for (int i = 0; i < oreCount; ++i)
				{
					GenerateOresAtRandomLode(OreType.Gem, mapValues.gemOresPerLode.RandomValue(), GetPossibleLodesAllIslands());
				}

				oreCount = value.goldLodes.RandomValue();

				for (int i = 0; i < oreCount; ++i)
				{
					GenerateOresAtRandomLode(OreType.Gold, mapValues.goldOresPerLode.RandomValue(), GetPossibleLodesAllIslands());
				}

				break;
			}
			case IslandValues.GenerationState.Specific:
			{
				for (int i = 0; i < world.islands.Count; ++i)
				{
					Island island = world.islands[i];

					IslandValues.IslandSettings value = Values.island.specificIslands[i];
					int lodesToGen = value.obsidianLodes.RandomValue();

					for (int j = 0; j < lodesToGen; ++j)
					{
						GenerateOresAtRequiredTileTypeLode(OreType.Obsidian, mapValues.obsidianOresPerLode.RandomValue(), Tile.Type.Volcanic, mapValues.minObsidianVolcanicTiles, true, GetPossibleLodesByIsland(island));
					}

					lodesToGen = value.metalLodes.RandomValue();

					for (int j = 0; j < lodesToGen; ++j)
					{
						GenerateOresAtRandomLode(OreType.Metal, mapValues.metalOresPerLode.RandomValue(), GetPossibleLodesByIsland(island));
					}

					lodesToGen = value.gemLodes.RandomValue();

					for (int j = 0; j < lodesToGen; ++j)
					{
						GenerateOresAtRandomLode(OreType.Gem, mapValues.gemOresPerLode.RandomValue(), GetPossibleLodesByIsland(island));
					}

					lodesToGen = value.goldLodes.RandomValue();

					for (int j = 0; j < lodesToGen; ++j)
					{
						GenerateOresAtRandomLode(OreType.Gold, mapValues.goldOresPerLode.RandomValue(), GetPossibleLodesByIsland(island));
					}
				}

				break;
			}
			default:
				break;
		}
	}

	/// <summary>
	/// Picks a random unused valid lode and fills it; an empty list only logs a warning.
	/// </summary>
	private void GenerateOresAtRandomLode(OreType oreType, int oreCount, List<Lode> possibleLodes)
	{
		if (possibleLodes.Count == 0)
		{
			Debug.LogWarningFormat("Could not create ores at random lode. No valid and unused lode found. Ore type: {0}", oreType);
			return;
		}

		Lode lode = possibleLodes[UnityEngine.Random.Range(0, possibleLodes.Count)];

		GenerateOresInLode(oreType, lode, oreCount);
	}

	private List<Lode> GetPossibleLodesAllIslands()
	{
		List<Lode> possibleLodes = Memory.New<List<Lode>>();

		foreach (Island island in world.islands)
		{
			foreach (Lode lode in island.lodes)
			{
				if (lode.IsValid && lode.isUsed == false)
				{
					possibleLodes.Add(lode);
				}
			}
		}

		return possibleLodes;
	}

	private List<Lode> GetPossibleLodesByIsland(Island island)
	{
		List<Lode> possibleLodes = Memory.New<List<Lode>>();

		foreach (Lode lode in island.lodes)
		{
			if (lode.IsValid && lode.isUsed == false)
			{
				possibleLodes.Add(lode);
			}
		}

		return possibleLodes;
	}

	/// <summary>
	/// Keeps lodes with at least minTilesOfType tiles of tileType, stopping the count once that
	/// number is reached; a minimum of 0 accepts every valid unused lode.
	/// </summary>
	private void GenerateOresAtRequiredTileTypeLode(OreType oreType, int oreCount, Tile.Type tileType, int minTilesOfType, bool onlySpawnOnTileType, List<Lode> possibleLodes)
	{
		List<Lode> validLodes = Memory.New<List<Lode>>();

		foreach (Lode lode in possibleLodes)
		{
			if (lode.IsValid && lode.isUsed == false)
			{
				int tilesOfType = 0;

				foreach (Tile tile in lode.tiles)
				{
					if (tile.type == tileType)
					{
						tilesOfType++;

						if (tilesOfType >= minTilesOfType)
						{
							break;
						}
					}
				}

				if (tilesOfType >= minTilesOfType)
				{
					validLodes.Add(lode);
				}
			}
		}

		if (validLodes.Count == 0)
		{
			Debug.LogWarningFormat("Could not create ores at tile type lode. No valid and unused lode found. Ore type: {0}  Tile type: {1}", oreType, tileType);
			return;
		}

		Lode chosenLode = validLodes[UnityEngine.Random.Range(0, validLodes.Count)];

		GenerateOresInLode(oreType, chosenLode, oreCount, onlySpawnOnTileType);
	}

	public int GetTotalMineWork(OreType oreType)
	{
		int workTime = 0;

		List<Mine> mines = GetMineListByType(oreType);

		for (int i = 0; i < mines.Count; i++)
		{
			workTime += mines[i].availableWorkTime;
		}

		return workTime;
	}

	/// <summary>
	/// An ore that had a mine and still references it gets that mine unrazed and re-added to the
	/// list; otherwise a new Mine is built.
	/// </summary>
	public void CreateMine(Ore targetOre)
	{
		Mine m;

		if (targetOre.hadMine && targetOre.mine != null)
		{
			m = targetOre.mine;
			m.UnRaze();
		}
		else
		{
			m = new Mine(targetOre, targetOre.centerTile.island, this);
		}

		GetMineListByType(targetOre.oreType).Add(m);
	}

	/// <summary>
	/// Razes the mine and queues it; UpdateMines deletes it after razedMineBurningTime ticks.
	/// </summary>
	public void DestroyMine(Mine mine)
	{
		mine.ore.hasMine = false;
		minesToRemove.Add(mine);
		mine.Raze();
	}

	/// <summary>
	/// All or nothing: resultTiles gets the GetFilledRectangle area at corner offset (−4, −2) with
	/// sizes 10 and 5, but is cleared if any tile is not desert or savannah at height 0 or more.
	/// </summary>
	public void GetOreArea(Tile tile, List<Tile> resultTiles)
	{
		Island island = tile.island;

		IslandGetters.GetFilledRectangle(island, resultTiles, tile.x - 4, tile.y - 2, 10, 5);

		foreach (Tile t in resultTiles)
		{
			if (!((t.type == Tile.Type.Desert || t.type == Tile.Type.Savannah) && (int)t.height >= 0))
			{
				resultTiles.Clear();
				return;
			}
		}
	}

	/// <summary>
	/// Refuses tiles next to another ore, on a mountain, or nearer than tilesBetweenOres to a metal
	/// or gem ore; otherwise it spawns the ore, flags the tile and records its ore type. oreArea is
	/// copied because callers return their pooled list right after.
	/// </summary>
	public bool GenerateOre(Tile tile, List<Tile> oreArea, Lode lode, OreType oreType)
	{
		Island island = tile.island;

		if (DoesNeighboursContainOre(island, tile) || TileHelpers.IsMountain(tile))
		{
			return false;
		}

		if (IsAnyOreInRangeOfTile(tile))
		{
			return false;
		}

		Ore newOre = PrefabHelper.Spawn<Ore>(orePrefab, GetFolderByOreType(oreType));
		newOre.Initialize(tile, new List<Tile>(oreArea), lode, oreType);
		GetOreListByType(oreType).Add(newOre);

		tile.SetFlag(Tile.Flag.Ore);
		tile.hasOreType = oreType;

		return true;
	}

	public List<Ore> GetOreListByType(OreType oreType)
	{
		switch (oreType)
		{
			case OreType.Metal:
				return this.metalOres;

			case OreType.Gem:
				return this.gemOres;

			case OreType.Gold:
				return this.goldOres;

			case OreType.Obsidian:
				return this.obsidianOres;

			default:
				return null;
		}
	}

	public List<Mine> GetMineListByType(OreType oreType)
	{
		switch (oreType)
		{
			case OreType.Metal:
				return this.metalMines;

			case OreType.Gem:
				return this.gemMines;

			case OreType.Gold:
				return this.goldMines;

			case OreType.Obsidian:
				return this.obsidianMines;

			default:
				return null;
		}
	}

	public Transform GetFolderByOreType(OreType oreType)
	{
		switch (oreType)
		{
			case OreType.Metal:
				return this.oreFolder;

			case OreType.Gem:
				return this.gemFolder;

			case OreType.Gold:
				return this.goldFolder;

			case OreType.Obsidian:
				return this.obsidianFolder;

			default:
				return null;
		}
	}

	/// <summary>
	/// Only metal and gem ores are measured here; gold and obsidian ores are caught only by the
	/// neighbor test in GenerateOre.
	/// </summary>
	public bool IsAnyOreInRangeOfTile(Tile p_tile)
	{
		var mapValues = Values.map;

		for (int i = 0; i < this.metalOres.Count; ++i)
		{
			if (TileHelpers.Distance(p_tile, this.metalOres[i].centerTile) < mapValues.tilesBetweenOres)
			{
				return true;
			}
		}

		for (int i = 0; i < this.gemOres.Count; ++i)
		{
			if (TileHelpers.Distance(p_tile, this.gemOres[i].centerTile) < mapValues.tilesBetweenOres)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Marks the lode used and spawns up to count ores. Gem lodes with mountain-edge tiles and
	/// obsidian lodes with volcanic tiles get extraOresInPreferredBiome more, and part of them is
	/// placed on those tiles first. Count 4, extra 2 and preferredBiomePercent 0.5 give 6: 3 are
	/// tried on preferred tiles and any shortfall comes from the whole lode. With
	/// onlySpawnOnTileType, all 6 go to preferred tiles and the second pass is skipped. Returns the
	/// number placed.
	/// </summary>
	public int GenerateOresInLode(OreType oreType, Lode lode, int count, bool onlySpawnOnTileType = false)
	{
		lode.isUsed = true;
		bool hasPreferredBiome = false;

		Tile.Type preferredBiome = Tile.Type.Ocean;

		switch (oreType)
		{
			case OreType.Gem:
				preferredBiome = Tile.Type.MountainEdge;

				if (TileHelpers.TileListHasType(lode.tiles, preferredBiome))
				{
					hasPreferredBiome = true;
				}

				break;
			case OreType.Obsidian:
				preferredBiome = Tile.Type.Volcanic;

				if (TileHelpers.TileListHasType(lode.tiles, preferredBiome))
				{
					hasPreferredBiome = true;
				}

				break;
		}

		if (hasPreferredBiome)
		{
			count += Values.map.extraOresInPreferredBiome;
		}

		List<Tile> lodeTiles = ListPool<Tile>.Instance.Borrow();
		lodeTiles.AddRange(lode.tiles);
		int oresSpawned = 0;

		if (hasPreferredBiome)
		{
			int nextOreCount = onlySpawnOnTileType ? count : (int)(count * Values.map.preferredBiomePercent);
			List<Tile> preferredBiomeTiles = ListPool<Tile>.Instance.Borrow();

			foreach (Tile t in lodeTiles)
			{
				if (t.type == preferredBiome)
				{
					preferredBiomeTiles.Add(t);
				}
			}

			// Both lists are cleared of used tiles, so the second pass does not retry tiles the
			// first pass already tried.
			oresSpawned = SpawnOresInTileList(nextOreCount, preferredBiomeTiles, Memory.NewArray<List<Tile>>(preferredBiomeTiles, lodeTiles), lode, oreType);
			ListPool<Tile>.Instance.Release(preferredBiomeTiles);
		}

		if (!onlySpawnOnTileType && oresSpawned < count)
		{
			oresSpawned += SpawnOresInTileList(count - oresSpawned, lodeTiles, Memory.NewArray<List<Tile>>(lodeTiles), lode, oreType);
		}

		ListPool<Tile>.Instance.Release(lodeTiles);
		return oresSpawned;
	}

	/// <summary>
	/// Draws random tiles until count ores are placed or tileList is empty. Each drawn tile and its
	/// ore area leave every clear list; both callers include tileList among them, so the list
	/// shrinks each round and the loop ends.
	/// </summary>
	private int SpawnOresInTileList(int count, List<Tile> tileList, List<Tile>[] clearLists, Lode lode, OreType oreType)
	{
		int result = 0;

		while (result < count && tileList.Count > 0)
		{
			Tile tile = tileList.Random().value;
			List<Tile> oreArea = ListPool<Tile>.Instance.Borrow();
			GetOreArea(tile, oreArea);

			bool oreSpawned = GenerateOre(tile, oreArea, lode, oreType);

			if (oreSpawned)
			{
				result++;
			}

			foreach (List<Tile> clearList in clearLists)
			{
				if (clearList.Contains(tile))
				{
					clearList.Remove(tile);
				}
			}

			foreach (Tile tile2 in oreArea)
			{
				foreach (List<Tile> clearList in clearLists)
				{
					if (clearList.Contains(tile2))
					{
						clearList.Remove(tile2);
					}
				}
			}

			ListPool<Tile>.Instance.Release(oreArea);
		}

		return result;
	}

	/// <summary>
	/// Counts up the burning time of razed queued mines. At razedMineBurningTime each mine is
	/// unlinked from its ore, removed from both lists and destroyed; iterating backwards keeps
	/// unvisited indices in place.
	/// </summary>
	public void UpdateMines()
	{
		var followerValues = Values.follower;

		for (int i = minesToRemove.Count - 1; i >= 0; i--)
		{
			Mine mine = minesToRemove[i];

			if (mine.isRaized)
			{
				mine.raizeTimer++;

				if (mine.raizeTimer >= Values.map.razedMineBurningTime)
				{
					mine.ore.hasMine = false;
					minesToRemove.RemoveAt(i);
					GetMineListByType(mine.ore.oreType).Remove(mine);
					mine.destroyMine();
				}
			}
		}
	}

	/// <summary>
	/// Spawns the mesh prefab for the given ore kind under parent; an unlisted kind passes a null
	/// prefab.
	/// </summary>
	public OreMesh CreateOreMeshOfType(OreType oreType, Transform parent)
	{
		return PrefabHelper.Spawn<OreMesh>(GetPrefabByOreType(oreType), parent);
	}

	private GameObject GetPrefabByOreType(OreType oreType)
	{
		switch (oreType)
		{
			case OreType.Metal:
				return this.metalMeshPrefab;

			case OreType.Gem:
				return this.gemMeshPrefab;

			case OreType.Gold:
				return this.goldMeshPrefab;

			case OreType.Obsidian:
				return this.obsidianMeshPrefab;

			default:
				return null;
		}
	}
	#endregion
}
