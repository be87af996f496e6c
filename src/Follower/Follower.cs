/*
 * Models one simulated villager: where it lives, its age, hunger, food, happiness and name, its
 * death and births, and which word properties currently apply to it. Initialize sets up a newly
 * born follower, while Create and OnDeserialized rebuild one from a save, and both paths finish by
 * initialising the balloons, models and agent. Per-turn work runs through AgeUpdate, which
 * advances age, hunger, eating and children, and through CheckDeath, which calls Kill with the
 * first cause that applies. Every frame, Update ticks a randomly delayed timer that lets the
 * follower form or defy commandment associations for its home city. Kill records the death for the
 * city, statistics and listeners, while Die handles the visible teardown: cancelling orders,
 * removing the hut and spawning the death spirit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using ProtoBuf;
using Skynet;
using Action = Skynet.Action;
using Skynet.Actions;
using Skynet.Faith;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

    /// <summary>
    /// Persisted by protobuf as a reference, so a follower shared by several saved objects is
    /// written once and restored as a single instance; the numbered ProtoMember fields below are
    /// the saved state.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class Follower : MonoBehaviour, IFollower, IWordApplicable, ICityID, IWalkable, ITarget, IClaimable {
        #region Initialization

        /// <summary>
        /// Backing field for homeCity; it is written only through the property so that reparenting
        /// and the city-change event always happen together.
        /// </summary>
        private City _homeCity;

        private CommandmentManager cmdManager;

        public CommandmentBalloon balloon;
        public WordBalloon wordBalloon;

        [SerializeField]
        private GameObject tweenedNotificationPrefab;

        [SerializeField]
        private GameObject selectNotificationOverride;

        [SerializeField]
        private GameObject selectNotification;

        [Header("Death")]
        public float deathDestroyDelay;
        public GameObject deathSpiritPrefab;
        public float deathSpiritDuration;

        /// <summary>
        /// Invoked from Die after the death animation has started, so listeners run while the
        /// follower object still exists.
        /// </summary>
        [NonSerialized] public UnityEvent deathCallback = Memory.New<UnityEvent>();
        public static event Action<Follower> OnAnyFollowerRenamed = a => {};
        public static event Action<Follower, CauseOfDeath> OnAnyFollowerKilled = (a, b) => {};
        public static Action<Follower> OnAnyFollowerBorn = a => {};
        [NonSerialized] public CauseOfDeath causeOfDeath = CauseOfDeath.Unassigned;
        
        public event NewCityEvent cityIndexChanged;
        public static Action<Follower, Animal> OnAnyHuntSucceeded = (a, b) => {};
        /// <summary>
        /// The 90 second delay is only a placeholder until Initialize replaces it with a random
        /// delay from associationsUpdateTime.
        /// </summary>
        Timer associationTimer = new Timer(90.0f);

        public enum HuntMode {
            Hunter,
            Warrior
        }

        /// <summary>
        /// Setting the city moves both this follower and its hut under the city's transform, or
        /// under the map's when the value is null, keeping world positions. homeHut must already be
        /// set and, for null, so must map. Subscribers to cityIndexChanged then receive the new
        /// cityID, which is -1 without a city.
        /// </summary>
        public City homeCity {
            get {
                return _homeCity;
            }
            set {
                _homeCity = value;

                if (_homeCity != null) {
                    transform.SetParent(_homeCity.transform, true);
                    homeHut.transform.SetParent(_homeCity.transform, true);
                } else {
                    transform.SetParent(map.transform, true);
                    homeHut.transform.SetParent(map.transform, true);
                }

                if (cityIndexChanged != null) {
                    cityIndexChanged(cityID);
                }
            }

        }

        /// <summary>
        /// -1 marks a follower with no home city; GetFollowerInfoString compares this value with
        /// birthCityIndex.
        /// </summary>
        public int cityID =>
            homeCity != null ? homeCity.cityID : -1;

        public Map map { get; private set; }
		
		public Island island => centerTile.island;

        /// <summary>
        /// Backing flag for isActiveFollower; highlighting is kept in step with it by the property
        /// setter.
        /// </summary>
        bool ActiveFollower = false;


        /// <summary>
        /// Selecting adds the FollowerSelection highlight to the follower and to its hut, if there
        /// is one, and deselecting removes it. Other highlight causes such as Tutorial are
        /// untouched, so the selection marker stays visible while any of them remains.
        /// </summary>
        public bool isActiveFollower {
            get { return ActiveFollower; }
            set {
                if (value) {
                    HighlightFollower(HighlightedBy.FollowerSelection);
                    if (homeHut) {
                        homeHut.HighlightHut(Hut.HighlightedBy.FollowerSelection);
                    }
                }
                else {
                   HighlightFollower(HighlightedBy.FollowerSelection, false);
                   if (homeHut) {
                       homeHut.HighlightHut(Hut.HighlightedBy.FollowerSelection, false);
                   }
                }
                ActiveFollower = value;
            }
        }

        /// <summary>
        /// Upper bound for a child's myAge, computed in Awake as a share of standardMaxAge; for
        /// example, 0.2 of 100 gives 20.
        /// </summary>
        int maxChildAge;
        /// <summary>
        /// Set in OnApplicationQuit so that OnDestroy skips closing the popup while the application
        /// shuts down.
        /// </summary>
        bool applicationQuitting = false;

        #endregion

        #region Loaded State

        //General Info
        [ProtoMember(7), NonSerialized] public int age;
        /// <summary>
        /// Lifetime thresholds are derived from maxAge by SetAges; age is advanced by one per
        /// StatUpdate and compared against them.
        /// </summary>
        [ProtoMember(8), NonSerialized] public int maxAge;
        [ProtoMember(9), NonSerialized] public int middleAge;
        [ProtoMember(10), NonSerialized] public int adulthoodAge;
        [ProtoMember(11), NonSerialized] public int retirementAge;

        // Hunger
        [ProtoMember(12), NonSerialized] public float hunger;

        /// <summary>
        /// Extra food eaten per point of hunger for each child; for example, 0.5 per child with 3
        /// children adds 1.5 to the consumption rate in Eat.
        /// </summary>
        public float ChildrenFoodPerHunger =>
            Values.follower.foodPerHungerPerChild * children.Count;

        /// <summary>
        /// Both levels are fractions of the storage food maximum plus a small fixed offset, set in
        /// Initialize.
        /// </summary>
        [ProtoMember(13), NonSerialized] public float foodSatisfiedLevel;
        [ProtoMember(14), NonSerialized] public float foodAbundanceLevel;

        // Metals
        [ProtoMember(16), NonSerialized] public float metalsSatisfiedLevel;
        [ProtoMember(17), NonSerialized] public float metalsAbundanceLevel;

        // Sex & Babies
        [ProtoMember(18), NonSerialized] public float fertility;
        /// <summary>
        /// Counts children born through GiveBirth, while kidsSatisfiedLevel is a random target
        /// between 1 and childrenMax.
        /// </summary>
        [ProtoMember(19), NonSerialized] public int kids;
        [ProtoMember(20), NonSerialized] public int kidsSatisfiedLevel;
        /// <summary>
        /// The motivation decays by one every cannibalReduceAges stat updates (see StatUpdate), and
        /// the threshold is re-rolled whenever ResetCannibalMotivation runs.
        /// </summary>
        [ProtoMember(55), NonSerialized] public int cannibalMotivation;
        [ProtoMember(56), NonSerialized] public int cannibalThreshold;
        [ProtoMember(57), NonSerialized] public int cannibalReduceTime;
        [ProtoMember(58), NonSerialized] public HuntMode currentHuntMode = HuntMode.Hunter;

        // Behave (Complains, Happiness & Rest)

        [ProtoMember(59), NonSerialized] public Task scaredTask;
        /// <summary>
        /// Holds the task that was running when the follower was last scared, so flight can later
        /// be followed by the earlier work.
        /// </summary>
        [NonSerialized] public TaskQueue lastTasks;
        [ProtoBuf.ProtoMember(50)]
        private float _socialActiveness = 0;

        [Header("Identity")]
        [ProtoMember(48)]
        string currentName;
        public string followerNameBeginKey = "FOLLOWER_TEXT_NAME_PRE_INDEX";
        /// <summary>
        /// Every name passes through this formatter before it is stored or compared, so renames
        /// that differ only in casing do not count as changes.
        /// </summary>
        public readonly Func<string, string> FollowerNameFormat = StringExtension.ToCapitalizedWords;
        public event Action<string> OnCurrentNameChanged = (string a) => {};

        /// <summary>
        /// These private properties let protobuf save and restore the GameObject name and the local
        /// transform directly; position and rotation are relative to the parent, which is normally
        /// the home city.
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        private string objectName {
            set { gameObject.name = value; }
            get { return gameObject.name; }
        }
        [ProtoBuf.ProtoMember(2)]
        private Vector3 objectPosition {
            set { transform.localPosition = value; }
            get { return transform.localPosition; }
        }
        [ProtoBuf.ProtoMember(3)]
        private Quaternion objectRotation {
            set { transform.localRotation = value; }
            get { return transform.localRotation; }
        }
        [ProtoBuf.ProtoMember(44)]
        public int Identifier;
        /// <summary>
        /// Saved by reference so that child records shared with other serialized objects resolve to
        /// the same instances after loading.
        /// </summary>
        [ProtoBuf.ProtoMember(43, AsReference = true)]
        public List<ChildData> children = Memory.New<List<ChildData>>();
        [NonSerialized, ProtoMember(45)] public string BirthCityFirstKey;
        [NonSerialized, ProtoMember(46)] public string BirthCitySecondKey;
        [ProtoMember(47)] float _food;
        [NonSerialized, ProtoMember(21)] public float happiness;
        [NonSerialized, ProtoMember(22)] public Tile homeTile;
        [NonSerialized, ProtoMember(25)] public FollowerModels models;
        [Header("References")]
        [ProtoMember(51)] public FollowerNeeds needs;
        /// <summary>
        /// Maybe.Nothing means the follower is not migrating; IsMigrating only checks whether a
        /// value is present.
        /// </summary>
        Maybe<Migration> migration = Maybe.Nothing;
        public Maybe<Migration> Migration {
            get { return migration; }
            set { migration = value; }
        }

        public bool IsMigrating => Migration.HasValue;

        /// <summary>
        /// Only SetBuildingCity should change this, because it also keeps map.upcomingCities in
        /// step.
        /// </summary>
        [ProtoBuf.ProtoMember(52)] public bool buildingCity { get; private set; } = false;

        FeedbackControls feedbackControls;

        #region Old

        /// <summary>
        /// City index at birth; the default of -1 matches cityID for a follower without a city.
        /// </summary>
        [DefaultValue(-1)] [ProtoMember(32)] int birthCityIndex;

        [NonSerialized, ProtoMember(35)] public bool birthEvent;

        [ProtoMember(36)] public bool isClaimed { get; set; }

        [ProtoMember(30)] public Tile centerTile { get; set; }
        [NonSerialized, ProtoMember(37)] public FollowerAgent agent;

        [NonSerialized, ProtoMember(38)] public Hut homeHut;

        [NonSerialized, ProtoMember(39)] public float hungerMax;
        [NonSerialized, ProtoMember(40)] public bool deathEvent;

        [NonSerialized, ProtoMember(41)] public float starvingLevel;
        [NonSerialized, ProtoMember(42)] public float hungerLevel;
        [NonSerialized, ProtoMember(33)] public float overfedLevel;

        public Transform tutorialFocus;

        #endregion

        #endregion

        /// <summary>
        /// Same value as the storage food maximum, exposed for callers that work on followers.
        /// </summary>
        public static float MaxFood => Values.storage.foodMax;

        /// <summary>
        /// True within 10 percent of either limit; for example, with hungerMax 10 and maxAge 100,
        /// hunger 9 or age 90 is enough.
        /// </summary>
        public bool isCloseToDeath =>
            hunger >= hungerMax * 0.9f || age >= maxAge * 0.9f;

        #region Unity Callbacks

        /// <summary>
        /// Components are fetched here, before Initialize or OnDeserialized use them. The balloon
        /// title subscription is removed again in OnDestroy.
        /// </summary>
        void Awake() {
            models = GetComponent<FollowerModels>();
            agent = GetComponent<FollowerAgent>();
            maxChildAge = (int)(Values.follower.ageChildMaxPercentage * Values.follower.standardMaxAge);
            OnCurrentNameChanged += balloon.SetTitleText;
        }

        #endregion

        #region Init & Deserialization

        /// <summary>
        /// Factory the serializer uses to create an instance before loading fields into it; it
        /// spawns the map's follower prefab without a parent, and OnDeserialized later attaches it
        /// to a city.
        /// </summary>
        public static Follower Create(SerializationContext context) {
            var saveContext = (SaveDataContext)context.Context;
            return PrefabHelper.Spawn<Follower>(saveContext.map.followerPrefab, null);
        }

        /// <summary>
        /// Sets up a newly born follower. The order matters: map and homeHut must be set before
        /// homeCity, whose setter reparents the hut and falls back to the map. maxAge must be known
        /// before SetAges, and Identifier must be set before the name is built from it.
        /// </summary>
        public void Initialize(City setHomeCity, Tile setHomeTile, Hut setHomeHut, Map setMap,
            CommandmentManager setCmdManager, FeedbackControls feedbackControls, float startFood,
            float _hunger, float _hungerMax, int Identity, int StartAge = 0) {

            var followerValues = Values.follower;
            var storageValues = Values.storage;

            // Needed before homeCity is assigned, because the setter reparents to the map when the
            // city is null.
            map = setMap;
            cmdManager = setCmdManager;
            // The hut is linked both ways here; Die destroys it later.
            homeHut = setHomeHut;
            homeHut.follower = this;
            // Through the property, this parents the follower and hut to the city and raises
            // cityIndexChanged.
            homeCity = setHomeCity;
            birthCityIndex = homeCity.cityID;
            homeTile = setHomeTile;
            centerTile = homeTile;
            transform.position = centerTile.point;

            buildingCity = false;
            this.feedbackControls = feedbackControls;
            food = startFood;
            age = StartAge;
            maxAge = followerValues.standardMaxAge;

            hunger = _hunger;
            hungerMax = _hungerMax;
            // The +2 and +1 offsets are added on top of the percentage shares; for example,
            // foodMax 10 with 0.5 and 0.8 gives 7 and 9.
            foodSatisfiedLevel = storageValues.foodMax * storageValues.satisfiedPercentage + 2;
            foodAbundanceLevel = storageValues.foodMax * storageValues.abundancePercentage + 1;
            ResetCannibalMotivation();

            metalsSatisfiedLevel = storageValues.metalMax * storageValues.satisfiedPercentage;
            metalsAbundanceLevel = storageValues.metalMax * storageValues.abundancePercentage;

            // Hunger thresholds scale with this follower's own hungerMax; for example, hungerMax
            // 10 with starvingPercentage 0.9 starves at 9.
            starvingLevel = hungerMax * followerValues.starvingPercentage;
            hungerLevel = hungerMax * followerValues.hungerNormalPercentage;
            overfedLevel = hungerMax * followerValues.hungerOverfedPercentage;

            fertility = 0;
            kids = 0;
            // The integer Random.Range excludes its upper bound, so the +1 makes childrenMax
            // itself possible; childrenMax 3 yields 1, 2 or 3.
            kidsSatisfiedLevel = UnityEngine.Random.Range(1, followerValues.childrenMax + 1);

            // Starts at half of maxHappiness, truncated; a maximum of 9 gives 4.
            happiness = (int)Mathf.Lerp(0, Values.follower.maxHappiness, 0.5f);

            causeOfDeath = CauseOfDeath.Unassigned;

            // Must run after maxAge is set above, because every stage is a share of it.
            SetAges();

            SetStamina(followerValues.birthedFollowersEnergyStart.RandomValue());
            BirthCityFirstKey = homeCity.cityNameFirstLocalizationKey;
            BirthCitySecondKey = homeCity.cityNameSecondLocalizationKey;
            Identifier = Identity;
            // The display name comes from the localized prefix plus Identifier, so Identifier must
            // already be assigned.
            CurrentName = GetFollowerNameWithIndex();
            // The GameObject name combines map.names.TakeLast(), or "No name" when the list is
            // empty, with the identifier and the city name.
            name = string.Format("{0} (#{1} of {2})", map.names.Count > 0 ? map.names.TakeLast() : "No name", Identifier, homeCity.CityName);

            if (balloon)
                balloon.Init(cmdManager);
            if (wordBalloon)
                wordBalloon.Init();
            
            // Replaces the placeholder delay with a random one so this follower's association
            // checks run on its own schedule.
            associationTimer = new Timer(Values.commandment.associationsUpdateTime.RandomValue());
            models.Init();
            agent.Init();
            needs.Init();
            OnAnyFollowerBorn(this);
        }

        // Special Serialization Callback for loaded full followers
        public void OnDeserialized(City setHomeCity, Map setMap, CommandmentManager setCmdManager) {
            // Restores the links a save does not hold, then re-initialises the subcomponents.
            // homeHut and homeTile come from the saved data, so they must be present before this
            // runs.
            map = setMap;
            cmdManager = setCmdManager;
            homeCity = setHomeCity;
            // The hut is placed back on the saved home tile; homeCity's setter above has already
            // reparented it.
            homeHut.transform.position = homeTile.point;
            homeHut.follower = this;
            homeHut.OnDeserialized();
            // Fires the name event by hand so the balloon title, subscribed in Awake, shows the
            // loaded name.
            OnCurrentNameChanged(CurrentName);

            if (balloon)
                balloon.Init(cmdManager);
            if (wordBalloon)
                wordBalloon.Init();
            models.Init();
            foreach (ChildData child in children) {
                child.OnDeserialized();
            }
            agent.OnDeserialized();
            needs.OnDeserialized();
        }

        #endregion

        /// <summary>
        /// The selection itself is handled by feedbackControls, which is set only in Initialize.
        /// </summary>
        public void Select() {
            feedbackControls.SelectFollower(this, true);
        }

        public void SelectAndSnapTo() {
            Select();
            SnapTo();
        }

        public void SnapTo() {
            var camera = CameraController.instance;
            if (camera != null)
                camera.TeleportTo(transform.position);
        }

        /// <summary>
        /// The Override parameter is unused; the marker is simply shown or hidden, and
        /// SelectionOverrideUpdate adjusts its override part each frame.
        /// </summary>
        public void ShowSelectionNotification(bool Override = true) {
            selectNotification.SetActive(true);
        }

        public void HideSelectionNotification(bool Override = true) {
            selectNotification.SetActive(false);
        }

        #region Highlighting

        public enum HighlightedBy {
            FollowerSelection,
            Tutorial
        }

        /// <summary>
        /// Each active highlight cause appears here at most once; the selection marker stays
        /// visible while the list is non-empty.
        /// </summary>
        List<HighlightedBy> highlightedByObjects = Memory.New<List<HighlightedBy>>();

        /// <summary>
        /// Linear scan over the few enum values that can be present.
        /// </summary>
        public bool isHighlightedBy(HighlightedBy highlightCause) {
            for (var i = 0; i < highlightedByObjects.Count; i++) {
                var highlights = highlightedByObjects[i];
                if (highlights == highlightCause)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A duplicate highlight is ignored. Removing one cause hides the marker only after the
        /// last cause is gone, so a tutorial highlight survives deselection.
        /// </summary>
        public void HighlightFollower(HighlightedBy highlightingObject, bool highlight = true) {
            if (!highlight) {
                highlightedByObjects.Remove(highlightingObject);
                if (highlightedByObjects.Count == 0)
                    HideSelectionNotification();
            } else if (!highlightedByObjects.Contains(highlightingObject)) {
                highlightedByObjects.Add(highlightingObject);
                ShowSelectionNotification();
            }
        }

        #endregion

        public void Declare() {
            if (followerAnimation)
                followerAnimation.Declare();
        }

        /// <summary>
        /// Plays out the death of a follower already marked by Kill. Orders are cancelled and
        /// replaced with an endless wait so the agent holds still. The hut is destroyed, the
        /// children die, and a death spirit is spawned before the bulletin message is posted.
        /// </summary>
        public void Die() {
            SetBuildingCity(false);

            // Defaults to land when there is no animation component.
            var followerIsOnLand = true;
            if (followerAnimation) {
                followerAnimation.deathPosition = gameObject.transform.position;
                followerIsOnLand = followerAnimation.IsOnLand;
            }

            // Everything queued is dropped first, so the waiting order below becomes the only one.
            agent.CancelAllOrders();

            // A rest order that keeps the current model and never finishes, which holds the agent
            // idle while the death plays.
            var dying = Memory.New<FollowerOrder>().SetAndClear(Task.Rest, model: FollowerModel.Keep);
            dying.AddAction(Action.Create<WaitForever>().Set(false));
            agent.AddOrder(dying);

            if (isActiveFollower) {
                homeCity.feedbackControls.huts.FollowerPopup.ClosePopup();
                isActiveFollower = false;
            }

            // The land flag read before Die is written back afterwards, so the animation's death
            // handling does not change where the follower is considered to be.
            if (followerAnimation) {
                followerAnimation.Die();
                followerAnimation.IsOnLand = followerIsOnLand;
            }

            if (balloon)
                balloon.Hide();

            if (deathCallback != null)
                deathCallback.Invoke();

            // Runs from the last index down, so the loop stays valid if a child's Die removes that
            // child from the list.
            for (var i = children.Count - 1; i >= 0; --i)
                children[i].Die();

            if (homeHut != null)
                Destroy(homeHut.gameObject);

            // The spirit is first created at the follower's position, then reparented to the
            // follower's parent with its world pose kept. That way it is not destroyed along with
            // the follower, and it removes itself after deathSpiritDuration.
            var deathSpirit = Instantiate(deathSpiritPrefab, transform, false);
            deathSpirit.transform.rotation = deathSpiritPrefab.transform.rotation;
            deathSpirit.transform.SetParent(transform.parent, true);
            Destroy(deathSpirit, deathSpiritDuration);

            CheckDeathBulletinMessages();
        }

        /// <summary>
        /// Cannibalized followers get no bulletin. For other causes the cause key is built from the
        /// enum name in upper case; for example, OldAge becomes DEATHCAUSE_OLDAGE.
        /// </summary>
        void CheckDeathBulletinMessages() {
            if (causeOfDeath != CauseOfDeath.Cannibalized) {
                BulletinBoard.instance.AddMessage(
                    new BulletinMessage(
                    BulletinMessage.MessageCategory.Follower,
                    KeyString.FromParams(KeyString.Key("BULLETIN_MSG_FOLLOWERDEATH_TITLE")),
                    KeyString.FromParams(
                        KeyString.Text(GetFullNameCurrentCity()),
                        KeyString.Key("BULLETIN_MSG_FOLLOWERDEATH_TEXT"),
                        KeyString.Key("DEATHCAUSE_" + causeOfDeath.ToString().ToUpper()),
                        KeyString.Text(".")
                        ),
                    BulletinBoard.instance.followerSprite,
                    BulletinBoard.instance.followerSpriteSize,
                    centerTile.SnapTo,
                    GlobalSFXStore.StoreUI.notificationNeutral
                    )
                );
            }
            // The low-population check runs for every cause, including cannibalism.
            homeCity.CheckLowPop();
        }

        public void SignalBirth() {
            StartCoroutine(GiveBirth());
        }

        /// <summary>
        /// Plays the success animation and waits one second before the city creates the child.
        /// Fertility is reset and the kids count goes up only after the wait.
        /// </summary>
        public System.Collections.IEnumerator GiveBirth() {
            if (followerAnimation)
                followerAnimation.Success();
            yield return new WaitForSeconds(1);
            homeCity.BirthFollowerToParent(this);
            fertility = 0;
            kids++;
        }

        /// <summary>
        /// Closing the popup during application quit is skipped, because the UI may already be
        /// going away.
        /// </summary>
        void OnDestroy() {
            if (isActiveFollower && !applicationQuitting) {
                homeCity.feedbackControls.huts.FollowerPopup.ClosePopup();
                isActiveFollower = false;
            }
            // Pairs with the subscription made in Awake.
            OnCurrentNameChanged -= balloon.SetTitleText;
        }

        void OnApplicationQuit() {
            applicationQuitting = true;
        }

        /// <summary>
        /// Each time the association timer fires, every commandment not marked for removal is
        /// checked against the home city. Checking increases boredom. A commandment whose
        /// foundation matches the city may form an association by random roll, and one with boredom
        /// at 1 or more is defied instead. The timer then gets a new random delay.
        /// </summary>
        void Update() {
            if (associationTimer.AddTime(Time.deltaTime)) {
                CityAssociations associations = homeCity.cProps.associations;
                for (int i = 0; i < cmdManager.commandments.Count; i++) {
                    Commandment commandment = cmdManager.commandments[i];

                    if (commandment.IsMarkedForRemoval)
                        continue;

                    // Compares the commandment's own foundation with the one it would have for
                    // this city.
                    bool foundationMatch = commandment.foundation == commandment.GetFoundationByCity(homeCity);
                    // This call also raises the boredom value, so every check counts towards later
                    // rebellion.
                    float partialBoredomValue = associations.GetAndIncreaseBoredomByCommandment(commandment, foundationMatch);
                    // Boredom of 1.0 or more marks rebellion; a foundation match takes the
                    // association branch even when this is true.
                    bool isRebellious = partialBoredomValue >= 1.0f;

                    bool isInterested = foundationMatch || isRebellious;

                    if (!isInterested)
                        continue;

                    // Risk is computed from how the city likes the commandment, its current faith
                    // and the boredom; a uniform roll at or below the risk associates. A risk of
                    // 0.3 succeeds about three times in ten.
                    if (foundationMatch) {
                        CityFaith faith = homeCity.cProps.faith;
                        CityFaith.CommandmentLikeState likeState = faith.GetCommandmentLikedStateAndJudgeItIfNew(commandment);
                        float currentFaith = faith.GetCurrentFaithUnits();
                        float risk = CommandmentAssociation.CalculateAssociationRisk(likeState, currentFaith, partialBoredomValue);
                        float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);
                        if (randomValue <= risk) {
                            // A shell association is created on first success, so the lookup below
                            // always finds one.
                            if (!homeCity.cProps.associations.ShellAssociationExistsForCommandment(commandment)) {
                                homeCity.cProps.associations.AddShellAssociationForCommandment(commandment);
                            }

                            ShellAssociation association = homeCity.cProps.associations.GetShellAssociationByCommandment(commandment);
                            association.Associate(homeCity.cProps.associations, false);
                        }
                    } else if (isRebellious) {
                        // Defiance is registered only once, while removal of associations that are
                        // not followed is ordered on every rebellious check.
                        if (!homeCity.cProps.associations.IsDefyingCommandment(commandment))
                            homeCity.cProps.associations.DefyCommandment(commandment);
                        commandment.OrderRemovalOfNotFollowedAssociations();
                    }
                }

                // The delay is re-rolled before Reset so each cycle can last a different time.
                associationTimer.delay = Values.commandment.associationsUpdateTime.RandomValue();
                associationTimer.Reset();
            }

            // The override check is needed only while the selection marker is visible.
            if (selectNotification.activeSelf) {
                SelectionOverrideUpdate();
            }
        }

        /// <summary>
        /// The override object is active whenever a model other than None is in use, and it is
        /// toggled only when its state differs.
        /// </summary>
        void SelectionOverrideUpdate() {
            var overide = models.current != FollowerModel.None;
            
            if (selectNotificationOverride.activeSelf != overide) {
                selectNotificationOverride.SetActive(overide);
            }
        }
        #region Main Stuff (Update, Takesturn)

        /// <summary>
        /// Marks the follower dead by setting causeOfDeath, which turns IsAlive false, and records
        /// the death in the city's or the map's dead list, the tracker, statistics and analytics.
        /// It does not play the death; Die does that.
        /// </summary>
        public void Kill(CauseOfDeath causeOfDeath) {
            this.causeOfDeath = causeOfDeath;

            // A follower without a city is listed with the map instead.
            if (homeCity)
                homeCity.deadFollowers.Add(this);
            else
                map.deadFollowers.Add(this);

            FollowerDeathTracker.RegisterDeath(this.causeOfDeath);

            var statistics = Statistics.GetInstance();
            // Statistics are indexed by the enum's integer value.
            if (statistics)
                statistics.deaths[(int)causeOfDeath]++;

            AnalyticHelper.FollowerDeath(this);

            if (isActiveFollower) {
                isActiveFollower = false;
                homeCity.feedbackControls.huts.FollowerPopup.ClosePopup();
            }

            OnAnyFollowerKilled(this, causeOfDeath);
        }

        #endregion

        /// <summary>
        /// Writes debugging lines with the given prefix, flags any null tile or city reference, and
        /// appends the agent's own report.
        /// </summary>
        public void GetFollowerInfoString(StringBuilder b, string linePrefix) {
            b.AppendFormat("{0}Name: {1}\n", linePrefix, name);
            if (centerTile == null)
                b.AppendFormat("{0}currentTile is null\n", linePrefix);
            if (homeTile == null)
                b.AppendFormat("{0}homeTile is null\n", linePrefix);
            if (homeCity == null)
                b.AppendFormat("{0}homeCity is null\n", linePrefix);

            // A follower counts as having moved when its current cityID differs from the index
            // stored at birth.
            if (birthCityIndex == cityID)
                b.AppendFormat("{0}Has not moved\n", linePrefix);
            else
                b.AppendFormat("{0}Has moved\n", linePrefix);
            agent.GetAgentInfoString(b, linePrefix);
        }

        public void LogFollowerInfo() {
            var b = Memory.New<StringBuilder>();
            GetFollowerInfoString(b, string.Empty);
            Debug.Log(b);
        }

        /// <summary>
        /// Both full names use the home city's name, despite the method name mentioning the birth
        /// city.
        /// </summary>
        public string GetFullName() {
            return CurrentName + " " + LocalizationUtility.GetTextValue("FOLLOWERPOPUP_TEXT_NAME_OF") + GetBirthCityName();
        }

        public string GetFullNameCurrentCity() {
            return CurrentName + " " + LocalizationUtility.GetTextValue("FOLLOWERCITY_IN") + " " + GetBirthCityName();
        }

        public string GetBirthCityName() {
            return homeCity.CityName;
        }

        /// <summary>
        /// Localized prefix followed by the numeric Identifier, without formatting; CurrentName
        /// applies the formatting.
        /// </summary>
        public string GetFollowerNameWithIndex()
        {
            var followerName = LocalizationUtility.GetTextValue(followerNameBeginKey) + Identifier;
            return followerName;
        }

        /// <summary>
        /// The getter builds a default name on first use and announces it. The setter formats the
        /// new value and raises the rename events and analytics only when the result differs from
        /// the current name.
        /// </summary>
        public string CurrentName {
            get {
                // An empty stored name also counts as unset, so it is replaced by the default.
                if (string.IsNullOrEmpty(currentName)) {
                    currentName = FollowerNameFormat(GetFollowerNameWithIndex());
                    OnCurrentNameChanged(currentName);
                }
                return  currentName;
            }
            set {
                // Reading CurrentName here can itself set the default name first, so an unnamed
                // follower fires the name event before the comparison.
                var name = FollowerNameFormat(value);
                if (name != CurrentName) {
                    currentName = name;
                    OnCurrentNameChanged(name);
                    OnAnyFollowerRenamed(this);
                    AnalyticHelper.RenameFollower();
                }
            }
        }

        #region FollowerTileHolder

        /// <summary>
        /// Being at sea is decided by the current action's type; with no current action the type is
        /// null and the result is false.
        /// </summary>
        public bool IsAtSea {
            get {
                if (agent == null) {
                    Debug.LogError("Agent was null");
                    return false;
                }
                var type = agent.CurrentAction?.GetType();
                return type == typeof(TravelAtSea) || type == typeof(FishAtSea) || type == typeof(FeedFish);
            }
        }

        #endregion

        public float CurrentStamina => agent.CurrentStamina;
        public float MaxStamina => agent.MaxStamina;

        public FollowerAnimation followerAnimation => models.animation;



        public void SetStamina(float value) {
            agent.SetCurrentStamina(value);
        }

        #region Resources
        /// <summary>
        /// Clears progress and rolls a new random threshold, so each cycle needs a different amount
        /// of motivation.
        /// </summary>
        public void ResetCannibalMotivation() {
            cannibalMotivation = 0;
            cannibalReduceTime = 0;
            cannibalThreshold = Values.follower.cannibalMotivationNeeded.RandomValue();
        }

        /// <summary>
        /// The notification is spawned under the animation's transform before the type is known;
        /// resources without a matching type destroy it straight away.
        /// </summary>
        public void SpawnResourceNotification(Resource resource, Prefix prefix) {
            var tween = PrefabHelper.Spawn<TweenedNotification>(tweenedNotificationPrefab, followerAnimation.transform);
            var notification = NotificationType.Food;
            switch (resource) {
                case Resource.Food:
                    notification = NotificationType.Food; break;
                case Resource.Metal:
                    notification = NotificationType.Metal; break;
                case Resource.Gems:
                    notification = NotificationType.Gems; break;
                case Resource.Gold:
                    notification = NotificationType.Gold; break;
                case Resource.Obsidian:
                    notification = NotificationType.Obsidian; break;
                default:
                    Destroy(tween.gameObject); return;
            }
            tween.Show(notification, prefix: prefix);
        }
        #endregion

        /// <summary>
        /// Reaction to an animal attack. Warriors and followers at sea ignore it. Otherwise the
        /// current action's target is marked as a threat, and a follower that won the encounter
        /// away from home drops its work and runs halfway along the path to its hut before deciding
        /// again.
        /// </summary>
        public void StartHuntedBehavior(Animal hunter, bool followerVictory) {
            if (models.current == FollowerModel.Warrior || IsAtSea)
                return;

            agent.MarkCurrentActionTargetAsThreat();

            // At home means standing on the hut's tile; in that case no flight order is created.
            var isAtHome = centerTile == homeHut.centerTile;

            // The interrupted task is saved in scaredTask before the orders are cancelled.
            if (followerVictory && !isAtHome) {
                scaredTask = agent.GetCurrentTask();
                agent.CancelAllOrders();

                var halfPath = new List<Point>();
                island.FindPath(centerTile, homeHut.centerTile, halfPath);

                // With fewer than two path points, no new order is added, and the orders cancelled
                // above stay cancelled.
                if (halfPath.Count >= 2) {
                    // Takes the middle path point; with 5 points the index is 5 / 2 = 2, the third
                    // point.
                    var run = island.GetTile(halfPath[halfPath.Count / 2]); //half way home

                    var fleeFromAnimal = FollowerOrder.Create().SetAndClear(Task.FleeFromAnimal, model: FollowerModel.Keep, reason: FollowerOrder.Reason.Survival);
                    fleeFromAnimal.AddAction(Action.Create<WalkToTarget>().Set(halfPath.Count / 2, target: run));
                    agent.AddOrderNoStaminaCost(fleeFromAnimal);

                    // A follower with no stamina left is also told to walk home in the follow-up
                    // decision order.
                    var impactStamina = CurrentStamina == 0;
                    OrderBuilder.AddDecideOrderToFollowerAgent(this, alsoWalkHome: impactStamina);
                }
            }
        }

        /// <summary>
        /// Splits maxAge into life stages. With maxAge 100, childhoodPercentage 0.2 and
        /// workPeriodPercentage 0.75: adulthoodAge is 20, retirementAge is (100 - 20) * 0.75 = 60,
        /// and middleAge is (60 - 20) / 2 + 20 = 40. Integer casts truncate each step.
        /// </summary>
        void SetAges() {
            var values = Values.follower;
            var children_age = (int)(maxAge * values.childhoodPercentage);
            adulthoodAge = children_age;
            var adult_age = (int)((maxAge - adulthoodAge) * values.workPeriodPercentage);
            retirementAge = adult_age;
            middleAge = (adult_age - adulthoodAge) / 2 + adulthoodAge;
        }

        /// <summary>
        /// Keeps happiness between 0 and maxHappiness.
        /// </summary>
        public void AddHappiness(float value) {
            happiness = Mathf.Clamp(happiness + value, 0, Values.follower.maxHappiness);
        }

        #region Productivity

        /// <summary>
        /// Averages the follower's own food with the city's gems and clamps the result to
        /// ProsperityMax; for example, food 6 and gems 10 give 8.
        /// </summary>
        public float GetProsperity() {
            return Mathf.Clamp((food + homeCity.cProps.storage.totalGems) / 2, 0, ProsperityMax);
        }

        public float ProsperityMax =>
            (Values.storage.foodMax + Values.storage.gemsMax) / 2;

        /// <summary>
        /// Averages the city's metal and wealth, clamped to 0 and ProductionMax.
        /// </summary>
        public float GetProduction() {
            return Mathf.Clamp((homeCity.cProps.storage.totalMetal + homeCity.cProps.storage.wealth) / 2, 0, ProductionMax);
        }

        public float ProductionMax =>
            (Values.storage.metalMax + Values.storage.wealthMax) / 2;

        #endregion

        /// <summary>
        /// A random base strength plus a metal bonus that is floored; for example, base 3 with 2.5
        /// metal per follower and 1 attack per metal gives 3 + 2 = 5.
        /// </summary>
        public int GetChaseDamage() {
            return Values.follower.chaseStrength.RandomValue() + Mathf.FloorToInt(homeCity.cProps.storage.GetMetalsPerFollower() * Values.follower.huntAttackPerMetal);
        }

        /// <summary>
        /// Same metal bonus as GetChaseDamage on a fight base, plus a fixed bonus in Warrior hunt
        /// mode.
        /// </summary>
        public int GetFightDamage() {
            var followerVals = Values.follower;
            var damage = followerVals.fightStrength.RandomValue() + Mathf.FloorToInt(homeCity.cProps.storage.GetMetalsPerFollower() * followerVals.huntAttackPerMetal);
            if (currentHuntMode == HuntMode.Warrior) {
                damage += followerVals.huntWarriorBonus;
            }
            return damage;
        }

		/// <summary>
		/// Changes map.upcomingCities only when the flag actually changes, so repeated calls with
		/// the same value do not count twice; Die clears it.
		/// </summary>
		public void SetBuildingCity(bool buildingCity) {
			if (this.buildingCity != buildingCity) {
				this.buildingCity = buildingCity;
                if (buildingCity) {
					map.upcomingCities++;
				} else {
					map.upcomingCities--;
				}
			}
		}

        /// <summary>
        /// Overrides the eating threshold that Initialize derived from hungerMax.
        /// </summary>
        public void SetTargetHungerLevel(float hungerLevel) {
            this.hungerLevel = hungerLevel;
        }

        #region Tasks

        /// <summary>
        /// Food comes from this follower's own food, while the other resources are taken from the
        /// home city's storage.
        /// </summary>
        public void SpendResource(Resource resource, float amount, bool showNotification = false) {
            switch (resource) {
                case Resource.Food:
                    RemoveFood(amount);
                    break;
                case Resource.Metal:
                case Resource.Gems:
                case Resource.Gold:
                case Resource.Obsidian:
                    // Amounts are truncated to whole units by the storage helpers; 2.9 becomes 2.
                    RemoveFromStorage(resource, amount);
                    break;
            }

            if (showNotification) {
                SpawnResourceNotification(resource, Prefix.Subtrakt);
            }
        }

        /// <summary>
        /// Unlike SpendResource, gained food goes into the city's storage, not this follower's
        /// food, and is truncated to an int.
        /// </summary>
        public void AddResource(Resource resource, float amount, bool showNotification = false) {
            switch (resource) {
                case Resource.Food:
                    homeCity.cProps.storage.AddFood((int) amount);
                    break;
                case Resource.Metal:
                case Resource.Gems:
                case Resource.Gold:
                case Resource.Obsidian:
                    AddDirectlyToStorage(resource, amount);
                    // Mined resources are also counted as mining gains in the city storage.
                    homeCity.cProps.storage.GainedMiningMaterial(amount);
                    break;
            }

            if (showNotification) {
                SpawnResourceNotification(resource, Prefix.Add);
            }
        }

        /// <summary>
        /// A negative amount is treated as zero and the result never goes below zero. Writing _food
        /// directly skips the food setter, so this removal is not added to the city's prediction
        /// averages.
        /// </summary>
        void RemoveFood(float amount) {
            // Sanity Check
            amount = Mathf.Max(0, amount);
            _food -= amount;
            if (_food < 0) {
                _food = 0;
            }
        }

        /// <summary>
        /// Both helpers truncate the amount to an int before touching city storage.
        /// </summary>
        void AddDirectlyToStorage(Resource resource, float amount) {
            homeCity.cProps.storage.GiveResource((int)amount, resource);
        }

        void RemoveFromStorage(Resource resource, float amount) {
            homeCity.cProps.storage.TakeResource((int)amount, resource);
        }
        #endregion

        AnimationBase IWalkable.animation => followerAnimation;

        /// <summary>
        /// Alive exactly while no cause of death has been assigned; Kill sets one.
        /// </summary>
        public bool IsAlive => 
            causeOfDeath == CauseOfDeath.Unassigned;

        public bool HasChildren => 
            children.Count > 0;
        
        public bool IsHappy =>
            happiness >= Values.follower.happyHappiness;

        public bool IsUnhappy =>
            happiness <= Values.follower.unhappyHappiness;


        /// <summary>
        /// Hunger below overfedLevel counts as overfed, because hunger can go negative after
        /// eating.
        /// </summary>
        public bool IsOverfed =>
            hunger < overfedLevel;

        /// <summary>
        /// Starving from the starvingLevel set in Initialize upwards.
        /// </summary>
        public bool IsStarving =>
            hunger >= starvingLevel;

        /// <summary>
        /// Besides holding the value, the setter reports gains and losses to the city's prediction
        /// averages. The change is measured before the zero clamp, so going from 5 to -3 records a
        /// loss of 8 and leaves food at 0.
        /// </summary>
        public float food {
            get {
                return _food;
            }
            set {
                float prevValue = _food;
                _food = value;
                // A positive change means food was lost, a negative one means it was gained.
                var change = prevValue - _food;
                // Sanity Check
                if (_food < 0) {
                    _food = 0;
                }
                // Without a home city, nothing is reported.
                if(homeCity) {
                    if(change < 0)
                        homeCity.cProps.predictionAverages.AddToFoodGained(Mathf.Abs(change));
                    else if(change > 0)
                        homeCity.cProps.predictionAverages.AddToFoodLost(change);
                }
            }
        }

        /// <summary>
        /// Clamped between 0 and maxSocialActivness, so TimeUnitUpdate's decrease stops at zero.
        /// </summary>
        public float socialActiveness {
            get {
                return _socialActiveness;
            }
            set {
                _socialActiveness = Mathf.Clamp(value, 0, Values.follower.maxSocialActivness);
            }
        }

        GameObject IWalkable.gameObject => gameObject;

        #region IWordApplicable Implementations

        /// <summary>
        /// Decides whether a word property fits this follower from its own state, its home tile and
        /// hut, or its city. Unhandled words are logged as errors and return false.
        /// </summary>
        public bool IsApplicable(Word property) {
            switch (property) {
                case Word.Unassigned:
                    return false;
                case Word.Food:
                    // Food must exceed the maximum minus its starving share; with foodMax 100 and
                    // starvingPercentage 0.2, more than 80.
                    return food > Values.storage.foodMax - Values.storage.foodMax*Values.follower.starvingPercentage;
                case Word.Metals:
                    // Metal counts once the amount per follower is above the trade shortage share
                    // of metalMax.
                    return homeCity.cProps.storage.GetMetalsPerFollower() > Values.storage.metalMax*TradeRules.instance.metalShortageAtPercentOfMax;
                case Word.Gems:
                    return homeCity.cProps.storage.totalGems > 0;
                case Word.Gold:
                    return homeCity.cProps.storage.totalGold > 0;
                case Word.Obsidian:
                    return homeCity.cProps.storage.totalObsidian > 0;
                case Word.Desert:
                    return homeTile.type == Tile.Type.Desert;
                case Word.Jungle:
                    return homeTile.type == Tile.Type.DryJungle || homeTile.type == Tile.Type.Jungle;
                case Word.Savannah:
                    return homeTile.type == Tile.Type.Savannah;
                case Word.Happy:
                    return happiness >= Values.follower.happyHappiness;
                case Word.Unhappy:
                    return happiness < Values.follower.unhappyHappiness;
                case Word.Overfed:
                    // This word uses plain negative hunger, not the overfedLevel threshold used by
                    // IsOverfed.
                    return hunger < 0;
                case Word.Hungry:
                    return hunger >= hungerLevel;
                case Word.Young:
                    return age < adulthoodAge;
                case Word.MiddleAged:
                    // Ages are split at adulthoodAge and retirementAge from SetAges, so every age
                    // matches exactly one of the three age words.
                    return age >= adulthoodAge && age < retirementAge;
                case Word.Old:
                    return age >= retirementAge;
                case Word.Birth:
                    return children.Count > 0;
                case Word.Antelope:
                case Word.Lion:
                case Word.Ostrich:
                case Word.Hyena:
                case Word.Hippo:
                    // Animal and fish checks use the hut's tile as the centre and fail when there
                    // is no hut.
                    if (!homeHut) {
                        return false;
                    }
                    return map.TileInRangeOfAnimalTypeByWord(homeHut.centerTile, property);
                case Word.Death:
                    return isCloseToDeath;
                case Word.Alliance:
                    // True as soon as any opinion the city holds of another city has an active
                    // alliance.
                    foreach (var kvp in homeCity.cityRelations.opinionsOfOthers) {
                        CityOpinion opinion = kvp.Value;
                        if (opinion.allianceActive) {
                            return true;
                        }
                    }
                    return false;
                case Word.War:
                    foreach (var kvp in homeCity.cityRelations.opinionsOfOthers) {
                        CityOpinion opinion = kvp.Value;
                        if (opinion.atWar) {
                            return true;
                        }
                    }
                    return false;
                case Word.Trade:
                    return homeCity.cProps.trade.activeTradeDeals.Count > 0;
                case Word.Farm:
                    // Needs at least buildingsRequiredForCheck farms in the city's influence.
                    if (homeCity.influence.farms.Count >= Values.commandment.buildingsRequiredForCheck) {
                        return true;
                    }
                    return false;
                case Word.Socialise:
                    return socialActiveness >= Values.follower.socialActivnessSocialAmount;
                case Word.Fish:
                    if (!homeHut) {
                        return false;
                    }
                    return map.TileInRangeOfFish(homeHut.centerTile);
                case Word.Ocean:
                case Word.Coast:
                    // Both sea words depend only on whether the city has a harbor.
                    return homeCity.HasHarbor;
                case Word.Volcanic:
                    return homeTile.type == Tile.Type.Volcanic;
                case Word.Berries:
                     return BerryBushValues.IsFollowerInRange(this);
                case Word.All:
                    return true;
                // Any word without a case is reported with this follower as the log context.
                default:
                    Debug.LogErrorFormat(this, "{0} not implemented in IsApplicable", property);
                    return false;
            }
        }

        #endregion

        #region Step Update Functions

        /// <summary>
        /// Per-time-unit upkeep: social activeness drops by a fixed step, and a follower off land
        /// runs a collision check against the island's water dangers, whose result is only logged.
        /// </summary>
        public void TimeUnitUpdate(
        ) {
            // decrease social time
            socialActiveness -= Values.follower.socialActivenessDeacrease;

            // The check needs the animation to report off-land, plus both a WaterDangers component
            // on the island and a BoxCollider on this follower.
            if (followerAnimation && followerAnimation.IsOnLand == false)
            {
                var waterDangers = island.GetComponent<WaterDangers>();
                var boxCollider = GetComponent<BoxCollider>();
                if (waterDangers && boxCollider)
                {
                    var collision = waterDangers.CollisionCheck(boxCollider.bounds);
                    if (collision)
                        Debug.Log("collision!");
                }

            }
        }

        /// <summary>
        /// Entry point for one age step; all the work happens in StatUpdate.
        /// </summary>
        public void AgeUpdate() {
            StatUpdate();
        }

        /// <summary>
        /// Returns true for an already dead follower without calling Kill again. Otherwise the
        /// first matching cause is used, in this order: old age, starvation, drowning on its own
        /// tile, and a flooded home tile.
        /// </summary>
        public bool CheckDeath(
        ) {
            if (IsAlive == false) {
                return true;
            }

            // Death comes only once age is above maxAge, so a follower lives through the update in
            // which age equals it.
            if (age > maxAge) {
                Kill(CauseOfDeath.OldAge);
                return true;
            }

            if (food <= 0 && hunger >= hungerMax) {
                Kill(CauseOfDeath.NoFood);
                return true;
            }

            if (TileHelpers.IsWalkable(centerTile) == false) {
                Kill(CauseOfDeath.Drowned);
                return true;
            }

            if (TileHelpers.IsWalkable(homeTile) == false) {
                Kill(CauseOfDeath.HomehutFlood);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Advances every child except migrating ones by one year, up to maxChildAge, and queues
        /// grown ones with the city.
        /// </summary>
        void ChildrenStatUpdate() {
            var followerVals = Values.follower;
            for (var i = 0; i < children.Count; i++) {
                var child = children[i];
                if(!child.migrating) {
                    // A capped age stays at maxChildAge, so the move-out check below must be
                    // reachable at or below that cap.
                    if(child.myAge < maxChildAge)
                        child.myAge++;
                    // A child at or past ageToMoveOut is enqueued on every update in which it is
                    // not migrating.
                    if (child.myAge >= followerVals.ageToMoveOut)
                    {
                        homeCity.EnqueueGrownChild(children[i]);
                    }
                }
                // Tested even for migrating children, and on each update where the age equals
                // notBabyAge exactly, so a child held at that age gets the tier change again.
                if (child.myAge == followerVals.notBabyAge) {
                    child.ChangeModelTier(1);
                }
            }
        }

        /// <summary>
        /// When OwnWill is enabled, advances fertility, age, hunger, eating and cannibal decay;
        /// children are updated in either case.
        /// </summary>
        void StatUpdate() {
            if (OwnWill.Enabled) {
                var followerVals = Values.follower;
                // Fertility never goes below zero, even with a negative change per turn.
                fertility = Mathf.Max(0, fertility + followerVals.fertilityChangePerTurn);

                age += 1;

                float hungerChange = followerVals.hungerPerTurn.RandomValue();
                // An overfed follower, with negative hunger, gets its hunger rise scaled by
                // hungerPerTurnOverfed; for example, a roll of 2 with a factor of 0.5 adds 1.
                hunger += hunger < 0 ? followerVals.hungerPerTurnOverfed*hungerChange : hungerChange;

                // Eating happens only once hunger reaches the target level, which
                // SetTargetHungerLevel can change.
                if (hunger >= hungerLevel)
                    Eat();

                // With no food and hunger at its limit, CheckDeath kills the follower, and hunger
                // is capped at hungerMax so it cannot grow further.
                if (hunger >= hungerMax && food <= 0) {
                    CheckDeath();
                    hunger = hungerMax;
                }
                
                // The counter wraps at cannibalReduceAges, so motivation falls by one every that
                // many updates; with 3, it counts 1, 2, 0 and decrements on the third.
                if (cannibalMotivation > 0) {
                    // The assignment inside the parentheses is overwritten by the modulo result,
                    // so the effect is (cannibalReduceTime + 1) % cannibalReduceAges.
                    cannibalReduceTime = (cannibalReduceTime += 1) % Values.follower.cannibalReduceAges;
                    if (cannibalReduceTime == 0)
                        cannibalMotivation--;
                }
            }

            ChildrenStatUpdate();
        }

        /// <summary>
        /// Eats enough to bring hunger to zero when food allows, including the children's share of
        /// the rate. With foodPerHunger 1, two children at 0.5 each, hunger 3 and food 4: the rate
        /// is 2, the full meal would cost 6, so all 4 food is eaten and hunger drops by 4 / 2 = 2,
        /// to 1.
        /// </summary>
        void Eat() {
            // eating stuff
            var foodConsumption = Values.follower.foodPerHunger + ChildrenFoodPerHunger;
            // The meal needed for all current hunger at the combined per-hunger rate.
            var foodMaxConsumption = hunger * foodConsumption;
            var newfood = food - foodMaxConsumption;
            // When food would go negative, only the food available is eaten.
            var actualFoodEaten = newfood < 0 ? food : foodMaxConsumption;
            food = Mathf.Max(0, newfood);
            // Hunger falls in proportion to what was eaten, so a partial meal lowers it only
            // partly.
            hunger -= actualFoodEaten / foodConsumption;
        }

        #endregion
    }
