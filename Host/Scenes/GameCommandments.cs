// The Game scene, commandments part: word discovery and the word tree, the doctrines, the commandment manager, the word
// tablet (words, verbs, the commandment being built and Proclaim), the commandment tablet with its items (life meter,
// bless and condemn, associations), the word tree window, the information panel, the keys C, V and T that open them, the
// creation helper that guides a commandment part by part, and the tutorial's window and chains.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	internal sealed partial class GameScene
	{
		public GameObject wordTablet;
		public VerbArray verbArray;
		public WordTreeUI wordTreeUI;
		public WorldOverviewUI worldOverview;
		public DynamicTargetFinder targetFinder;
		public Tutorial.TutorialManager tutorialManager;
	}

	public static partial class Scenes
	{
		/// <summary>The words of the word tablet, in the order of the tablet (pairs sit closer together).</summary>
		static readonly Word[] TabletWords =
		{
			Word.Savannah, Word.Desert, Word.Jungle, Word.Volcanic, Word.Coast, Word.Ocean,
			Word.Food, Word.Berries, Word.Farm, Word.Fish, Word.Metals, Word.Gems, Word.Gold, Word.Obsidian,
			Word.Antelope, Word.Ostrich, Word.Lion, Word.Hyena, Word.Hippo,
			Word.Happy, Word.Unhappy, Word.Hungry, Word.Overfed,
			Word.Young, Word.MiddleAged, Word.Old, Word.Birth, Word.Death,
			Word.Alliance, Word.War, Word.Trade, Word.Socialise,
		};

		/// <summary>The words known from the start (Berries and Metals too: the word tree has no way to them, and followers may not
		/// pick berries or mine without them); the word tree's words come as their conditions are met.</summary>
		static readonly Word[] StartWords = { Word.Savannah, Word.Desert, Word.Jungle, Word.Food, Word.Birth, Word.Coast, Word.Metals, Word.Berries };

		/// <summary>The pages the game opens by name (InformationPanel.Open and the values naming pages).</summary>
		static readonly string[] InformationPages =
		{
			"Influence", "WordProgression", "GlobalFaith", "Ecology", "Advisor", "Ancestors", "Trade", "Overpopulation",
			"DoctrineAquire", "BlessCondemn", "Relations", "SpeechBalloonsPriest", "Distribute", "War", "Social", "Calendar",
			"Harbour", "FollowerPopup", "SpeechBalloonDo", "SpeechBalloonOwnWill", "AssociationProposal", "WritingAssociation",
		};

		static partial void GameCommandments(GameScene g)
		{
			var ui = g.canvas;

			// ---- ObjectHighlighter: the pulsing frame over new words and highlighted commandments ----
			Build.Add<ObjectHighlighter>(Build.Ui("ObjectHighlighter", ui), "highlightSprite", Build.Sprite("Highlight"));

			// ---- The tablets' toggles (C, V, T open them) with the badges counting what happened while closed ----
			var cmdToggle = PanelToggle("CommandmentTabletToggle", ui, "Commandments");
			var wordToggle = PanelToggle("WordTabletToggle", ui, "Words");
			var treeToggle = PanelToggle("WordTreeToggle", ui, "Word Tree");
			g.cmdTabletNotifier = Notifier("Notifier", cmdToggle.transform);
			g.wordTabletNotifier = Notifier("Notifier", wordToggle.transform);

			// ---- WordDiscovery (+ WordTreeDiscovery) ----
			var wordsObject = Build.Obj("WordDiscovery", g.managers);
			g.wordDiscovery = Build.Add<WordDiscovery>(wordsObject, "IsWordDiscoveryEnabled", true, "startWords", StartWords,
				"validWordsForDiscovery", new List<Word> { Word.Alliance, Word.Antelope, Word.Coast, Word.Death, Word.Farm, Word.Fish,
					Word.Gems, Word.Gold, Word.Happy, Word.Hippo, Word.Hungry, Word.Hyena, Word.Lion, Word.MiddleAged, Word.Obsidian,
					Word.Ocean, Word.Old, Word.Ostrich, Word.Overfed, Word.Socialise, Word.Trade, Word.Unhappy, Word.Volcanic, Word.War,
					Word.Young });
			wordsObject.AddComponent<WordTreeDiscovery>();
			Build.Set(g.map, "wordDiscovery", g.wordDiscovery);

			// ---- DoctrineManager (tag DoctrineManager): the doctrines' values ----
			g.doctrineManager = Build.Add<DoctrineManager>(Build.Obj("DoctrineManager", g.managers, "DoctrineManager"),
				"commandmentLibrary", Build.Asset<DoctrineCommandmentLibrary>("Values/DoctrineCommandmentLibrary"),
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

			// ---- Commandment tablet (TabletGUI + CommandmentTablet), closed at the start: one item per commandment ----
			var tabletObject = Inactive(Build.Ui("CommandmentTablet", ui));
			var noCommandments = Build.Label("NoCommandments", tabletObject.transform, "No commandments").gameObject;
			g.tablet = Build.Add<TabletGUI>(tabletObject, "itemPrefab", TabletItemPrefab(g), "itemSpacing", 10f, "itemMargin", 10f,
				"charactersPerLine", 30, "tabletItemRepositionTime", 0.3f, "noCommandmentsText", noCommandments,
				"discoPanelNotifyer", g.cmdTabletNotifier, "tooltip", g.tooltip,
				"sortDropdown", Dropdown("Sort", tabletObject.transform),
				"filterDropdown", Dropdown("Filter", tabletObject.transform),
				"scrollbar", Build.Ui("Scrollbar", tabletObject.transform).AddComponent<Scrollbar>(),
				"OtherWordParent", (RectTransform)Build.Ui("OtherWords", tabletObject.transform).transform,
				"CommandmentSubtitle", Build.Label("Subtitle", tabletObject.transform),
				"UnaffectedIcon", Build.Sprite("Unaffected"));
			Build.Add<CommandmentTablet>(tabletObject, "noCommandmentTextObject", noCommandments);
			OpenedBy(tabletObject, cmdToggle);

			// ---- Word tablet, closed at the start: the words, the verbs and the commandment being built with Proclaim ----
			g.wordTablet = Inactive(Build.Ui("WordTablet", ui));
			g.wordTablet.AddComponent<WordTablet>();
			OpenedBy(g.wordTablet, wordToggle);
			var creation = Build.Ui("CommandmentCreation", g.wordTablet.transform);
			var proclaim = Build.Button("Proclaim", creation.transform, "Proclaim");
			Build.Add<Tooltip>(proclaim.gameObject, "tooltip", g.tooltip);
			proclaim.gameObject.AddComponent<LocalizedTooltip>();
			// the three slots show one subtitle: the commandment as a sentence
			var subtitle = Build.Label("Subtitle", creation.transform);
			var conditionSlot = WordSlot("ConditionSlot", creation.transform, global::WordSlot.Type.Condition, subtitle, g.tooltip);
			var actionSlot = WordSlot("ActionSlot", creation.transform, global::WordSlot.Type.Action, subtitle, g.tooltip);
			var targetSlot = WordSlot("TargetSlot", creation.transform, global::WordSlot.Type.Target, subtitle, g.tooltip);
			// shown while Options.CreationHelper is on: its button starts the guided creation (the handholder below)
			var creationHelper = Build.Ui("CreationHelper", creation.transform);

			// ---- CommandmentManager: the commandment being built and the proclaimed ones ----
			g.cmdManager = Build.Add<CommandmentManager>(Build.Obj("CommandmentManager", g.managers), "map", g.map,
				"AddCommandmentButton", proclaim,
				"enabledProclaimButtonTooltipKey", "CMDTABLET_TOOLTIP_PROCLAIM", "disabledProclaimButtonTooltipKey", "CMDTABLET_TOOLTIP_PROCLAIM_DISABLED",
				"doctrineManager", g.doctrineManager, "wordDiscovery", g.wordDiscovery,
				"creationHelper", creationHelper,
				"currencyCostText", Build.Label("Cost", creation.transform),
				"commandmentTabletToggle", cmdToggle, "tablet", g.tablet,
				"conditionImage", Build.Ui("Condition", conditionSlot.transform).AddComponent<Image>(),
				"conditionImageBackground", conditionSlot.image, "actionImage", actionSlot.image,
				"targetImage", Build.Ui("Target", targetSlot.transform).AddComponent<Image>(),
				"targetImageBackground", targetSlot.image,
				// Food the followers take as a condition and as where to migrate to; they have no way to obey the other verbs with it
				"DisabledCommandments", CommandmentManager.verbList.Where(v => v != Verb.Migrate && v != Verb.NotMigrate)
					.Select(v => new CommandmentManager.CommandmentAction { action = v, target = Word.Food }).ToList());
			proclaim.onClick.AddPersistentListener(g.cmdManager, "TryCreateCommandment");
			// while the word tablet is open, the huts of the followers the condition names are highlighted
			Build.Add<WordHighlight>(g.wordTablet, "map", g.map, "cmdManager", g.cmdManager);
			conditionSlot.cmdManager = actionSlot.cmdManager = targetSlot.cmdManager = g.cmdManager;
			Build.Set(g.tablet, "cmdManager", g.cmdManager);
			g.map.cmdManager = g.cmdManager;
			g.context.cmdManager = g.cmdManager;
			Build.Set(g.map, "cmdTabletNotifyer", g.cmdTabletNotifier);
			Build.Set(g.map, "wordTabletNotifyer", g.wordTabletNotifier);

			// ---- The word tablet's arrays: every word of the tablet (the undiscovered ones locked) and the ten verbs ----
			g.cmdTabletWordArray = Build.Add<WordArray>(Build.Ui("WordArray", g.wordTablet.transform),
				"words", TabletWords.Select(w => new WordArray.Item { word = w, key = "WORDTABLET_WORD_TOOLTIP_" + w.ToString().ToUpper() }).ToArray(),
				"wordOrder", TabletWords, "commandmentManager", g.cmdManager, "tooltip", g.tooltip, "notifyer", g.wordTabletNotifier);
			Build.Set(g.wordDiscovery, "cmdTabletWordArray", g.cmdTabletWordArray);
			g.verbArray = Build.Add<VerbArray>(Build.Ui("VerbArray", g.wordTablet.transform),
				"verbs", CommandmentManager.verbList.Select(v => new VerbArray.Item { verb = v, key = "WORDTABLET_VERB_TOOLTIP_" + v.ToString().ToUpper() }).ToArray(),
				"verbsPerRow", 2, "commandmentManager", g.cmdManager, "tooltip", g.tooltip);

			// ---- The word tree window (T), closed at the start, and the world overview it closes ----
			WordTree(g, treeToggle);

			// ---- Hotkeys: C opens the commandment tablet, V the word tablet, T shows or hides the word tree ----
			var hotkeys = new List<Hotkeys.Hotkey>
			{
				new Hotkeys.Hotkey { key = KeyAction.CommandTablet },
				new Hotkeys.Hotkey { key = KeyAction.WordTablet },
				new Hotkeys.Hotkey { key = KeyAction.TechTree },
			};
			hotkeys[0].action.AddPersistentListener(cmdToggle, "set_isOn", true);
			hotkeys[1].action.AddPersistentListener(wordToggle, "set_isOn", true);
			hotkeys[2].action.AddPersistentListener(g.wordTreeUI, "ToggleShow");
			g.hotkeys.AddRange(hotkeys);
			// one Hotkeys for the scene (the later parts add their keys to its list), so typing a name disables them all
			Build.Add<Hotkeys>(Build.Obj("Hotkeys", g.managers), "hotkeys", g.hotkeys);

			// ---- InformationPanel: a page for each name the game opens, closed ----
			var infoObject = Build.Ui("InformationPanel", ui);
			infoObject.AddComponent<CanvasGroup>();
			var infoPanel = Build.Ui("Panel", infoObject.transform);
			var pageRoot = Build.Ui("Pages", infoPanel.transform).transform;
			foreach (var name in InformationPages)
			{
				var page = Inactive(Build.Ui(name, pageRoot));
				var subPage = Build.Ui("Page 1", page.transform);
				Build.Add<SmartLocalization.Editor.LocalizedText>(Build.Label("Title", subPage.transform).gameObject,
					"localizedKey", "INFOPANEL_" + name.ToUpper() + "_TITLE");
				Build.Add<InformationPage>(page, "subPages", new[] { subPage });
			}
			var prev = Build.Button("Previous", infoPanel.transform, "<");
			var next = Build.Button("Next", infoPanel.transform, ">");
			var close = Build.Button("Close", infoPanel.transform, "Close");
			g.informationPanel = Build.Add<InformationPanel>(infoObject, "panel", infoPanel, "pageRoot", pageRoot,
				"prevButton", prev, "nextButton", next, "gameTimeSpeeds", g.speeds);
			prev.onClick.AddPersistentListener(g.informationPanel, "PrevPage");
			next.onClick.AddPersistentListener(g.informationPanel, "NextPage");
			close.onClick.AddPersistentListener(g.informationPanel, "Close");
			Build.Set(g.map, "informationPanel", g.informationPanel);

			// ---- DynamicTargetFinder: the tutorial's targets on the tablets (the relations part sets its cityPopup) ----
			g.targetFinder = Build.Add<DynamicTargetFinder>(Build.Obj("DynamicTargetFinder", g.managers), "wordTabletWordArray", g.cmdTabletWordArray,
				"wordTabletVerbArray", g.verbArray, "tabletGUI", g.tablet, "wordTreeUI", g.wordTreeUI, "worldOverviewUI", g.worldOverview);

			// ---- CommandmentCreationHandholder: the creation helper's "?" pauses the game and asks for the condition, the verb,
			// the target, then Proclaim, each slot highlighted in turn; x (or "?" again) ends it ----
			var handholderObject = Inactive(Build.Ui("Handholder", creation.transform));
			handholderObject.AddComponent<CanvasGroup>();
			var part = new Dictionary<string, Image>();
			foreach (var name in new[] { "Condition", "Action", "Target" })
			{
				var slot = Build.Ui(name, handholderObject.transform);
				part[name] = slot.AddComponent<Image>();
				part[name + "BG"] = Build.Ui("Background", slot.transform).AddComponent<Image>();
				part[name + "Image"] = Build.Ui("Word", slot.transform).AddComponent<Image>();
			}
			var handholder = Build.Add<CommandmentCreationHandholder>(handholderObject, "activeScale", 1.25f,
				"commandmentDescriptionColor", new Color32(255, 200, 80, 255), "cmdManager", g.cmdManager, "tabletGUI", g.tablet,
				"informationPanel", g.informationPanel, "gameTimeSpeeds", g.speeds, "wordArray", g.cmdTabletWordArray, "verbArray", g.verbArray,
				"conditionSlot", part["Condition"], "conditionBG", part["ConditionBG"], "conditionImage", part["ConditionImage"],
				"actionSlot", part["Action"], "actionBG", part["ActionBG"], "actionImage", part["ActionImage"],
				"targetSlot", part["Target"], "targetBG", part["TargetBG"], "targetImage", part["TargetImage"],
				"proclaimImage", Build.Ui("Proclaim", handholderObject.transform).AddComponent<Image>(),
				"title", Build.Label("Title", handholderObject.transform), "explanation", Build.Label("Explanation", handholderObject.transform),
				"conditionPlacementObject", conditionSlot.gameObject, "actionPlacementObject", actionSlot.gameObject,
				"targetPlacementObject", targetSlot.gameObject, "proclaimPlacementObject", proclaim.gameObject,
				"wordPlacementSprite", Build.Sprite("WordPlacement"), "verbPlacementSprite", Build.Sprite("VerbPlacement"),
				"wordBGSprite", Build.Sprite("WordBackground"), "verbBGSprite", Build.Sprite("VerbBackground"),
				"localKeyTutorialTitle", "HANDHOLDER_TITLE_TUTORIAL", "localKeyWhoTitle", "HANDHOLDER_TITLE_WHO",
				"localKeyDoTitle", "HANDHOLDER_TITLE_DO", "localKeyWhatTitle", "HANDHOLDER_TITLE_WHAT", "localKeyWhereTitle", "HANDHOLDER_TITLE_WHERE",
				"localKeyProclaimTitle", "HANDHOLDER_TITLE_PROCLAIM", "localKeyWhoQuestion", "HANDHOLDER_QUESTION_WHO",
				"localKeyDoQuestionPost", "HANDHOLDER_QUESTION_DO_POST", "localKeyWhatQuestionPre", "HANDHOLDER_QUESTION_WHAT_PRE",
				"localKeyWhereQuestionPre", "HANDHOLDER_QUESTION_WHERE_PRE", "localKeyWhereQuestionPost", "HANDHOLDER_QUESTION_WHERE_POST",
				"localKeyProclaimRequest", "HANDHOLDER_PROCLAIM_REQUEST");
			Build.Button("Help", creationHelper.transform, "?").onClick.AddPersistentListener(handholder, "ToggleFreeHandHolding");
			Build.Button("Close", handholderObject.transform, "x").onClick.AddPersistentListener(handholder, "EndHandHolding");

			TutorialChains(g, wordToggle, cmdToggle, proclaim);
		}

		/// <summary>The tutorial (Options.Tutorial): its window and chains, each a row of texts shown one by one, the next when
		/// the player did what the text asks (a tutorial flag) or clicked Continue.</summary>
		static void TutorialChains(GameScene g, Toggle wordToggle, Toggle cmdToggle, Button proclaim)
		{
			var windowObject = Inactive(Build.Ui("TutorialWindow", g.canvas));
			var window = Build.Add<Tutorial.TutorialWindow>(windowObject, "text", Build.Label("Text", windowObject.transform),
				"continueButton", Build.Button("Continue", windowObject.transform, "Continue"));
			g.tutorialManager = Build.Add<Tutorial.TutorialManager>(Build.Obj("TutorialManager", g.managers), "window", window, "chains",
				new List<Tutorial.TutorialChain>
				{
					// the first commandment, word by word (commandments keep their life meanwhile)
					Chain("FirstCommandment", c => { c.blocksCmdState = true; c.cooldownOnComplete = 2f; },
						Step("TUTORIAL_WELCOME"),
						Step("TUTORIAL_OPEN_WORDTABLET", TutorialFlags.Flag.WordTabletOpen, focus: wordToggle.transform),
						Step("TUTORIAL_CHOOSE_CONDITION", TutorialFlags.Flag.ConditionChosen, DynamicTargetFinder.DynamicTarget.PredominantBiomeWord),
						Step("TUTORIAL_CHOOSE_ACTION", TutorialFlags.Flag.ActionChosen, DynamicTargetFinder.DynamicTarget.ProduceVerb),
						Step("TUTORIAL_CHOOSE_TARGET", TutorialFlags.Flag.TargetChosen, DynamicTargetFinder.DynamicTarget.BerriesWord),
						Step("TUTORIAL_PROCLAIM", TutorialFlags.Flag.HasProclaimed, focus: proclaim.transform)),
					// then where the commandments live
					Chain("CommandmentTablet", c => { c.onlyAfterChainNames = new[] { "FirstCommandment" }; c.cooldownOnComplete = 2f; },
						Step("TUTORIAL_OPEN_CMDTABLET", TutorialFlags.Flag.CmdTabletOpen, focus: cmdToggle.transform),
						Step("TUTORIAL_TABLETITEM", target: DynamicTargetFinder.DynamicTarget.LatestTabletItem)),
					// a period later, the calendar
					Chain("Calendar", c => { c.onlyAfterChainNames = new[] { "FirstCommandment" }; c.agesUntilPossible = CalendarProgressionSystem.agesPerPeriod; },
						Step("TUTORIAL_OPEN_CALENDAR", TutorialFlags.Flag.CalendarShown),
						Step("TUTORIAL_CALENDAR")),
				});
			Build.Set(g.map, "tutorialManager", g.tutorialManager);
		}

		static Tutorial.TutorialChain Chain(string name, System.Action<Tutorial.TutorialChain> set, params Tutorial.ChainItem[] items)
		{
			var chain = new Tutorial.TutorialChain { name = name, onlyAfterChainNames = new string[0], alsoCompleteChainNames = new string[0],
				items = items.ToList() };
			set(chain);
			return chain;
		}

		/// <summary>A text of a chain; with a flag it waits for the flag, else for Continue. Its target is highlighted.</summary>
		static Tutorial.ChainItem Step(string key, TutorialFlags.Flag? flag = null,
			DynamicTargetFinder.DynamicTarget target = DynamicTargetFinder.DynamicTarget.Unassigned, Transform focus = null)
		{
			var item = new Tutorial.ChainItem { key = key, dynamicTarget = target, focusTarget = focus, highlight = true,
				windowAlignment = Tutorial.TutorialWindow.Alignment.Right };
			if (flag.HasValue) item.completeTrigger.requirements.Add(new FlagRequirements.FlagRequirement { flag = flag.Value });
			return item;
		}

		/// <summary>A commandment on the tablet: the commandment's words, life meter, bless and condemn, and its associations when expanded.</summary>
		static GameObject TabletItemPrefab(GameScene g)
		{
			var greyedOut = new Material((Shader)null);
			var association = Build.Prefab("AssociationGraphic", go => AssociationGraphic(go, g.tooltip, greyedOut));
			return Build.Prefab("TabletItem", go =>
			{
				((RectTransform)go.AddComponent<RectTransform>()).sizeDelta = new Vector2(400f, 80f);
				var t = go.transform;
				var item = go.AddComponent<TabletItem>();
				Build.Ui("Background", t).AddComponent<Image>();
				var cmdGUI = CommandmentGUI(Build.Ui("Commandment", t));
				Build.Add<Tooltip>(cmdGUI.gameObject, "tooltip", g.tooltip, "positionRef", Tooltip.PositionRef.Center);
				var expandToggle = Build.Ui("Expand", t).AddComponent<Toggle>();
				expandToggle.onValueChanged.AddPersistentListener(item, "Expand");
				var expansionBackground = Build.Ui("ExpansionBackground", t);
				expansionBackground.AddComponent<Image>();
				var expansionMask = Build.Ui("ExpansionMask", t);
				var expandObject = Build.Ui("Associations", expansionMask.transform);
				var followingCities = Build.Button("FollowingCities", t);
				var lifeMeter = Build.Ui("LifeMeter", t);
				var bless = Build.Button("Bless", t, "Bless");
				var condemn = Build.Button("Condemn", t, "Condemn");
				bless.onClick.AddPersistentListener(item, "BlessCommandment");
				condemn.onClick.AddPersistentListener(item, "CondemnCommandment");
				var blessCondemn = Build.Ui("BlessCondemn", t);
				var blessParent = Build.Ui("Blessed", blessCondemn.transform);
				var condemnParent = Build.Ui("Condemned", blessCondemn.transform);
				Build.Add<TabletItem>(go, "expandedHeight", 140f, "expansionBackgroundRect", expansionBackground.transform, "expansionMaskRect", expansionMask.transform,
					"expansionToggle", expandToggle, "canvasGroup", go.AddComponent<CanvasGroup>(),
					"expandAreaCanvasGroup", expandObject.AddComponent<CanvasGroup>(), "expandObject", expandObject,
					"FollowingCityCountText", Build.Label("Count", followingCities.transform), "followingCitiesPopupButton", followingCities,
					"associationGraphicPrefab", association, "greyedOutMaterial", greyedOut,
					"lifeMeter", lifeMeter.AddComponent<Image>(), "lifeMeterRect", lifeMeter.transform,
					"lifeMeterWidthRange", new MinMaxFloat(100f, 300f), "commandmentGUI", cmdGUI,
					"unaffectedIcon", Build.Ui("Unaffected", t).AddComponent<Image>(),
					"blessButton", bless, "condemnButton", condemn,
					"blessCondemnTooltip", Build.Add<Tooltip>(blessCondemn, "tooltip", g.tooltip),
					"blessParent", blessParent, "condemnParent", condemnParent,
					"blessDurationMeter", blessParent.AddComponent<Image>(), "condemnDurationMeter", condemnParent.AddComponent<Image>(),
					"generalFocus", t, "energyBarFocus", lifeMeter.transform, "expandToggleFocus", expandToggle.transform,
					"blessFocus", bless.transform, "condemnFocus", condemn.transform);
			});
		}

		/// <summary>An association row of a tablet item: its words (the changed ones on another background), bless and condemn.</summary>
		static void AssociationGraphic(GameObject go, TooltipGraphic tooltip, Material greyedOut)
		{
			((RectTransform)go.AddComponent<RectTransform>()).sizeDelta = new Vector2(380f, 40f);
			var t = go.transform;
			var foundation = Build.Ui("Foundation", t);
			var f = foundation.transform;
			System.Func<string, Image> image = name => Build.Ui(name, f).AddComponent<Image>();
			var followingCities = Build.Button("FollowingCities", t);
			var bless = Build.Button("Bless", t, "Bless");
			var condemn = Build.Button("Condemn", t, "Condemn");
			var blessParent = Build.Ui("Blessed", t);
			var condemnParent = Build.Ui("Condemned", t);
			Build.Add<AssociationGraphic>(go, "foundationParent", foundation,
				"conditionBackgroundEmptyAssociated", image("ConditionEmptyAssociated"), "conditionBackgroundAssociated", image("ConditionBackgroundAssociated"),
				"conditionImageAssociated", image("ConditionAssociated"), "conditionBackgroundEmpty", image("ConditionEmpty"),
				"conditionBackground", image("ConditionBackground"), "conditionImage", image("Condition"),
				"actionImage", image("Action"),
				"targetBackgroundEmptyAssociated", image("TargetEmptyAssociated"), "targetBackgroundAssociated", image("TargetBackgroundAssociated"),
				"targetImageAssociated", image("TargetAssociated"), "targetBackgroundEmpty", image("TargetEmpty"),
				"targetBackground", image("TargetBackground"), "targetImage", image("Target"),
				"unaffectedImage", Build.Ui("Unaffected", t).AddComponent<Image>(),
				"removalAlphaCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f), "canvasGroup", go.AddComponent<CanvasGroup>(),
				"tooltip", Build.Add<Tooltip>(go, "tooltip", tooltip),
				"FollowingCitiesCountText", Build.Label("Count", followingCities.transform), "followingCitiesButton", followingCities,
				"greyedOutMaterial", greyedOut, "blessButton", bless, "condemnButton", condemn,
				"blessParent", blessParent, "condemnParent", condemnParent,
				"blessDurationMeter", blessParent.AddComponent<Image>(), "condemnDurationMeter", condemnParent.AddComponent<Image>(),
				"generalFocus", t, "blessFocus", bless.transform, "condemnFocus", condemn.transform);
		}

		static CommandmentGUI CommandmentGUI(GameObject go)
		{
			var conditionBackground = Build.Ui("ConditionBackground", go.transform).AddComponent<Image>();
			var targetBackground = Build.Ui("TargetBackground", go.transform).AddComponent<Image>();
			return Build.Add<CommandmentGUI>(go, "conditionBackground", conditionBackground,
				"condition", Build.Ui("Condition", conditionBackground.transform).AddComponent<Image>(),
				"action", Build.Ui("Action", go.transform).AddComponent<Image>(),
				"targetBackground", targetBackground, "target", Build.Ui("Target", targetBackground.transform).AddComponent<Image>());
		}

		/// <summary>The word tree window: a row of words per tier (the tiers not yet reached locked), the hover text with each word's progress.</summary>
		static void WordTree(GameScene g, Toggle toggle)
		{
			var tree = Inactive(Build.Ui("WordTree", g.canvas));
			OpenedBy(tree, toggle);
			int tierCount = Values.wordTree.wordsNeeded.Length;
			var tierParents = new Transform[tierCount];
			var tiers = new WordTreeUI.TierUI[tierCount];
			for (int i = 0; i < tierCount; i++)
			{
				var tier = Build.Ui("Tier " + (i + 1), tree.transform);
				var locked = Build.Ui("Tier " + (i + 1) + " Locked", tree.transform);
				tierParents[i] = tier.transform;
				tiers[i] = new WordTreeUI.TierUI { tier = tier, locked = locked, lockedText = Build.Label("Text", locked.transform) };
			}
			var item = Build.Prefab("WordTreeItem", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<WordTreeItemUI>(go, "backgroundImage", go.AddComponent<Image>(),
					"icon", Build.Ui("Icon", go.transform).AddComponent<Image>(),
					"lockImage", Build.Ui("Lock", go.transform).AddComponent<Image>());
			});
			var hover = Inactive(Build.Ui("HoverText", tree.transform));
			var requirements = new WordTreeHoverTextUI.RequirementTexts[2];
			for (int i = 0; i < requirements.Length; i++)
			{
				var parent = Inactive(Build.Ui("Requirement " + (i + 1), hover.transform));
				requirements[i] = new WordTreeHoverTextUI.RequirementTexts { parentObject = parent,
					description = Build.Label("Description", parent.transform), value = Build.Label("Value", parent.transform) };
			}
			var hoverText = Build.Add<WordTreeHoverTextUI>(hover, "xOffset", 0f, "yOffset", 60f,
				"header", Build.Label("Header", hover.transform), "requirementTexts", requirements);

			// the world overview (O) and the word tree close each other; the relations part fills its city list
			var overview = Inactive(Build.Ui("WorldOverview", g.canvas));
			g.worldOverview = Build.Add<WorldOverviewUI>(overview, "toggle", PanelToggle("WorldOverviewToggle", g.canvas, "World"),
				"cityInfoUIParent", Build.Ui("Cities", overview.transform).transform);

			g.wordTreeUI = Build.Add<WordTreeUI>(tree, "wordItems", new List<WordTreeItemUI>(), "itemUIPrefab", item,
				"tierParents", tierParents, "wordTreeHoverTextUI", hoverText, "tiers", tiers, "worldOverviewUI", g.worldOverview,
				"toggles", new[] { toggle },
				// by tier, in each tier the words to discover before the start words
				"wordSortOrder", TabletWords.OrderBy(w => System.Math.Max(WordTreeValues.GetWordTier(w), 0)).ThenBy(w => StartWords.Contains(w))
					.Select(w => new WordTreeUI.WordTreeWord { word = w }).ToList());
			Build.Set(g.worldOverview, "wordTreeUI", g.wordTreeUI);
		}

		/// <summary>A toggle that opens and closes a window (its onValueChanged sets the window active).</summary>
		static Toggle PanelToggle(string name, Transform parent, string label)
		{
			var go = Build.Ui(name, parent);
			go.AddComponent<Image>();
			var toggle = go.AddComponent<Toggle>();
			Build.Label("Text", go.transform, label);
			return toggle;
		}

		/// <summary>The toggle opens and closes the window; Escape closes it too.</summary>
		static void OpenedBy(GameObject window, Toggle toggle)
		{
			var escape = window.AddComponent<EscapeMenuItem>();
			toggle.onValueChanged.AddPersistentListener(window, "SetActive");
			toggle.onValueChanged.AddPersistentListener(escape, "SetState");
			escape.onEscape.AddPersistentListener(toggle, "set_isOn", false);
		}

		/// <summary>A slot of the commandment being built: a button showing the word, the subtitle and the unaffected mark.</summary>
		static WordSlot WordSlot(string name, Transform parent, WordSlot.Type type, Text subtitle, TooltipGraphic tooltip)
		{
			var go = Build.Ui(name, parent);
			var image = go.AddComponent<Image>();
			go.AddComponent<Button>();
			if (type == global::WordSlot.Type.Condition) Build.Add<Tooltip>(go, "tooltip", tooltip);
			return Build.Add<WordSlot>(go, "type", type, "image", image, "text", subtitle,
				"unaffectedImage", Build.Ui("Unaffected", go.transform).AddComponent<Image>());
		}

		/// <summary>A dropdown with the caption its chosen option is written to.</summary>
		static Dropdown Dropdown(string name, Transform parent)
		{
			var go = Build.Ui(name, parent);
			return Build.Add<Dropdown>(go, "captionText", Build.Label("Label", go.transform));
		}

		static Notifier Notifier(string name, Transform parent)
		{
			var go = Build.Ui(name, parent);
			var badge = Build.Ui("Badge", go.transform);
			return Build.Add<Notifier>(go, "badge", badge, "countText", Build.Label("Count", badge.transform));
		}
	}
}
