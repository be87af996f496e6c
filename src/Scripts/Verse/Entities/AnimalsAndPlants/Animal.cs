/*
 * Simulates one wild animal living in a habitat on an island: its food, age, randiness and
 * fertility, and the work orders it gives its agent to eat, mate, strut, fight or flee. Initialize
 * sets up a newborn, or OnDeserialized restores the unsaved references after loading; Randomize
 * can then override the starting stats. After that, AgeUpdate and TimeUnitUpdate move its needs
 * forward, while the Add…Order methods build orders of actions for the agent, usually ending in a
 * decide action. When food runs out or no path exists, GetFoodTile, AddHerbivoreEatOrder and
 * SetNewHabitat move the shared habitat's tiles elsewhere. Births, deaths and habitat moves update
 * the shared habitat and map state and can post bulletin messages.
 */
using System.Collections.Generic;
using ProtoBuf;
using Skynet;
using Smooth.Collections;
using Smooth.Compare;
using Smooth.Dispose;
using Smooth.Pools;
using UnityEngine;
using Action = Skynet.Action;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

/// <summary>
/// Base class for the five animal species, saved with protobuf-net. The ProtoInclude tags 100–104
/// let a saved subclass be rebuilt as the right type. AsReferenceDefault writes each Animal once
/// and refers to it by reference after that, so orders and habitats that point at the same animal
/// still share one object after loading.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(100, typeof (Antelope))]
[ProtoInclude(101, typeof (Lion))]
[ProtoInclude(102, typeof (Ostrich))]
[ProtoInclude(103, typeof (Hyena))]
[ProtoInclude(104, typeof (Hippo))]
public class Animal : GameTimeSystem, ITimeUnitUpdate, IAgeUpdate, IWalkable
                      , Skynet.IActionPerformer, IWordApplicable, ITarget, IClaimable
{
    /// <summary>
    /// Prefab that Birth spawns for each newborn; it must carry an Animal component.
    /// </summary>
    [SerializeField] private GameObject babyAnimalPrefab;

    //ATTRIBUTES
    [System.NonSerialized]
    public float foodHungryLevel;

    [System.NonSerialized]
    public int fertilityBoost;

    //FIELDS
    protected int randinessNeeded;
    /// <summary>
    /// Shared with every other inhabitant. Die and AddMateOrder remove this animal from its
    /// inhabitants list, Birth and AddMateOrder add to it, and SetNewHabitat can move its tiles.
    /// </summary>
    public Habitat habitat;
    protected Map map;
    public AnimalAnimation animation;
    /// <summary>
    /// Species tuning data. Nearly every method reads it, so it must be set before Initialize runs.
    /// </summary>
    public AnimalValues aValues;

    //SAVING
    [ProtoMember(19)]
    public Skynet.AnimalAgent agent;

    [System.NonSerialized]
    [ProtoMember(3)]
    public float food;

    [System.NonSerialized]
    [ProtoMember(5)]
    public int randiness;

    [System.NonSerialized]
    [ProtoMember(6)]
    public int fertility;

    [ProtoMember(8)]
    private Tile nextTile;

    [ProtoMember(9)]
    protected Tile goalTile;

    [System.NonSerialized]
    [ProtoMember(18)]
    public bool alive;

    [SerializeField] private ParticleSystem loveMakingParticles;
    [SerializeField] private ParticleSystem loveClimaxParticles;

    [ProtoMember(20)]
    public AnimalType animalType { get; private set; }

    [ProtoMember(7)]
    public Tile centerTile { get; private set; }

    [ProtoMember(10)]
    public bool isClaimed { get; set; }

    [ProtoMember(23)]
    public int anger = 0;
    [ProtoMember(24)]
    public int calmingCount = 0;

    //GET PROPERTIES
    Tile IWalkable.centerTile
    {
        get { return centerTile; }
        set { centerTile = value; }
    }

    public Island island
    {
        get { return centerTile.island; }
    }

    AnimationBase IWalkable.animation
    {
        get { return animation; }
    }

    [ProtoMember(16)]
    public int age { get; private set; }

    public int GetMaxTimeUnits
    {
        get { return 0; }
    }

    public bool IsHungry
    {
        get { return food < foodHungryLevel; }
    }

    public bool IsRandy
    {
        get { return randiness >= aValues.randinessMax; }
    }

    public bool IsAngryEnough
    {
        get { return anger >= aValues.territorialAngerBuildupThreshold; }
    }

    public int TimeUnits
    {
        get { return 1; }
    }
    /// <summary>
    /// Static counter used to give each animal a unique name. OnDeserialized also bumps it, so
    /// names given after a load still keep counting.
    /// </summary>
    static int animalIndex = 0;
    public static Word GetWordFromAnimalType(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope:
                return Word.Antelope;
            case AnimalType.Lion:
                return Word.Lion;
            case AnimalType.Ostrich:
                return Word.Ostrich;
            case AnimalType.Hyena:
                return Word.Hyena;
            case AnimalType.Hippo:
                return Word.Hippo;
        }
        return Word.Unassigned;
    }

    public static AnimalType GetAnimalTypeFromWord(Word word)
    {
        switch (word)
        {
            case Word.Antelope:
                return AnimalType.Antelope;
            case Word.Lion:
                return AnimalType.Lion;
            case Word.Ostrich:
                return AnimalType.Ostrich;
            case Word.Hyena:
                return AnimalType.Hyena;
            case Word.Hippo:
                return AnimalType.Hippo;
        }
        return AnimalType.Count;
    }

    public static bool IsFriendly(Word word)
    {
        // Only antelope and ostrich count as friendly; the three predators do not.
        return word == Word.Antelope || word == Word.Ostrich;
    }

    public static bool IsFriendly(AnimalType type)
    {
        return type == AnimalType.Antelope || type == AnimalType.Ostrich;
    }

    public static bool IsAnimal(Word word)
    {
        return word == Word.Antelope || word == Word.Ostrich || word == Word.Lion || word == Word.Hyena || word == Word.Hippo;
    }
    public static bool IsAnimal(AnimalType type)
    {
        return type == AnimalType.Antelope || type == AnimalType.Ostrich || type == AnimalType.Lion || type == AnimalType.Hyena || type == AnimalType.Hippo;
    }

    protected int moveHabitatFails = 0;
    protected bool mayMoveHabitat = true;
    protected int moveHabitatFailLimit = 10;

    //METHODS
    public void Initialize(Tile setCurrentTile, Habitat setHabitat, Map setMap, AnimalType animalType)
    {
        // Only logs warnings and does not stop setup, so questionable tuning values still take
        // effect.
        ValidateAnimalValues();

        centerTile = setCurrentTile;
        // Moves the GameObject onto the tile's world point so the view matches the logical
        // position.
        transform.position = centerTile.point;

        habitat = setHabitat;
        map = setMap;

        food = aValues.foodStartBirth;
        foodHungryLevel = aValues.FoodHungryLevel;
        age = 0;
        randiness = 0;
        fertility = 0;
        alive = true;
        randinessNeeded = Mathf.CeilToInt(aValues.randinessMax * aValues.randinessMatePercentage);
        this.animalType = animalType;
        // For example, the third animal created since startup gets the name "Animal 3: Lion".
        name = "Animal " + (++animalIndex) + ": " + animalType;
        isClaimed = false;
        // Animation and agent setup run last, once position, habitat and stats are in place.
        animation.Init(transform);
        agent.Init();
    }

    private void ValidateAnimalValues()
    {
        if (aValues.restTime.average <= 0)
            Debug.LogWarning("average rest time at 0 or lower time units. is this correct?", this);

        if (aValues.orderLimitEat <= 0)
            Debug.LogWarning("eat order count is set to 0 or lower. is this correct?", this);

        if (aValues.orderLimitReproduction <= 0)
            Debug.LogWarning("reproduction order count is set to 0 or lower. is this correct?", this);
    }

    /// <summary>
    /// Restores what protobuf does not save: the habitat and map links and the values derived from
    /// aValues. It must run after loading and before the agent gets its next update.
    /// </summary>
    public void OnDeserialized(Habitat setHabitat, Map setMap)
    {
        habitat = setHabitat;
        map = setMap;
        foodHungryLevel = Mathf.CeilToInt(aValues.FoodHungryLevel);
        randinessNeeded = Mathf.CeilToInt(aValues.randinessMax * aValues.randinessMatePercentage);
        animalIndex++;
        animation.Init(transform);
        agent.OnDeserialized();
    }

    public void Randomize()
    {
        // Replaces the birth defaults set by Initialize with random starting values. It must
        // therefore be called after Initialize, or Initialize would reset these fields.
        food = aValues.foodStart.RandomValue();
        randiness = aValues.randinessStart.RandomValue();
        age = aValues.ageStart.RandomValue();
    }

    public Tile GetStrutTile()
    {
        // Tries habitat tiles in random order. The first walkable tile, other than the current
        // one, that the island reports as reachable becomes the strut target.
        foreach (var tile in habitat.Tiles.ShuffleEnumerable())
        {
            if (!TileHelpers.IsWalkable(tile) || tile == centerTile)
                continue;

            if (island.IsPathPossible(centerTile, tile, true))
                return tile;
        }

        Debug.LogErrorFormat(this, "{0}: could not find a valid strut tile", GetType());
        return null;
    }

    /// <summary>
    /// Picks a random mate from the same habitat. Shuffle reorders the shared inhabitants list in
    /// place. A candidate must be alive, unclaimed, randy past this animal's randinessNeeded, below
    /// fertilityPop, not hungry, and reachable.
    /// </summary>
    public Animal GetPartner()
    {
        int size = habitat.inhabitants.Count;

        habitat.inhabitants.Shuffle();
        foreach (var animal in habitat.inhabitants)
        {
            if (animal == this)
                continue;
            if (animal.alive && !animal.isClaimed && animal.randiness >= randinessNeeded && animal.fertility < aValues.fertilityPop && animal.food >= animal.foodHungryLevel && island.IsPathPossible(centerTile, animal.centerTile, false))
            {
                return animal;
            }
        }
        return null;
    }

    public void SpendTimeUnits(float timeUnits)
    {
    }

    public Tile GetFoodTile()
    {
        // Finds a reachable tile with enough food for one herbivore meal. A jungle or savannah
        // tile needs Energy of at least herbivoreFoodConsumption; a farm tile needs that many
        // crops.
        int closestDist = int.MaxValue;
        using (var foodTiles = ListPool<Tile>.Instance.BorrowDisposable())
        {
            var tileListInner = foodTiles.value;
            foreach (var tile in habitat.Tiles)
            {
                if (tile.type == Tile.Type.DryJungle && tile.Energy >= aValues.herbivoreFoodConsumption ||
                    tile.type == Tile.Type.Savannah &&
                    tile.Energy >= aValues.herbivoreFoodConsumption ||
                    tile.type == Tile.Type.Farm &&
                    map.GetFarm(tile).crops >= aValues.herbivoreFoodConsumption
                    )
                {
                    int sqrDistance = Map.GetSqrDistance(centerTile, tile);
                    // A tile goes to the front of the list only when it is within
                    // maxDistanceToFoodSource and closer than every tile inserted before it. All
                    // other matching tiles are appended in scan order, so the front holds the
                    // nearest tile in range and the rest stay unsorted.
                    if (sqrDistance < aValues.maxDistanceToFoodSource && sqrDistance < closestDist)
                    {
                        tileListInner.Insert(0, tile);
                        closestDist = sqrDistance;
                    }
                    else
                    {
                        tileListInner.Add(tile);
                    }
                }
            }
            int countI = tileListInner.Count;

            if (countI > 0)
            {
                for (int i = 0; i < countI; i++)
                {
                    Tile tile = tileListInner[i];
                    // check if a valid path exists
                    if (island.IsPathPossible(centerTile, tile, false))
                    {
                        return tile;
                    }
                }
            }
        }
        
        // no tile was found. maybe all animals are in one heard?
        // time to move somewhere else
        if (habitat.moveTimer-- <= 0)
        {
            habitat.moveTimer = aValues.movingWaitPeriod;
            SetNewHabitat();
        }

        return null;
    }

    public virtual void EnableLoveMakingEffect(bool enable = true)
    {
        // The particle system is optional; Unity's object test skips the effect when none is
        // assigned.
        if (!loveMakingParticles)
            return;
        
        // Play starts the system only when enabling. Disabling just turns emission off, so
        // particles already emitted fade out on their own.
        if (enable)
            loveMakingParticles.Play();

        // The emission module is a Unity struct whose setters write through to the particle
        // system, so changing this copy changes the effect.
        var emi = loveMakingParticles.emission;
        emi.enabled = enable;
    }

    public virtual void DisableLoveMakingEffect()
    {
        EnableLoveMakingEffect(false);
    }

    public bool IsApplicable(Word word)
    {
        // Terrain words ask whether the animal is standing on that terrain. Any other word asks
        // whether it names this animal's species.
        var land = centerTile;
        switch (word)
        {
            case Word.Savannah:
                return land.type == Tile.Type.Savannah;
            case Word.Desert:
                return land.type == Tile.Type.Desert;
            case Word.Jungle:
                return TileHelpers.IsJungle(land.type);
        }
        return this.animalType == GetAnimalTypeFromWord(word);
    }

    GameObject IWalkable.gameObject
    {
        get { return gameObject; }
    }


    #region SERIALIZED			GET / SET properties

    [ProtoMember(21)]
    string objectName { get { return name; } set { name = value; } }

    [ProtoMember(1)]
    Vector3 objectPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }

    [ProtoMember(2)]
    Quaternion objectRotation { get { return transform.localRotation; } set { transform.localRotation = value; } }

    [ProtoMember(22)]
    int siblingIndex { get { return transform.GetSiblingIndex(); } set { transform.SetSiblingIndex(value); } }

    #endregion

    //*********************************************
    #region MONOBEHAVIOURS

    //*********************************************

    private void Awake()
    {
        // Makes sure prefab instances start with love-making emission off.
        DisableLoveMakingEffect();

        if (agent == null)
            agent = GetComponent<AnimalAgent>();
    }

    void Start()
    {
        // Registers with the current map on the first frame, after Initialize has set animalType.
        Map.current.RegisterNewAnimal(transform, animalType);
    }

    #endregion

    //*********************************************
    #region PUBLIC METHODS

    //*********************************************

    public virtual void AgeUpdate()
    {
        // Runs once per age step. It burns food, ages the animal and builds randiness up to
        // randinessMax. Starvation, old age or a tile that can no longer be walked on all lead to
        // Die.
        food -= aValues.foodPerTurn;
        age++;
        randiness = Mathf.Min(randiness + aValues.randinessIncrease, aValues.randinessMax);
        if (food <= 0 || age > aValues.maxAge || !TileHelpers.IsWalkable(centerTile))
        {
            Die();
        }

        if (aValues.aggressiveTerritorialBehavior && anger > 0)
        {
            // calmingCount only grows while there is anger to lose. For example, with
            // territorialAngerCalmedAges at 3, anger drops on the 3rd, 6th and 9th such ages.
            if (++calmingCount % aValues.territorialAngerCalmedAges == 0)
            {
                anger--;
            }
        }
    }

    public void TimeUnitUpdate()
    {
        // Reaching fertilityPop resets fertility and randiness before Birth is tried. The reset
        // happens even when Birth returns early because the habitat is full.
        if (fertility >= aValues.fertilityPop)
        {
            fertility = 0;
            randiness = 0;
            Birth();
        }
    }

    public void Birth()
    {
        if (habitat.inhabitants.Count >= aValues.maxAnimalsInHabitat)
        {
            return;
        }
        var tilesList = ListPool<Tile>.Instance.Borrow();

        // Looks for a walkable spot within radius 1 of the parent. The baby appears on the first
        // one found in the circle's order.
        IslandGetters.GetCircle(island, tilesList, centerTile.x, centerTile.y, 1);

        int tilesListCount = tilesList.Count;
        if (tilesListCount == 0)
        {
            Debug.LogError("tilesListCount is 0 at Birth");
        }
        for (int i = 0; i < tilesListCount; i++)
        {
            Tile tile = tilesList[i];
            if (TileHelpers.IsWalkable(tile))
            {
                //Load object from Prefab
                Animal baby = PrefabHelper.Spawn<Animal>(babyAnimalPrefab, null);
                // The baby gets a fresh Initialize in this parent's habitat and of its species,
                // then is counted and added to the inhabitants list.
                baby.Initialize(tile, habitat, this.map, animalType);
                //add instance to fields in Animal class
                habitat.RegisterBirth();
                habitat.inhabitants.Add(baby);

                if (loveClimaxParticles)
                    loveClimaxParticles.Play();

                animation.Success();
                break;
            }
        }
        // The pooled list goes back to the pool on every path through the loop.
        ListPool<Tile>.Instance.Release(tilesList);

        CheckThriving();
    }

    private void CheckThriving()
    {
        // Reads the thriving state before and after a fresh check, so the bulletin is only posted
        // when the species has just become thriving.
        bool compareBefore = map.GetThrivingByAnimalType(animalType);
        map.CheckAnimalsThriving(animalType);
        bool compareAfter = map.GetThrivingByAnimalType(animalType);
        if (!compareBefore && compareAfter)
        {
            KeyString[] title = KeyString.FromParams(new[]
            {
                KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper()),
                KeyString.Key("BULLETIN_MSG_ANIMALSTHRIVING_TITLE")
            });
            KeyString text1 = KeyString.Key("BULLETIN_MSG_ANIMALSTHRIVING_TEXT1");
            KeyString animalName = KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper());
            KeyString text2 = KeyString.Key("BULLETIN_MSG_ANIMALSTHRIVING_TEXT2");
            KeyString[] text = KeyString.FromParams(new[]
            { text1, animalName, text2 });
            Sprite wordSprite = CommandmentManager.instance.GetWordSprite(GetWordFromAnimalType(animalType));
            BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Nature, title, text, wordSprite,
                                                     BulletinBoard.instance.wordSpriteSize, habitat.SnapTo, GlobalSFXStore.StoreUI.notificationPositive));
        }
    }

    public void Die()
    {
        // A remnant is spawned first, while the animal still has its position and type.
        RemnantManager.Instance.SpawnAnimalRemnant(this);

        animation.Die();
        // Drops every pending order and queues a single endless wait, so the agent stays still
        // until the GameObject is destroyed deraDestroyDelay seconds later.
        agent.CancelAllOrders();
        var order = Order.Create().SetAndClear(Task.Unassigned, null);
        order.AddAction(Action.Create<Skynet.Actions.WaitForever>().Set(false));
        agent.AddOrder(order);

        // Removing the animal before CheckForExtinction means the dying animal is not counted.
        if (habitat != null) // check if animal was loose in the wild, or if it was snatched from a habitat
        {
            habitat.RegisterDeath();
            habitat.inhabitants.Remove(this);
        }
        else
        {
            Debug.LogError("Habitat is null", gameObject);
        }

        //Object, animal will be destroyed after ?s
        Destroy(gameObject, aValues.deathDestroyDelay);
        // alive is only cleared after the habitat is updated. Code that checks alive, such as
        // GetPartner and FightOrFlight, sees the change from here on.
        alive = false;

        CheckTutorialFeedNudge();

        CheckForExtinction();
    }

    void CheckTutorialFeedNudge()
    {
        if (habitat == null)
        {
            return;
        }

        // Only friendly species on the first island in the world's island list affect this
        // tutorial flag. Four or fewer inhabitants set it, and more clear it.
        if (animalType == AnimalType.Antelope || animalType == AnimalType.Ostrich)
        {
            var island = World.GetInstance().islands[0];
            if (island == this.habitat.island)
            {
                if (habitat.inhabitants.Count <= 4)
                {
                    TutorialFlags.Set(TutorialFlags.Flag.FriendlyAnimalLowPop);
                }
                else
                {
                    TutorialFlags.Clear(TutorialFlags.Flag.FriendlyAnimalLowPop);
                }
            }
        }
    }

    void CheckForExtinction()
    {
        int nInhabitants = 0;
        Habitat last = null;
        // Counts all living members of this species across every habitat. last ends up as the
        // final habitat in that list that still has inhabitants, and the bulletin snaps to it.
        foreach (var hab in Map.current.GetHabitatsByAnimalType(animalType))
        {
            if (hab.inhabitants.Count > 0)
            {
                last = hab;
                nInhabitants += hab.inhabitants.Count;
            }
        }

        // Fires only when exactly two remain, not at one or zero. When the count is two, last is
        // always set.
        if (nInhabitants == 2)
        {
            KeyString[] title = KeyString.FromParams(new[]
            {
                KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper()),
                KeyString.Key("BULLETIN_MSG_ANIMALSDYINGOUT_TITLE")
            });
            KeyString text1 = KeyString.Key("BULLETIN_MSG_ANIMALSDYINGOUT_TEXT1");
            KeyString animalName = KeyString.Key("ANIMALTYPE_PLURAL_" + animalType.ToString().ToUpper());
            KeyString text2 = KeyString.Key("BULLETIN_MSG_ANIMALSDYINGOUT_TEXT2");
            KeyString[] text = KeyString.FromParams(new[]
            { text1, animalName, text2 });
            Sprite wordSprite = CommandmentManager.instance.GetWordSprite(GetWordFromAnimalType(animalType));
            BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Nature, title, text, wordSprite, BulletinBoard.instance.wordSpriteSize
                                                     , last.SnapTo, GlobalSFXStore.StoreUI.notificationNegative));
        }
    }

    public bool SetNewHabitat()
    {
        // Once moveHabitatFailLimit failures have been counted, this animal never tries to move
        // its habitat again; nothing in this class sets mayMoveHabitat back to true.
        if (!mayMoveHabitat)
        {
            return false; // habitat change failed again too many times, don't try to move anymore
        }

        bool result = false;

        // Carnivores move their habitat next to prey. Herbivores look for preferred terrain in a
        // ring around their current habitat.
        if (aValues.isCarnivore)
        {
            Tile tile;
            var filteredTilesByHeightList = ListPool<Tile>.Instance.Borrow();
            var suitableTilesList = ListPool<Tile>.Instance.Borrow();
            var tilesInHabitatRangeList = ListPool<Tile>.Instance.Borrow();
            var pathTileList = ListPool<Point>.Instance.Borrow();
            var foodHabitatList = ListPool<Habitat>.Instance.Borrow();

            // Collects every habitat on this island belonging to a species listed in eatTargets.
            for (int j = 0; j < aValues.eatTargets.Length; j++)
            {
                foreach (var foodHabitat in map.GetHabitatsByAnimalType(aValues.eatTargets[j]))
                {
                    if (habitat.island == foodHabitat.island)
                    {
                        foodHabitatList.Add(foodHabitat);
                    }
                }
            }
            
            for (int k = 0; k < foodHabitatList.Count; k++)
            {
                var foodHabitat = foodHabitatList[k];

                pathTileList.Clear();
                // Skips prey habitats that cannot be reached from the current habitat, since an
                // empty path means no route was found.
                island.FindPath(foodHabitat.centerTile, habitat.centerTile, pathTileList);
                if (pathTileList.Count == 0)
                {
                    continue;
                }
                
                // Candidate tiles lie within twice the habitat radius of the prey habitat's
                // center.
                IslandGetters.GetCircle(island, tilesInHabitatRangeList, foodHabitat.centerTile.x, foodHabitat.centerTile.y, aValues.habitatRadius * 2);
                for (int l = 0; l < tilesInHabitatRangeList.Count; l++)
                {
                    if (tilesInHabitatRangeList[l].height == Tile.Height.BelowSea)
                    {
                        // Decrementing l after RemoveAt keeps the loop from skipping the element
                        // that shifts into the removed slot.
                        tilesInHabitatRangeList.RemoveAt(l--);
                    }
                }

                filteredTilesByHeightList.Clear();
                suitableTilesList.Clear();
                if (map.TryGetHabitatArea(island, tilesInHabitatRangeList, aValues, out tile, filteredTilesByHeightList, suitableTilesList))
                {
                    pathTileList.Clear();
                    island.FindPath(tile, habitat.centerTile, pathTileList);

                    // A failure is only counted when a habitat area was found but its center
                    // cannot be reached. Prey habitats that yield no area at all do not count.
                    if (pathTileList.Count > 0)
                    {
                        moveHabitatFails = 0;
                        // Success moves the habitat the animal shares with others, so every
                        // inhabitant gets the new tiles.
                        habitat.SetTiles(tile, filteredTilesByHeightList);
                        result = true;
                        break;
                    }
                    if (++moveHabitatFails >= moveHabitatFailLimit)
                    {
                        mayMoveHabitat = false;
                    }
                }
            }
            ListPool<Point>.Instance.Release(pathTileList);
            ListPool<Tile>.Instance.Release(tilesInHabitatRangeList);
            ListPool<Tile>.Instance.Release(suitableTilesList);
            ListPool<Tile>.Instance.Release(filteredTilesByHeightList);
            ListPool<Habitat>.Instance.Release(foodHabitatList);
        }
        else
        {
            Tile tile;
            var filteredTilesByHeightList = ListPool<Tile>.Instance.Borrow();
            var suitableTilesList = ListPool<Tile>.Instance.Borrow();

            var filteredTilesByTypeList = ListPool<Tile>.Instance.Borrow();
            // The ring runs from habitatRadius out to habitatRadius + movingRange around the
            // current habitat's center.
            IslandGetters.GetDonut(island, filteredTilesByTypeList, habitat.centerTile.x, habitat.centerTile.y, aValues.habitatRadius, aValues.habitatRadius + aValues.movingRange);

            var filteredTypeTiles = ListPool<Tile>.Instance.Borrow();

            var pathTo = ListPool<Point>.Instance.Borrow();
            // Tries preferred tile types in order. filteredTypeTiles is not cleared between types,
            // so each try sees tiles of this type and of every earlier preferred type.
            for (int j = 0, c = aValues.habitatPreferredTypes.Length; j < c; j++)
            {
                var tileType = aValues.habitatPreferredTypes[j];

                for (int k = filteredTilesByTypeList.Count, h = 0; h < k; h++)
                {
                    var t = filteredTilesByTypeList[h];
                    if (t.height > Tile.Height.BelowSea && t.type == tileType)
                    {
                        filteredTypeTiles.Add(t);
                    }
                }

                filteredTilesByHeightList.Clear();
                suitableTilesList.Clear();
                if (map.TryGetHabitatArea(island, filteredTypeTiles, aValues, out tile, filteredTilesByHeightList, suitableTilesList))
                {
                    pathTo.Clear();
                    island.FindPath(tile, habitat.centerTile, pathTo);

                    // Besides a path, the new center must pass Point.CloseEnough against the old
                    // center.
                    if (pathTo.Count > 0 && Point.CloseEnough(tile, habitat.centerTile))
                    {
                        moveHabitatFails = 0;
                        habitat.SetTiles(tile, filteredTilesByHeightList);
                        result = true;
                        break;
                    }
                    if (++moveHabitatFails >= moveHabitatFailLimit)
                    {
                        mayMoveHabitat = false;
                    }
                }
            }
            ListPool<Point>.Instance.Release(pathTo);
            ListPool<Tile>.Instance.Release(filteredTypeTiles);
            ListPool<Tile>.Instance.Release(filteredTilesByTypeList);
            ListPool<Tile>.Instance.Release(suitableTilesList);
            ListPool<Tile>.Instance.Release(filteredTilesByHeightList);
        }

        return result;
    }

    public virtual bool FightOrFlight<A>(A attacker) where A : IWalkable
    {
        // Dead animals never react and report false.
        if (!alive)
        {
            return false;
        }

        // Only an attacker whose exact type is Follower counts as a follower. For animals,
        // IsSubclassOf needs a species subclass, so a plain Animal attacker counts as neither and
        // can only trigger a flee attempt.
        bool attackerIsFollower = attacker.GetType() == typeof(Follower);
        bool attackerIsAnimal = attacker.GetType().IsSubclassOf(typeof(Animal));

        // if can fight, attempt to fight
        bool animalWillFight = attackerIsFollower ? aValues.fightWhenAttackedByFollower : attackerIsAnimal ? aValues.fightWhenAttackedByAnimal : false;
        // When the tuning says to fight, the fight's outcome is returned directly and no flight is
        // attempted. Flight is only tried when fighting is not chosen.
        if (animalWillFight)
        {
            if (attackerIsFollower)
            {
                return FightFollower((Follower)(object)attacker);
            }
            else if (attackerIsAnimal)
            {
                return FightAnimal((Animal)(object)attacker);
            }
        }

        // if can't fight or fight failed, attempt to flee
        return FleeFromAttacker(attacker);
    }

    protected bool FleeFromAttacker<A>(A attacker) where A : IWalkable
    {
        bool fleeSuccess = false;
        bool attackerIsFollower = attacker.GetType() == typeof(Follower);
        bool attackerIsAnimal = attacker.GetType().IsSubclassOf(typeof(Animal));
        if (attackerIsFollower)
        {
            fleeSuccess = DetermineFleeSuccessFromFollower((Follower)(object)attacker);
        }
        else if (attackerIsAnimal)
        {
            fleeSuccess = DetermineFleeSuccessFromAnimal((Animal)(object)attacker);
        }

        // Builds an escape list from the circle of radius escapeRadius around this animal. Each
        // tile that is farther from the attacker than all before it goes to the front. For
        // example, squared distances 4, 9, 2, 16 give the order 16, 9, 4, 2.
        if (fleeSuccess)
        {
            var tilesListFurthestAwayFromAttacker = ListPool<Tile>.Instance.Borrow();
            var tilesListAroundWithAttackerInMiddle = ListPool<Tile>.Instance.Borrow();
            IslandGetters.GetCircle(island, tilesListAroundWithAttackerInMiddle, centerTile.x, centerTile.y, aValues.escapeRadius);
            int furthestDistance = 0;
            int count = tilesListAroundWithAttackerInMiddle.Count;
            for (int i = 0; i < count; i++)
            {
                Tile tile = tilesListAroundWithAttackerInMiddle[i];
                int distance = Map.GetSqrDistance(attacker.centerTile, tile);
                if (distance > furthestDistance)
                {
                    tilesListFurthestAwayFromAttacker.Insert(0, tile);
                    furthestDistance = distance;
                }
                else
                {
                    tilesListFurthestAwayFromAttacker.Add(tile);
                }
            }
            ListPool<Tile>.Instance.Release(tilesListAroundWithAttackerInMiddle);
            // The loop only takes its first element, the current farthest tile. It replaces all
            // orders with a walk there followed by a decide action. If the circle is empty, no
            // order is queued, yet the method still returns true.
            for (int i = 0; i < count; i++)
            {
                Tile tile = tilesListFurthestAwayFromAttacker[i];
                agent.CancelAllOrders();
                var order = Order.Create().SetAndClear(Task.Unassigned, null);
                order.AddAction(Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, tile, true, false, true));
                AddDecideActionToOrder(order);
                agent.AddOrder(order);
                break;
            }
            ListPool<Tile>.Instance.Release(tilesListFurthestAwayFromAttacker);

            return true;
        }
        else
        {
            return false;
        }
    }

    protected virtual bool DetermineFleeSuccessFromFollower(Follower follower)
    {
        // Flight succeeds when a random roll of this animal's flee strength beats the follower's
        // chase damage.
        return aValues.fleeStrength.RandomValue() > follower.GetChaseDamage();
    }

    protected virtual bool DetermineFleeSuccessFromAnimal(Animal animal)
    {
        // Both sides roll: this animal's flee strength against the attacker's chase strength.
        return aValues.fleeStrength.RandomValue() > animal.aValues.chaseStrength.RandomValue();
    }

    protected virtual bool FightFollower(Follower follower)
    {
        // A win replaces all orders with a kill action lasting fightTime. A loss changes nothing
        // and returns false.
        int fightSuccesValue = aValues.fightStrength.RandomValue();
        if (fightSuccesValue > follower.GetFightDamage())
        {
            agent.CancelAllOrders();
            var order = Order.Create().SetAndClear(Task.Unassigned, null);
            order.AddAction(Action.Create<Skynet.Actions.AnimalKillFollower>().Set(false, aValues.fightTime, follower));
            AddDecideActionToOrder(order);
            agent.AddOrder(order);
            return true;
        }
        return false;
    }

    protected virtual bool FightAnimal(Animal animal)
    {
        // A fresh fight-strength roll on each side decides the fight; a tie counts as a loss.
        if (aValues.fightStrength.RandomValue() > animal.aValues.fightStrength.RandomValue())
        {
            agent.CancelAllOrders();
            var order = Order.Create().SetAndClear(Task.Unassigned, null);
            order.AddAction(Action.Create<Skynet.Actions.AnimalKillAnimal>().Set(false, aValues.fightTime, animal));
            AddDecideActionToOrder(order);
            agent.AddOrder(order);
            return true;
        }
        return false;
    }

    public bool FeedAnimal(Follower follower, float food)
    {
        // A roll above chanceToBeFed rejects the food and makes the animal react to the follower
        // as an attacker.
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll > aValues.chanceToBeFed)
        {
            FightOrFlight(follower);
            return false;
        }
        else
        {
            // Exact float matches against the follower's feed costs pick the bonus. Abundance sets
            // the full fedFertilityBoost; satisfied adds half. With a boost value of 10, two
            // satisfied feedings give 5 then 10, and a third is held at 10 by the cap below. Any
            // other amount leaves the boost unchanged.
            if (food == Values.follower.feedAnimalCostAbundance)
            {
                fertilityBoost = aValues.fedFertilityBoost;
            }
            else if (food == Values.follower.feedAnimalCostSatisfied)
            {
                fertilityBoost += aValues.fedFertilityBoost / 2;
            }

            fertilityBoost = Mathf.Min(fertilityBoost, aValues.fedFertilityBoost);
            return true;
        }
    }

    public void InterruptToMate(Animal partner, int timeUnits)
    {
        // Drops whatever the agent was doing and mates with the given partner for timeUnits, then
        // decides again.
        agent.CancelAllOrders();
        var order = Order.Create().SetAndClear(Task.Unassigned, null);
        order.AddAction(Action.Create<Skynet.Actions.Mate>().Set(false, timeUnits, partner, true));
        AddDecideActionToOrder(order);
        agent.AddOrder(order);
    }

    /// <summary>
    /// Appends a walk to a random reachable habitat tile to the caller's order. finalTile tells the
    /// caller where the animal will end up so that later actions can chain from it; on failure it
    /// stays fromTile.
    /// </summary>
    public bool AddStrutActionToOrder(Order order, Tile fromTile, out Tile finalTile)
    {
        var strutTile = GetStrutTile();
        if (strutTile == null)
        {
            finalTile = fromTile;
            return false;
        }
        order.AddAction(Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, strutTile, false, false, true));
        finalTile = strutTile;
        return true;
    }

    public virtual bool AddEatOrder(Tile fromTile, out Tile finalTile)
    {
        if (aValues.isCarnivore)
        {
            return AddCarnivoreEatOrder(fromTile, out finalTile);
        }
        else
        {
            return AddHerbivoreEatOrder(fromTile, out finalTile);
        }
    }

    /// <summary>
    /// Hunts prey animals first. Prey habitats are kept when they share this island, still have
    /// inhabitants and lie within maxDistanceToFoodSource of this habitat's center. Habitats
    /// dropped only for distance set preyTooFarAway.
    /// </summary>
    protected virtual bool AddCarnivoreEatOrder(Tile fromTile, out Tile finalTile)
    {
        // first look for animal prey
        var preyHabitatsList = ListPool<Habitat>.Instance.Borrow();
        bool preyTooFarAway = false;
        foreach (var eatTargetType in aValues.eatTargets)
        {
            foreach (var preyHab in Map.current.GetHabitatsByAnimalType(eatTargetType))
            {
                if (preyHab.island != island || preyHab.inhabitants.Count == 0)
                {
                    continue;
                }

                if (Map.GetSqrDistance(habitat.centerTile, preyHab.centerTile) > aValues.maxDistanceToFoodSource)
                {
                    preyTooFarAway = true;
                    continue;
                }
                preyHabitatsList.Add(preyHab);
            }
        }

        // Takes the first unclaimed prey, from shuffled habitats and shuffled inhabitants, that
        // can be reached from fromTile. If prey habitats exist but none of their members can be
        // reached, the method fails without trying followers.
        if (preyHabitatsList.Count > 0)
        {
            preyHabitatsList.Shuffle();
            Animal prey = null;
            foreach (var habitat in preyHabitatsList)
            {
                habitat.inhabitants.Shuffle();
                foreach (var inhab in habitat.inhabitants)
                {
                    if (inhab.isClaimed)
                    {
                        continue;
                    }
                    if (!island.IsPathPossible(fromTile, inhab.centerTile, true))
                    {
                        continue;
                    }
                    prey = inhab;
                    break;
                }
                if (prey != null)
                {
                    break;
                }
            }

            ListPool<Habitat>.Instance.Release(preyHabitatsList);

            if (prey == null)
            {
                finalTile = fromTile;
                return false;
            }
            else
            {
                finalTile = prey.centerTile;
                // Passing the prey to the order claims it, so other hunters skip it while this
                // order runs.
                var order = Order.Create().SetAndClear(Task.Unassigned, prey);
                order.AddAction(Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, prey, true, false, true));
                order.AddAction(Action.Create<Skynet.Actions.AnimalHuntAnimal>().Set(true, aValues.fightTime, aValues.carnivoreEatTime, prey));
                finalTile = prey.centerTile;
                agent.AddOrder(order);
                return true;
            }
        }

        // if no animal is found, look for followers
        if (aValues.huntsFollowersAsLastResort && !preyTooFarAway)
        {
            ListPool<Habitat>.Instance.Release(preyHabitatsList);
            Follower prey = null;
            var followers = ListPool<Follower>.Instance.Borrow();
            foreach (var c in map.cities)
            {
                foreach (var f in c.followers)
                {
                    if (f.island == island && Map.GetSqrDistance(centerTile, f.centerTile) <= aValues.maxDistanceToFoodSource)
                    {
                        followers.Add(f);
                    }
                }
            }

            if (followers.Count == 0)
            {
                finalTile = fromTile;
                ListPool<Follower>.Instance.Release(followers);
                return false;
            }

            // Sorted by world distance from this animal, so the nearest unclaimed, reachable
            // follower is chosen.
            followers.Sort((x, y) => Vector3.Distance(x.centerTile.point, centerTile.point).CompareTo(Vector3.Distance(y.centerTile.point, centerTile.point)));

            foreach (var f in followers)
            {
                if (f.isClaimed)
                {
                    continue;
                }
                if (island.IsPathPossible(fromTile, f.centerTile, false))
                {
                    prey = f;
                    break;
                }
            }

            ListPool<Follower>.Instance.Release(followers);

            if (prey != null)
            {
                // The hunt's outcome is rolled now and passed to the hunt action, rather than
                // decided when the animals meet.
                bool successfulHunt = aValues.fightStrength.RandomValue() > prey.GetFightDamage();
                finalTile = prey.centerTile;
                var order = Order.Create().SetAndClear(Task.Unassigned, prey);
                order.AddAction(Action.Create<Skynet.Actions.WalkToTarget>().Set(0, true, prey, true, false, true));
                order.AddAction(Action.Create<Skynet.Actions.AnimalHuntFollower>().Set(true, 2, 3, prey, successfulHunt));
                finalTile = prey.centerTile;
                agent.AddOrder(order);
                return true;
            }
        }

        finalTile = fromTile;
        return false;
    }

    protected virtual bool AddHerbivoreEatOrder(Tile fromTile, out Tile finalTile)
    {
        bool foundEdible = false;
        bool keepwalking = false;
        finalTile = fromTile;

        int closestDist = int.MaxValue;

        using (var foodTiles = ListPool<Tile>.Instance.BorrowDisposable())
        {
            var tileListInner = foodTiles.value;
            AnimalValues animalValues = aValues;
            
            // Gathers habitat tiles whose type is listed in foodSourceTileTypes. As in
            // GetFoodTile, only a tile closer than all before it goes to the front, so the first
            // entry is the nearest and the rest stay in scan order.
            foreach (var tile in habitat.Tiles)
            {
                var isFood = false;

                var arrayLen = animalValues.foodSourceTileTypes.Length;
                for (int i = 0; i < arrayLen; i++)
                {
                    var foodType = animalValues.foodSourceTileTypes[i];
                    if (tile.type == foodType)
                    {
                        isFood = true;
                        break;
                    }
                }
                if (isFood)
                {
                    int sqrDistance = Map.GetSqrDistance(centerTile, tile);
                    if (sqrDistance < closestDist)
                    {
                        tileListInner.Insert(0, tile);
                        closestDist = sqrDistance;
                    }
                    else
                    {
                        tileListInner.Add(tile);
                    }
                }
            }

            foundEdible = tileListInner.Count > 0;

            if (foundEdible) // found a food tile in the animal habitat
            {
                for (int i = 0; i < tileListInner.Count; i++)
                {
                    Tile tile = tileListInner[i];

                    // first check if this animal can even eat this one
                    if (!AnimalValues.IsTileEdible(tile.type, aValues))
                    {
                        continue;
                    }

                    // check if a valid path exists
                    if (tile.island.IsPathPossible(centerTile, tile, true))
                    {
                        // The order walks to the tile and eats there. finalTile lets the caller
                        // chain further actions from the food tile.
                        var order = Order.Create().SetAndClear(Task.Unassigned, null);
                        order.AddAction(Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, tile, false, false, true));
                        order.AddAction(Action.Create<Skynet.Actions.EatVegetation>().Set(true, 5, tile));
                        finalTile = tile;
                        agent.AddOrder(order);
                        keepwalking = true;
                        break;
                    }
                }
            }
        }

        // With no food tile in the habitat, or none reachable, the habitat tries to move. The
        // method still returns false for this attempt.
        if (!foundEdible || !keepwalking) // did not find food tiles or can't walk to food
        {
            SetNewHabitat();
        }

        return keepwalking;
    }

    public virtual bool AddMateOrder(Tile fromTile, out Tile finalTile)
    {
        // A claimed animal is already part of someone else's order, so it cannot start its own
        // mating.
        if (isClaimed)
        {
            finalTile = fromTile;
            return false;
        }

        Animal partner = GetPartner();
        if (partner)
        {
            fromTile = partner.centerTile;
            // Integer division sets how long mating lasts; for example, randiness 60 with
            // randinessDecreaseDuringMating 10 gives 6 time units. A zero divisor throws
            // DivideByZeroException.
            int matingTimeUnits = randiness / aValues.randinessDecreaseDuringMating;
            // Both animals are claimed by one order, so neither is picked by another mate or
            // hunter meanwhile. The partner is then interrupted so that it mates too.
            var claim = new MultiClaimable(2);
            claim.Add(this);
            claim.Add(partner);
            var order = Order.Create().SetAndClear(Task.Unassigned, claim);
            order.AddAction(Action.Create<Skynet.Actions.WalkToTarget>().Set(0, false, partner, false, false, true));
            order.AddAction(Action.Create<Skynet.Actions.InterruptMatePartner>().Set(true, matingTimeUnits, partner));
            order.AddAction(Action.Create<Skynet.Actions.Mate>().Set(true, matingTimeUnits, partner));
            agent.AddOrder(order);
            finalTile = partner.centerTile;
            return true;
        }
        else
        {
            // couldn't find partner, maybe try other habitats?
            if (habitat.inhabitants.Count < 2)
            {
                Habitat anotherHabitat = null;
                foreach (var otherHab in Map.current.GetHabitatsByAnimalType(animalType))
                {
                    if (otherHab != habitat && otherHab.island == island && otherHab.inhabitants.Count > 0 && otherHab.inhabitants.Count < aValues.maxAnimalsInHabitat
                        && island.IsPathPossible(centerTile, otherHab.centerTile, false))
                    {
                        anotherHabitat = otherHab;
                        break;
                    }
                }
                if (anotherHabitat != null)
                {
                    habitat.inhabitants.Remove(this);
                    anotherHabitat.inhabitants.Add(this);
                    this.habitat = anotherHabitat;
                }
            }
        }
        finalTile = fromTile;
        return false;
    }

    public virtual void AddDecideActionToOrder(Order order)
    {
        // Orders built here end with a decide action, so the agent picks its next behaviour once
        // the order's other actions finish.
        order.AddAction(Action.Create<Skynet.Actions.GeneralAnimalDecide>());
    }

    #endregion
}
