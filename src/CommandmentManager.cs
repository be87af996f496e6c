/*
 * Keeps the player's proclaimed commandments and drives the word tablet used to compose new ones.
 * Words dropped on the tablet are parsed by Translate, stored in the three fields of
 * currentCmd.foundation and mirrored in the slot images. TryCreateCommandment then charges
 * influence, builds a Commandment from those fields, adds it, posts each city's reaction to the
 * bulletin board and resets the slots. TimeUpdate and AgeUpdate age every stored commandment, and
 * a commandment whose life force is spent is removed once its removal delay is complete. The
 * static instance is set in Awake and cleared in OnDestroy, and Start must run before the tablet
 * is used because it builds the sprite lookups and the current and hover commandments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Skynet;
using UnityEngine;
using UnityEngine.UI;
using Smooth.Pools;
using Smooth.Collections;
using Object = UnityEngine.Object;

[ProtoContract]
public class CommandmentManager : GameTimeSystem, ITimeUpdate
{
    //--------------------------------------------------------FIELDS------------------------------------------------
    public static CommandmentManager instance;

    /// <summary>
    /// Only this list carries a ProtoMember, so it is the one field protobuf-net saves. AsReference
    /// makes a Commandment that is referenced more than once load back as a single shared instance.
    /// </summary>
    [ProtoMember(1, AsReference = true)]
    [SerializeField]
    public List<Commandment> commandments;
    /// <summary>
    /// currentCmd holds the words being composed on the tablet. Its foundation fields hold
    /// Word.Unassigned or Verb.Unassigned for an empty slot, and it is reset to those values after
    /// each successful proclaim.
    /// </summary>
    public Commandment currentCmd, hoverCmd;	// If not the current cmd; it gets confusing.

    /// <summary>
    /// Holds the unrazed city count recorded by the last AgeUpdate that saw a change. It starts at
    /// zero, so the first AgeUpdate on a map with cities refreshes the votes of every commandment.
    /// </summary>
    private int latestUnrazedCityCount;

    public Map map;
    public Button AddCommandmentButton;
    /// <summary>
    /// Taken from AddCommandmentButton in Start. NotImplementedCommandmentsCheck switches it
    /// between the two keys below.
    /// </summary>
    private LocalizedTooltip proclaimButtonLocalTooltip;
    [SerializeField]
    private string enabledProclaimButtonTooltipKey;
    [SerializeField]
    private string disabledProclaimButtonTooltipKey;

    /// <summary>
    /// Raised by AddCommandment after the commandment is already in the list and before the
    /// bulletin messages are posted.
    /// </summary>
    public event NewCommandmentAdded OnNewCommandment;

    [SerializeField] private DoctrineManager doctrineManager;
    [SerializeField] private WordDiscovery wordDiscovery;
    [SerializeField] private GameObject creationHelper;

    [SerializeField] private Text currencyCostText;

    [Space]
    public Toggle commandmentTabletToggle;
    [SerializeField] private TabletGUI tablet;

    [SerializeField] private Image conditionImage;
    [SerializeField] private Image conditionImageBackground;
    [SerializeField] private Image actionImage;
    [SerializeField] private Image targetImage;
    [SerializeField] private Image targetImageBackground;

    /// <summary>
    /// Both dictionaries are filled once in InitializeGUI from Values.commandment. Lookups go
    /// through GetWordSprite and GetVerbSprite, which log an error and return null for a missing
    /// key.
    /// </summary>
    private Dictionary<Word, Sprite> wordSpriteDictionary;
    private Dictionary<Verb, Sprite> verbSpriteDictionary;

    /// <summary>
    /// Holds the ten positive and negated verbs from which GenerateRandomCommandments picks the
    /// action.
    /// </summary>
    public static readonly Verb[] verbList = new Verb[] {
        Verb.Produce, Verb.NotProduce,
        Verb.Consume, Verb.NotConsume,
        Verb.Destroy, Verb.NotDestroy,
        Verb.Migrate, Verb.NotMigrate,
        Verb.Distribute, Verb.NotDistribute
    };

    //--------------------------------------------------------PROPERTIES--------------------------------------------

    public int GetCurrentMaxLifeForce
    {
        // The maximum grows linearly with unrazed cities and is then capped. Example: with base
        // 10, 2 per city and a maximum of 20, three cities give min(10+6, 20) = 16, and six cities
        // give min(22, 20) = 20.
        get
        {
            CommandmentValues cmdValues = Values.commandment;

            int baseValue = cmdValues.commandmentLifeForceBase;
            int maximumValue = cmdValues.commandmentLifeForceMax;
            int bonusPerCity = cmdValues.commandmentLifeForcePerCity;

            int unrazedCityCount = map.GetUnrazedCityCount();
            int currentMaxLifeForce = Mathf.Min(baseValue + unrazedCityCount * bonusPerCity, maximumValue);

            return currentMaxLifeForce;
        }
    }

    //Creation- and Interpretationvariables

    [System.NonSerialized] public Word inputWord;
    [System.NonSerialized] public Verb inputVerb;

    private WordSlot[] _wordSlots;
    public WordSlot[] WordSlots
    {
        // The array is built lazily on first access from components on the condition background,
        // action image and target background, in that order. Index 0 is therefore the condition
        // slot, index 1 the action slot and index 2 the target slot, and RemoveWord and
        // TryCreateCommandment rely on this order.
        get
        {
            if (_wordSlots == null) {
                _wordSlots = Memory.NewArray<WordSlot>(4);

                _wordSlots[0] = conditionImageBackground.GetComponent<WordSlot>();
                _wordSlots[1] = actionImage.GetComponent<WordSlot>();
                _wordSlots[2] = targetImageBackground.GetComponent<WordSlot>();
            }

            return _wordSlots;
        }
    }

    [Tooltip("All commandments that are summed up to be negative (Don't verbs) are forbidden " +
    "via setting an infinite priority for followers with high faith. There is a problem with that; priorities " +
    "are flipped sometimes which would result in an infinite positive priority. To combat that, these " +
    "action target combinations are not \"forbidden\".")]
    public List<ActionTarget> ignoredForbids = new List<ActionTarget>();
    [Header("Commandment Combinations")]
    public List<CommandmentAction> DisabledCommandments;

    //------------------------------------------------------DELEGATES-----------------------------------------------
    public delegate void NewCommandmentAdded(Commandment p_commandment);

    //--------------------------------------------------------METHODS-----------------------------------------------
    //General
    void Awake()
    {
        // Set in Awake so other objects can reach the manager through instance or GetInstance
        // during their own Start.
        instance = this;
    }

    void Start()
    {
        // Resets both input fields to Unassigned and builds the sprite dictionaries before
        // anything can ask for a sprite.
        InitializeGUI();
        // Whatever commandments field was assigned before Start is replaced by a new empty list.
        commandments = Memory.New<List<Commandment>>();
        currentCmd = Memory.New<Commandment>();
        hoverCmd = Memory.New<Commandment>();

        // AddCommandmentButton must carry a LocalizedTooltip. The tooltip starts with the enabled
        // key.
        proclaimButtonLocalTooltip = AddCommandmentButton.GetComponent<LocalizedTooltip>();
        proclaimButtonLocalTooltip.SetKey(enabledProclaimButtonTooltipKey);

        creationHelper.SetActive(Options.CreationHelper);
        // Shows the proclaim cost as a negative amount, so a cost of 5 is displayed as "-5".
        currencyCostText.text = string.Format("-{0}", Values.CommandmentInfluenceCost);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public static CommandmentManager GetInstance()
    {
        return instance;
    }

    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        // A save that holds no commandments can leave the list null after protobuf-net loads it.
        // The list is replaced with an empty one so the loops in TimeUpdate and AgeUpdate can run.
        if (commandments == null) {
            commandments = Memory.New<List<Commandment>>();
        }

        // Each loaded commandment is handed this manager so it can rebuild its link back to it.
        foreach (Commandment commandment in commandments) {
            commandment.OnDeserialized(this);
        }
    }

    //CommandmentCycle
    public void TimeUpdate()
    {
        // Null entries are skipped. tablet.shown is passed on so each commandment knows whether
        // the tablet is currently visible.
        for (int i = 0; i < commandments.Count; i++) {
            if (commandments[i] != null) {
                commandments[i].Update(tablet.shown);
            }
        }

        // Only the condition slot's text is refreshed each tick, and only while a condition word
        // is placed.
        if (currentCmd.foundation.condition != Word.Unassigned)
            WordSlots[0].UpdateText(false);
    }

    public void AgeUpdate()
    {
        // The count is compared once, before the loop, so every commandment in this pass gets the
        // same decision.
        bool cityCountChanged = latestUnrazedCityCount != map.GetUnrazedCityCount();
        // i advances only when the current commandment stayed in the list, because a removal
        // shifts the next entry into slot i. Example: with [A, B, C] and B removed, i stays at 1
        // and C is visited next.
        for (int i = 0; i < commandments.Count;) {
            Commandment cmd = commandments[i];
            cmd.AgeUpdate();

            if (cityCountChanged) {
                // Storing the new count means the next AgeUpdate reports no change unless the
                // number of unrazed cities changes again.
                latestUnrazedCityCount = map.GetUnrazedCityCount();
                cmd.UpdateCityVotesAndCleanVotelist();
            }

            bool commandmentGotRemoved = CheckCommandmentRemoval(cmd);
            if (!commandmentGotRemoved) {
                ++i;
            }
        }

        tablet.UpdateTablet();
    }

    /// <summary>
    /// Removal happens in two stages. First, spent life force marks the commandment with a delay.
    /// Then a later call removes it once that delay is complete. The method returns true only when
    /// the commandment left the list, and AgeUpdate depends on this to keep its index right.
    /// </summary>
    public bool CheckCommandmentRemoval(Commandment commandment)
    {
        // The IsMarkedForRemoval check stops the removal delay from being restarted on every age.
        if (commandment.IsLifeForceSpent && !commandment.IsMarkedForRemoval) {
            commandment.MarkForRemoval(Values.commandment.removalDelayDuration);
        }

        if (commandment.IsRemovalComplete) {
            RemoveCommandment(commandment);
            tablet.AddNotificationIfInactive();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Enables the proclaim button and picks its tooltip by checking whether the current action and
    /// target pair appears in DisabledCommandments. The condition word plays no part, and an empty
    /// DisabledCommandments list leaves the state valid.
    /// </summary>
    private void NotImplementedCommandmentsCheck()
    {
        bool valid = true;

        for (int i = 0; i < DisabledCommandments.Count; i++) {
            if ((currentCmd.foundation.action == DisabledCommandments[i].action) &&
                (currentCmd.foundation.target == DisabledCommandments[i].target)) {
                valid = false;
                break;
            }
        }

        // interactable is written only when its value actually changes.
        if (valid && !AddCommandmentButton.interactable) {
            AddCommandmentButton.interactable = true;
        }
        else if (!valid && AddCommandmentButton.interactable) {
            AddCommandmentButton.interactable = false;
        }

        if (valid) {
            proclaimButtonLocalTooltip.SetKey(enabledProclaimButtonTooltipKey);
        }
        else {
            proclaimButtonLocalTooltip.SetKey(disabledProclaimButtonTooltipKey);
        }
    }

    /// <summary>
    /// Runs the same pair test as NotImplementedCommandmentsCheck on a given foundation without
    /// touching the UI. It returns false on the first matching action and target pair.
    /// </summary>
    public bool IsCommandmentValid(CommandmentFoundation Foundation)
    {
        for (int i = 0; i < DisabledCommandments.Count; i++) {
            if ((Foundation.action == DisabledCommandments[i].action) &&
                (Foundation.target == DisabledCommandments[i].target)) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Runs the same test as the foundation overload, taking the verb and word directly.
    /// </summary>
    public bool IsCommandmentValid(Verb Action, Word Target)
    {
        for (int i = 0; i < DisabledCommandments.Count; i++) {
            if ((Action == DisabledCommandments[i].action) &&
                (Target == DisabledCommandments[i].target)) {
                return false;
            }
        }

        return true;
    }

    private void SortCommandmentsByVotes()
    {
        // Subtracting p1 from p2 sorts the list by total votes, highest first. Example: if p1 has
        // 3 votes and p2 has 7, the comparer returns 4, so p2 is placed before p1.
        commandments.Sort((p1, p2) =>
        {
            return p2.GetTotalVotes() - p1.GetTotalVotes();
        });
    }

    /// <summary>
    /// Each round writes a random condition, action and target into currentCmd and proclaims it
    /// through TryCreateCommandment. Each round therefore costs influence and fails in the same way
    /// as a manual proclaim once influence runs out.
    /// </summary>
    public void GenerateRandomCommandments(int amount)
    {
        for (int _ = 0; _ < amount; _++) {
            // The condition is drawn from the discovered words, so it is only ever a word the
            // player has already found.
            currentCmd.foundation.condition = wordDiscovery.discoveredWords.ToArray().Random().value;
            currentCmd.foundation.action = verbList.Random().value;

            // The target is picked from a pooled list filled from the discovered words. The list
            // must be released after the pick.
            List<Word> wordList = ListPool<Word>.Instance.Borrow();
            for (int i = wordDiscovery.discoveredWords.Count - 1; i >= 0; i--) {
                wordList.AddRange(wordDiscovery.discoveredWords);
            }

            currentCmd.foundation.target = wordList.Random().value;
            ListPool<Word>.Instance.Release(wordList);

            // On success TryCreateCommandment clears currentCmd. On failure the random words
            // remain in the tablet slots.
            TryCreateCommandment();
        }
    }

    private void AddCommandment(Commandment commandment)
    {
        // Handlers of OnNewCommandment already find the commandment in the list. The bulletin
        // messages are posted last, after the notification.
        AnalyticHelper.Proclaim(commandment);
        commandments.Add(commandment);
        tablet.AddNotificationIfInactive();

        if (OnNewCommandment != null) {
            OnNewCommandment(commandment);
        }

        CheckBulletinForCommandmentLiked(commandment);
    }

    /// <summary>
    /// Sorts cities into likers and dislikers using their faith entry for this commandment, and
    /// neutral entries join neither group. A tie counts as mostCitiesLike. In that case the dislike
    /// message is posted before the like message, and otherwise the like message comes first.
    /// Example: 2 likers and 2 dislikers post the dislike message and then the like message.
    /// </summary>
    private void CheckBulletinForCommandmentLiked(Commandment commandment)
    {
        List<City> cityLikingCommandment = ListPool<City>.Instance.Borrow();
        List<City> cityDislikingCommandment = ListPool<City>.Instance.Borrow();
        
        foreach(City city in map.cities) {
            foreach(CityFaith.CommandmentFaith cmdFaith in city.cProps.faith.GetCommandmentFaithList()) {
                if (cmdFaith.commandment != commandment) {
                    continue;
                }

                if (CityFaith.LikedStateBetterThanNeutral(cmdFaith.likedState)) {
                    cityLikingCommandment.Add(city);
                }
                else if (CityFaith.LikedStateWorseThanNeutral(cmdFaith.likedState)) {
                    cityDislikingCommandment.Add(city);
                }
            }
        }

        bool mostCitiesLike = cityLikingCommandment.Count >= cityDislikingCommandment.Count;

        if (mostCitiesLike) {
            if (cityDislikingCommandment.Count > 0) {
                AddDislikeBulletinMessage(cityDislikingCommandment, commandment);
            }

            if (cityLikingCommandment.Count > 0) {
                AddLikeBulletinMessage(cityLikingCommandment, commandment);
            }
        }
        else {
            if (cityLikingCommandment.Count > 0) {
                AddLikeBulletinMessage(cityLikingCommandment, commandment);
            }

            if (cityDislikingCommandment.Count > 0) {
                AddDislikeBulletinMessage(cityDislikingCommandment, commandment);
            }
        }

        // Posted only when no city holds a non-neutral opinion. singular selects the one-city text
        // when the map holds exactly one city.
        if (cityLikingCommandment.Count == 0 && cityDislikingCommandment.Count == 0) {
            AddNeutralBulletinMessage(map.cities.Count == 1, commandment);
        }

        // Both pooled lists are returned after the messages have copied what they need.
        ListPool<City>.Instance.Release(cityLikingCommandment);
        ListPool<City>.Instance.Release(cityDislikingCommandment);
    }

    /// <summary>
    /// Builds the text as a lead key followed either by the all-cities key, when every map city is
    /// in the list, or by the city names. The names are separated by commas, with the localized
    /// "and" before the last one, and a period is added at the end. Example: A, B and C give "A",
    /// ", ", "B", AND, "C", ".".
    /// </summary>
    private void AddLikeBulletinMessage(List<City> cities, Commandment commandment)
    {
        List<KeyString> messageParts = ListPool<KeyString>.Instance.Borrow();

        messageParts.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_TEXT"));

        bool likedInAllCities = cities.Count == map.cities.Count;
        if (likedInAllCities) {
            messageParts.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_ALLCITIES"));
        }
        else {
            for (int i = 0; i < cities.Count; i++) {
                messageParts.Add(KeyString.Text(cities[i].CityName));

                bool isAfterLastCity = i == cities.Count - 1;
                if (!isAfterLastCity) {
                    bool isAfterSecondToLastCity = i == cities.Count - 2;
                    messageParts.Add(isAfterSecondToLastCity ? KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_AND") : KeyString.Text(", "));
                }
            }
        }

        messageParts.Add(KeyString.Text("."));

        BulletinBoard.instance.AddMessage(new BulletinMessage(
            BulletinMessage.MessageCategory.Commandment,
            KeyString.FromParams(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_TITLE")),
            messageParts.ToArray(),
            BulletinBoard.instance.cmdLikeSprite,
            BulletinBoard.instance.cmdJudgementSpriteSize,
            () => {
                commandmentTabletToggle.isOn = true;
                tablet.HighlightCommandment(commandment);
            },
            GlobalSFXStore.StoreUI.notificationPositive
        ));

        // messageParts can go back to the pool because ToArray already copied its contents into
        // the message.
        ListPool<KeyString>.Instance.Release(messageParts);
    }

    /// <summary>
    /// Uses the same layout as the like message, with the dislike title and sprite and the negative
    /// notification sound. The all-cities and "and" keys are shared with the like text.
    /// </summary>
    private void AddDislikeBulletinMessage(List<City> cities, Commandment commandment)
    {
        List<KeyString> messageParts = ListPool<KeyString>.Instance.Borrow();

        messageParts.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTDISLIKE_TEXT"));
        
        bool dislikedInAllCities = cities.Count == map.cities.Count;
        if (dislikedInAllCities) {
            messageParts.Add(KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_ALLCITIES")); //Reusing Text
        }
        else {
            for (int i = 0; i < cities.Count; i++) {
                messageParts.Add(KeyString.Text(cities[i].CityName));

                bool isAfterLastCity = i == cities.Count - 1;
                if (!isAfterLastCity) {
                    bool isAfterSecondToLastCity = i == cities.Count - 2;
                    messageParts.Add(isAfterSecondToLastCity ? KeyString.Key("BULLETIN_MSG_COMMANDMENTLIKE_AND") : KeyString.Text(", "));
                }
            }
        }

        messageParts.Add(KeyString.Text("."));

        BulletinBoard.instance.AddMessage(new BulletinMessage(
            BulletinMessage.MessageCategory.Commandment,
            KeyString.FromParams(KeyString.Key("BULLETIN_MSG_COMMANDMENTDISLIKE_TITLE")),
            messageParts.ToArray(),
            BulletinBoard.instance.cmdDislikeSprite,
            BulletinBoard.instance.cmdJudgementSpriteSize,
            () => {
                commandmentTabletToggle.isOn = true;
                tablet.HighlightCommandment(commandment);
            },
            GlobalSFXStore.StoreUI.notificationNegative
        ));

        ListPool<KeyString>.Instance.Release(messageParts);
    }

    private void AddNeutralBulletinMessage(bool singular, Commandment commandment)
    {
        // Plain keys are used because the neutral text names no cities. Clicking the message opens
        // the tablet on this commandment.
        BulletinBoard.instance.AddMessage(new BulletinMessage(
            BulletinMessage.MessageCategory.Commandment,
            "BULLETIN_MSG_COMMANDMENTNEUTRAL_TITLE",
            singular ? "BULLETIN_MSG_COMMANDMENTNEUTRAL_SINGULAR_TEXT" : "BULLETIN_MSG_COMMANDMENTNEUTRAL_PLURAL_TEXT",
            BulletinBoard.instance.cmdNeutralSprite,
            BulletinBoard.instance.cmdJudgementSpriteSize,
            () => {
                commandmentTabletToggle.isOn = true;
                tablet.HighlightCommandment(commandment);
            },
            GlobalSFXStore.StoreUI.notificationNeutral
        ));
    }

    private void RemoveCommandment(Commandment cmd)
    {
        // The forgotten-event is recorded before the commandment leaves the list.
        HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCommandment(HistoryEvents.EventType.CommandmentForgotten, cmd));
        commandments.Remove(cmd);

        tablet.UpdateTablet();
    }

    /// <summary>
    /// Tests a fresh Commandment built from the same three words rather than the given instance. It
    /// returns true only if every city on the map reports being unaffected, and a map with no
    /// cities also yields true.
    /// </summary>
    public bool IsCommandmentUnaffected(Commandment commandment)
    {
        Commandment newCommandment = new Commandment(commandment.foundation.condition, commandment.foundation.action, commandment.foundation.target, this);

        for (int i = 0; i < map.cities.Count; i++) {
            if (!map.cities[i].cProps.faith.CityUnaffectedByCommandment(newCommandment)) {
                return false;
            }
        }

        return true;
    }

    public void AttemptCreateRandomAssociationForCommandment(Commandment p_cmd, City p_followingCity)
    {
        // A null or razed city is replaced by the first non-null, unrazed city in map.cities. If
        // there is no such city, the parameter keeps its old value.
        if (p_followingCity == null || p_followingCity.isRazed) {
            List<City> cities = map.cities;
            for (int i = 0; i < cities.Count; ++i) {
                City city = cities[i];
                if (city != null && !city.isRazed) {
                    p_followingCity = city;
                    break;
                }
            }
        }

        CommandmentFoundation associatedCommandmentFoundation = null;

        // Draws up to 41 random foundations, because the loop continues while iterations is still
        // at most 40 after each draw. It stops at the first foundation that is valid and not
        // already part of the commandment.
        int iterations = 0;
        int maxIterations = 40;
        do {
            iterations++;

            associatedCommandmentFoundation = CommandmentAssociation.ConstructRandomAssociatedFoundation(p_followingCity, p_cmd.foundation);

            if (associatedCommandmentFoundation.IsValid && !p_cmd.FoundationExistsInCommandment(associatedCommandmentFoundation)) {
                break;
            }
        }
        while (iterations <= maxIterations);

        // The test is repeated because the loop can also end by running out of attempts, which
        // leaves the last unusable draw in the variable.
        if (associatedCommandmentFoundation.IsValid && !p_cmd.FoundationExistsInCommandment(associatedCommandmentFoundation)) {
            CommandmentAssociation newAssociation = p_cmd.AttemptAddAssociation(associatedCommandmentFoundation, p_followingCity);

            if (newAssociation != null) {

                // The city is moved out of every part of the commandment and becomes a follower of
                // the new association only. The visuals are then marked for rebuilding.
                if (p_followingCity != null && !p_followingCity.isRazed) {
                    p_cmd.RemoveCityCompletelyFromFollowing(p_followingCity);
                    newAssociation.AddCityToFollowingAndRemoveFromOriginal(p_followingCity, true);
                    p_cmd.SetVisualsDirty(true);
                }
                else {
                    Debug.Log("Bad city.");
                }

                // Associations that no longer have followers are queued for removal after the city
                // has moved.
                p_cmd.OrderRemovalOfNotFollowedAssociations();

            }
            else {
                Debug.Log("Add association attempt failed.");
            }
        }
    }

    // Interpreter variables
    public static Maybe<Verb> StringToVerb(string str)
    {
        // Only exact, case-sensitive matches of the ten verb names succeed. Any other string,
        // including null, yields Nothing.
        if (str == "Produce")
            return Maybe.Just(Verb.Produce);
        if (str == "NotProduce")
            return Maybe.Just(Verb.NotProduce);
        if (str == "Consume")
            return Maybe.Just(Verb.Consume);
        if (str == "NotConsume")
            return Maybe.Just(Verb.NotConsume);
        if (str == "Migrate")
            return Maybe.Just(Verb.Migrate);
        if (str == "NotMigrate")
            return Maybe.Just(Verb.NotMigrate);
        if (str == "Destroy")
            return Maybe.Just(Verb.Destroy);
        if (str == "NotDestroy")
            return Maybe.Just(Verb.NotDestroy);
        if (str == "Distribute")
            return Maybe.Just(Verb.Distribute);
        if (str == "NotDistribute")
            return Maybe.Just(Verb.NotDistribute);

        return Maybe.Nothing;
    }

    //-----------------------GUI
    private const string NotEnoughCurrencyKey = "GOD_CURRENCY_NOTENOUGH";

    /// <summary>
    /// Dictionary.Add throws if the values lists contain the same word or verb twice.
    /// </summary>
    private void InitializeGUI()
    {
        inputWord = Word.Unassigned;
        inputVerb = Verb.Unassigned;

        wordSpriteDictionary = Memory.New<Dictionary<Word, Sprite>>();
        Values.commandment.wordSprites.ForEach((CommandmentValues.WordSpritePair pair) => wordSpriteDictionary.Add(pair.word, pair.sprite));

        verbSpriteDictionary = Memory.New<Dictionary<Verb, Sprite>>();
        Values.commandment.verbSprites.ForEach((CommandmentValues.VerbSpritePair pair) => verbSpriteDictionary.Add(pair.verb, pair.sprite));
    }

    public void TryCreateCommandment()
    {
        // Proclaiming needs both enough influence and all three slots filled. The error sound
        // plays when either one is missing.
        bool enoughCurrency = GodCurrency.instance.HasCurrency(Values.CommandmentInfluenceCost);
        bool filledWords = currentCmd.foundation.condition != Word.Unassigned &&
                           currentCmd.foundation.action != Verb.Unassigned &&
                           currentCmd.foundation.target != Word.Unassigned;

        bool proclaimSuccess = enoughCurrency && filledWords;

        // Missing influence additionally opens the influence panel and shows a notice built from
        // the localized text, the cost and a period.
        if (!enoughCurrency) {
            InformationPanel.instance.Open("Influence", false);
            GodCurrencyNotification.Notify(string.Format("{0}{1}",
                                                        LocalizationUtility.GetTextValue(NotEnoughCurrencyKey),
                                                        Values.CommandmentInfluenceCost + "."),
                                                        true,
                                                        this.GetHashCode());
        }

        if (proclaimSuccess) {
            InformationPanel.instance.Open("Influence", false);
            GodCurrency.instance.SpendCurrency(Values.CommandmentInfluenceCost);

            // The commandment is built from copies of the three words, so clearing currentCmd
            // afterwards does not change it.
            Commandment commandment = new Commandment(currentCmd.foundation.condition, currentCmd.foundation.action, currentCmd.foundation.target, this);
            commandment.Init();

            // The doctrine manager is pointed at the new foundation before the commandment is
            // added and before the cities react.
            doctrineManager.SetNeedsFocusOfCommandmentFoundation(commandment.foundation);

            AddCommandment(commandment);
            tablet.UpdateTablet();
            // City reactions run after the tablet update, so each city judges the commandment that
            // is now in the list.
            ShowCityReactionsOfCommandment(commandment);

            //Remove Words
            currentCmd.foundation.condition = Word.Unassigned;
            currentCmd.foundation.action = Verb.Unassigned;
            currentCmd.foundation.target = Word.Unassigned;

            // Every slot is returned to the same empty look that RemoveWord produces. The action
            // image gets the empty verb sprite.
            conditionImage.sprite = null;
            conditionImage.enabled = false;
            SetWordSlotBackgroundImage(conditionImageBackground, true);

            SetVerbSlotBackgroundImage(actionImage, true);

            targetImage.sprite = null;
            targetImage.enabled = false;
            SetWordSlotBackgroundImage(targetImageBackground, true);

            WordSlots[0].UpdateText(true);
            WordSlots[1].UpdateText(false);
            WordSlots[2].UpdateText(false);

            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletProclaim);
            HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventCommandment(HistoryEvents.EventType.CommandmentProclaimed, commandment));

            // When this setting is on, every follower drops its orders and immediately receives a
            // new decide order. The flag passed is true when the follower stands away from its
            // home hut's center tile.
            if (GlobalGameStatsManager.instance.instantCommandmentReaction) {
                foreach (Follower f in Map.current.followers) {
                    f.agent.CancelAllOrders();
                    OrderBuilder.AddDecideOrderToFollowerAgent(f, f.centerTile != f.homeHut.centerTile);
                }
            }

            // Marks the proclaim as done and clears the three slot flags, because the slots are
            // now empty.
            TutorialFlags.Set(TutorialFlags.Flag.HasProclaimed);
            TutorialFlags.Clear(TutorialFlags.Flag.ConditionChosen);
            TutorialFlags.Clear(TutorialFlags.Flag.ActionChosen);
            TutorialFlags.Clear(TutorialFlags.Flag.TargetChosen);

        }
        else {
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.error2);
        }
    }

    private void SetWordSlotBackgroundImage(Image image, bool empty)
    {
        // Chooses between the empty-slot sprite and the filled background sprite from the
        // commandment values.
        image.sprite = empty ? Values.commandment.wordEmptySprite : Values.commandment.wordBackgroundSprite;
    }

    private void SetVerbSlotBackgroundImage(Image image, bool empty)
    {
        // Only the empty case assigns a sprite. For a filled slot, the caller sets the verb sprite
        // itself after this call.
        if (empty) {
            image.sprite = Values.commandment.verbEmptySprite;
        }
    }

    private void ShowCityReactionsOfCommandment(Commandment p_commandment)
    {
        // Null and razed cities are skipped. Each remaining city judges the commandment, if it is
        // new to that city, through GetCommandmentLikedStateAndJudgeItIfNew, and then shows a
        // reaction based on its doctrine type.
        List<City> cities = Map.current.cities;
        for (int i = 0; i < cities.Count; ++i) {
            City city = cities[i];
            if (city != null && !city.isRazed) {
                city.cityReactions.CreateFaithReaction(
                    city.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(p_commandment),
                    city.cProps.faith.CityIsUnaffectedByCommandment(p_commandment),
                    city.cProps.doctrine.specificValues.doctrineType);
            }
        }
    }

    public void RemoveWord(WordSlot.Type type)
    {
        // Clears one slot's word, image and tutorial flag, then recomputes the proclaim button
        // state. An unknown type changes nothing but still runs the check and plays the sound.
        switch(type) {
            case WordSlot.Type.Condition:
                currentCmd.foundation.condition = Word.Unassigned;
                conditionImage.sprite = null;
                conditionImage.enabled = false;
                SetWordSlotBackgroundImage(conditionImageBackground, true);
                TutorialFlags.Clear(TutorialFlags.Flag.ConditionChosen);
                WordSlots[0].UpdateText(true);
                break;
            case WordSlot.Type.Action:
                currentCmd.foundation.action = Verb.Unassigned;
                SetVerbSlotBackgroundImage(actionImage, true);
                TutorialFlags.Clear(TutorialFlags.Flag.ActionChosen);
                WordSlots[1].UpdateText(false);
                break;
            case WordSlot.Type.Target:
                currentCmd.foundation.target = Word.Unassigned;
                targetImage.sprite = null;
                targetImage.enabled = false;
                SetWordSlotBackgroundImage(targetImageBackground, true);
                TutorialFlags.Clear(TutorialFlags.Flag.TargetChosen);
                WordSlots[2].UpdateText(false);
                break;
        }

        NotImplementedCommandmentsCheck();
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletRemoveWord);
    }

    public bool TryAddCondition(string inputString)
    {
        // Fills inputWord and inputVerb from the dragged string. Only inputWord is used here.
        Translate(inputString);

        // The condition slot accepts a word only while it is empty. A filled slot plays the error
        // sound and returns false, and the player must remove the old word first.
        if (currentCmd.foundation.condition == Word.Unassigned) {


            currentCmd.foundation.condition = inputWord;
            SetWordSlotBackgroundImage(conditionImageBackground, false);
            conditionImage.sprite = GetWordSprite(inputWord);
            conditionImage.enabled = true;
            NotImplementedCommandmentsCheck();
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletPlaceSubstantive);
            TutorialFlags.Set(TutorialFlags.Flag.ConditionChosen);
            return true;
        }

        NotImplementedCommandmentsCheck();
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.error);
        return false;
    }

    public bool TryAddAction(string inputString)
    {
        Translate(inputString);

        // Unlike the word slots, the action slot replaces any verb already placed. RemoveWord runs
        // first, so its removal sound and button check come before the new verb is placed, and
        // this method always returns true.
        if (currentCmd.foundation.action != Verb.Unassigned) {
            RemoveWord(WordSlot.Type.Action);
        }

        currentCmd.foundation.action = inputVerb;
        SetVerbSlotBackgroundImage(actionImage, false);
        actionImage.sprite = GetVerbSprite(inputVerb);
        NotImplementedCommandmentsCheck();
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletPlaceVerb);
        TutorialFlags.Set(TutorialFlags.Flag.ActionChosen);
        return true;
    }

    public bool TryAddTarget(string inputString)
    {
        Translate(inputString);

        // Follows the same rule as the condition slot: a placed target must be removed before
        // another can be added.
        if (currentCmd.foundation.target == Word.Unassigned) {
            currentCmd.foundation.target = inputWord;
            SetWordSlotBackgroundImage(targetImageBackground, false);
            targetImage.sprite = GetWordSprite(inputWord);
            targetImage.enabled = true;
            NotImplementedCommandmentsCheck();
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.wordtabletPlaceSubstantive);
            TutorialFlags.Set(TutorialFlags.Flag.TargetChosen);
            return true;
        }

        NotImplementedCommandmentsCheck();
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.error);
        return false;
    }

    public void Translate(string inputString)
    {
        // The string is parsed both as a Word and as a Verb. Whichever parse does not match falls
        // back to its Unassigned value, so each caller reads the field that belongs to its slot.
        inputWord = TranslateToWord(inputString);
        inputVerb = inputString.ReadEnum<Verb>().Otherwise(Verb.Unassigned);
    }

    public static Word TranslateToWord(string str)
    {
        // A string that is not a Word name yields Word.Unassigned instead of throwing.
        return str.ReadEnum<Word>().Otherwise(Word.Unassigned);
    }

    public bool IsWordTypeAssigned(WordSlot.Type type)
    {
        // Reports whether the chosen slot of currentCmd holds a word. An unknown slot type logs an
        // error and counts as unassigned.
        switch(type) {
            case WordSlot.Type.Condition:
                return currentCmd.foundation.condition != Word.Unassigned;
            case WordSlot.Type.Action:
                return currentCmd.foundation.action != Verb.Unassigned;
            case WordSlot.Type.Target:
                return currentCmd.foundation.target != Word.Unassigned;
            default:
                Debug.LogError("CommandmentManager.IsWordTypeAssigned: Invalid type entered");
                return false;
        }
    }

    public TabletGUI GetTabletGUI()
    {
        return tablet;
    }

    public Sprite GetWordSprite(Word word)
    {
        // Missing entries are logged with the word and return null, which leaves the slot image
        // without a sprite.
        if (wordSpriteDictionary.ContainsKey(word)) {
            return wordSpriteDictionary[word];
        }

        Debug.LogErrorFormat("Word Sprite Dictionary contains no sprite for word {0}", word);
        return null;
    }

    public Sprite GetVerbSprite(Verb verb)
    {
        // Missing entries are logged with the verb and return null.
        if (verbSpriteDictionary.ContainsKey(verb)) {
            return verbSpriteDictionary[verb];
        }

        Debug.LogErrorFormat("Verb Sprite Dictionary contains no sprite for verb {0}", verb);
        return null;
    }

    [System.Serializable]
    public class CommandmentAction
    {
        /// <summary>
        /// One entry in DisabledCommandments. The pair blocks proclaiming when both the action and
        /// the target match, whatever the condition word is.
        /// </summary>
        public Verb action;
        public Word target;
    }
}
