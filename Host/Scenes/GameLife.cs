// The Game scene, life part: the managers a new game needs to run (each in its own commented block, with minimal UI,
// for the helpers of those areas to move or extend), then the prefabs of the living world: city, follower, huts,
// the followers' worker models, simple followers, ores, berry bushes and animals.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	internal sealed partial class GameScene
	{
		public Transform managers;
		public CommandmentManager cmdManager;
		public DoctrineManager doctrineManager;
		public WordDiscovery wordDiscovery;
		public HistoryManager historyManager;
		public CityCreator cityCreator;
		public AdvisorManager advisorManager;
		public AncestorScreen ancestorScreen;
		public InformationPanel informationPanel;
		public CalendarProgressionSystem calendar;
		public ChallengeSystem challengeSystem;
		public GodCurrency godCurrency;
		public Statistics statistics;
		public BulletinBoard bulletinBoard;
		public GameOverUI gameOver;
		public FeedbackControls feedbackControls;
		public TabletGUI tablet;
		public Notifier cmdTabletNotifier;
		public Notifier wordTabletNotifier;
		public WordArray cmdTabletWordArray;
		public ScreenFade screenFade;
		public CityPopup cityPopup;
		public TooltipGraphic tooltip;
	}

	public static partial class Scenes
	{
		static partial void GameLife(GameScene g)
		{
			g.managers = Build.Obj("Managers").transform;
			var ui = g.canvas;

			// ---- GlobalSFXStore and SFXPlayer (sound area): the sound libraries with placeholder clips, the 2D player ----
			Build.Add<GlobalSFXStore>(Build.Obj("GlobalSFXStore", g.managers), "_store", Clips(ScriptableObject.CreateInstance<SFXStore>()),
				"_storeUI", Clips(ScriptableObject.CreateInstance<SFXStoreUI>()));
			Build.Obj("SFXPlayer", g.managers).AddComponent<SFXPlayer>();

			// ---- GlobalGameStatsManager: game-wide switches ----
			Build.Add<GlobalGameStatsManager>(Build.Obj("GlobalGameStats", g.managers), "drawCityBorders", false,
				"migrationCooldownTime", 60f);

			// ---- Notifiers of the tablets' buttons (badge with a count) ----
			g.cmdTabletNotifier = Notifier("CmdTabletNotifier", ui);
			g.wordTabletNotifier = Notifier("WordTabletNotifier", ui);

			// ---- WordDiscovery (+ WordTreeDiscovery) and the commandment tablet's word array ----
			var wordsObject = Build.Obj("WordDiscovery", g.managers);
			// Discovery on: the start words are known, the word tree's words come as their conditions are met
			g.wordDiscovery = Build.Add<WordDiscovery>(wordsObject, "IsWordDiscoveryEnabled", true,
				"startWords", new[] { Word.Savannah, Word.Desert, Word.Jungle, Word.Food, Word.Birth, Word.Coast, Word.Metals, Word.Berries },
				"validWordsForDiscovery", new List<Word> { Word.Alliance, Word.Antelope, Word.Coast, Word.Death, Word.Farm, Word.Fish,
					Word.Gems, Word.Gold, Word.Happy, Word.Hippo, Word.Hungry, Word.Hyena, Word.Lion, Word.MiddleAged, Word.Obsidian,
					Word.Ocean, Word.Old, Word.Ostrich, Word.Overfed, Word.Socialise, Word.Trade, Word.Unhappy, Word.Volcanic, Word.War,
					Word.Young });
			wordsObject.AddComponent<WordTreeDiscovery>();
			var wordArrayObject = Build.Ui("WordArray", ui);
			g.cmdTabletWordArray = Build.Add<WordArray>(wordArrayObject, "words", new WordArray.Item[0], "notifyer", g.wordTabletNotifier);
			Build.Set(g.wordDiscovery, "cmdTabletWordArray", g.cmdTabletWordArray);

			// ---- DoctrineManager (tag DoctrineManager): the doctrines' values ----
			g.doctrineManager = Build.Add<DoctrineManager>(Build.Obj("DoctrineManager", g.managers, "DoctrineManager"),
				"commandmentLibrary", ScriptableObject.CreateInstance<DoctrineCommandmentLibrary>(),
				"blankValue", Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_Blank"),
				"uiData", ScriptableObject.CreateInstance<DoctrineUIData>(),
				"values", new[]
				{
					Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_Hegemony"),
					Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_Maintainers"),
					Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_Profiteers"),
					Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_Flexible"),
					Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_United"),
					Build.Asset<CityDoctrineValues>("Values/CityDoctrineValues_Preservers"),
				},
				"doctrineSprites", new[] { Build.Sprite("Hegemony"), Build.Sprite("Maintainers"), Build.Sprite("Profiteers"),
					Build.Sprite("Flexible"), Build.Sprite("United"), Build.Sprite("Preservers") });

			// ---- Commandment tablet (TabletGUI), closed at the start ----
			var tabletObject = Build.Ui("CommandmentTablet", ui);
			tabletObject.SetActive(false);
			var tabletItem = Build.Prefab("TabletItem", go => go.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 80f));
			g.tablet = Build.Add<TabletGUI>(tabletObject, "itemPrefab", tabletItem, "itemSpacing", 10f, "itemMargin", 10f,
				"charactersPerLine", 30, "tabletItemRepositionTime", 0.3f,
				"noCommandmentsText", Build.Label("NoCommandments", tabletObject.transform, "No commandments").gameObject,
				"discoPanelNotifyer", g.cmdTabletNotifier,
				"sortDropdown", Build.Ui("Sort", tabletObject.transform).AddComponent<Dropdown>(),
				"filterDropdown", Build.Ui("Filter", tabletObject.transform).AddComponent<Dropdown>(),
				"scrollbar", Build.Ui("Scrollbar", tabletObject.transform).AddComponent<Scrollbar>(),
				"OtherWordParent", (RectTransform)Build.Ui("OtherWords", tabletObject.transform).transform,
				"CommandmentSubtitle", Build.Label("Subtitle", tabletObject.transform),
				"UnaffectedIcon", Build.Sprite("Unaffected"));

			// ---- CommandmentManager: the commandment being built and the proclaimed ones ----
			var cmdObject = Build.Obj("CommandmentManager", g.managers);
			var creation = Build.Ui("CommandmentCreation", ui);
			var proclaim = Build.Button("Proclaim", creation.transform, "Proclaim");
			proclaim.gameObject.AddComponent<LocalizedTooltip>();
			var conditionSlot = WordSlot("ConditionSlot", creation.transform, global::WordSlot.Type.Condition);
			var actionSlot = WordSlot("ActionSlot", creation.transform, global::WordSlot.Type.Action);
			var targetSlot = WordSlot("TargetSlot", creation.transform, global::WordSlot.Type.Target);
			g.cmdManager = Build.Add<CommandmentManager>(cmdObject, "map", g.map, "AddCommandmentButton", proclaim,
				"enabledProclaimButtonTooltipKey", "CMDTABLET_TOOLTIP_PROCLAIM", "disabledProclaimButtonTooltipKey", "CMDTABLET_TOOLTIP_PROCLAIM_DISABLED",
				"doctrineManager", g.doctrineManager, "wordDiscovery", g.wordDiscovery,
				"creationHelper", Build.Ui("CreationHelper", creation.transform),
				"currencyCostText", Build.Label("Cost", creation.transform),
				"commandmentTabletToggle", Build.Ui("CommandmentTabletToggle", ui).AddComponent<Toggle>(),
				"tablet", g.tablet,
				"conditionImage", Build.Ui("Condition", conditionSlot.transform).AddComponent<Image>(),
				"conditionImageBackground", conditionSlot.image, "actionImage", actionSlot.image,
				"targetImage", Build.Ui("Target", targetSlot.transform).AddComponent<Image>(),
				"targetImageBackground", targetSlot.image);
			conditionSlot.cmdManager = actionSlot.cmdManager = targetSlot.cmdManager = g.cmdManager;
			Build.Set(g.tablet, "cmdManager", g.cmdManager);
			Build.Set(g.cmdTabletWordArray, "commandmentManager", g.cmdManager);
			g.map.cmdManager = g.cmdManager;
			g.context.cmdManager = g.cmdManager;
			Build.Set(g.map, "cmdTabletNotifyer", g.cmdTabletNotifier);
			Build.Set(g.map, "wordTabletNotifyer", g.wordTabletNotifier);
			Build.Set(g.map, "wordDiscovery", g.wordDiscovery);

			// ---- HistoryManager with its trackers: the chronicle's events ----
			g.historyManager = Build.Add<HistoryManager>(Build.Obj("HistoryManager", g.managers),
				"values", Build.Asset<ChroniclerValues>("Values/ChroniclerValues"), "tabletGui", g.tablet,
				"supportedDeathTypes", new List<CauseOfDeath> { CauseOfDeath.OldAge, CauseOfDeath.NoFood, CauseOfDeath.Drowned,
					CauseOfDeath.HomehutFlood, CauseOfDeath.NotAllowedToEat, CauseOfDeath.Cannibalized, CauseOfDeath.CantGoAnywhere,
					CauseOfDeath.KilledByLion, CauseOfDeath.KilledByHyena, CauseOfDeath.KilledByHippo, CauseOfDeath.KilledByFollower });
			Build.Set(g.map, "historyManager", g.historyManager);

			// ---- SeasonManager is in GameWorld; CalendarProgressionSystem: periods and cycles ----
			var calendarPanel = Build.Ui("Calendar", ui);
			g.calendar = Build.Add<CalendarProgressionSystem>(calendarPanel,
				"calendarYearMeter", Build.Ui("YearMeter", calendarPanel.transform).AddComponent<Image>(),
				"calendarYearMeterDiscoPanel", Build.Ui("YearMeterDisco", calendarPanel.transform).AddComponent<Image>(),
				"periodTexts", new[] { Build.Label("Period", calendarPanel.transform) },
				"cycleTexts", new[] { Build.Label("Cycle", calendarPanel.transform) },
				"historyManager", g.historyManager, "seasonManager", g.seasonManager,
				"periodKey", "TIME_PERIOD", "cycleKey", "TIME_CYCLE");
			Build.Set(g.map, "calendarProgression", g.calendar);

			// ---- AdvisorManager (+ AdviceHolder, AdviceEvents) and the AncestorScreen that dives to the underworld ----
			var advisorObject = Build.Obj("AdvisorManager", g.managers);
			g.advisorManager = advisorObject.AddComponent<AdvisorManager>();
			var adviceHolder = Build.Add<AdviceHolder>(advisorObject, "startKey", "ADVISORS_ADVICE_");
			var adviceEvents = advisorObject.AddComponent<AdviceEvents>();
			g.ancestorScreen = Build.Add<AncestorScreen>(Build.Obj("AncestorScreen", g.managers),
				"OverworldObjects", new List<GameObject>(), "worldCamera", g.cameraController, "cameraRig", g.camera.transform,
				"maximumDiveDistance", 100f, "transitionTime", 2f);
			var advisorButton = Build.Button("AdvisorScreenButton", ui, "Advisors");
			Build.Add<AdvisorManager>(advisorObject, "advisorValues", Build.Asset<AdvisorValues>("Values/AdvisorValues"),
				"calendar", g.calendar, "ancestorScreen", g.ancestorScreen, "adviceHolder", adviceHolder, "adviceEvents", adviceEvents,
				"map", g.map,
				"advisorScreenButtonNoAdviceImage", Build.Ui("NoAdvice", advisorButton.transform).AddComponent<Image>(),
				"advisorScreenButtonAdviceImage", Build.Ui("Advice", advisorButton.transform).AddComponent<Image>());
			Build.Set(g.calendar, "advisorManager", g.advisorManager);
			Build.Set(g.map, "advisorManager", g.advisorManager);

			// ---- InformationPanel: pages of explanations, closed ----
			var infoObject = Build.Ui("InformationPanel", ui);
			var infoPanel = Build.Ui("Panel", infoObject.transform);
			g.informationPanel = Build.Add<InformationPanel>(infoObject, "panel", infoPanel,
				"pageRoot", Build.Ui("Pages", infoPanel.transform).transform,
				"prevButton", Build.Button("Previous", infoPanel.transform, "<"), "nextButton", Build.Button("Next", infoPanel.transform, ">"),
				"gameTimeSpeeds", g.speeds);
			Build.Set(g.map, "informationPanel", g.informationPanel);

			// ---- ChallengeSystem ----
			g.challengeSystem = Build.Add<ChallengeSystem>(Build.Obj("ChallengeSystem", g.managers),
				"CalendarPS", g.calendar, "challengeValues", Build.Asset<ChallengeValues>("Values/ChallengeValues"),
				"timeBeforeFirstChallengeCheck", 60f, "completedChallengeCheckCooldown", 10f);
			Build.Set(g.map, "challengeSystem", g.challengeSystem);

			// ---- BulletinBoard: the news of the world, the newest shown for a while ----
			var board = Build.Ui("BulletinBoard", ui);
			var newMessage = Build.Ui("NewMessage", board.transform);
			var list = Build.Ui("MessageList", board.transform);
			var messagePrefab = Build.Prefab("BulletinMessage", go => BulletinMessageUI(go));
			g.bulletinBoard = Build.Add<BulletinBoard>(board, "newMessageTime", 5f, "messageUIPrefab", messagePrefab,
				"newMessageUIPrefab", messagePrefab, "messageCountText", Build.Label("MessageCount", board.transform),
				"newMessageParent", (RectTransform)newMessage.transform,
				"newMessageCanvasControl", newMessage.AddComponent<CanvasGroupController>(),
				"messageListParent", Build.Ui("Messages", list.transform).transform, "listPanelAnimator", list.AddComponent<Animator>(),
				"escapeMenu", list.AddComponent<EscapeMenuItem>(), "newMessageUI", BulletinMessageUI(Build.Ui("Message", newMessage.transform)),
				"followerSprite", Build.Sprite("Follower"), "associationSprite", Build.Sprite("Association"),
				"cmdLikeSprite", Build.Sprite("Like"), "cmdDislikeSprite", Build.Sprite("Dislike"), "cmdNeutralSprite", Build.Sprite("Neutral"),
				"rainSeasonSprite", Build.Sprite("Rain"), "drySeasonSprite", Build.Sprite("Dry"), "temperateSeasonSprite", Build.Sprite("Temperate"),
				"influenceSprite", Build.Sprite("Influence"));
			g.context.bulletinBoard = g.bulletinBoard;
			Build.Get<UnityEngine.Events.UnityEvent>(list.GetComponent<EscapeMenuItem>(), "onEscape").AddPersistentListener(g.bulletinBoard, "ShowMessageList", false);

			// ---- GodCurrency: the god's influence ----
			g.godCurrency = Build.Add<GodCurrency>(Build.Obj("GodCurrency", g.managers), "map", g.map,
				"currentInfluenceText", Build.Label("Influence", ui), "bulletinBoard", g.bulletinBoard);
			Build.Set(g.map, "godCurrency", g.godCurrency);
			var currencyNotification = Build.Ui("GodCurrencyNotification", ui);
			var currencyPopup = Build.Prefab("GodCurrencyNotificationPopup", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<GodCurrencyNotificationPopup>(go, "canvasGroupControl", go.AddComponent<CanvasGroupController>(),
					"text", Build.Label("Text", go.transform), "displayTime", 2f, "fadeInTime", 0.25f, "fadeOutTime", 0.5f,
					"floatSpeed", new Vector3(0f, 20f, 0f));
			});
			Build.Add<GodCurrencyNotification>(currencyNotification, "canvasGroupControl", currencyNotification.AddComponent<CanvasGroupController>(),
				"text", Build.Label("Text", currencyNotification.transform), "popupParent", (RectTransform)ui,
				"mouseNotifyPrefab", currencyPopup.GetComponent<GodCurrencyNotificationPopup>(), "mouseOffset", new Vector2(0f, 30f));

			// ---- Statistics (tag Statistics) ----
			g.statistics = Build.Add<Statistics>(Build.Obj("Statistics", g.managers, Statistics.TAG), "map", g.map,
				"commandmentManager", g.cmdManager);
			g.context.statistics = g.statistics;

			// ---- ScreenFade and GameOverUI: when the last follower dies ----
			var fade = Build.Ui("ScreenFade", ui);
			var black = Inactive(Build.Ui("Black", fade.transform));
			g.screenFade = Build.Add<ScreenFade>(fade, "canvasGroup", black.AddComponent<CanvasGroup>());
			g.screenFade.canvasGroup.alpha = 0f;
			var gameOverPanel = Build.Ui("GameOver", ui);
			gameOverPanel.SetActive(false);
			g.gameOver = Build.Add<GameOverUI>(Build.Obj("GameOverUI", g.managers), "map", g.map, "gameTime", g.speeds,
				"continueButton", Build.Button("Continue", gameOverPanel.transform, "Continue"), "screenFade", g.screenFade,
				"gameOverDelay", 3f, "enableList", new List<GameObject> { gameOverPanel }, "disableList", new List<GameObject>());
			g.context.gameOver = g.gameOver;

			// ---- RemnantManager: what dead animals leave ----
			var remnantValues = Build.Asset<RemnantValues>("Values/RemnantValues");
			System.Func<string, GameObject> remnant = name => Build.Prefab(name + "Remnant", go => Build.Add<Remnant>(go,
				"values", remnantValues, "models", new[] { Build.Obj("Fresh", go.transform), Build.Obj("Bones", go.transform) }));
			Build.Add<RemnantManager>(Build.Obj("RemnantManager", g.managers), "remnantFolder", Build.Obj("Remnants").transform,
				"antelopeRemnantPrefab", remnant("Antelope"), "lionRemnantPrefab", remnant("Lion"), "ostrichRemnantPrefab", remnant("Ostrich"),
				"hyenaRemnantPrefab", remnant("Hyena"), "hippoRemnantPrefab", remnant("Hippo"), "watusiRemnantPrefab", remnant("Watusi"));

			// ---- FeedbackControls: selection of cities, huts and followers ----
			var nameplates = Build.Ui("CityNameplates", ui);
			var nameplate = Build.Prefab("CityNameplate", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<CityNameplate>(go, "nameText", Build.Label("Name", go.transform),
					"citySymbol", Build.Ui("Symbol", go.transform).AddComponent<Image>(), "offset", new Vector3(0f, 8f, 0f));
			});
			var feedbackLayer = ScriptableObject.CreateInstance<FeedbackLayer>();
			feedbackLayer.maxDistance = 300f;
			var tooltipObject = Build.Ui("Tooltip", ui);
			g.tooltip = Build.Add<TooltipGraphic>(tooltipObject, "label", Build.Label("Label", tooltipObject.transform));
			Build.Set(g.tablet, "tooltip", g.tooltip);
			Build.Set(g.cmdTabletWordArray, "tooltip", g.tooltip);
			var progressIcon = Build.Prefab("ProgressDisplay", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<ProgressDisplayIcon>(go, "image", go.AddComponent<Image>());
			});
			var hutFeedback = Build.Add<FollowerFeedback>(Build.Ui("FollowerFeedback", ui), "camera", g.camera, "map", g.map,
				"feedbackLayer", feedbackLayer, "baseScale", 50f, "numPreloadUIs", 4, "barPrefab", progressIcon, "iconsPrefab", progressIcon,
				"moodUnhappyIcon", Build.Sprite("Unhappy"), "moodNeutralIcon", Build.Sprite("Neutral"), "moodHappyIcon", Build.Sprite("Happy"),
				"ageIcon", Build.Sprite("Age"), "hungerHungryIcon", Build.Sprite("Hungry"), "hungerFullIcon", Build.Sprite("Full"),
				"hungerOverfedIcon", Build.Sprite("Overfed"), "fertilityIcon", Build.Sprite("Fertility"), "metalIcon", Build.Sprite("Metal"),
				"gemsIcon", Build.Sprite("Gems"), "goldIcon", Build.Sprite("Gold"), "obsidianIcon", Build.Sprite("Obsidian"));
			var deathHutFeedback = Build.Add<DeathHutFeedback>(Build.Ui("DeathHutFeedback", ui), "camera", g.camera, "map", g.map,
				"feedbackLayer", feedbackLayer, "backgroundSprite", Build.Sprite("DeathHutBackground"),
				"causeOfDeathSprite", Build.Sprite("CauseOfDeath"), "defaultTooltip", g.tooltip);
			g.feedbackControls = Build.Add<FeedbackControls>(Build.Obj("FeedbackControls", g.managers), "camera", g.camera, "map", g.map,
				"huts", hutFeedback, "deathHuts", deathHutFeedback,
				"drawRelationsLine", Build.Obj("TradeRelationsLines", g.managers).AddComponent<DrawTradeRelationsLine>(), // line prefabs: relations area
				"cityNameplateParent", nameplates.transform, "cityNameplatePrefab", nameplate);
			Build.Set(g.map, "feedbackControls", g.feedbackControls);

			// ---- CityPopup (relations area): the selected city's window, closed ----
			var rightWindows = Build.Add<RightWindows>(Build.Ui("RightWindows", ui), "bulletinBoard", g.bulletinBoard);
			var cityPopupObject = Inactive(Build.Ui("CityPopup", rightWindows.transform));
			var nameField = Build.Ui("Name", cityPopupObject.transform);
			g.cityPopup = Build.Add<CityPopup>(cityPopupObject,
				"nameField", Build.Add<FilteredInputField>(nameField, "messageText", Build.Label("Text", nameField.transform)),
				"citySymbolImage", Build.Ui("Symbol", cityPopupObject.transform).AddComponent<Image>(),
				"pages", new CityPopupPage[0], "rightWindows", rightWindows);
			Build.Set(g.feedbackControls, "cityPopup", g.cityPopup);

			// ---- DynamicTargetFinder: the tutorial's targets ----
			Build.Add<DynamicTargetFinder>(Build.Obj("DynamicTargetFinder", g.managers), "wordTabletWordArray", g.cmdTabletWordArray,
				"cityPopup", g.cityPopup, "tabletGUI", g.tablet);

			// ---- CityCreator (tag CityCreator): the city prefab, symbols and name keys ----
			g.cityCreator = Build.Add<CityCreator>(Build.Obj("CityCreator", g.managers, CityCreator.TAG),
				"feedbackControls", g.feedbackControls, "advisorManager", g.advisorManager,
				"citySymbolNameKey", "CITY_NAME_SYMBOL_", "cityAreaNameKey", "CITY_NAME_AREA_", "cityAreaDefaultKey", "DEFAULT",
				"cityNameableWords", new[] { Word.Antelope, Word.Lion, Word.Ostrich, Word.Hyena, Word.Hippo, Word.Metals, Word.Gems },
				"cityNameableTileTypes", new[] { Tile.Type.Desert, Tile.Type.Savannah, Tile.Type.DryJungle, Tile.Type.Mountain, Tile.Type.Ocean },
				"cityNameableTileFlags", new[] { Tile.Flag.River, Tile.Flag.Lake });
			var symbols = new CitySymbol[8];
			for (int i = 0; i < symbols.Length; i++)
			{
				symbols[i] = new CitySymbol { symbolName = "Symbol " + (i + 1), colorA = Color.white, colorB = Color.black,
					sprite = Build.Sprite("CitySymbol" + (i + 1)), symbolBorderMaterial = new Material((Shader)null) };
			}
			Build.Set(g.cityCreator, "citySymbolSprites", symbols);
			Build.Set(g.map, "cityCreator", g.cityCreator);

			// ---- DiplomacyRules and TradeRules (relations area): how cities judge each other and trade ----
			Build.Obj("DiplomacyRules", g.managers).AddComponent<DiplomacyRules>();
			Build.Obj("TradeRules", g.managers).AddComponent<TradeRules>();

			LifePrefabs(g);
		}

		/// <summary>The prefabs of the living world, set on the Map and the CityCreator.</summary>
		static void LifePrefabs(GameScene g)
		{
			var map = g.map;
			var balloonLayer = ScriptableObject.CreateInstance<FeedbackLayer>();
			balloonLayer.maxDistance = 150f;

			// ---- City: the throne and leader, tiers, border, monument, filler huts, and the city's parts ----
			var fillerHut = Build.Prefab("FillerHut", go => { });
			var faithReaction = Build.Prefab("FaithReaction", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<FaithReaction>(go, "canvasGroup", go.AddComponent<CanvasGroup>(),
					"background", Build.Ui("Background", go.transform).AddComponent<Image>(),
					"faithSymbol", Build.Ui("FaithSymbol", go.transform).AddComponent<Image>(),
					"faithChangeImage", Build.Ui("FaithChange", go.transform).AddComponent<Image>(),
					"upTrendSprite", Build.Sprite("Up"), "neutralTrendSprite", Build.Sprite("Neutral"), "downTrendSprite", Build.Sprite("Down"),
					"unaffectedSprite", Build.Sprite("Unaffected"),
					"hegemonyImage", Build.Ui("Hegemony", go.transform).AddComponent<Image>(),
					"profiteersImage", Build.Ui("Profiteers", go.transform).AddComponent<Image>(),
					"unitedImage", Build.Ui("United", go.transform).AddComponent<Image>(),
					"maintainersImage", Build.Ui("Maintainers", go.transform).AddComponent<Image>(),
					"flexibleImage", Build.Ui("Flexible", go.transform).AddComponent<Image>(),
					"preserversImage", Build.Ui("Preservers", go.transform).AddComponent<Image>());
			});
			var associationInstance = Build.Prefab("AssociationBalloonInstance", go => Build.Add<AssociationBalloonInstance>(go,
				"background", SpriteChild("Background", go), "conditionBackground", SpriteChild("ConditionBackground", go),
				"condition", SpriteChild("Condition", go), "actionBackground", SpriteChild("ActionBackground", go),
				"action", SpriteChild("Action", go), "targetBackground", SpriteChild("TargetBackground", go), "target", SpriteChild("Target", go)));
			map.cityPrefab = Build.Prefab("City", go =>
			{
				var city = go.AddComponent<City>();
				var t = go.transform;
				// tiers: a razed and a standing model per tier
				var tierObjects = new GameObject[6];
				for (int i = 0; i < tierObjects.Length; i++) tierObjects[i] = Build.Obj((i % 2 == 0 ? "Razed Tier " : "Tier ") + i / 2, t);
				var throne = Build.Obj("Throne", t);
				var throneAdjustor = Build.Add<CityThroneAdjustor>(throne, "heights", new[] { 0f, 1f, 2f },
					"nonRazedModel", Build.Obj("Throne Model", throne.transform), "razedModel", Build.Obj("Razed Throne Model", throne.transform));
				Build.Add<CityTiers>(go, "objects", tierObjects, "minFollowerCount", new[] { 0, 0, 10, 10, 20, 20 },
					"highlightSizeByTier", new[] { 10f, 10f, 14f, 14f, 18f, 18f }, "throneAdjustor", throneAdjustor,
					"highlightProjector", Build.Obj("Highlight", t).AddComponent<Projector>());
				var props = go.AddComponent<CityProperties>();
				props.storage = go.AddComponent<CityStorage>();
				props.doctrine = Build.Add<CityDoctrine>(go, "city", city,
					"generalValues", Build.Asset<DoctrineGeneralValues>("Values/DoctrineGeneralValues"),
					"hegemonyStatue", Build.Obj("Hegemony Statue", t), "maintainersStatue", Build.Obj("Maintainers Statue", t),
					"profiteersStatue", Build.Obj("Profiteers Statue", t), "flexibleStatue", Build.Obj("Flexible Statue", t),
					"unitedStatue", Build.Obj("United Statue", t), "preserversStatue", Build.Obj("Preservers Statue", t),
					"defaultTower", Build.Obj("Tower", t));
				props.diplomacy = go.AddComponent<CityDiplomacy>();
				props.trade = go.AddComponent<CityTrade>();
				props.faith = Build.Add<CityFaith>(go, "influence", Build.Asset<InfluenceValues>("Values/InfluenceValues"));
				props.predictionAverages = Build.Add<CityPredictions>(go, "city", city,
					"predictionValues", Build.Asset<PredictionValues>("Values/PredictionValues"));
				props.associations = Build.Add<CityAssociations>(go, "cProps", props);
				var monument = Build.Obj("Monument", t);
				monument.AddComponent<BoxCollider>();
				var monumentObject = Build.Add<MonumentObject>(monument, "selectionNotifier", Inactive(Build.Obj("Selected", monument.transform)));
				props.monument = Build.Add<CityMonument>(go, "monumentObject", monumentObject, "radius", 3);
				props.expertise = go.AddComponent<CityExpertise>();
				Build.Add<CityNeeds>(go, "city", city, "range", new MinMaxFloat(0f, 1f), "mediumRange", new MinMaxFloat(0.33f, 0.66f));
				Build.Add<CityRelations>(go, "thisCity", city);
				city.influence = go.AddComponent<Skynet.Influence>();
				// the leader on the throne with his association balloon
				var leader = Build.Obj("Leader", t);
				var balloon = Build.Obj("AssociationBalloon", leader.transform);
				var coin = Build.Obj("Coin", leader.transform);
				var butterfly = Build.Obj("Butterfly", leader.transform);
				city.cityLeaderAnimator = Build.Add<CityLeaderAnimation>(leader,
					"associationBalloon", Build.Add<AssociationBalloon>(balloon, "prefab", associationInstance, "feedbackLayer", balloonLayer,
						"fadeDuration", 0.5f, "generateBackground", Build.Sprite("Generate"), "declareBackground", Build.Sprite("Declare"),
						"isCityLeader", true, "scale", 1f),
					"coin", coin.AddComponent<Animator>(), "coinMeshRenderer", coin.AddComponent<SkinnedMeshRenderer>(),
					"butterfly", butterfly.AddComponent<Animator>(), "butterflyMeshRenderer", butterfly.AddComponent<SkinnedMeshRenderer>(),
					"flexibleTrigger", "Flexible", "hegemonyTrigger", "Hegemony", "maintainersTrigger", "Maintainers",
					"preserversTrigger", "Preservers", "profiteersTrigger", "Profiteers", "unitedTrigger", "United");
				var border = Build.Obj("Border", t);
				border.AddComponent<MeshFilter>();
				Build.Set(city, "borderRenderer", border.AddComponent<MeshRenderer>());
				Build.Set(city, "cityHighlightObject", Build.Obj("CityHighlight", t));
				city.fillerHuts = Build.Add<FillerHuts>(go, "fillerParent", Build.Obj("FillerHuts", t).transform,
					"fillerHutVariants", new List<GameObject> { fillerHut });
				city.cityReactions = Build.Add<CityReactions>(go, "reactionsParent", Build.Obj("Reactions", t).transform,
					"faithReactionPrefab", faithReaction, "reactionsLifeTime", 3f, "reactionsFadeOutTime", 1f, "reactionsUpwardVelocity", 1f);
				go.AddComponent<AudioSource>();
			});
			Build.Set(g.cityCreator, "cityPrefab", map.cityPrefab);

			// ---- Huts: a follower's home, and the death hut left where one died ----
			map.followerHutPrefab = Build.Prefab("Hut", go =>
			{
				var districts = new GameObject[3];
				for (int i = 0; i < districts.Length; i++) districts[i] = Build.Obj("District " + i, go.transform);
				Build.Add<Hut>(go, "smoke", Build.Obj("Smoke", go.transform).AddComponent<ParticleSystem>(),
					"selectNotification", Inactive(Build.Obj("Selected", go.transform)), "districtBuildings", districts,
					"hegemonyDecor", Decor("Hegemony", go), "profiteersDecor", Decor("Profiteers", go), "unitedDecor", Decor("United", go),
					"maintainersDecor", Decor("Maintainers", go), "flexibleDecor", Decor("Flexible", go), "preserversDecor", Decor("Preservers", go));
			});
			map.deathHutPrefab = Build.Prefab("DeathHut", go => go.AddComponent<DeathHut>());

			// ---- Follower: the worker models it switches between (each animated, walking by root motion), balloons, needs ----
			var controller = new RuntimeAnimatorController();
			controller.AddRootMotion("Walking", 3f, "Speed");
			controller.AddRootMotion("Run", 6f, "Speed");
			System.Func<string, System.Action<GameObject>, GameObject> workerWith = (name, parts) => Build.Prefab(name, go =>
			{
				go.AddComponent<Animator>().runtimeAnimatorController = controller;
				Build.Add<FollowerAnimation>(go, "walkSpeed", 3f, "runSpeed", 6f, "turnSpeed", 10f, "snapDistance", 1f,
					"tools", new GameObject[0], "particles", new ParticleSystem[0]);
				if (parts != null) parts(go);
			});
			System.Func<string, GameObject> worker = name => workerWith(name, null);
			var commandmentInstance = Build.Prefab("CommandmentBalloonInstance", go =>
			{
				var freeWill = Build.Obj("FreeWill", go.transform);
				Build.Add<CommandmentBalloonInstance>(go, "background", SpriteChild("Background", go), "verb", SpriteChild("Verb", go),
					"word", SpriteChild("Word", go), "wordBackground", SpriteChild("WordBackground", go),
					"freeWillRenderer", freeWill.AddComponent<MeshRenderer>(), "freeWillText", freeWill.AddComponent<TextMesh>());
			});
			map.followerPrefab = Build.Prefab("Follower", go =>
			{
				var t = go.transform;
				go.AddComponent<BoxCollider>();
				var follower = go.AddComponent<Follower>();
				Build.Add<FollowerModels>(go, "farmerPrefab", worker("Farmer"), "minerPrefab", worker("Miner"),
					"lovemakerPrefab", worker("Lovemaker"), "cannibalPrefab", worker("Cannibal"), "settlerPrefab", worker("Settler"),
					"hunterPrefab", worker("Hunter"), "warriorPrefab", worker("Warrior"), "socialiserPrefab", worker("Socialiser"),
					"spearFisherPrefab", worker("SpearFisher"), "fishFeederPrefab", worker("FishFeeder"),
					"terraformerPrefab", worker("Terraformer"), "builderPrefab", worker("Builder"));
				go.AddComponent<Skynet.FollowerAgent>();
				follower.needs = go.AddComponent<FollowerNeeds>();
				var balloonObject = Build.Obj("CommandmentBalloon", t);
				var title = Build.Obj("Title", balloonObject.transform);
				title.AddComponent<MeshRenderer>();
				follower.balloon = Build.Add<CommandmentBalloon>(balloonObject, "prefab", commandmentInstance, "feedbackLayer", balloonLayer,
					"fadeDuration", 0.5f, "doBackground", Build.Sprite("Do"), "dontBackground", Build.Sprite("Dont"),
					"ownWillBackground", Build.Sprite("OwnWill"), "title", title.AddComponent<TextMesh>(), "scale", 1f);
				var wordObject = Build.Obj("WordBalloon", t);
				var wordRenderer = SpriteChild("Word", wordObject);
				var text = Build.Obj("Text", wordObject.transform);
				text.AddComponent<MeshRenderer>();
				follower.wordBalloon = Build.Add<WordBalloon>(wordObject, "cmdBalloon", follower.balloon, "wordRenderer", wordRenderer,
					"textMesh", text.AddComponent<TextMesh>(), "feedbackLayer", balloonLayer, "renderers", new List<SpriteRenderer>(),
					"fadeDuration", 0.5f, "displayTime", 3f);
				Build.Set(follower, "selectNotification", Inactive(Build.Obj("Selected", t)));
				Build.Set(follower, "selectNotificationOverride", Inactive(Build.Obj("SelectedOverride", t)));
				follower.deathSpiritPrefab = Build.Prefab("DeathSpirit", s => { });
				follower.deathDestroyDelay = 3f;
				follower.deathSpiritDuration = 3f;
				follower.tutorialFocus = Build.Obj("TutorialFocus", t).transform;
			});

			// ---- SimpleFollower: children, priests, diplomats, generals, warriors, traders' cows and boats, socialisers ----
			// the priest shows the commandment he converts with; the trade cow carries what it trades
			var priest = workerWith("Priest", go =>
			{
				var balloon = Build.Obj("ConversionBalloon", go.transform);
				var cmdGUI = Build.Obj("Commandment", balloon.transform);
				Build.Add<PriestConversionBalloon>(balloon, "targetTransform", go.transform,
					"canvasGroup", balloon.AddComponent<CanvasGroup>(), "feedbackLayer", balloonLayer,
					"cmdGUI", Build.Add<CommandmentGUI>(cmdGUI, "conditionBackground", Build.Ui("ConditionBackground", cmdGUI.transform).AddComponent<Image>(),
						"condition", Build.Ui("Condition", cmdGUI.transform).AddComponent<Image>(), "action", Build.Ui("Action", cmdGUI.transform).AddComponent<Image>(),
						"targetBackground", Build.Ui("TargetBackground", cmdGUI.transform).AddComponent<Image>(),
						"target", Build.Ui("Target", cmdGUI.transform).AddComponent<Image>()));
			});
			var cow = workerWith("Cow", go =>
			{
				var cargo = Build.Obj("Cargo", go.transform);
				Build.Add<CowDetails>(go, "foodDetail", Inactive(Build.Obj("Food", cargo.transform)),
					"metalDetail", Inactive(Build.Obj("Metal", cargo.transform)), "gemsDetail", Inactive(Build.Obj("Gems", cargo.transform)),
					"goldDetail", Inactive(Build.Obj("Gold", cargo.transform)), "obsidianDetail", Inactive(Build.Obj("Obsidian", cargo.transform)),
					"wealthDetail", Inactive(Build.Obj("Wealth", cargo.transform)), "expertiseDetail", Inactive(Build.Obj("Expertise", cargo.transform)));
			});
			map.simpleFollowerPrefab = Build.Prefab("SimpleFollower", go =>
			{
				go.AddComponent<BoxCollider>();
				Build.Add<SimpleFollower>(go, "priestPrefab", priest, "diplomatPrefab", worker("Diplomat"),
					"generalPrefab", worker("General"), "warriorPrefab", worker("SimpleWarrior"), "cowPrefab", cow,
					"traderPrefab", worker("Trader"), "tradeBoatPrefab", worker("TradeBoat"), "socialiserPrefab", worker("SimpleSocialiser"),
					"childTierPrefabs", new[] { worker("Baby"), worker("Child") },
					"selectNotification", Inactive(Build.Obj("Selected", go.transform)), "tutorialFocus", Build.Obj("TutorialFocus", go.transform).transform);
				go.AddComponent<Skynet.SimpleFollowerAgent>();
			});

			// ---- Animals: an adult and a baby prefab of each kind (each the other's baby prefab), walking by root motion ----
			map.antelopePrefab = Animal<Antelope>("Antelope", Values.antelopeValues, controller);
			map.lionPrefab = Animal<Lion>("Lion", Values.lionValues, controller);
			map.hyenaPrefab = Animal<Hyena>("Hyena", Values.hyenaValues, controller);
			map.ostrichPrefab = Animal<Ostrich>("Ostrich", Values.ostrichValues, controller);
			map.hippoPrefab = Animal<Hippo>("Hippo", Values.hippoValues, controller);

			// ---- Expertise buildings: loaded by ExpertiseValues from Resources/Prefabs/Expertise/<Type>Building ----
			foreach (ExpertiseType type in new[] { ExpertiseType.Diplomacy, ExpertiseType.Granary, ExpertiseType.Trading,
				ExpertiseType.Warfare, ExpertiseType.Mining, ExpertiseType.Construction })
			{
				var building = Build.Prefab(type + "Building", go =>
				{
					go.AddComponent<BoxCollider>();
					var tiers = new GameObject[4];
					for (int i = 0; i < tiers.Length; i++) tiers[i] = Build.Obj("Tier " + i, go.transform);
					Build.Add<ExpertiseBuilding>(go, "expertiseType", type, "tierModels", tiers,
						"selectionNotifier", Inactive(Build.Obj("Selected", go.transform)));
				});
				Resources.Register("Prefabs/Expertise/" + type + "Building", building.GetComponent<ExpertiseBuilding>());
			}

			// ---- Ores: the ore and the look of each kind (chunks, mine building, fire, overgrowth) ----
			map.orePrefab = Build.Prefab("Ore", go => go.AddComponent<Ore>());
			map.metalMeshPrefab = OreMesh("Metal");
			map.gemMeshPrefab = OreMesh("Gems");
			map.goldMeshPrefab = OreMesh("Gold");
			map.obsidianMeshPrefab = OreMesh("Obsidian");

			// ---- Berry bush: grown, growing, withered grown, withered stump, and its berries ----
			map.berryBushPrefab = Build.Prefab("BerryBush", go =>
			{
				var models = new[] { Build.Obj("Grown", go.transform), Build.Obj("Growing", go.transform),
					Build.Obj("Withered", go.transform), Build.Obj("Stump", go.transform) };
				Build.Add<BerryBush>(go, "models", models, "berryMesh", Build.Obj("Berries", go.transform));
			});

			// ---- Construction site: what stands while a farm, mine, city or monument is being built ----
			map.constructionSitePrefab = Build.Prefab("ConstructionSite", go =>
			{
				var site = go.AddComponent<ConstructionSite>();
				var decoration = Build.Prefab("SiteDecoration", d => { });
				foreach (var kind in new[] { "farm", "mine", "city", "monument" })
				{
					var data = System.Activator.CreateInstance(typeof(ConstructionSite).GetNestedType("Data", System.Reflection.BindingFlags.NonPublic));
					Build.Set(data, "prefab", Build.Prefab(kind + "Site", d => { }));
					Build.Set(data, "decorationPrefabs", new List<GameObject> { decoration });
					Build.Set(data, "decorationRadius", 3);
					Build.Set(site, kind + "Data", data);
				}
			});

			// ---- Farms: the farm house, the abandoned or pillaged one, fire, and crops of three sizes ----
			map.farmHousePrefab = Build.Prefab("FarmHouse", go => { });
			map.abandonedFarmHousePrefab = Build.Prefab("AbandonedFarmHouse", go => { });
			map.fireParticle = Build.Prefab("Fire", go => go.AddComponent<ParticleSystem>());
			map.smallCropPrefab = Build.Prefab("SmallCrop", go => { });
			map.mediumCropPrefab = Build.Prefab("MediumCrop", go => { });
			map.bigCropPrefab = Build.Prefab("BigCrop", go => { });
			map.mediumCropThreshold = 3;
			map.bigCropThreshold = 6;
			map.maxCropPerTile = 6;

			// ---- Harbour buildings: on the coast, on decks over the sea, and in the water ----
			map.harbourBuildingSimplePrefabs = new List<GameObject> { HarbourBuilding("HarbourHut") };
			map.harbourBuildingDeckPrefabs = new List<GameObject> { HarbourBuilding("HarbourDeck") };
			map.harbourBuildingWaterPrefabs = new List<GameObject> { HarbourBuilding("HarbourBoat") };
		}

		static GameObject Animal<T>(string name, AnimalValues values, RuntimeAnimatorController controller) where T : Animal
		{
			System.Func<string, GameObject> build = prefabName => Build.Prefab(prefabName, go =>
			{
				var animal = Build.Add<T>(go, "aValues", values);
				animal.agent = go.AddComponent<Skynet.AnimalAgent>();
				go.AddComponent<Animator>().runtimeAnimatorController = controller;
				animal.animation = Build.Add<AnimalAnimation>(go, "animal", animal, "walkSpeed", 3f, "runSpeed", 6f, "turnSpeed", 10f,
					"snapDistance", 1f, "tools", new GameObject[0], "particles", new ParticleSystem[0]);
			});
			var adult = build(name);
			var baby = build(name + " Baby");
			Build.Set(adult.GetComponent<T>(), "babyAnimalPrefab", baby);
			Build.Set(baby.GetComponent<T>(), "babyAnimalPrefab", adult);
			return adult;
		}

		static GameObject OreMesh(string kind)
		{
			return Build.Prefab(kind + "Mesh", go =>
			{
				var chunks = new GameObject[4];
				for (int i = 0; i < chunks.Length; i++) chunks[i] = Build.Obj("Chunk " + i, go.transform);
				var fire = Build.Obj("Fire", go.transform);
				fire.AddComponent<ParticleSystem>();
				Build.Add<OreMesh>(go, "chunkObjects", chunks, "mineBuilding", Build.Obj("Mine", go.transform),
					"destroyedMineBuilding", Build.Obj("DestroyedMine", go.transform), "fireParticles", fire,
					"overgrowthObjects", new[] { Build.Obj("Slight", go.transform), Build.Obj("Moderate", go.transform), Build.Obj("Extreme", go.transform) });
			});
		}

		static GameObject HarbourBuilding(string name)
		{
			return Build.Prefab(name, go => Build.Add<HarbourBuilding>(go, "usableBuilding", Build.Obj("Usable", go.transform),
				"destroyedBuilding", Inactive(Build.Obj("Destroyed", go.transform)), "offset", new MinMaxFloat(-1f, 1f)));
		}

		static GameObject Inactive(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		static SpriteRenderer SpriteChild(string name, GameObject parent)
		{
			return Build.Obj(name, parent.transform).AddComponent<SpriteRenderer>();
		}

		static GameObject[] Decor(string doctrine, GameObject hut)
		{
			return new[] { Build.Obj(doctrine + " Decor", hut.transform) };
		}

		/// <summary>Fills every clip of a sound library with a placeholder clip named after the field.</summary>
		static T Clips<T>(T store) where T : ScriptableObject
		{
			foreach (var f in typeof(T).GetFields())
			{
				if (f.FieldType == typeof(AudioClip)) f.SetValue(store, Build.Clip(f.Name));
				else if (f.FieldType == typeof(AudioClip[])) f.SetValue(store, new[] { Build.Clip(f.Name + " 1"), Build.Clip(f.Name + " 2") });
			}
			return store;
		}

		/// <summary>A slot of the commandment being built: a button showing the word, its subtitle and the unaffected mark.</summary>
		static WordSlot WordSlot(string name, Transform parent, WordSlot.Type type)
		{
			var go = Build.Ui(name, parent);
			var image = go.AddComponent<Image>();
			go.AddComponent<Button>();
			if (type == global::WordSlot.Type.Condition) go.AddComponent<Tooltip>();
			return Build.Add<WordSlot>(go, "type", type, "image", image, "text", Build.Label("Subtitle", go.transform),
				"unaffectedImage", Build.Ui("Unaffected", go.transform).AddComponent<Image>());
		}

		static Notifier Notifier(string name, Transform parent)
		{
			var go = Build.Ui(name, parent);
			var badge = Build.Ui("Badge", go.transform);
			return Build.Add<Notifier>(go, "badge", badge, "countText", Build.Label("Count", badge.transform));
		}

		static BulletinMessageUI BulletinMessageUI(GameObject go)
		{
			var icon = Build.Ui("Icon", go.transform);
			return Build.Add<BulletinMessageUI>(go, "titleText", Build.Label("Title", go.transform),
				"descriptionText", Build.Label("Description", go.transform), "iconBackground", icon,
				"iconImage", icon.AddComponent<Image>(), "actionButton", Build.Button("Action", go.transform),
				"newFadeCanvas", go.AddComponent<CanvasGroupController>(), "removeButton", Build.Button("Remove", go.transform, "x"));
		}
	}
}
