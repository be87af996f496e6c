/*
 * Holds the state and behaviour of one settlement: its tiles, followers, rite areas, death huts,
 * farms and the queue of grown children waiting for a hut. All of it is saved through protobuf-net
 * ProtoMember tags. A new city is built by Awake and then Initialize; a loaded city is built by
 * Create, Awake and then OnDeserialized, which reconnects the references that are not saved.
 * Periodic calls (TimeUnitUpdate, AgeUpdate, RemoveDeadFollowers, AddNewFollowers) advance needs,
 * aging, energy drain and population. IsApplicable and IsCloseTo answer commandment conditions by
 * counting tiles, ores or followers, and RazeCity, UpdateRazingOfCity and RemoveCity take a city
 * down in stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Pools;
using Skynet.Actions;
using Skynet.Tasks;
using UnityEngine;

using Smooth.Slinq;
using ProtoWrap;
using Skynet;

/// <summary>
/// AsReferenceDefault makes protobuf-net track City by reference, so every saved object that points
/// at the same city is restored to point at one shared instance.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class City : MonoBehaviour, ICityID, ITarget, IWordApplicable, IClaimable
{
    #region PROTO SERIALIZATION

    /// <summary>
    /// First of the two localization keys that GetDefaultCityName joins into the default name;
    /// NonSerialized only keeps Unity from serializing it, while the ProtoMember tag still puts it
    /// in saves.
    /// </summary>
    [ProtoMember(24), NonSerialized]
    public string cityNameFirstLocalizationKey = string.Empty;
    [ProtoMember(26), NonSerialized]
    public string cityNameSecondLocalizationKey = string.Empty;
    /// <summary>
    /// The city's own tiles. Initialize sets Tile.Flag.City on each of them, the biome checks in
    /// IsApplicable and IsCloseTo count over them, and RemoveCity clears the flag and unclaims them
    /// again.
    /// </summary>
    [ProtoMember(9, AsReference = true)] [NonSerialized]
    public List<Tile> tiles;
    /// <summary>
    /// Supplies hut tiles: BirthFollower and DeliverFollower take a free one with TakeFreeHutTile,
    /// and GetHutCenterTiles feeds the filler huts. It is read by Initialize but never assigned
    /// there, so it must already be set before Initialize runs.
    /// </summary>
    [ProtoMember(2)] [NonSerialized]
    public TileDomain followerDomain;
    /// <summary>
    /// Chosen at random by SetRiteTiles from the ring just outside the city boundary.
    /// </summary>
    [ProtoMember(3)] [NonSerialized]
    public Tile riteCenterTile;
    /// <summary>
    /// Rite area around riteCenterTile; SetRiteTiles flags these tiles as city tiles and registers
    /// them as obstructions, and RemoveCity releases them.
    /// </summary>
    [ProtoMember(4, AsReference = true)] [NonSerialized]
    public List<Tile> riteTiles;
    [ProtoMember(5)] [NonSerialized]
    public int riteParticipants;
    /// <summary>
    /// Center of the second rite area, which SetRiteTiles keeps farther than cityBoundariesCircle +
    /// 1 from riteCenterTile.
    /// </summary>
    [ProtoMember(28)] [NonSerialized]
    public Tile socialRiteCenterTile;
    [ProtoMember(29, AsReference = true)] [NonSerialized]
    public List<Tile> socialRiteTiles;
    [ProtoMember(30)]
    public int socialRiteParticipants;
    /// <summary>
    /// Farms added and removed through AddFarm and RemoveFarm; GetAvailableFarmwork also prunes
    /// null entries from it.
    /// </summary>
    [ProtoMember(31)]
    public List<Farm> cityFarms;
    /// <summary>
    /// Death huts still on display; AgeUpdate drops each one once its AddTime call returns true.
    /// </summary>
    [ProtoMember(6)] [NonSerialized]
    public List<DeathHut> deathHuts;
    /// <summary>
    /// Live followers of this city. AddFollower and RemoveFollower keep it in step with
    /// OnCityFollowerListChanged, and most follower-based checks loop over it.
    /// </summary>
    [ProtoMember(40, AsReference = true), NonSerialized]
    public List<Follower> followers;
    /// <summary>
    /// Not saved. Followers collected here are processed and the list is cleared by
    /// RemoveDeadFollowers.
    /// </summary>
    [NonSerialized]
    public List<Follower> deadFollowers;
    /// <summary>
    /// Children old enough to move out, waiting in order for a free hut. EnqueueGrownChild ignores
    /// duplicates, AddNewFollowers drains it, and RebuildGrownChildrenQueue drops children whose
    /// parent has died.
    /// </summary>
    [ProtoMember(37)]
    public ProtoWrap.Queue<ChildData> grownChildrenQueue;
    
    /// <summary>
    /// Not saved; Initialize and OnDeserialized assign it again.
    /// </summary>
    [NonSerialized]
    public Map map;
    public Harbour harbour;
    public Vector3 boatPosition;
    [NonSerialized]
    public CommandmentManager cmdManager;

    /// <summary>
    /// Set once in Initialize or restored from the save. The transform is moved onto its point, and
    /// every radius check in this class is centred on its x and y.
    /// </summary>
    [ProtoMember(1)] 
    public Tile centerTile { get; private set; }
    [ProtoMember(34), NonSerialized]
    public Island island;
    [ProtoMember(11)]
    public bool isClaimed { get; set; }
    /// <summary>
    /// Cached formatted name. Until isCityNameDirty is set, the CityName getter overwrites it on
    /// each read.
    /// </summary>
    [ProtoMember(33)]
    private string cityName = string.Empty;
    /// <summary>
    /// Becomes true only once CityName is assigned a different name, from which point the getter
    /// stops regenerating the name from the localization keys.
    /// </summary>
    [ProtoMember(38)]
    private bool isCityNameDirty;
    /// <summary>
    /// Polled every frame by LateUpdate and cleared there once the project reports that it has
    /// finished.
    /// </summary>
    [ProtoMember(39)]
    public CityTerraformProject terraformProject;

    [ProtoMember(10)]
    public CityTiers cityTiers;
    public Skynet.Influence influence;
    public CityLeaderAnimation cityLeaderAnimator;

    [UnityEngine.SerializeField]
    private GameObject cityHighlightObject;

    private AdvisorManager advisorManager;

    private int[] faithWorldObjectOffsets;

    public Sprite citySymbolSprite;
    private Material borderMaterial;
    [SerializeField]
    private MeshRenderer borderRenderer;
    private List<HighlightedBy> highlightedByObjects;

    public FeedbackControls feedbackControls;
    public CityReactions cityReactions;

    /// <summary>
    /// AsReference saves this component by reference, so anything else pointing at the same
    /// CityProperties is restored to the same object.
    /// </summary>
    [ProtoMember(12, AsReference = true)]
    public CityProperties cProps;
    [ProtoMember(13), NonSerialized]
    public CityNeeds needs;

    /// <summary>
    /// The getter returns the stored name once one has been set; before that it rebuilds the name
    /// from the two localization keys on every read, so it follows the current localized text. Both
    /// getter and setter pass the text through CityNameFormat.
    /// </summary>
    public string CityName
    {
        get {
            return this.isCityNameDirty
                ? this.cityName
                : this.cityName = this.CityNameFormat(this.GetDefaultCityName());
        }

        set
        {
            // The incoming name is formatted first, so assigning text that formats to the current
            // name counts as no change: no event, history entry or analytics call is made.
            var formattedCityName = this.CityNameFormat(value);
            if (formattedCityName != this.cityName)
            {
                // Captured before the overwrite so the history event can record both the old and
                // the new name.
                var prevousCityName = this.cityName;
                this.cityName = formattedCityName;
                this.isCityNameDirty = true;
                this.OnCityNameChanged(formattedCityName);
                OnAnyCityRenamed(this);
                HistoryManager.AttemptAddHistoryEvent(
                    new HistoryEvents.HistoryEventCityRenamed(prevousCityName, formattedCityName));
                AnalyticHelper.RenameCity();
            }
        }
    }

    /// <summary>
    /// Ties the GameObject's name to ProtoMember 32, so the name, including the " (CityName)"
    /// suffix added by SetCityName, is written to saves and restored on load.
    /// </summary>
    [ProtoMember(32)]
    private string objectName {
        get { return base.name; }
        set { base.name = value; }
    }

    [ProtoMember(14)]
    public bool isRazed { get; set; }
    [ProtoMember(35)]
    public CityRelations cityRelations;
    [ProtoMember(36), NonSerialized]
    public CityObstructions obstructions;
    /// <summary>
    /// Counts the UpdateRazingOfCity calls made while the city is razed and no follower is
    /// migrating in; RemoveCity runs once it reaches razeDespawnThreshold, and UnrazeCity resets it
    /// to 0.
    /// </summary>
    [ProtoMember(15), NonSerialized]
    public int razeDespawnTimer;
    public FillerHuts fillerHuts;

    public float CurrentFaith
    {
        get { return this.cProps.faith.CurrentFaithUnits; }
    }

    /// <summary>
    /// Builds a new two-element array from Memory on every read, holding the first key at index 0
    /// and the second at index 1.
    /// </summary>
    public string[] CityNameKeys
    {
        get {
            var keys = Memory.NewArray<string>(2);
            keys[0] = this.cityNameFirstLocalizationKey;
            keys[1] = this.cityNameSecondLocalizationKey;
            return keys;
        }
    }

    #endregion

    /// <summary>
    /// Extra tiles that get filler huts. Initialize and OnDeserialized pass them to SpawnHuts
    /// together with the domain's hut center tiles, and then activate each tile's hut group.
    /// </summary>
    [ProtoMember(25, AsReference = true)]
    [NonSerialized]
    public List<Tile> worldFeedbackObjectDomain;

    /// <summary>
    /// Pre-incremented in BirthFollower before being handed to Follower.Initialize, so the first
    /// follower born here receives 1.
    /// </summary>
    [ProtoMember(27), NonSerialized]
    public int numberOfBirthedFollowers;

    /// <summary>
    /// Lazy filter, evaluated again on each enumeration, that skips followers whose deathEvent is
    /// set.
    /// </summary>
    public IEnumerable<Follower> LivingFollowers {
        get { return this.followers.Where(f => !f.deathEvent); }
    }

    /// <summary>
    /// Lazy filter over followers that are migrating; UpdateRazingOfCity holds the despawn timer
    /// while it yields anything.
    /// </summary>
    public IEnumerable<Follower> MovingInFollowers {
        get { return this.followers.Where(f => f.IsMigrating); }
    }

    [NonSerialized] public bool tradeTreatiesDirty;

    /// <summary>
    /// Tiles that DrainEnergy charges. It has no ProtoMember tag, so it is empty after load, and
    /// the Count == 0 guards in Initialize and OnDeserialized rebuild it exactly once.
    /// </summary>
    private List<Tile> drainTiles = new List<Tile>();

    /// <summary>
    /// The static hooks start as empty lambdas, so they can be invoked without a null check even
    /// when nobody has subscribed.
    /// </summary>
    public static Action<City> OnAnyCityRenamed = _ => { };
    public static Action<City> OnAnyCityBuilt = _ => { };
    public static Action<City> OnAnyCityRuined = _ => { };
    public static Action<City, ICollection<Follower>> OnCityFollowerListChanged = (_, __) => { };

    public Action<Follower> OnFollowerDied = _ => { };
    public Action<string> OnCityNameChanged = _ => { };
    /// <summary>
    /// Applied to both names that are set and names that are generated, so the stored cityName is
    /// always in capitalized-word form.
    /// </summary>
    public readonly Func<string, string> CityNameFormat = StringExtension.ToCapitalizedWords;

    /// <summary>
    /// Raised only by the cityID setter and only when the value changes; Initialize writes id
    /// directly, so setting the first ID raises nothing.
    /// </summary>
    public event NewCityEvent cityIndexChanged;

    [ProtoMember (18)]
    private int id;

    public int cityID
    {
        get { return this.id; }
        set {
            if (this.id != value)
            {
                this.id = value;
                if (this.cityIndexChanged != null) this.cityIndexChanged(this.id);
            }
        }
    }

    #region Unity Calls 

    /// <summary>
    /// Factory used during deserialization. The SerializationContext carries a SaveDataContext
    /// whose map supplies the prefab and the parent folder; the returned instance is then filled by
    /// the deserializer and finished by OnDeserialized.
    /// </summary>
    public static City Create(SerializationContext context)
    {
        var saveData = (SaveDataContext)context.Context;
        var city = PrefabHelper.Spawn<City>(saveData.map.cityPrefab, saveData.map.cityFolder);
        return city;
    }

    /// <summary>
    /// Caches the sibling components and allocates every container from Memory, so Initialize,
    /// OnDeserialized and SetRiteTiles can add to them without null checks.
    /// </summary>
    void Awake() {
        this.cityTiers = this.GetComponent<CityTiers>();
        this.cProps = this.GetComponent<CityProperties>();
        this.needs = this.GetComponent<CityNeeds>();
        this.cityRelations = this.GetComponent<CityRelations>();
        this.riteTiles = Memory.New<List<Tile>>();
        this.socialRiteTiles = Memory.New<List<Tile>>();
        this.deathHuts = Memory.New<List<DeathHut>>();
        this.followers = Memory.New<List<Follower>>();
        this.deadFollowers = Memory.New<List<Follower>>();
        this.grownChildrenQueue = Memory.New<ProtoWrap.Queue<ChildData>>();
        this.obstructions = Memory.New<CityObstructions>();
        this.highlightedByObjects = Memory.New<List<HighlightedBy>>();
        this.worldFeedbackObjectDomain = Memory.New<List<Tile>>();
    }

    /// <summary>
    /// Sets up a newly founded city. The order matters: island and centerTile are assigned before
    /// drainTiles and SetRiteTiles use them, cProps.ourCity is set before the cProps parts
    /// initialize, influence.Init runs before MarkInfluenceTiles, and the harbour is placed before
    /// HasHarbor is read. OnAnyCityBuilt fires last, on a fully built city.
    /// </summary>
    public void Initialize(int setID, Tile setCenterTile, List<Tile> setTiles, Map setMap, Island setIsland, CommandmentManager setCmdManager, FeedbackControls setFeedbackControls, Sprite p_citySymbolSprite, AdvisorManager setAdvisorManager, Material setBorderMaterial) {
        this.id = setID;
        this.map = setMap;
        this.island = setIsland;
        this.cmdManager = setCmdManager;
        this.feedbackControls = setFeedbackControls;
        this.advisorManager = setAdvisorManager;
        this.centerTile = setCenterTile;
        this.transform.position = setCenterTile.point;
        this.tiles = setTiles;

        // Collects a filled circle of radius cityEnergyDrainRadius around the center, then drops
        // tiles that are not walkable or are mountain edges. The Count guard keeps this from
        // running twice.
        if (this.drainTiles.Count == 0) {
            this.island.GetFilledCircle(this.drainTiles, this.centerTile.x, this.centerTile.y, Values.map.cityEnergyDrainRadius);
            this.drainTiles.RemoveAll(t => {
                return !t.IsWalkable() || t.type == Tile.Type.MountainEdge;
            });
        }
        // Needs island and centerTile, which are assigned above.
        this.SetRiteTiles();
        // Assigned before the Initialize calls below, which come after it and may read it.
        this.cProps.ourCity = this;
        this.cProps.monument.Initialize();
        this.cProps.doctrine.Initialize();
        this.cProps.trade.Initialize();
        this.cProps.faith.Initialize(this.cProps);
        this.cProps.expertise.Initialize();

        this.influence.Init(this);

        this.borderMaterial = setBorderMaterial;
        this.borderRenderer.sharedMaterial = this.borderMaterial;
        // The border stays hidden until HighlightCity enables it together with the highlight
        // object.
        this.borderRenderer.enabled = false;

        this.cityFarms = Memory.New<List<Farm>>();
        this.citySymbolSprite = p_citySymbolSprite;
        // Each city tile is flagged and marked fully dirty so the island refreshes it.
        foreach (var t in this.tiles) {
            t.SetFlag(Tile.Flag.City);
            this.island.SetDirty(t, Island.DirtyMode.All);
        }
        this.SetCitySymbol(p_citySymbolSprite);
        // For an ID of 5 the object is named "City 5"; SetCityName later appends the city name in
        // parentheses.
        this.name = "City " + setID;

        this.cityLeaderAnimator.associationBalloon.Init(cmdManager);
        // May assign harbour; the harbour sound plays only when a harbour was actually placed.
        Harbour.AttemptPlaceHarbour(this);
        if (this.HasHarbor) {
            var harbourSounds = this.GetComponent<AudioSource>();
            harbourSounds.Play();
        }

        this.cProps.associations.cmdManager = this.cmdManager;
        this.cProps.associations.Initialize();

        this.fillerHuts.city = this;
        // Copies the domain's hut center tiles into a new list, so adding
        // worldFeedbackObjectDomain does not change what the domain returned.
        var huts = new List<Tile>(this.followerDomain.GetHutCenterTiles());
        huts.AddRange(this.worldFeedbackObjectDomain);
        this.fillerHuts.SpawnHuts(this.centerTile, huts);
        for (int i = 0; i < worldFeedbackObjectDomain.Count; i++) {
            fillerHuts.ActivateFillerHutGroupByParentTile(worldFeedbackObjectDomain[i], true);
        }

        // Border meshes are built only when the global drawCityBorders setting is on.
        if (GlobalGameStatsManager.instance.drawCityBorders)
        {
            this.MarkInfluenceTiles();
        }

        OnAnyCityBuilt(this);
    }

    /// <summary>
    /// Rebuilds a loaded city. It reconnects the unsaved references, respawns filler huts,
    /// reparents and re-registers each saved follower on the map, and calls the OnDeserialized
    /// variants of the cProps parts instead of Initialize. Rite tiles and tile flags are not set
    /// again here; they come from the save.
    /// </summary>
    public void OnDeserialized(Map setMap, CommandmentManager setCmdManager, FeedbackControls setFeedbackControls, Sprite p_citySymbolSprite, AdvisorManager setAdvisorManager, Material setBorderMaterial) {
        this.map = setMap;
        this.cmdManager = setCmdManager;
        this.feedbackControls = setFeedbackControls;
        this.advisorManager = setAdvisorManager;
        this.borderMaterial = setBorderMaterial;
        this.borderRenderer.sharedMaterial = this.borderMaterial;
        this.borderRenderer.enabled = false;
        this.influence.Init(this);

        // The transform position is not saved, so it is restored from centerTile.
        this.transform.position = this.centerTile.point;
        
        this.SetCitySymbol(p_citySymbolSprite);
        this.fillerHuts.city = this;
        var huts = new List<Tile>(this.followerDomain.GetHutCenterTiles());
        huts.AddRange(this.worldFeedbackObjectDomain);
        this.fillerHuts.SpawnHuts(this.centerTile, huts);
        // Each follower is reparented without keeping its world position, given its city, map and
        // command manager again, added back to map.followers, and its home hut group is
        // reactivated.
        for (int i = 0; i < followers.Count; i++) {
            var f = followers[i];
            f.transform.SetParent(this.transform, worldPositionStays: false);
            f.OnDeserialized(this, this.map, this.cmdManager);
            this.map.followers.Add(f);
            fillerHuts.ActivateFillerHutGroupByParentTile(f.homeTile, true);
        }
        for (int i = 0; i < worldFeedbackObjectDomain.Count; i++)
        {
            fillerHuts.ActivateFillerHutGroupByParentTile(worldFeedbackObjectDomain[i], true);
        }
        // A freshly allocated list replaces a null cityFarms coming out of deserialization.
        if (this.cityFarms == null) {
            this.cityFarms = Memory.New<List<Farm>>();
        }
        this.cityLeaderAnimator.associationBalloon.Init(cmdManager);
        Harbour.AttemptPlaceHarbour(this);
        if (this.HasHarbor) {
            var harbourSounds = this.GetComponent<AudioSource>();
            harbourSounds.Play();
        }

        this.cProps.associations.cmdManager = this.cmdManager;
        this.cProps.associations.Initialize();
        this.cProps.monument.OnDeserialized();
        this.cProps.faith.OnDeserialized(this.cProps);
        this.cProps.expertise.OnDeserialized();
        // Recomputes the averages from the restored needs, so values derived from them are current
        // before the next update.
        needs.UpdateAverage();

        if (GlobalGameStatsManager.instance.drawCityBorders)
        {
            this.MarkInfluenceTiles();
        }

        // drainTiles is not saved, so this rebuilds it with the same filter that Initialize uses.
        if (this.drainTiles.Count == 0) {
            this.island.GetFilledCircle(this.drainTiles, this.centerTile.x, this.centerTile.y, Values.map.cityEnergyDrainRadius);
            this.drainTiles.RemoveAll(t => {
                return !t.IsWalkable() || t.type == Tile.Type.MountainEdge;
            });
        }
    }

    /// <summary>
    /// Samples influence.edgeTiles and keeps a point only when its flat XZ squared distance from
    /// the last kept point exceeds nextRadius squared. For example, with cityBorderDetail 12,
    /// nextRadius is 8, so kept points lie more than 8 units apart (64 squared); a higher detail
    /// value gives denser points. The points are converted to the city's local space and turned
    /// into the border mesh.
    /// </summary>
    public void MarkInfluenceTiles()
    {
        int nextRadius = 20 - Values.map.cityBorderDetail;

        // Starts at the origin, so the first edge tile is kept unless it lies within nextRadius of
        // the world origin.
        Vector3 lastPostion = Vector3.zero;

        float positionY = 0;
        float groundHeight = 0;

        List<Vector3> positions = ListPool<Vector3>.Instance.Borrow();

        foreach (Tile edgeTile in this.influence.edgeTiles) {

            Vector3 pos = edgeTile.point;
            Vector3 delta = pos - lastPostion;

            float distance = delta.ToFlat().sqrMagnitude;

            if (distance > nextRadius * nextRadius) {
                // Points below the height limit are raised by borderHeightOverGround and remember
                // their ground height. Higher points reuse the last remembered ground height,
                // which is 0 if no low point has been kept yet, so the border does not climb over
                // high terrain.
                if (pos.y < Values.map.borderMaxAllowedHeight) //only elevate borders below the maximum allowed height
                {
                    positionY = pos.y + Values.map.borderHeightOverGround;
                    groundHeight = pos.y;
                }
                else {
                    positionY = groundHeight;
                }
                positions.Add(this.transform.InverseTransformPoint(pos.x, positionY, pos.z));
                lastPostion = pos;
            }
        }

        // The mesh is assigned as sharedMesh and is destroyed explicitly in OnDestroy, since a
        // mesh created at runtime is not freed along with the GameObject.
        var bm = BorderBuilder.BuildMesh(positions, 10f);

        MeshFilter mf = this.borderRenderer.GetComponent<MeshFilter>();
        mf.sharedMesh = bm;

        ListPool<Vector3>.Instance.Release(positions);
    }

    /// <summary>
    /// Checks the terraform project every frame. When it finishes, a positive bulletin links to the
    /// project's center tile and the reference is cleared so it is not reported again; otherwise
    /// its work tiles are refreshed.
    /// </summary>
    private void LateUpdate()
    {
        if (terraformProject != null)
        {
            if (terraformProject.CheckIfFinished())
            {
                BulletinBoard.instance.AddMessage(new BulletinMessage(
                    BulletinMessage.MessageCategory.Project,
                    KeyString.FromParams(KeyString.Key("BULLETIN_MSG_TERRAFORMCOMPLETE_TITLE")),
                    KeyString.FromParams(
                        KeyString.Text(this.CityName),
                        KeyString.Key("BULLETIN_MSG_TERRAFORMCOMPLETE_TEXT")),
                    CommandmentManager.instance.GetWordSprite(terraformProject.GetTargetBiome()),
                    BulletinBoard.instance.wordSpriteSize,
                    terraformProject.centerTile.SnapTo,
                    GlobalSFXStore.StoreUI.notificationPositive));

                this.terraformProject = null;
            }
            else
            {
                this.terraformProject.UpdateWorkTiles();
            }
        }
    }

    #endregion

    #region Needs

    /// <summary>
    /// Only base needs are recalculated here; the per-follower need update happens in AgeUpdate.
    /// </summary>
    public void TimeUnitUpdate()
    {
        this.needs.CalculateBaseNeeds();
    }
    #endregion

    #region Aging 
    /// <summary>
    /// Advances the slower aging tick: death huts age and expire, doctrine and monument age only
    /// when the city is not razed, and needs and energy drain run either way.
    /// </summary>
    public void AgeUpdate()
    {

        // The index advances only when nothing is removed, because RemoveAt shifts the next hut
        // into slot i.
        for (int i = 0; i < this.deathHuts.Count;) {
            var eachDeathHut = this.deathHuts[i];
            if (eachDeathHut.AddTime()) {
                this.deathHuts.RemoveAt(i);
            } else {
                i++;
            }
        }

        if (!this.isRazed) {
            this.cProps.doctrine.AgeUpdate();
            this.cProps.monument.AgeUpdate();
        }
        this.FollowerNeedsUpdate();

        this.DrainEnergy();
    }

    /// <summary>
    /// Needs are updated, then averaged, then turned into happiness, in that order. The monument
    /// adds happiness only once it is fully built.
    /// </summary>
    private void FollowerNeedsUpdate()
    {
        this.needs.UpdateNeeds();
        this.needs.UpdateAverage();

        this.needs.GenerateHappinessFromNeeds();

        if (this.cProps.monument.MonumentObject.IsFullyBuilt) {
            this.cProps.monument.AddHappinessFromMonument();
        }
    }

    /// <summary>
    /// Counts each follower plus their children; for example 3 followers, one with 2 children, give
    /// popCount 5. drainAmount is cityEnergyDrainBase times the curve value at that count, divided
    /// by the size of the whole drain area to get costPerTile. Only the tiles selected by the noise
    /// below are charged that cost.
    /// </summary>
    public void DrainEnergy() {
        var mapValues = Values.map;
        int popCount = 0;
        foreach (var f in this.followers) {
            popCount++;
            if (f.children.Count > 0) {
                popCount += f.children.Count;
            }
        }
        float drainAmount = mapValues.cityEnergyDrainBase * mapValues.cityEnergyDrainMultiplier.Evaluate(popCount);
        float costPerTile = drainAmount / drainTiles.Count;

        List<Tile> spentTiles = ListPool<Tile>.Instance.Borrow();
        for (int i = 0; i < drainTiles.Count; i++) {
            // Maps index i to i / Count * 100 and samples Perlin noise at (x, x). The noise is
            // deterministic, so for a given drain area the same subset of tiles, those scoring at
            // least 0.5, is charged on every call.
            float x = (float)i / (float)drainTiles.Count;
            x *= 100f;
            float value = Mathf.PerlinNoise(x, x);
            if (value >= 0.5f) {
                spentTiles.Add(drainTiles[i]);
            }
        }
        
        this.centerTile.island.water.SpendEnergyFrom(spentTiles, costPerTile);
        ListPool<Tile>.Instance.Release(spentTiles);
    }

    /// <summary>
    /// Passes each dead follower to DeadFollower, then clears the list. DeadFollower removes from
    /// followers, not from deadFollowers, so the cached count stays valid during the loop.
    /// </summary>
    public void RemoveDeadFollowers()
    {
        bool addToQueue = false;
        int count = this.deadFollowers.Count;
        for (int i = 0; i < count; i++)
        {
            var eachFollower = this.deadFollowers[i];
            // If any dead follower had a child at or above ageToMoveOut, that child may be waiting
            // in grownChildrenQueue, so the queue is rebuilt afterwards to drop children with no
            // living parent.
            foreach (var d in eachFollower.children) {
                if (d.myAge >= Values.follower.ageToMoveOut) {
                    addToQueue = true;
                }
            }
            this.DeadFollower(eachFollower);
        }
        this.deadFollowers.Clear();

        if (addToQueue) {
            RebuildGrownChildrenQueue();
        }
    }

    /// <summary>
    /// Copies the queue into a pooled list, clears it, and enqueues again only children whose
    /// parent IsAlive. The original order is kept.
    /// </summary>
    public void RebuildGrownChildrenQueue() {
        var children = ListPool<ChildData>.Instance.Borrow();
        children.AddRange(this.grownChildrenQueue);
        this.grownChildrenQueue.Clear();
        foreach (var c in children) {
            if (c.myParent.IsAlive) {
                this.grownChildrenQueue.Enqueue(c);
            }
        }
        ListPool<ChildData>.Instance.Release(children);
    }

    public void AddNewFollowers()
    {
        // We need to defer the items that could not find available houses to the next update cycle
        var deferred = ListPool<ChildData>.Instance.Borrow();
        // A failed child is not enqueued again inside the loop, because that would keep Count
        // above zero and the loop would never end.
        while (this.grownChildrenQueue.Count > 0) {
            var next = this.grownChildrenQueue.Dequeue();
            // Children that fail but belong to another city are not deferred, so they leave this
            // queue for good. DeliverFollower returns true for a child with no follower object, so
            // such entries are dropped as well.
            if (!this.DeliverFollower(next) && next.myCity == this) {
                deferred.Add(next);
            }
        }

        // Deferred children go back in their original relative order and are retried on the next
        // AddNewFollowers call.
        foreach (ChildData c in deferred) {
            this.grownChildrenQueue.Enqueue(c);
        }
        ListPool<ChildData>.Instance.Release(deferred);
    }
    #endregion

    #region Followers

    /// <summary>
    /// The event fires on every add, including adding a follower that is already in the list.
    /// </summary>
    public void AddFollower(Follower follower) {
        this.followers.Add(follower);
        City.OnCityFollowerListChanged(this, this.followers);
    }

    public void RemoveFollower(Follower follower) {
        // The event fires only when the follower was actually in the list and has been removed.
        if (this.followers.Remove(follower))
        {
            City.OnCityFollowerListChanged(this, this.followers);
        }
    }

    public void EnqueueGrownChild(ChildData followerChild) {
        // Contains is a linear scan of the queue; a child already queued is ignored rather than
        // added twice.
        if (this.grownChildrenQueue.Contains(followerChild)) return;
        this.grownChildrenQueue.Enqueue(followerChild);
    }

    public void BirthEvent() {
        var c = this.followers.Count;
        for (int i = 0; i < c; i++) {
            this.followers[i].birthEvent = true;
        }
    }

    /// <summary>
    /// Returns null and spawns nothing when the follower domain has no free hut tile. Otherwise it
    /// spawns a follower and a hut, registers the follower with both the city and the map,
    /// initializes it with the next birth number, applies doctrine decor when a doctrine is set,
    /// and activates the filler huts at the new home.
    /// </summary>
    public Follower BirthFollower() {
        Tile followerTile = this.followerDomain.TakeFreeHutTile();
        if (followerTile == null) {
            return null;
        }

        // Takes every edge vertex of the tiles within radius 2 that lies no more than 2.8 units
        // from the hut tile's point, and picks the lowest height, so the hut sits at the lowest
        // nearby ground.
        float nextY = this.island
                          .FilledCircle (followerTile, 2)
                          .SelectMany (t => t.Edges())
                          .Where (v => Vector3.Distance (v, followerTile.point) <= 2.8f)
                          .Select (v => v.y)
                          .Min ();
        Vector3 hutPos = new Vector3 (followerTile.point.x, nextY, followerTile.point.z);
        Follower newFollower = PrefabHelper.Spawn<Follower> (this.map.followerPrefab, this.transform);
        Hut hut = PrefabHelper.Spawn<Hut> (this.map.followerHutPrefab, hutPos, Quaternion.identity, this.transform);
        FollowerValues followerValues = Values.follower;

        this.AddFollower (newFollower);
        this.map.followers.Add (newFollower);
        newFollower.Initialize (this, followerTile, hut, this.map, this.cmdManager, this.feedbackControls, followerValues.foodBirthStart, followerValues.hunger, followerValues.hungerMax, ++this.numberOfBirthedFollowers, 0);
        if (this.cProps.doctrine.specificValues.doctrineType != DoctrineType.Undefined) {
            hut.ActivateDecorByDoctrineType (this.cProps.doctrine.specificValues.doctrineType);
        }

        this.fillerHuts.ActivateFillerHutGroupByParentTile (followerTile, true);
        hut.Init ();
        return newFollower;
    }

    /// <summary>
    /// A parent already at childrenMax gets no child. Otherwise the new child is recorded on the
    /// parent, the "Overpopulation" information panel is opened, and the ManyBabies check runs.
    /// </summary>
    public void BirthFollowerToParent(Follower parent) {
        if (parent.children.Count < Values.follower.childrenMax) {
            var childData = this.SpawnChild(parent);
            parent.children.Add(childData);
            InformationPanel.instance.Open("Overpopulation");

            this.AllFollowersHaveBabiesCheck();
        }
    }

    /// <summary>
    /// Returns at the first follower without children, so the ManyBabies target and tutorial flag
    /// are set only when every follower has at least one child. With no followers at all the loop
    /// does not run and the flag is set.
    /// </summary>
    private void AllFollowersHaveBabiesCheck()
    {
        foreach (var aFollower in this.followers)
        {
            if (aFollower.children.Count == 0)
            {
                return;
            }
           
        }
        DynamicTargetFinder.instance.SetManyBabiesCity(this.gameObject);
        TutorialFlags.Set(TutorialFlags.Flag.ManyBabies);
    }

    /// <summary>
    /// Returns true when the child has no follower object, which makes AddNewFollowers drop it
    /// after logging an error. It returns false for migrating children, children of another city,
    /// or when no hut is free; in those cases the child stays with its parent.
    /// </summary>
    public bool DeliverFollower(ChildData child) {
        if (child.thisChildFollower == null) {
            Debug.LogError("Child follower is null");
            return true;
        }

        if (child.migrating || child.myCity != this) return false;

        Tile newHomeTile = this.followerDomain.TakeFreeHutTile();
        if (newHomeTile == null)
            return false;

        //only remove when a home is found
        child.myParent.children.Remove(child);

        child.myParent.homeHut.ReturnBabyTile (child.myHomeTile);

        // Existing orders are cancelled first, so the new order replaces the WaitForever order
        // given in SpawnChild.
        child.thisChildFollower.agent.CancelAllOrders ();

        // One CreateFollower order, run by the child's own agent: CreateNewFollower with the old
        // and new home tiles, city, parent and age, followed by DestroySelf.
        var orders = Skynet.Order.Create();
        var createNewFollowerAction = Skynet.Action.Create<Skynet.Actions.CreateNewFollower>();
        createNewFollowerAction.Set(false, 0, child.myHomeTile, newHomeTile, child.myCity, child.myParent, child.myAge);
        orders.SetAndClear(Skynet.Task.CreateFollower);
        orders.AddAction(createNewFollowerAction);
        orders.AddAction(Skynet.Action.Create<Skynet.Actions.DestroySelf>().Set(false));
        child.thisChildFollower.agent.AddOrder(orders);

        Statistics.GetInstance().followerBirths++;
        return true;
    }

    /// <summary>
    /// Reserves a baby tile in the parent's hut and spawns an unselectable child SimpleFollower
    /// there, under the parent's home city transform. The child gets an Unassigned task that waits
    /// forever, so it idles until DeliverFollower replaces its orders, and its ChildData starts at
    /// model tier 0 without notification.
    /// </summary>
    private ChildData SpawnChild(Follower parentFollower) {
        Tile homeTile = parentFollower.homeHut.TakeBabyTile();
        var child = PrefabHelper.Spawn<SimpleFollower>(this.map.simpleFollowerPrefab, 
                                                       homeTile.point, 
                                                       Quaternion.identity, 
                                                       parentFollower.homeCity.transform);
        child.Init(SimpleFollower.Model.Child, 
                   parentFollower.homeCity, 
                   homeTile,
                   this.island,
                   Resource.Undefined);
        ChildData spawnedChild = Memory.New<ChildData>();
        
        var childTask = Skynet.Order.Create();
        childTask.SetAndClear(Skynet.Task.Unassigned);
        childTask.AddAction(Skynet.Action.Create<Skynet.Actions.WaitForever>().Set(false));
        child.CanBeSelected = false;
        child.agent.AddOrder(childTask);

        spawnedChild.InitializeData(parentFollower, child, homeTile);
        spawnedChild.ChangeModelTier(0, silent: true);

        Statistics.GetInstance().cribBirths++;

        return spawnedChild;
    }
    #endregion

    #region Follower Death
    /// <summary>
    /// Ignores null. Otherwise it notifies the advisor, spawns a death hut at the follower's home
    /// tile for deathHutDuration, sets tutorial flags, kills the follower and raises
    /// OnFollowerDied, removes it from the city and map lists, deactivates its filler huts, and
    /// destroys the object after deathDestroyDelay seconds.
    /// </summary>
    public void DeadFollower(Follower follower) {

        if (follower == null) return;

        this.advisorManager.DeadFollower(follower);

        if (follower.homeTile == null) Debug.LogError("HomeTile is null when creating Death Hut");
        DeathHut deathHut = PrefabHelper.Spawn<DeathHut>(this.map.deathHutPrefab, follower.homeTile.point, Quaternion.identity, this.map.deathHutFolder);
        deathHut.Initialize(this, follower.homeTile, follower.causeOfDeath, Values.map.deathHutDuration);
        this.deathHuts.Add(deathHut);

        DynamicTargetFinder.instance.SetDeathHut(deathHut.gameObject);

        if (cProps.doctrine.HasRecievedDoctrine)
        {
            TutorialFlags.Set(TutorialFlags.Flag.FollowerWithDoctrieDeath);
        }

        // A cannibalized follower always sets its flag. An animal death sets the animal flag only
        // when the word for that animal has been discovered.
        if (follower.causeOfDeath == CauseOfDeath.Cannibalized)
        {
            TutorialFlags.Set(TutorialFlags.Flag.FollowerCannibalized);
        } else if ((follower.causeOfDeath == CauseOfDeath.KilledByLion && WordDiscovery.instance.IsWordDiscovered(Word.Lion)) || (follower.causeOfDeath == CauseOfDeath.KilledByHyena && WordDiscovery.instance.IsWordDiscovered(Word.Hyena)) || (follower.causeOfDeath == CauseOfDeath.KilledByHippo && WordDiscovery.instance.IsWordDiscovered(Word.Hippo)))
        {
            TutorialFlags.Set(TutorialFlags.Flag.FollowerDiedByAnimal);
        }

        follower.Die();
        this.OnFollowerDied(follower);

        this.RemoveFollower(follower);
        this.map.followers.Remove(follower);

        this.fillerHuts.ActivateFillerHutGroupByParentTile(follower.homeTile, false);

        GameObject.Destroy (follower.gameObject, follower.deathDestroyDelay);

        // Checked after the removal above, so the warning fires when the map's follower count
        // drops to exactly 2.
        if (this.map.followers.Count == 2)
        {
            BulletinBoard.instance.AddMessage(new BulletinMessage(
                                                  BulletinMessage.MessageCategory.Follower,
                                                  KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERLEFTWARNING_TITLE")),
                    KeyString.FromParams(
                        KeyString.Key("BULLETIN_MSG_FOLLOWERLEFTWARNING_TEXT1"),
                        KeyString.Text(this.map.followers.Count.ToString()),
                        KeyString.Key("BULLETIN_MSG_FOLLOWERLEFTWARNING_TEXT2")),
                BulletinBoard.instance.followerSprite,
                BulletinBoard.instance.followerSpriteSize,
                this.SelectAndSnapTo,
                GlobalSFXStore.StoreUI.notificationNegative));
        }
    }
    #endregion

    /// <summary>
    /// Appends matching followers that are not already in result, so calling it for several cities
    /// collects a list without duplicates. Each Contains call is a linear scan of result.
    /// </summary>
    public void AddFollowersWithProperty(List<Follower> result, Word property) {
        var c = this.followers.Count;
        for (int i = 0; i < c; i++) {
            if (this.followers[i].IsApplicable(property) && !result.Contains (this.followers[i])) {
                result.Add(this.followers[i]);
            }
        }
    }

    /// <summary>
    /// Condition checks for a commandment foundation go through the Word overload below.
    /// </summary>
    public bool IsApplicable(CommandmentFoundation foundation) {
        return this.IsApplicable (foundation.condition);
    }
    /// <summary>
    /// Decides whether a commandment word applies to the city. Biome and trait words need a strict
    /// majority, ore and farm words a count threshold, and event or animal words any single match.
    /// Words not listed log a warning and count as applicable.
    /// </summary>
    public bool IsApplicable(Word property) {
        var mapValues = Values.map;
        var comVal = Values.commandment;
        switch (property) {
            case Word.Unassigned: // equals 'any'
                return true;
            // BIOME
            case Word.Desert: {
                    int matches = 0;
                    int mismatches = 0;
                    for (int i = 0, len = this.tiles.Count; i < len; i++) {
                        var eachTile = this.tiles[i];
                        if (eachTile.type == Tile.Type.Desert) {
                            matches++;
                        } else {
                            mismatches++;
                        }
                    }
                    return matches > mismatches;
                }
            // Only DryJungle tiles count as matches here, while GetProminentBiome counts Jungle as
            // well.
            case Word.Jungle: {
                    int matches = 0;
                    int mismatches = 0;
                    for (int i = 0, len = this.tiles.Count; i < len; i++) {
                        var eachTile = this.tiles[i];
                        if (eachTile.type == Tile.Type.DryJungle) {
                            matches++;
                        } else {
                            mismatches++;
                        }
                    }
                    return matches > mismatches;
                }
            case Word.Savannah: {
                    int matches = 0;
                    int mismatches = 0;
                    for (int i = 0, len = this.tiles.Count; i < len; i++) {
                        var eachTile = this.tiles[i];
                        if (eachTile.type == Tile.Type.Savannah) {
                            matches++;
                        } else {
                            mismatches++;
                        }
                    }
                    return matches > mismatches;
                }
            // Farms come from influence.farms, not from cityFarms.
            case Word.Farm:
            {
                if (this.influence.farms.Count >= comVal.buildingsRequiredForCheck) {
                    return true;
                }
                return false;
            }
            // OREs
            case Word.Metals:
            case Word.Gems:
            case Word.Gold:
            case Word.Obsidian: {
                    // Maps the word to an ore type; the case labels above admit only these four
                    // words.
                    var oreType = 
                    (property == Word.Metals) ? OreType.Metal : 
                        (property == Word.Gems) ? OreType.Gem : 
                        (property == Word.Gold) ? OreType.Gold :
                        (property == Word.Obsidian) ? OreType.Obsidian : OreType.NoOre;
                        
                    if (oreType == OreType.NoOre)
                    {
                        return false;
                    }

                    int matches = 0;
                    // For example, cityBoundariesCircle 5 plus cityRadiusForCheck 2 searches a
                    // filled circle of radius 7 around the center.
                    int cityRadius = mapValues.cityBoundariesCircle + comVal.cityRadiusForCheck;

                    List<Tile> filledcircle = ListPool<Tile>.Instance.Borrow();
                    this.island.GetFilledCircle(filledcircle, this.centerTile.x, this.centerTile.y, cityRadius);
                    int tilesAroundAmount = filledcircle.Count;
                    List<Ore> ores = this.map.GetOreListByType(oreType);
                    int oresAmount = ores.Count;
                    // Counts every ore of this type whose center tile falls inside the circle. The
                    // cost grows with tiles in the circle times ores on the map.
                    for (int i = 0; i < tilesAroundAmount; i++) {
                        var tileAround = filledcircle[i];
                        for (int j = 0; j < oresAmount; j++) {
                            var ore = ores[j];
                            if (ore.centerTile == tileAround) {
                                matches++;
                            }
                        }
                    }
                    ListPool<Tile>.Instance.Release(filledcircle);
                    if (matches >= comVal.propertyRequiredForCheck) {
                        return true;
                    }
                    return false;
                }
            // Strict majority of followers: 3 hungry out of 5 gives 3 > 2, which is true; 2 out of
            // 4 is false, and a city with no followers is always false.
            case Word.Overfed:
            case Word.Hungry:
            case Word.Happy:
            case Word.Unhappy:
            case Word.Young:
            case Word.Old:
            case Word.Socialise:
            case Word.MiddleAged: {
                    int matches = 0;
                    int mismatches = 0;
                    for (int i = 0, len = this.followers.Count; i < len; i++) {
                        if (this.followers[i].IsApplicable(property)) {
                            matches++;
                        } else {
                            mismatches++;
                        }
                    }
                    return matches > mismatches;
                
                }
            // True as soon as one follower has a child.
            case Word.Birth: {
                    for (int i = 0, len = this.followers.Count; i < len; i++) {
                        if (this.followers[i].children.Count > 0) {
                            return true;
                        }
                    }
                    return false;
                }
            case Word.Death: {
                    for (int i = 0, len = this.followers.Count; i < len; i++) {
                        var eachFollower = this.followers[i];
                        if (eachFollower.isCloseToDeath) {
                            return true;
                        }
                    }
                    return false;
                }
            case Word.Antelope:
            case Word.Lion:
            case Word.Ostrich:
            case Word.Hyena:
            case Word.Hippo: {
                for (int i = 0, len = this.followers.Count; i < len; i++){
                    var eachFollower = this.followers[i];
                    if (eachFollower.IsApplicable(property)) {
                        return true;
                    }
                }
                return false;
            }
            // Any single relation with an active alliance is enough; War below works the same way
            // with atWar.
            case Word.Alliance: {
                foreach (var eachOpinion in cityRelations.opinionsOfOthers.Values) {
                    if (eachOpinion.allianceActive) {
                        return true;
                    }
                }
                return false;
            }
            case Word.War: {
                foreach (var eachOpinion in cityRelations.opinionsOfOthers.Values) {
                    if (eachOpinion.atWar) {
                        return true;
                    }
                }
                return false;
            }
            case Word.Trade: {
                return this.cProps.trade.activeTradeDeals.Count > 0;
            }
            case Word.Fish: {
                var popSize = this.followers.Count;
                for (int i = 0; i < popSize; i++) {
                    var follower = this.followers[i];
                    if (follower.IsApplicable (property)) {
                        return true;
                    }
                }
                return false;
            }
            // Both words reduce to whether a harbour was placed.
            case Word.Ocean:
            case Word.Coast: {
                return this.HasHarbor;
            }
            case Word.Berries: {
                foreach (var follower in this.followers) {
                    if (follower.IsApplicable(property)) {
                        return true;
                    }
                }
                return false;
            }
            // Words with no case log a warning and still return true, so they never block a
            // commandment.
            default: {
                Debug.LogWarningFormat(this, "{0} is not implemented in IsApplicable", property);
                return true;
            }
        }
    }

    public bool HasHarbor
    {
        get { return this.harbour != null; }
    } 

    /// <summary>
    /// Desert, Savannah and DryJungle need a strict majority of the city's own tiles. Mountain
    /// counts Mountain and MountainEdge tiles in the extended radius against
    /// propertyRequiredForCheck, and Ocean counts BelowSea tiles against half of it. Other types
    /// log a warning and return true.
    /// </summary>
    public bool IsCloseTo(Tile.Type property) {
        var mapValues = Values.map;
        var comVal = Values.commandment;
        switch (property) {
            case Tile.Type.Desert:
            case Tile.Type.Savannah:
            case Tile.Type.DryJungle:
            {
                    int matches = 0;
                    int mismatches = 0;
                    for (int i = 0, len = this.tiles.Count; i < len; i++) {
                        var eachTile = this.tiles[i];
                        if (property == eachTile.type) {
                            matches++;
                        } else {
                            mismatches++;
                        }
                    }
                    return matches > mismatches;
                }
            case Tile.Type.Mountain: {
                    int matches = 0;
                    int cityRadius = mapValues.cityBoundariesCircle + comVal.cityRadiusForCheck;

                    List<Tile> filledcircle = ListPool<Tile>.Instance.Borrow();
                    this.island.GetFilledCircle(filledcircle, this.centerTile.x, this.centerTile.y, cityRadius);
                    for (int i = filledcircle.Count, j = 0; j < i; j++) {
                        var tileAround = filledcircle[j];
                        if (tileAround.type == Tile.Type.Mountain || tileAround.type == Tile.Type.MountainEdge) {
                            matches++;
                        }
                    }
                    ListPool<Tile>.Instance.Release(filledcircle);
                    if (matches >= comVal.propertyRequiredForCheck) {
                        return true;
                    }
                    return false;
                }
            case Tile.Type.Ocean: {
                    int matches = 0;
                    int cityRadius = mapValues.cityBoundariesCircle + comVal.cityRadiusForCheck;

                    List<Tile> filledcircle = ListPool<Tile>.Instance.Borrow();
                    this.island.GetFilledCircle(filledcircle, this.centerTile.x, this.centerTile.y, cityRadius);
                    for (int i = filledcircle.Count, j = 0; j < i; j++) {
                        var tileAround = filledcircle[j];
                        if (tileAround.height == Tile.Height.BelowSea) {
                            matches++;
                        }
                    }
                    ListPool<Tile>.Instance.Release(filledcircle);
                    // Integer division halves the threshold and rounds down, so a threshold of 5
                    // needs only 2 sea tiles.
                    if (matches >= comVal.propertyRequiredForCheck / 2) {
                        return true;
                    }
                    return false;
                }
            default: {
                    Debug.LogWarningFormat(this, "{0} is not implemented in IsCloseTo", property);
                    return true;
                }
        }
    }
    /// <summary>
    /// Lake and River count tiles in the extended radius carrying the flag, against half the
    /// threshold rounded down. Other flags log a warning and return true.
    /// </summary>
    public bool IsCloseTo(Tile.Flag property) {
        var mapValues = Values.map;
        var comVal = Values.commandment;
        switch (property) {
            case Tile.Flag.Lake:
            case Tile.Flag.River: {
                    int matches = 0;
                    int cityRadius = mapValues.cityBoundariesCircle + comVal.cityRadiusForCheck;

                    List<Tile> filledcircle = ListPool<Tile>.Instance.Borrow();
                    this.island.GetFilledCircle(filledcircle, this.centerTile.x, this.centerTile.y, cityRadius);
                    for (int i = filledcircle.Count, j = 0; j < i; j++) {
                        var tileAround = filledcircle[j];
                        if (tileAround.HasFlagAll(property)) {
                            matches++;
                        }
                    }
                    ListPool<Tile>.Instance.Release(filledcircle);
                    if (matches >= comVal.propertyRequiredForCheck / 2) {
                        return true;
                    }
                    return false;
                }
            default: {
                    Debug.LogWarningFormat(this, "{0} is not implemented in IsCloseTo", property);
                    return true;
                }
        }
    }
    /// <summary>
    /// Animal words are delegated to the map's range check from the center tile. Metals and Gems
    /// count ores of that kind in the extended radius against the full threshold, and other words
    /// log a warning and return true.
    /// </summary>
    public bool IsCloseTo(Word property) {
        var mapValues = Values.map;
        var comVal = Values.commandment;
        switch (property) {
            case Word.Unassigned: // equals 'any'
                return true;
            // Animal types
            case Word.Antelope:
            case Word.Lion:
            case Word.Ostrich:
            case Word.Hyena:
            case Word.Hippo:
                return this.map.TileInRangeOfAnimalTypeByWord(this.centerTile, property);
            case Word.Metals: {
                    int matches = 0;
                    int cityRadius = mapValues.cityBoundariesCircle + comVal.cityRadiusForCheck;

                    List<Tile> filledcircle = ListPool<Tile>.Instance.Borrow();
                    this.island.GetFilledCircle(filledcircle, this.centerTile.x, this.centerTile.y, cityRadius);
                    int tilesAroundAmount = filledcircle.Count;
                    int oresAmount = this.map.metalOres.Count;
                    for (int i = 0; i < tilesAroundAmount; i++) {
                        var tileAround = filledcircle[i];
                        for (int j = 0; j < oresAmount; j++) {
                            var ore = this.map.metalOres[j];
                            if (ore.centerTile == tileAround) {
                                matches++;
                            }
                        }
                    }
                    ListPool<Tile>.Instance.Release(filledcircle);
                    if (matches >= comVal.propertyRequiredForCheck) {
                        return true;
                    }
                    return false;
                }
            case Word.Gems: {
                    int matches = 0;
                    int cityRadius = mapValues.cityBoundariesCircle + comVal.cityRadiusForCheck;

                    List<Tile> filledcircle = ListPool<Tile>.Instance.Borrow();
                    this.island.GetFilledCircle(filledcircle, this.centerTile.x, this.centerTile.y, cityRadius);
                    for (int i = 0; i < filledcircle.Count; i++) {
                        var tileAround = filledcircle[i];
                        for (int j = 0; j < this.map.gemOres.Count; j++) {
                            var ore = this.map.gemOres[j];
                            if (ore.centerTile == tileAround) {
                                matches++;
                            }
                        }
                    }
                    ListPool<Tile>.Instance.Release(filledcircle);
                    if (matches >= comVal.propertyRequiredForCheck) {
                        return true;
                    }
                    return false;
                }
            default: {
                    Debug.LogWarningFormat(this, "{0} is not implemented in IsCloseTo", property);
                    return true;
                }
        }
    }
    /// <summary>
    /// Picks two rite areas on the ring just outside the city boundary. Each area is filled to
    /// radius 2, flagged as city and registered as obstructions.
    /// </summary>
    private void SetRiteTiles() {
        var mapValues = Values.map;

        List<Tile> circle = ListPool<Tile>.Instance.Borrow();
        this.island.GetCircle(circle, this.centerTile.x, this.centerTile.y, mapValues.cityBoundariesCircle + 1);
        // Sea, mountain-height and ore tiles are never used for rite areas; the same filter is
        // applied to every list built below.
        circle.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        Tile randomRitePos = circle.Random().value;
        this.riteCenterTile = randomRitePos;

        this.island.GetCircle(this.riteTiles, randomRitePos.x, randomRitePos.y, 1);
        this.riteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        this.riteTiles.Shuffle();

        // Removes every ring tile within cityBoundariesCircle + 1 of the first rite center, so the
        // social rite center is drawn from tiles farther away. The loop runs backwards so RemoveAt
        // does not skip elements.
        for (int i = circle.Count - 1; i >= 0; i--)
        {
            if (TileHelpers.RealDistance(randomRitePos, circle[i]) <= mapValues.cityBoundariesCircle + 1)
            { 
                circle.RemoveAt(i);
            }
        }

        // UnityEngine.Random.Range with int bounds excludes the upper bound, so the index stays
        // inside the list; the pooled ring is released only after the pick.
        var randomSocialRitePos = circle[UnityEngine.Random.Range(0, circle.Count)];
        ListPool<Tile>.Instance.Release(circle);
        this.socialRiteCenterTile = randomSocialRitePos;
        
        this.island.GetCircle(this.socialRiteTiles, randomSocialRitePos.x, randomSocialRitePos.y, 1);
        this.socialRiteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        this.socialRiteTiles.Shuffle();
        // The radius-2 fill goes into the same lists, and is filtered again before the tiles are
        // flagged and dirtied.
        this.island.GetFilledCircle(this.riteTiles, randomRitePos.x, randomRitePos.y, 2);
        this.riteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        for (int i = 0; i < this.riteTiles.Count; i++) {
            this.riteTiles[i].SetFlag(Tile.Flag.City);
            this.island.SetDirty(this.riteTiles[i], Island.DirtyMode.All);
        }

        this.island.GetFilledCircle(this.socialRiteTiles, randomSocialRitePos.x, randomSocialRitePos.y, 2);
        this.socialRiteTiles.RemoveAll(t => t.height == Tile.Height.BelowSea || t.height == Tile.Height.Mountain || t.HasOre());
        for (int i = 0; i < this.socialRiteTiles.Count; i++) {
            this.socialRiteTiles[i].SetFlag(Tile.Flag.City);
            this.island.SetDirty(this.socialRiteTiles[i], Island.DirtyMode.All);
        }
        this.obstructions.AddObstructionTiles(this.riteTiles);
        this.obstructions.AddObstructionTiles (this.socialRiteTiles);
    }
    /// <summary>
    /// Raises safety for everyone, plays the leader's success animation, and lowers
    /// DiplomacyWarRatio by 2; WarWasLost below lowers safety and esteem and raises the ratio by 1.
    /// </summary>
    public void WarWasWon() {
        this.needs.ActionDoneForAll(Need.Safety, 1f);
        this.cityLeaderAnimator.Success();

		this.needs.DiplomacyWarRatio -= 2f;
    }

    public void WarWasLost() {
        this.needs.NegativeActionForAll(Need.Safety, 1f);
        this.needs.NegativeActionForAll(Need.Esteem, 1f);
        this.cityLeaderAnimator.Defeat();

		this.needs.DiplomacyWarRatio++;
    }

    /// <summary>
    /// Reverses the razed state: the timer and flag are reset, huts are shown, the original
    /// commandments are followed again, the harbour is made usable and its sound resumes, every
    /// existing city is added back to the relations list, and a neutral bulletin is posted.
    /// </summary>
    public void UnrazeCity() {
        this.isRazed = false;
        this.razeDespawnTimer = 0;
        this.fillerHuts.HideAllHuts(false);
        this.cProps.associations.RegisterFollowingOfAllOriginalCommandments();
        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCity(HistoryEvents.EventType.CityRebuilt, this));
        if (this.HasHarbor) {
            this.harbour.SetUsable(true);
            this.GetComponent<AudioSource>().Play();
        }

        cityRelations.AddAllExistingCitiesToRelationsList();

        BulletinBoard.instance.AddMessage(new BulletinMessage(
                                              BulletinMessage.MessageCategory.City,
                KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYUNRAZED_TITLE")),
                KeyString.FromParams(
                    KeyString.Text(this.CityName),
                    KeyString.Key("BULLETIN_MSG_CITYUNRAZED_TEXT")),
                this.citySymbolSprite,
                BulletinBoard.instance.citySymbolSpriteSize,
                this.SelectAndSnapTo,
                GlobalSFXStore.StoreUI.notificationNeutral));
    }

    /// <summary>
    /// Tears down the city's links before marking it razed. It removes relation lines that touch
    /// this city, trade deals in other cities that involve it, and its entry in their relations;
    /// clears its own opinions; and sends the simple followers of its own deals home before
    /// RemoveAllTrades runs.
    /// </summary>
    public void RazeCity() {
        var drawTradeRelationsLine = DrawTradeRelationsLine.instance;
        for (int i = 0; i < drawTradeRelationsLine.allRelationLines.Count; i++) {
            var relationsLine = drawTradeRelationsLine.allRelationLines[i];
            if (relationsLine.city == this || relationsLine.otherCity == this) {
                // i is stepped back after RemoveAt, so the element that moves into slot i is still
                // checked.
                drawTradeRelationsLine.allRelationLines.RemoveAt(i);
                GameObject.Destroy(relationsLine.gameObject);
                i--;
            }
        }
        foreach (var eachOpinion in cityRelations.opinionsOfOthers.Values) {
            for (int i = 0; i < eachOpinion.theirCity.cProps.trade.activeTradeDeals.Count; i++) {
                TradeDeal tradeConnection = eachOpinion.theirCity.cProps.trade.activeTradeDeals[i];
                if (tradeConnection.tradeCityA == this || tradeConnection.tradeCityB == this) {
                    eachOpinion.theirCity.cProps.trade.activeTradeDeals.RemoveAt(i);
                    i--;
                }
            }
            eachOpinion.theirCity.cityRelations.RemoveCityFromRelationsList(this);
        }
        cityRelations.opinionsOfOthers.Clear();
        for (int i = 0; i < this.cProps.trade.activeTradeDeals.Count; i++) {
            TradeDeal tc = this.cProps.trade.activeTradeDeals[i];
            if (tc == null) {
                UnityEngine.Debug.LogWarning("trade deal is null");
                continue;
            }
            tc.SendAllSimpleFollowersHome();
        }
        // Set before UpdateRazingOfCity, which returns early for cities that are not razed; the
        // call below therefore already counts the first despawn tick.
        this.isRazed = true;
        this.cityLeaderAnimator.associationBalloon.Hide();
        this.fillerHuts.HideAllHuts(true);
        this.cProps.trade.RemoveAllTrades();
        this.cProps.associations.KillAllPriests();
        this.UpdateRazingOfCity();
        this.cProps.faith.OnRazeCity();
        this.cProps.associations.StopFollowingAllCommandments();
        this.cProps.associations.RemoveAllShellAssociations();
        this.LeaveAllUnaffectedLists();
        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCity(HistoryEvents.EventType.CityRazed, this));
        OnAnyCityRuined(this);
        if (this.HasHarbor) {
            this.harbour.SetUsable(false);
            this.GetComponent<AudioSource>().Stop();
        }

        BulletinBoard.instance.AddMessage(new BulletinMessage(
                                              BulletinMessage.MessageCategory.City,
                KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYRAZED_TITLE")),
                KeyString.FromParams(
                    KeyString.Text(this.CityName),
                    KeyString.Key("BULLETIN_MSG_CITYRAZED_TEXT")),
                this.citySymbolSprite,
                BulletinBoard.instance.citySymbolSpriteSize,
                this.centerTile.SnapTo,
                GlobalSFXStore.StoreUI.notificationNegative));
    }

    /// <summary>
    /// The timer advances only while the city is razed and no follower is moving in. With
    /// razeDespawnThreshold 3, the third counted call removes the city.
    /// </summary>
    public void UpdateRazingOfCity() {
        if (!this.isRazed || this.MovingInFollowers.Count() > 0) return;
        this.razeDespawnTimer++;

        if (this.razeDespawnTimer >= Values.map.razeDespawnThreshold) {
            this.RemoveCity();
        }
    }

    /// <summary>
    /// Drops relations with every city on the map, clears obstructions, removes the City flag from
    /// the rite, social rite and city tiles and unclaims them, marks them dirty, and then hands the
    /// city to map.RemoveCity.
    /// </summary>
    public void RemoveCity() {
        List<City> cities = this.map.cities;
        for (int i = 0; i < cities.Count; i++) {
            cityRelations.RemoveCityFromRelationsList(cities[i]);
        }

        this.obstructions.ClearAllObstructions();
        TileHelpers.ClearFlagOnTiles(this.riteTiles, Tile.Flag.City);
        TileHelpers.ClaimTiles(this.riteTiles, false);
        this.island.SetDirty(this.riteTiles, Island.DirtyMode.All);
        TileHelpers.ClearFlagOnTiles(this.socialRiteTiles, Tile.Flag.City);
        TileHelpers.ClaimTiles(this.socialRiteTiles, false);
        this.island.SetDirty(this.socialRiteTiles, Island.DirtyMode.All);
        TileHelpers.ClearFlagOnTiles(this.tiles, Tile.Flag.City);
        TileHelpers.ClaimTiles(this.tiles, false);
        this.island.SetDirty(this.tiles, Island.DirtyMode.All);
        this.map.RemoveCity(this);
    }

    public void SelectCity()
    {
        // Looks up feedbackControls through CityCreator when it is missing, and does nothing if it
        // is still missing afterwards.
        CheckFeedbackReference();

        if (!feedbackControls) { return; }

        this.feedbackControls.SelectCity(this, true);
    }

    private void CheckFeedbackReference()
    {
        if (!feedbackControls)
            feedbackControls = CityCreator.GetInstance().feedbackControls;
    }

    /// <summary>
    /// Used as the click callback for several bulletin messages.
    /// </summary>
    public void SelectAndSnapTo()
    {
        SelectCity();

        this.centerTile.SnapTo();
    }

    /// <summary>
    /// Compares only the X and Z positions, so a difference in height does not add to the distance.
    /// </summary>
    public float GetDistanceToCity(City p_otherCity)
    {
        return Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(p_otherCity.transform.position.x, p_otherCity.transform.position.z));
    }

    /// <summary>
    /// The highlight is reference-counted by source. The object hides only when the last source
    /// lets go, a source that is already present is not added twice, and removing a source that is
    /// absent changes nothing. The border renderer follows whether the highlight object is active.
    /// </summary>
    public void HighlightCity(HighlightedBy highlightingObject, bool highlight = true)
    {
        if (this.cityHighlightObject == null)
        {
            Debug.LogError("City Highlight object was null.", this);
            return;
        }

        if (!highlight)
        {
            this.highlightedByObjects.Remove(highlightingObject);
            if (this.highlightedByObjects.Count == 0 &&
                this.cityHighlightObject != null)
            {
                this.cityHighlightObject.SetActive(false);
            }
        }
        else if (!this.highlightedByObjects.Contains(highlightingObject))
        {
            this.highlightedByObjects.Add(highlightingObject);
            // The select sound plays only when Selection turns the highlight on while it is not
            // already active.
            if (highlightingObject == HighlightedBy.Selection && highlight && !this.cityHighlightObject.gameObject.activeInHierarchy) 
            {
                SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.selectCity, 1f);
            }
            this.cityHighlightObject.SetActive(highlight);
        }
        this.borderRenderer.enabled = this.cityHighlightObject.activeInHierarchy;
    }

    /// <summary>
    /// Every commandment that listed this city as unaffected drops it and marks its visuals dirty.
    /// </summary>
    private void LeaveAllUnaffectedLists() {
        for (int i = 0; i < this.cmdManager.commandments.Count; i++) {
            var commandment = this.cmdManager.commandments[i];
            if (commandment.UnaffectedCities.Contains(this)) {
                commandment.UnaffectedCities.Remove(this);
                commandment.SetVisualsDirty(true);
            }
        }
    }
    private void SetCitySymbol(Sprite sprite) {
        this.citySymbolSprite = sprite;
    }

    /// <summary>
    /// Counts the followers' hut center tiles by biome, counting Jungle and DryJungle together.
    /// Ties go to Savannah, then Jungle, so 2 savannah, 2 jungle and 1 desert give Savannah, and a
    /// city without followers also gives Savannah.
    /// </summary>
    public Word GetProminentBiome()
    {
        int savannaCount = 0;
        int jungleCount = 0;
        int desertCount = 0;

        for (int i = 0; i < this.followers.Count; i++)
        {
            var currentHut = this.followers[i].homeHut;
            if (currentHut.centerTile.type == Tile.Type.Savannah) { savannaCount++; }

            if (currentHut.centerTile.type == Tile.Type.DryJungle || currentHut.centerTile.type == Tile.Type.Jungle) { jungleCount++; }

            if (currentHut.centerTile.type == Tile.Type.Desert) { desertCount++; }
        }

        return savannaCount >= jungleCount && savannaCount >= desertCount ? Word.Savannah : jungleCount >= desertCount ? Word.Jungle : Word.Desert;
    }

    /// <summary>
    /// Returns the GameObject name, such as "City 5" with the name suffix added by SetCityName.
    /// </summary>
    public override string ToString() {
        return this.gameObject.name;
    }

    /// <summary>
    /// Changing the keys changes the generated name only while no name has been set through
    /// CityName.
    /// </summary>
    public void SetCityName(string firstKey, string secondKey)
    {
        this.cityNameFirstLocalizationKey = firstKey;
        this.cityNameSecondLocalizationKey = secondKey;

        //Used for identifying cities in debug
        this.name = this.name + " (" + this.CityName + ")";
    }

    /// <summary>
    /// Joins the two localized texts with a single space; the CityName getter then formats the
    /// result.
    /// </summary>
    public string GetDefaultCityName()
    {
        return LocalizationUtility.GetTextValue(this.cityNameFirstLocalizationKey)
            + " " + LocalizationUtility.GetTextValue(this.cityNameSecondLocalizationKey);
    }

    /// <summary>
    /// The bool cast uses Unity's Object conversion, which is false for a null reference and for a
    /// destroyed city.
    /// </summary>
    public static bool IsValidUnrazedCity(City p_city)
    {
        return (bool)p_city && !p_city.isRazed;
    }

    public void AddFarm(Farm farm)
    {
        this.cityFarms.Add(farm);
    }

    public void RemoveFarm(Farm farm)
    {
        this.cityFarms.Remove(farm);
    }

    /// <summary>
    /// Null entries are removed in place, and i-- makes the loop check the element that shifts into
    /// their slot. The remaining farms' availableWorkTime values are summed.
    /// </summary>
    public int GetAvailableFarmwork()
    {
        int farmWork = 0;
        for (int i = 0; i < cityFarms.Count; i++)
        {
            if (cityFarms[i] == null)
            {
                cityFarms.RemoveAt(i--);
                continue;
            }

            farmWork += cityFarms[i].availableWorkTime;
        }
        return farmWork;
    }

    /// <summary>
    /// Counts children strictly older than ageToMoveOut. The warning is posted only when there are
    /// none and the city has exactly 2 followers.
    /// </summary>
    public void CheckLowPop()
    {
        int adultCount = 0;
        foreach (var follower in followers)
        {
            foreach (var child in follower.children)
            {
                if (child.myAge > Values.follower.ageToMoveOut) 
                {
                    adultCount++;
                }
            }
        }

        if (adultCount == 0 && followers.Count == 2) 
        {
                BulletinBoard.instance.AddMessage(new BulletinMessage(
                                                      BulletinMessage.MessageCategory.City,
                    KeyString.FromParams(KeyString.Key("BULLETIN_MSG_CITYLOWPOP_TITLE")),
                    KeyString.FromParams(
                        KeyString.Key("BULLETIN_MSG_CITYLOWPOP_TEXT"),
                        KeyString.Text(this.CityName),
                        KeyString.Text(".")),
                    this.citySymbolSprite,
                    BulletinBoard.instance.citySymbolSpriteSize,
                    this.SelectAndSnapTo,
                    GlobalSFXStore.StoreUI.notificationNegative));
        }
    }

    /// <summary>
    /// Searches rings that widen by one tile per try, up to 40 times. With cityBoundariesCircle 5,
    /// the first try covers the donut from 5 to 7, the next 6 to 8. A random buildable candidate is
    /// accepted when its whole filled circle of the given radius is unclaimed and buildable and a
    /// path from centerTile exists. On failure resultCenterTile stays null and areaTiles may still
    /// hold the last rejected footprint.
    /// </summary>
    public void FindBestBuildableTileCircle(out Tile resultCenterTile, List<Tile> areaTiles, int radius)
    {
        //get center tile
        resultCenterTile = null;
        var variants = ListPool<Tile>.Instance.Borrow();
        var mapValues = Values.map;
        int cityRadius = mapValues.cityBoundariesCircle;
        int adderRadius = cityRadius + 2;
        int searchMaxTries = 40;
        for (int k = 0; resultCenterTile == null && k < searchMaxTries; k++)
        {
            this.island.GetDonut(variants, this.centerTile.x, this.centerTile.y, cityRadius + k, adderRadius + k);
            for (int i = 0; i < variants.Count; i++)
            {
                var temp = variants[i];
                if (!temp.IsBuildable())
                {
                    // i is decremented after removal, so the element that shifts into slot i is
                    // still tested.
                    variants.RemoveAt(i--);
                }
            }
            LoopControl.StartupControl();
            while (resultCenterTile == null && variants.Count > 0)
            {
                // Guards the inner loop against running without end; when it breaks, the outer
                // loop moves on to the next ring.
                if (LoopControl.CheckControl("City.FindBestBuildableTileCircle")) break;
                var tile = variants[UnityEngine.Random.Range(0, variants.Count)];
                if (tile != null)
                {
                    var isSuitable = true;
                    areaTiles.Clear();
                    this.island.GetFilledCircle(areaTiles, tile.x, tile.y, radius);
                    foreach (var eachTile in areaTiles)
                    {
                        if (eachTile.isClaimed || !eachTile.IsBuildable())
                        {
                            isSuitable = false;
                            // A rejected candidate is removed, so each ring's candidate list
                            // shrinks until a tile is accepted or none are left.
                            variants.Remove(tile);
                            break;
                        }
                    }
                    if (isSuitable)
                    {
                        if (this.island.IsPathPossible(centerTile, tile))
                        {
                            resultCenterTile = tile;
                            break;
                        }
                        else
                        {
                            variants.Remove(tile);
                        }
                    }
                }
            }
        }
        ListPool<Tile>.Instance.Release(variants);
    }

    /// <summary>
    /// Frees the border mesh that MarkInfluenceTiles assigned as sharedMesh and detaches it from
    /// the filter.
    /// </summary>
    void OnDestroy()
    {
        var mf = this.borderRenderer.GetComponent<MeshFilter>();
        var bm = mf.sharedMesh;
        Destroy(bm);
        mf.sharedMesh = null;
    }

    /// <summary>
    /// Sources tracked by HighlightCity; the city stays highlighted while any of them holds it, and
    /// only Selection triggers the select sound.
    /// </summary>
    public enum HighlightedBy
    {
        Tutorial,
        CommandmentTablet,
        OneShotPopup,
        SimpleFollowerPopup,
        Selection
    }

}
