/*
 * Turns a city's activity into expertise progress and manages the expertise buildings that
 * progress unlocks. Food and mining gains from the city's storage, plus global war, alliance and
 * trade events, feed per-type Expertise objects through AddProgress. When an expertise first
 * reaches level 1 while a slot is free, the acquisition is counted and onRequirementMet fires.
 * AddData then spawns a building, and each finished building tier raises that expertise's level
 * cap and records the first and second acquired types. Awake must run before Initialize (new city)
 * or OnDeserialized (loaded city), and both of those need the City component on the same object.
 */
using MapMagic;
using NewIslands;
using ProtoBuf;
using ProtoWrap;
using Skynet.Actions;
using Skynet.Manager;
using Skynet.Managers.ModularAgent;
using SmartLocalization;
using SmartLocalization.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using TerrainConstruction;
using UnityEngine;


[DisallowMultipleComponent]
[RequireComponent(typeof(City))]
[ProtoContract(AsReferenceDefault = true)]
public class CityExpertise : MonoBehaviour
{
    //-PROPERTIES----------------------------------------------

    public bool HasFreeExpertiseSlot => data.Count < Values.expertise.maxExpertises;
    public bool HasAcquiredExpertise => acquiredExpertises > 0;

    //-PUBLIC--------------------------------------------------

    [ProtoMember(1)]
    public ExpertiseType firstAcquiredExpertise;

    /// <summary>
    /// Set only by OnBuildingTierFinished, and only to a type that differs from
    /// firstAcquiredExpertise.
    /// </summary>
    [ProtoMember(2)]
    public ExpertiseType secondAcquiredExpertise;

    /// <summary>
    /// Raised by ReachedExpertiseRequirement with the type that just reached level 1, and only
    /// while a building slot is free.
    /// </summary>
    public Events.Event<ExpertiseType> onRequirementMet;

    //-SERIALIZABLES-------------------------------------------

    [ProtoContract(AsReferenceDefault = true)]
    public class ExpertiseData
    {
        [ProtoMember(1)]
        public ExpertiseType expertiseType;

        [ProtoMember(2)]
        public Tile centerTile;

        [ProtoMember(3)]
        public BuildingProject project;

        /// <summary>
        /// The building itself is not serialized, so its tier is copied here just before saving and
        /// reapplied after the building is rebuilt on load.
        /// </summary>
        [ProtoMember(4)]
        int save_tier;

        /// <summary>
        /// Not a proto member: after loading it stays null until OnDeserialized instantiates it
        /// again.
        /// </summary>
        public ExpertiseBuilding building;

        public ExpertiseData() { }
        
        [ProtoBeforeSerialization]
        void OnSerialize()
        {
            // Needs building to be set; an entry whose building was never spawned would fail here
            // during save.
            save_tier = building.CurrentTier;
        }

        /// <summary>
        /// Rebuilds the runtime building for a loaded entry, with the same placement as
        /// SpawnExpertiseBuilding, but it reattaches the saved project instead of creating a new
        /// one.
        /// </summary>
        public void OnDeserialized(CityExpertise cityExpertise)
        {
            ExpertiseBuilding buildingPrefab = Values.expertise.buildingPrefabs.FirstOrDefault(b => b.expertiseType == expertiseType);
            
            /// Get the lowest point of the center tile, for building placement.
            var lowestBuildableTile = IslandGetters.FilledCircle(centerTile.island, centerTile, 3)
                        .SelectMany(t => TileExtensions.Edges(t))
                        .Where(v => Vector3.Distance(v, centerTile.point) <= 4)
                        .Select(v => v.y).Min();

            // The height is the lowest edge vertex of tiles within three tiles of the center that
            // also lies within 4 units of it, plus 0.5. For example, with the center at y 2.0 and
            // the lowest nearby vertex at 1.2, the building sits at y 1.7. Min requires at least
            // one such vertex.
            var spawnPosition = new Vector3(centerTile.point.x, lowestBuildableTile + 0.5f, centerTile.point.z);
            building = Instantiate(buildingPrefab, spawnPosition, Quaternion.identity, cityExpertise.city.transform);
            building.Initialize(centerTile, cityExpertise.city);
            building.SetProject(project);
            // Without this subscription, tiers finished after a load would not raise the level cap
            // or record acquired types.
            building.onTierFinished += cityExpertise.OnBuildingTierFinished;
            if (project != null && project.constructionSite)
                project.constructionSite.OnDeserialized();

            // The tier is applied last, after the project and construction site are restored.
            building.SetTier(save_tier);
        }
    }

    /// <summary>
    /// Holds one entry per placed building, and its Count is what HasFreeExpertiseSlot compares
    /// with maxExpertises.
    /// </summary>
    [ProtoMember(3, AsReference = true)]
    List<ExpertiseData> data;

    /// <summary>
    /// Incremented in ReachedExpertiseRequirement; it counts acquisitions, not buildings.
    /// </summary>
    [ProtoMember(4)]
    int acquiredExpertises = 0;

    City city;

    //-INIT----------------------------------------------------

    Action<ExpertiseType> callbackReachedRequirement = (ExpertiseType a) => { };

    /// <summary>
    /// Both collections are created here so that Initialize, OnDeserialized and OnDestroy can rely
    /// on them being non-null.
    /// </summary>
    void Awake()
    {
        onRequirementMet = Memory.New<Events.Event<ExpertiseType>>();
        data = Memory.New<List<ExpertiseData>>();
    }

    /// <summary>
    /// For a newly created city only: it fills the expertise table from the tier arrays in
    /// Values.expertise, one Expertise per type except None, and starts listening.
    /// </summary>
    public void Initialize()
    {
        city = GetComponent<City>();

        firstAcquiredExpertise = ExpertiseType.None;
        secondAcquiredExpertise = ExpertiseType.None;

        var expertiseValues = Values.expertise;
        expertises.Add(ExpertiseType.Granary, new Expertise(expertiseValues.granaryLevelTiers, ExpertiseType.Granary));
        expertises.Add(ExpertiseType.Mining, new Expertise(expertiseValues.miningLevelTiers, ExpertiseType.Mining));
        expertises.Add(ExpertiseType.Diplomacy, new Expertise(expertiseValues.diplomacyLevelTiers, ExpertiseType.Diplomacy));
        expertises.Add(ExpertiseType.Warfare, new Expertise(expertiseValues.warfareLevelTiers, ExpertiseType.Warfare));
        expertises.Add(ExpertiseType.Trading, new Expertise(expertiseValues.tradeLevelTiers, ExpertiseType.Trading));
        expertises.Add(ExpertiseType.Construction, new Expertise(expertiseValues.constructionLevelTiers, ExpertiseType.Construction));

        ListenToEvents();
    }

    /// <summary>
    /// Protobuf has already restored expertises and data, so this only rebinds the city,
    /// re-subscribes and rebuilds each building.
    /// </summary>
    public void OnDeserialized()
    {
        city = GetComponent<City>();

        ListenToEvents();
        foreach (var expertiseData in data)
        {
            expertiseData.OnDeserialized(this);
        }
    }

    void ListenToEvents()
    {
        Map map = Map.current;
        // Uses city, so Initialize or OnDeserialized must assign it first.
        city.cProps.storage.OnFoodGained += OnFoodGained;
        city.cProps.storage.OnMiningMaterialAmountChanged += OnMiningMaterialGained;
        War.OnWarEnded += OnWarEnded;
        CityRelations.OnAllianceCreated += OnAllianceCreated;
        TradeRouteCompleted.OnTradeCompleted += OnTradeCompleted;
        // Passed to every Expertise.AddProgress call; it starts as an empty lambda, so this is
        // what makes reaching level 1 do anything.
        callbackReachedRequirement += ReachedExpertiseRequirement;
    }

    void OnDestroy()
    {
        //Remove all listening when destroyed
        if (city)
        {
            // The check skips storage unsubscription when the component is destroyed before city
            // was ever assigned.
            city.cProps.storage.OnFoodGained -= OnFoodGained;
            city.cProps.storage.OnMiningMaterialAmountChanged -= OnMiningMaterialGained;
        }
        War.OnWarEnded -= OnWarEnded;
        CityRelations.OnAllianceCreated -= OnAllianceCreated;
        TradeRouteCompleted.OnTradeCompleted -= OnTradeCompleted;
        callbackReachedRequirement -= ReachedExpertiseRequirement;

        foreach (var expertiseData in data)
        {
            // Loaded or spawned buildings subscribed this handler, so it is removed from each one
            // here.
            expertiseData.building.onTierFinished -= OnBuildingTierFinished;
        }

        onRequirementMet.RemoveAllListeners();
    }

    /// <summary>
    /// Refreshes the stored project reference so the next save writes the building's current
    /// project.
    /// </summary>
    public void UpdateData(ExpertiseBuilding building)
    {
        var foundData = data.Find(b => b.building == building);
        if (foundData != null)
        {
            foundData.project = building.BuildingProject;
        }
    }

    void OnMiningMaterialGained(float amount)
    {
        // The cast truncates fractional gains, so an amount of 2.7 adds 2 and an amount of 0.9
        // adds nothing.
        AddProgress(ExpertiseType.Mining, (int)amount);
    }

    void OnFoodGained(float amount)
    {
        AddProgress(ExpertiseType.Granary, (int)amount);
    }

    void OnWarEnded(War.Instance instance)
    {
        // Adds one point whether this city was the attacker or the defender.
        if (instance.attackCity == city || instance.defendCity == city)
        {
            AddProgress(ExpertiseType.Warfare, 1);
        }
    }

    void OnAllianceCreated(City city1, City city2)
    {
        // Only the city passed as city1 gains Diplomacy progress from the alliance.
        if (city1 == city)
        {
            AddProgress(ExpertiseType.Diplomacy, 1);
        }
    }

    void OnTradeCompleted(TradeDeal tradeDeal)
    {
        if (tradeDeal.tradeCityA == city || tradeDeal.tradeCityB == city) AddProgress(ExpertiseType.Trading, 1);
    }

    void OnBuildingTierFinished(ExpertiseType expertise)
    {
        // Every finished tier lets the expertise level one step further (two steps from cap 3), so
        // levelling stays gated behind construction.
        expertises[expertise].IncreaseLevelLimit();

        if (firstAcquiredExpertise == ExpertiseType.None)
        {
            firstAcquiredExpertise = expertise;
        }
        else if (this.secondAcquiredExpertise == ExpertiseType.None && firstAcquiredExpertise != expertise)
        {
            secondAcquiredExpertise = expertise;
        }
    }

    /// <summary>
    /// Progress is accepted only while a building slot is free or the type already has a building.
    /// With maxExpertises 2 and two buildings placed, a third type gains nothing.
    /// </summary>
    void AddProgress(ExpertiseType expertise, int amount)
    {
        if (!expertises.ContainsKey(expertise)) return;
        if (HasFreeExpertiseSlot || GetExpertiseBuilding(expertise) != null)
        {
            expertises[expertise].AddProgress(callbackReachedRequirement, amount);
        }
    }

    void ReachedExpertiseRequirement(ExpertiseType expertiseType)
    {
        // Slots are counted by placed buildings, so several types can reach level 1 and be counted
        // before any of them is built.
        if (HasFreeExpertiseSlot)
        {
            acquiredExpertises++;
            onRequirementMet.Invoke(expertiseType);
        }
    }

    public bool HasCompletedBoth()
    {
        // None is never added by Initialize, so this returns false until both acquired types have
        // been recorded.
        if (!expertises.ContainsKey(firstAcquiredExpertise)) return false;
        if (!expertises.ContainsKey(secondAcquiredExpertise)) return false;

        return expertises[firstAcquiredExpertise].IsFullLevel && expertises[secondAcquiredExpertise].IsFullLevel;
    }

    public void OnConstructionComplete(int value = 1)
    {
        AddProgress(ExpertiseType.Construction, value);
    }

    public int GetLevel(ExpertiseType type)
    {
        if (!expertises.ContainsKey(type)) return 0;
        return expertises[type].Level;
    }

    public float GetExpertiseLevelRatio(ExpertiseType expertise)
    {
        return expertises[expertise].LevelProgressRatio;
    }

    public ExpertiseBuilding GetExpertiseBuilding(ExpertiseType type)
    {
        var foundData = data.Find(b => b.expertiseType == type);
        if (foundData != null)
        {
            return foundData.building;
        }

        return null;
    }

    #region Tier Methods

    /// <summary>
    /// Appends to the caller's list. A built expertise qualifies when its level is one above the
    /// building tier and the tier is below 3; for example, level 2 with tier 1 qualifies. If the
    /// list then has fewer entries than maxExpertises, every type at level 1 without a building is
    /// added as a candidate for a new building.
    /// </summary>
    public void QualifiedForNextBuildTier(List<ExpertiseType> qualified)
    {
        if (!HasAcquiredExpertise) return;

        if (data.Count > 0)
        {
            foreach (ExpertiseData e in data)
            {
                if (expertises[e.expertiseType].Level == e.building.CurrentTier + 1 && e.building.CurrentTier < 3)
                {
                    qualified.Add(e.expertiseType);
                }
            }
        }
     
        if (qualified.Count >= Values.expertise.maxExpertises) return;

        foreach (KeyValuePair<ExpertiseType, Expertise> kvp in expertises)
        {
            if (kvp.Value.Level == 1 && !data.Exists(b => b.expertiseType == kvp.Key)) qualified.Add(kvp.Key);
        }
    }

    #endregion

    #region Expertise buildings

    /// <summary>
    /// Returns null without adding an entry when the level is still 0 or no prefab matches the
    /// type.
    /// </summary>
    public ExpertiseData AddData(ExpertiseType type, Tile centerTile)
    {
        var building = SpawnExpertiseBuilding(type, centerTile);
        if (building == null) return null;

        ExpertiseData expertiseData = new ExpertiseData {
            expertiseType = type,
            centerTile = centerTile,
            building = building,
            project = building.BuildingProject
        };

        data.Add(expertiseData);
        return expertiseData;
    }

    public IEnumerable<Expertise> GetExpertises() => expertises.Values;

    ExpertiseBuilding SpawnExpertiseBuilding(ExpertiseType type, Tile centerTile)
    {
        if (expertises[type].Level == 0) return null;

        ExpertiseBuilding buildingPrefab = Values.expertise.buildingPrefabs.FirstOrDefault(b => b.expertiseType == type);
        if (!buildingPrefab)
        {
            Debug.LogError("Couldn't find expertise building prefab with expertise type: " + type);
            return null;
        }

        /// Get the lowest point of the center tile, for building placement.
        var lowestBuildableTile = IslandGetters.FilledCircle(centerTile.island, centerTile, 3)
                    .SelectMany(t => TileExtensions.Edges(t))
                    .Where(v => Vector3.Distance(v, centerTile.point) <= 4)
                    .Select(v => v.y).Min();

        var spawnPosition = new Vector3(centerTile.point.x, lowestBuildableTile + 0.5f, centerTile.point.z);
        ExpertiseBuilding building = GameObject.Instantiate(buildingPrefab, spawnPosition, Quaternion.identity, city.transform);
        building.Initialize(centerTile, city);
        // A fresh building creates its own project; loaded buildings get theirs through SetProject
        // instead.
        building.CreateProject();
        building.onTierFinished += OnBuildingTierFinished;

        return building;
    }

    #endregion

    public List<Expertise> GetListOfExpertises()
    {
        return expertises.Values.ToList();
    }

    public Expertise GetExpertise(ExpertiseType type)
    {
        return expertises[type];
    }

    void ResetProgressToZero(ExpertiseType expertise)
    {
        // Clears level and progress but leaves CurrentMaxLevel unchanged.
        expertises[expertise].ResetProgressFull();
    }

    /// <summary>
    /// Serialized, so on load this field initializer's value is replaced by the saved table.
    /// </summary>
    [ProtoMember(5)]
    private ProtoWrap.Dictionary<ExpertiseType, Expertise> expertises = Memory.New<ProtoWrap.Dictionary<ExpertiseType, Expertise>>();
}
