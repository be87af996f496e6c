// The Game scene, relations part: how cities judge each other and trade (DiplomacyRules, TradeRules, the War's
// battleground), faith and influence (GlobalFaith's meter, GodCurrency, the faith popup on G), the calendar (B) with its
// periods, seasons and challenges, the dispositions (N), the world overview (O), the city popup that opens when a city
// is clicked (FeedbackControls casts the mouse ray at the cities' colliders), the trade lines of the selected city, and
// the Escape key closing the panel opened last.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	internal sealed partial class GameScene
	{
		/// <summary>
		/// The RightWindows component. The faith popup, the dispositions tablet and the city popup
		/// are all built as its children, and each of those components is also handed this
		/// reference.
		/// </summary>
		public RightWindows rightWindows;
		/// <summary>
		/// Set only in GameRelations. It is then read back through g for the challenge system, the
		/// RightWindows and calendar back-references, and the B hotkey, so it must be assigned
		/// before those steps.
		/// </summary>
		public CalendarGUI calendarGUI;
		/// <summary>
		/// Filled in GameRelations and then handed to FeedbackControls and the G hotkey. Both steps
		/// come after the FaithPopup is built, so they never see it unset.
		/// </summary>
		public FaithPopup faithPopup;
		/// <summary>
		/// The DiplomacyRelationsDrawer that draws the coloured lines between cities. It is driven
		/// by the dispositions toggle, the dispositions Escape item, the N hotkey and
		/// FeedbackControls.
		/// </summary>
		public DiplomacyRelationsDrawer dispositions;
	}

	public static partial class Scenes
	{
		/// <summary>
		/// Builds the relations half of the Game scene step by step, and the order matters. Later
		/// steps use the results of earlier ones: the challenge system needs g.calendarGUI, and
		/// FeedbackControls needs g.dispositions, g.cityPopup and g.faithPopup. It also reads
		/// g.map, g.managers, g.bulletinBoard, g.seasonManager, g.worldOverview, g.tooltip,
		/// g.feedbackControls, g.targetFinder, g.camera and g.hotkeys, which must already be filled
		/// when it runs.
		/// </summary>
		static partial void GameRelations(GameScene g)
		{
			// The canvas is the parent of every screen element built here. It is also cast to
			// RectTransform for the notification popups, and that cast throws if the canvas
			// transform is not a RectTransform.
			var ui = g.canvas;

			// ---- DiplomacyRules and TradeRules: how cities judge each other and trade ----
			Build.Add<DiplomacyRules>(Build.Obj("DiplomacyRules", g.managers),
				// opinions run from -100 to 100
				"indifferenceMinValue", -20, "indifferenceMaxValue", 20, "loveMinValue", 60, "hateMaxValue", -60,
				// alliance inclination per age (0-100); from 80 they send diplomats
				"allianceChangeWhenLove", 5f, "allianceChangeWhenLike", 2f, "allianceChangeWhenDislike", -2f, "allianceChangeWhenHate", -5f,
				"successfulDiplomatAllianceInclinationIncrease", 10f, "minimunAllianceInclinationNeeded", 80f,
				// war inclination per age (0-100)
				"warInclinationIncreasePerAge", 5f, "warInclinationDecreasePerAge", 2f, "minWarInclinationNeeded", 80f,
				"minWarInclinationNeededHegemony", 50f, "createWarInclinationIncrease", 20f,
				// opinion changes per age, added up and applied each period, and the one-shots
				"sharingCommandmentViews", 1, "followsBlessedCommandment", 1f, "opinionForCreateAllianceCommandment", 10,
				"opinionForDestroyWarCommandment", 10f, "baseDislikeForDisagreeingOnCommandments", -1, "followsCondemnedAssociation", -1f,
				"opinionForBrokenAlliance", -30, "opinionForWarCommandment", -10, "opinionForAttackingAnAlly", -30,
				"warVictimOpinionModifier", -50, "priestConvertingOpinionChange", -5f,
				"hateDoctrine", -2f, "dislikeDoctrine", -1f, "likeDoctrine", 1f, "loveDoctrine", 2f,
				// per follower of another city inside the borders, each age
				"borderTransgressionOpinionEffect", new DiplomacyRules.BorderTransgressionValues { noDoctrine = -0.2f, flexible = -0.1f,
					hegemony = -0.5f, maintainers = -0.2f, preservers = -0.4f, profiteers = -0.1f, united = -0.1f });
			// The cross rates agree with the per-wealth amounts. standardTradeFood 5 over
			// standardTradeMetal 2 gives foodToMetal 2.5, and 5 over 1 gives foodToGems 5.
			// Likewise wealthToFood 0.2 is 1/5 and wealthToMetal 0.5 is 1/2. The four cost
			// multipliers straddle 1: love 0.75 < like 0.9 < 1 < dislike 1.25 < hate 1.5.
			Build.Add<TradeRules>(Build.Obj("TradeRules", g.managers), "numberOfTradesPerTradeDeal", 1,
				// what one wealth buys, and the exchange rates between the goods
				"standardTradeFood", 5, "standardTradeMetal", 2, "standardTradeGems", 1, "standardTradeGold", 1, "standardTradeObsidian", 1,
				"foodToMetal", 2.5f, "foodToGems", 5f, "foodToGold", 5f, "foodToObsidian", 5f, "metalToGems", 2f, "metalToGold", 2f,
				"metalToObsidian", 2f, "gemsToGold", 1f, "gemsToObsidian", 1f, "goldToObsidian", 1f,
				"wealthToFood", 0.2f, "wealthToMetal", 0.5f, "wealthToGems", 1f, "wealthToGold", 1f, "wealthToObsidian", 1f,
				"costMultiplierForDislike", 1.25f, "costMultiplierForHate", 1.5f, "costMultiplierForLike", 0.9f, "costMultiplierForLove", 0.75f,
				"foodShortageAtPercentOfMax", 0.25f, "metalShortageAtPercentOfMax", 0.25f, "safetyLevelToWantMetal", 0.5f,
				"bonusTradeDesireFromCommandment", 20f, "tradeDesireIncrease", 20, "maxSpendAmount", 10, "minimumSpendAmount", 2);

			// ---- War (on the Map object): the battleground between two cities on one island ----
			Build.Add<War>(g.map.gameObject, "battlegroundRectWidth", 8, "battlegroundRectHeight", 8, "battlegroundRadius", 4,
				"battlegroundDistanceFromCity", 8, "distanceBetweenWarriorsInLine", 2, "distanceBetweenAttackersAndDefenders", 4,
				"defendersDistanceFromBorder", 2);

			// ---- EscapeMenuControls: Escape closes the panel opened last ----
			var escapeControls = Build.Obj("EscapeMenuControls", g.managers).AddComponent<EscapeMenuControls>();

			// ---- RightWindows: opening one of the right-hand windows closes the calendar and the bulletin list ----
			g.rightWindows = Build.Add<RightWindows>(Build.Ui("RightWindows", ui), "bulletinBoard", g.bulletinBoard);

			// ---- GodCurrency: the god's influence, gained each period and spent on commandments ----
			g.godCurrency = Build.Add<GodCurrency>(Build.Obj("GodCurrency", g.managers), "map", g.map,
				"currentInfluenceText", Build.Label("Influence", ui), "bulletinBoard", g.bulletinBoard);
			// The map gets the GodCurrency only after it exists, because the GodCurrency itself
			// was built with the map.
			Build.Set(g.map, "godCurrency", g.godCurrency);
			// The notification object sits directly on the canvas; the popups it spawns are built
			// from the prefab below.
			var currencyNotification = Build.Ui("GodCurrencyNotification", ui);
			var currencyPopup = Build.Prefab("GodCurrencyNotificationPopup", go =>
			{
				// The RectTransform is added before anything else so the prefab is a UI element
				// before labels are parented to it.
				go.AddComponent<RectTransform>();
				// Each popup fades in over 0.25 s, stays for 2 s and fades out over 0.5 s.
				// Meanwhile it drifts upward, because floatSpeed has only a y component of 20.
				Build.Add<GodCurrencyNotificationPopup>(go, "canvasGroupControl", go.AddComponent<CanvasGroupController>(),
					"text", Build.Label("Text", go.transform), "displayTime", 2f, "fadeInTime", 0.25f, "fadeOutTime", 0.5f,
					"floatSpeed", new Vector3(0f, 20f, 0f));
			});
			// Popups are parented to the canvas itself and spawned from the popup prefab's
			// component. mouseOffset places them 30 units above the pointer's position.
			Build.Add<GodCurrencyNotification>(currencyNotification, "canvasGroupControl", currencyNotification.AddComponent<CanvasGroupController>(),
				"text", Build.Label("Text", currencyNotification.transform), "popupParent", (RectTransform)ui,
				"mouseNotifyPrefab", currencyPopup.GetComponent<GodCurrencyNotificationPopup>(), "mouseOffset", new Vector2(0f, 30f));

			// ---- GlobalFaith: the global faith meter (love, indifference, hate), its percentage and each city's faith ----
			var globalFaith = g.map.GetComponent<GlobalFaith>();
			// GlobalFaith must already be on the map object; GetComponent returns null otherwise,
			// and this assignment would throw. The map reference is given to it here.
			globalFaith.map = g.map;
			var faithMeter = Build.Ui("GlobalFaith", ui);
			// One line per city, 200 by 30 units: the city's symbol image, its name and its own
			// faith fill image.
			var cityFaithLine = Build.Prefab("GlobalFaithCity", go =>
			{
				((RectTransform)go.AddComponent<RectTransform>()).sizeDelta = new Vector2(200f, 30f);
				Build.Add<GlobalFaithCityGraphics>(go, "citySymbol", Build.Ui("Symbol", go.transform).AddComponent<Image>(),
					"cityName", Build.Label("Name", go.transform), "faithMeter", Build.Ui("Faith", go.transform).AddComponent<Image>());
			});
			// The hate, indifference and love indicators start inactive. City lines are laid out
			// under "Cities" with 4 units of spacing and margin.
			Build.Add<GlobalFaithDisplay>(faithMeter, "globalFaithMeter", Build.Ui("Meter", faithMeter.transform).AddComponent<Image>(),
				"globalFaith", globalFaith, "hateIndicator", Inactive(Build.Ui("Hate", faithMeter.transform)),
				"indifferenceIndicator", Inactive(Build.Ui("Indifference", faithMeter.transform)),
				"loveIndicator", Inactive(Build.Ui("Love", faithMeter.transform)),
				"cityGraphicsPrefab", cityFaithLine, "cityGraphicsParent", (RectTransform)Build.Ui("Cities", faithMeter.transform).transform,
				"spacing", 4f, "margin", 4f);
			// With an empty prefix and a "%" suffix, a value of 42 reads "42%". The label is
			// refreshed every 0.5 s, not every frame.
			Build.Add<GlobalFaithPercentText>(Build.Label("Percent", faithMeter.transform).gameObject, "globalFaith", globalFaith,
				"prefix", "", "suffix", "%", "updateInterval", 0.5f);

			// ---- CalendarProgressionSystem: periods and cycles; the calendar panel (B) with a visual for each period ----
			var calendarObject = Build.Ui("Calendar", ui);
			// The period and cycle texts are arrays holding one label each. The season manager is
			// shared with CalendarGUI below.
			g.calendar = Build.Add<CalendarProgressionSystem>(calendarObject,
				"calendarYearMeter", Build.Ui("YearMeter", calendarObject.transform).AddComponent<Image>(),
				"calendarYearMeterDiscoPanel", Build.Ui("YearMeterDisco", calendarObject.transform).AddComponent<Image>(),
				"periodTexts", new[] { Build.Label("Period", calendarObject.transform) },
				"cycleTexts", new[] { Build.Label("Cycle", calendarObject.transform) },
				"seasonManager", g.seasonManager, "periodKey", "TIME_PERIOD", "cycleKey", "TIME_CYCLE");
			// The map gets the calendar, which the challenge system and CalendarGUI also use.
			Build.Set(g.map, "calendarProgression", g.calendar);
			// The panel starts inactive, so the calendar opens closed. Its EscapeMenuItem is what
			// lets Escape close it.
			var calendarPanel = Inactive(Build.Ui("Panel", calendarObject.transform));
			var calendarEscape = calendarPanel.AddComponent<EscapeMenuItem>();
			// The city icon prefab is built once and shared by every period visual, which lists
			// the affected cities with it.
			var cityIcon = CityIconPrefab();
			var periodVisual = Build.Prefab("PeriodVisual", go =>
			{
				go.AddComponent<RectTransform>();
				// One symbol per period of a cycle. If periodsPerCycle were 4, they would be named
				// "Period 1" to "Period 4".
				var symbols = new GameObject[CalendarProgressionSystem.periodsPerCycle];
				// Every period symbol starts inactive, so none shows until the visual turns one
				// on.
				for (int i = 0; i < symbols.Length; i++) symbols[i] = Inactive(Build.Ui("Period " + (i + 1), go.transform));
				// the season's symbol
				System.Func<string, GameObject> season = name =>
				{
					// Each season's parent starts inactive and carries a label showing its own
					// name, such as "Rain".
					var parent = Inactive(Build.Ui(name, go.transform));
					Build.Label("Text", parent.transform, name);
					return parent;
				};
				// The background is white normally and yellow for the active period. The three
				// season parents are the ones the local helper built just above.
				Build.Add<CalendarPeriodVisual>(go, "titleText", Build.Label("Title", go.transform),
					"warningText", Build.Label("Warning", go.transform), "cityListParent", Build.Ui("Cities", go.transform).transform,
					"cityIconPrefab", cityIcon, "backgroundImage", go.AddComponent<Image>(),
					"standardBackgroundColor", Color.white, "activeBackgroundColor", Color.yellow, "periodSymbols", symbols,
					"rainParent", season("Rain"), "dryParent", season("Dry"), "normalParent", season("Temperate"));
			});
			// CalendarGUI sits on the same object as the calendar system. It animates the panel
			// through ClosingPanelAnimator and lays the period visuals out under "Periods" with a
			// scrollbar.
			g.calendarGUI = Build.Add<CalendarGUI>(calendarObject, "panelAnim", ClosingPanelAnimator(calendarPanel),
				"calendarPS", g.calendar, "escapeItem", calendarEscape, "seasonManager", g.seasonManager,
				"periodVisualParent", Build.Ui("Periods", calendarPanel.transform).transform, "periodVisualPrefab", periodVisual,
				"scrollbar", Build.Ui("Scrollbar", calendarPanel.transform).AddComponent<Scrollbar>());
			// The calendar system and CalendarGUI refer to each other, so this back-reference can
			// only be set after both exist.
			Build.Set(g.calendar, "calendarGUI", g.calendarGUI);
			// Here RightWindows gets the calendar it closes when another right-hand window opens.
			Build.Set(g.rightWindows, "calendarGUI", g.calendarGUI);
			// Escape on the open calendar calls ClosePanel. It is a persistent listener, so it is
			// stored on the event rather than held by a delegate.
			calendarEscape.onEscape.AddPersistentListener(g.calendarGUI, "ClosePanel");
			// The on-screen "Calendar" button and the B hotkey both call TogglePanel, so they stay
			// in step.
			Build.Button("Open", calendarObject.transform, "Calendar").onClick.AddPersistentListener(g.calendarGUI, "TogglePanel");
			// The panel's "x" button closes it through the same ClosePanel method that Escape
			// uses.
			Build.Button("Close", calendarPanel.transform, "x").onClick.AddPersistentListener(g.calendarGUI, "ClosePanel");

			// ---- ChallengeSystem: the starvation and old-age challenges of each period ----
			g.challengeSystem = Build.Add<ChallengeSystem>(Build.Obj("ChallengeSystem", g.managers),
				"CalendarPS", g.calendar, "challengeValues", Build.Asset<ChallengeValues>("Values/ChallengeValues"),
				"calendarGUI", g.calendarGUI, "timeBeforeFirstChallengeCheck", 20f, "completedChallengeCheckCooldown", 20f);
			// The map gets the challenge system after it has been built from the calendar and
			// CalendarGUI.
			Build.Set(g.map, "challengeSystem", g.challengeSystem);
			// CalendarGUI reaches the challenge system through a public field set directly, not
			// through Build.Set.
			g.calendarGUI.cSystem = g.challengeSystem;

			// ---- FaithPopup (G): the faithful, undecided and faithless cities, their influence and the next reward ----
			var faithToggle = RelationsToggle("FaithToggle", ui, "Faith");
			// The faith popup is a RightWindows child and starts hidden.
			var faithObject = Inactive(Build.Ui("FaithPopup", g.rightWindows.transform));
			// The toggle's new bool is passed straight to SetActive: checking it shows the popup
			// and unchecking it hides it.
			faithToggle.onValueChanged.AddPersistentListener(faithObject, "SetActive");
			// One row per city: its name and a TargetCityButton that selects the city.
			var followerCount = Build.Prefab("CityFollowerCount", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<CityFollowerCountUI>(go, "cityName", Build.Label("Name", go.transform),
					"cityButton", TargetCityButton("City", go.transform));
			});
			// Makes a named group under the popup. Each of the four groups below gets its own
			// labels and city list.
			System.Func<string, Transform> faithGroup = name => Build.Ui(name, faithObject.transform).transform;
			// The faithful, undecided and faithless groups each get a count label and a "Cities"
			// parent for their rows.
			var faithful = faithGroup("Faithful");
			var undecided = faithGroup("Undecided");
			var faithless = faithGroup("Faithless");
			// The influence group holds only labels: the faithful and faithless counts and the
			// next cycle's reward.
			var influence = faithGroup("Influence");
			// FaithPopup is also handed its toggle and RightWindows along with its labels and row
			// parents.
			g.faithPopup = Build.Add<FaithPopup>(faithObject, "map", g.map, "rightWindows", g.rightWindows, "toggle", faithToggle,
				"faithfulFollowersCount", Build.Label("Count", faithful), "faithlessFollowersCount", Build.Label("Count", faithless),
				"undecidedFollowersCount", Build.Label("Count", undecided), "cityFollowerCountPrefab", followerCount.GetComponent<CityFollowerCountUI>(),
				"faithfulCityFollowerCountsParent", (RectTransform)Build.Ui("Cities", faithful).transform,
				"faithlessCityFollowerCountsParent", (RectTransform)Build.Ui("Cities", faithless).transform,
				"undecidedCityFollowerCountsParent", (RectTransform)Build.Ui("Cities", undecided).transform,
				"influenceFaithfulCount", Build.Label("Faithful", influence), "influenceFaithlessCount", Build.Label("Faithless", influence),
				"nextCycleRewardCount", Build.Label("NextCycleReward", influence));

			// ---- Dispositions (N): a line between the cities coloured by opinion, and the tablet of what each city feels ----
			var dispositionsToggle = RelationsToggle("DispositionsToggle", ui, "Dispositions");
			// The dispositions tablet is a RightWindows child and starts hidden, like the faith
			// popup.
			var dispositionsObject = Inactive(Build.Ui("Dispositions", g.rightWindows.transform));
			// Its EscapeMenuItem is wired below to hide the tablet's diplomacy view.
			var dispositionsEscape = dispositionsObject.AddComponent<EscapeMenuItem>();
			// One entry per pair of cities: a button for our city and one for theirs, using each
			// button's own symbol image, plus a relation image and a feeling label.
			var opinionButton = Build.Prefab("CityOpinion", go =>
			{
				go.AddComponent<RectTransform>();
				var ours = TargetCityButton("OurCity", go.transform);
				var theirs = TargetCityButton("TheirCity", go.transform);
				// Five opinion colours run from red (hate) through orange, grey and green to cyan
				// (love). The drawer below uses the same five colours.
				Build.Add<CityOpinionButton>(go, "ourCitySprite", ours.citySymbol, "ourTargetCityButton", ours,
					"theirCitySprite", theirs.citySymbol, "theirTargetCityButton", theirs,
					"relationSprite", Build.Ui("Relation", go.transform).AddComponent<Image>(), "feelingText", Build.Label("Feeling", go.transform),
					"warSprite", Build.Sprite("War"), "allianceSprite", Build.Sprite("Alliance"), "likeFaceSprite", Build.Sprite("LikeFace"),
					"dislikeFaceSprite", Build.Sprite("DislikeFace"), "indifferentFaceSprite", Build.Sprite("IndifferentFace"),
					"hateColor", Color.red, "dislikeColor", new Color(1f, 0.5f, 0f, 1f), "indifferentColor", Color.gray,
					"likeColor", Color.green, "loveColor", Color.cyan);
			});
			// Each city group nests the opinion-button prefab, one button for each other city
			// under "Opinions".
			var cityGroup = Build.Prefab("CityGroup", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<DiplomacyCityGroupUI>(go, "cityNameText", Build.Label("Name", go.transform),
					"citySymbolImage", Build.Ui("Symbol", go.transform).AddComponent<Image>(), "cityOpinionButtonPrefab", opinionButton,
					"cityOpinionButtonParent", Build.Ui("Opinions", go.transform).transform);
			});
			// The controller lays city groups out on the tablet surface and shares RightWindows
			// and the tablet's Escape item.
			var dispositionsUI = Build.Add<DiplomacyUIController>(dispositionsObject, "cityGroupPrefab", cityGroup,
				"tabletSurface", Build.Ui("Cities", dispositionsObject.transform).transform, "rightWindows", g.rightWindows,
				"escapeMenu", dispositionsEscape);
			// The line prefab is a LineRenderer plus an icon, an end object carrying an arrow
			// sprite, and a background object.
			var dispositionLine = Build.Prefab("DiplomacyRelationsLine", go =>
			{
				go.AddComponent<LineRenderer>();
				var icon = Build.Obj("Icon", go.transform);
				icon.AddComponent<SpriteRenderer>();
				var end = Build.Obj("End", go.transform);
				Build.Obj("Arrow", end.transform).AddComponent<SpriteRenderer>();
				// The icon floats 2 units above the line.
				Build.Add<DiplomacyRelationsLine>(go, "thisLinesIcon", icon, "heightAboveLine", 2f, "thisLineEndIcon", end,
					"backgroundIcon", Build.Obj("Background", go.transform));
			});
			g.dispositions = Build.Add<DiplomacyRelationsDrawer>(Build.Obj("DiplomacyRelationsDrawer", g.managers),
				"toggle", dispositionsToggle, "diplomacyUIController", dispositionsUI, "diplomacyLinePrefab", dispositionLine,
				"heightAboveGround", 3f, "unknownColor", Color.black, "indifferentColor", Color.gray, "likeColor", Color.green,
				"loveColor", Color.cyan, "dislikeColor", new Color(1f, 0.5f, 0f, 1f), "hateColor", Color.red, "allianceColor", Color.blue,
				"warColor", Color.magenta, "unknownSprite", Build.Sprite("Unknown"), "indifferentSprite", Build.Sprite("Indifferent"),
				"likeSprite", Build.Sprite("Like"), "dislikeSprite", Build.Sprite("Dislike"), "warSprite", Build.Sprite("War"),
				"allianceSprite", Build.Sprite("Alliance"));
			// The toggle's bool is forwarded, so unchecking it calls ShowDiplomacy(false).
			dispositionsToggle.onValueChanged.AddPersistentListener(g.dispositions, "ShowDiplomacy");
			// Escape always passes the fixed argument false, so it can only hide the diplomacy
			// view, never show it.
			dispositionsEscape.onEscape.AddPersistentListener(g.dispositions, "ShowDiplomacy", false);

			// ---- World overview (O): a card for each city (built by the commandments part, which shares it with the word tree) ----
			var needUIData = ScriptableObject.CreateInstance<NeedUIData>();
			// The six needs each get a sprite named after the enum value, so Need.Safety uses
			// "Safety", and all of them are white.
			needUIData.needs = new[] { Need.Sustenance, Need.Offspring, Need.Fellowship, Need.Abundance, Need.Esteem, Need.Safety }
				.Select(n => new NeedUIData.NeedUI { need = n, sprite = Build.Sprite(n.ToString()), color = Color.white }).ToArray();
			// The need icon's Tooltip is given the scene's shared tooltip; LocalizedTooltip is
			// added alongside it.
			var needUI = Build.Prefab("NeedUI", go =>
			{
				go.AddComponent<RectTransform>();
				go.AddComponent<Image>();
				Build.Add<Tooltip>(go, "tooltip", g.tooltip);
				go.AddComponent<LocalizedTooltip>();
			});
			// The city card carries a TargetCityButton and need bars, plus three need lists built
			// from the NeedUI prefab: cravings, likes and dislikes.
			var cityInfo = Build.Prefab("CityInfo", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<CityInfoUI>(go, "background", go.AddComponent<Image>(), "cityButton", TargetCityButton("City", go.transform),
					"cityName", Build.Label("Name", go.transform), "doctrineIcon", Build.Ui("Doctrine", go.transform).AddComponent<Image>(),
					"faithIcon", Build.Ui("FaithIcon", go.transform).AddComponent<Image>(), "faithName", Build.Label("Faith", go.transform),
					"followerCount", Build.Label("Followers", go.transform), "warfareLevel", Build.Label("Warfare", go.transform),
					"needBar", NeedBar("Needs", go.transform), "needUIData", needUIData, "needUIPrefab", needUI,
					"needCravingsUIParent", Build.Ui("Cravings", go.transform).transform,
					"needLikesUIParent", Build.Ui("Likes", go.transform).transform,
					"needDislikesUIParent", Build.Ui("Dislikes", go.transform).transform,
					"faithfulSprite", Build.Sprite("Faithful"), "faithlessSprite", Build.Sprite("Faithless"),
					"undecidedSprite", Build.Sprite("Undecided"), "tutorialFocus", Build.Ui("TutorialFocus", go.transform));
			});
			// The world overview is built elsewhere on g; these steps only fill in its prefabs,
			// backgrounds and Escape controls.
			Build.Set(g.worldOverview, "cityInfoUIPrefab", cityInfo.GetComponent<CityInfoUI>());
			Build.Set(g.worldOverview, "emptyCityInfoUIPrefab", Build.Prefab("EmptyCityInfo", go => go.AddComponent<RectTransform>()));
			Build.Set(g.worldOverview, "darkBackground", Build.Sprite("Dark"));
			Build.Set(g.worldOverview, "lightBackground", Build.Sprite("Light"));
			// These are the same EscapeMenuControls created at the start of this method.
			Build.Set(g.worldOverview, "escapeMenuControls", escapeControls);
			// The overview's existing toggle is reused rather than creating a new one like the
			// faith and dispositions toggles.
			var overviewToggle = g.worldOverview.toggle;
			Build.Add<WorldOverviewUIToggle>(overviewToggle.gameObject, "worldOverviewUI", g.worldOverview);
			// The toggle's bool drives the overview object's SetActive directly.
			overviewToggle.onValueChanged.AddPersistentListener(g.worldOverview.gameObject, "SetActive");

			// ---- CityPopup: the selected city's window (its name, symbol, and the needs and war pages), closed ----
			var cityPopupObject = Inactive(Build.Ui("CityPopup", g.rightWindows.transform));
			// The city's name field is an InputField whose text component is the "Text" label
			// under it.
			var nameField = Build.Ui("Name", cityPopupObject.transform);
			nameField.AddComponent<InputField>().textComponent = Build.Label("Text", nameField.transform);
			// Both pages start inactive. CityPopup.OpenPage switches between them.
			var needsPage = Inactive(Build.Ui("NeedsPage", cityPopupObject.transform));
			// The same six needs in the same order as the NeedUIData list. The sprite and colour
			// arrays below follow this order by index, so index 0 is Sustenance.
			var needNames = new[] { Need.Sustenance, Need.Offspring, Need.Fellowship, Need.Abundance, Need.Esteem, Need.Safety };
			var needsObject = Build.Ui("Needs", needsPage.transform);
			// One row per need, each with its name label and a need bar.
			var needsDisplay = Build.Add<CityNeedsDisplay>(needsObject, "needDisplays", needNames.Select(n =>
			{
				var row = Build.Ui(n.ToString(), needsObject.transform);
				return new CityNeedsDisplay.NeedDisplay { need = n, nameText = Build.Label("Name", row.transform), bar = NeedBar("Bar", row.transform) };
			}).ToArray());
			// Three craving slots, named "Craving 1" to "Craving 3".
			var cravings = new CityPopupPageNeeds.CravingDisplay[3];
			for (int i = 0; i < cravings.Length; i++)
			{
				var craving = Build.Ui("Craving " + (i + 1), needsPage.transform);
				// Each slot's Tooltip gets the shared scene tooltip before the image and
				// LocalizedTooltip are added.
				Build.Add<Tooltip>(craving, "tooltip", g.tooltip);
				cravings[i] = new CityPopupPageNeeds.CravingDisplay { image = craving.AddComponent<Image>(), tooltip = craving.AddComponent<LocalizedTooltip>() };
			}
			// needSprites and needColors are parallel to needNames. Reordering needNames changes
			// which sprite a need gets.
			var needsPageComponent = Build.Add<CityPopupPageNeeds>(needsPage, "needsDisplay", needsDisplay, "cravingUpdateInterval", 1f,
				"cravingDisplays", cravings, "needSprites", needNames.Select(n => Build.Sprite(n.ToString())).ToArray(),
				"needColors", needNames.Select(n => Color.white).ToArray());
			// The war page shows the warrior count and cooldown meter, defense and offense
			// strength, and the food, metal and expertise amounts.
			var warPage = Inactive(Build.Ui("WarPage", cityPopupObject.transform));
			var warPageComponent = Build.Add<CityPopupPageWar>(warPage, "warriorCountText", Build.Label("Warriors", warPage.transform),
				"warriorCooldownMeter", Build.Ui("Cooldown", warPage.transform).AddComponent<Image>(),
				"defenseStrengthText", Build.Label("Defense", warPage.transform), "offenseStrengthText", Build.Label("Offense", warPage.transform),
				"foodResourceText", Build.Label("Food", warPage.transform), "metalResourceText", Build.Label("Metal", warPage.transform),
				"expertiseResourceText", Build.Label("Expertise", warPage.transform));
			// The pages array order is needs, then war. The name field is wrapped in a
			// FilteredInputField with its own message label.
			g.cityPopup = Build.Add<CityPopup>(cityPopupObject,
				"nameField", Build.Add<FilteredInputField>(nameField, "messageText", Build.Label("Message", nameField.transform)),
				"citySymbolImage", Build.Ui("Symbol", cityPopupObject.transform).AddComponent<Image>(),
				"pages", new CityPopupPage[] { needsPageComponent, warPageComponent }, "rightWindows", g.rightWindows);
			// The lambdas below capture this local rather than reading g.cityPopup at click time.
			var popup = g.cityPopup;
			// These two are runtime delegates, not persistent listeners, because each passes an
			// enum page type.
			Build.Button("NeedsTab", cityPopupObject.transform, "Needs").onClick.AddListener(() => popup.OpenPage(CityPopupPage.CityPopupPageType.Needs));
			Build.Button("WarTab", cityPopupObject.transform, "War").onClick.AddListener(() => popup.OpenPage(CityPopupPage.CityPopupPageType.War));
			// The close button clears the city selection through FeedbackControls instead of
			// calling the popup directly.
			Build.Button("Close", cityPopupObject.transform, "x").onClick.AddPersistentListener(g.feedbackControls, "ClearCitySelections");
			// The target finder also gets the city popup.
			Build.Set(g.targetFinder, "cityPopup", g.cityPopup);

			// ---- FeedbackControls: a click on a city's throne selects it (the mouse ray hits the city's colliders) ----
			int cityLayer = LayerMask.NameToLayer("City");
			// Both layer numbers are turned into single-bit masks for FeedbackControls below.
			int mainBuildingLayer = LayerMask.NameToLayer("MainBuilding");
			// The changes to the city prefab are made inside this scope, which is disposed at the
			// end of the block.
			using (Engine.BuildingPrefabs())
			{
				var city = g.map.cityPrefab;
				// The whole city gets a flat 24 by 4 by 24 box on the City layer.
				city.layer = cityLayer;
				city.AddComponent<BoxCollider>().size = new Vector3(24f, 4f, 24f);
				var throne = city.transform.Find("Throne").gameObject;
				// The throne gets its own 8-unit cube on the MainBuilding layer, so a ray can tell
				// a throne hit from a city hit. Find returns null when there is no direct "Throne"
				// child, and this line would then throw.
				throne.layer = mainBuildingLayer;
				throne.AddComponent<BoxCollider>().size = new Vector3(8f, 8f, 8f);
			}
			// DragCamera goes on the scene camera; dragThreshold is 1.
			Build.Add<DragCamera>(g.camera.gameObject, "dragThreshold", 1f);
			// The prefab draws one arc for each direction of trade.
			var relationsLine = Build.Prefab("RelationsLine", go => RelationsLinePrefab(go));
			// The trade sprite prefab is the line prefab's own "Food" child, the one named exactly
			// "Food" among its direct children.
			Build.Add<DrawTradeRelationsLine>(g.feedbackControls.drawRelationsLine.gameObject, "relationsLinePrefab", relationsLine,
				"tradeSpritePrefab", relationsLine.transform.Find("Food").gameObject, "myColor", Color.white);
			// Each mask has only its layer's bit set. For example, layer 8 gives 1 << 8 = 256.
			Build.Add<FeedbackControls>(g.feedbackControls.gameObject, "cityLayer", (LayerMask)(1 << cityLayer),
				"mainBuildingLayer", (LayerMask)(1 << mainBuildingLayer), "hutLayer", (LayerMask)(1 << LayerMask.NameToLayer("Hut")),
				"followerLayer", (LayerMask)(1 << LayerMask.NameToLayer("Follower")), "selectionLayer", (LayerMask)(1 << LayerMask.NameToLayer("Selection")),
				"diplomacyRelationsDrawer", g.dispositions, "cityPopup", g.cityPopup, "faithPopup", g.faithPopup);

			// ---- Hotkeys: B the calendar, G the faith popup, N the dispositions, O the world overview ----
			var hotkeys = new List<Hotkeys.Hotkey>
			{
				new Hotkeys.Hotkey { key = KeyAction.Calender },
				new Hotkeys.Hotkey { key = KeyAction.GlobalFaith },
				new Hotkeys.Hotkey { key = KeyAction.Dispositions },
				new Hotkeys.Hotkey { key = KeyAction.WorldOverview },
			};
			// The indices follow the list order above: 0 calendar, 1 faith, 2 dispositions, 3
			// world overview. Reordering the list changes which key opens what.
			hotkeys[0].action.AddPersistentListener(g.calendarGUI, "TogglePanel");
			hotkeys[1].action.AddPersistentListener(g.faithPopup, "ToggleShow");
			hotkeys[2].action.AddPersistentListener(g.dispositions, "ToggleShow");
			hotkeys[3].action.AddPersistentListener(g.worldOverview, "ToggleShow");
			// The four hotkeys are appended to the scene's list, keeping any entries already
			// there.
			g.hotkeys.AddRange(hotkeys);
		}

		/// <summary>The animator of a panel that closes through its "Closing" bool: its closing clip ends by deactivating the
		/// panel (the stand-in's clip is instant); opening activates it again, where the animator starts over open. UI
		/// animators play on unscaled time, so panels close while the game is paused.</summary>
		static Animator ClosingPanelAnimator(GameObject panel)
		{
			// The controller is named after the panel; the calendar's "Panel" yields "PanelPanel".
			var controller = new RuntimeAnimatorController { name = panel.name + "Panel" };
			controller.AddState("Open");
			controller.AddState("Closed");
			// Setting the "Closing" bool moves the animator from Open to Closed.
			controller.AddTransition("Open", "Closed", "Closing");
			// At time 0 in Closed the panel is deactivated.
			controller.AddActiveKey("Closed", 0f, false);
			var animator = panel.AddComponent<Animator>();
			animator.runtimeAnimatorController = controller;
			animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			return animator;
		}

		/// <summary>A toggle on the screen that opens a window.</summary>
		static Toggle RelationsToggle(string name, Transform parent, string label)
		{
			// The toggle is added last, on the same object as its Image and its label showing the
			// given text.
			var go = Build.Ui(name, parent);
			go.AddComponent<Image>();
			Build.Label("Text", go.transform, label);
			return go.AddComponent<Toggle>();
		}

		/// <summary>A city's symbol as a button that selects the city and moves the camera to it.</summary>
		static TargetCityButton TargetCityButton(string name, Transform parent)
		{
			var go = Build.Ui(name, parent);
			var symbol = go.AddComponent<Image>();
			// The Button gets no listener here; the TargetCityButton gets the Image added just
			// above as its symbol.
			go.AddComponent<Button>();
			return Build.Add<TargetCityButton>(go, "citySymbol", symbol);
		}

		/// <summary>A city's symbol with its name on the tooltip (the calendar's starving cities).</summary>
		static GameObject CityIconPrefab()
		{
			return Build.Prefab("CityIcon", go =>
			{
				go.AddComponent<RectTransform>();
				// This Tooltip is added with no field set, unlike the need and craving tooltips,
				// which are given the scene tooltip.
				go.AddComponent<Tooltip>();
				Build.Add<CityIcon>(go, "citySymbol", go.AddComponent<Image>());
			});
		}

		/// <summary>A need meter: the red fill and the white line.</summary>
		static NeedBar NeedBar(string name, Transform parent)
		{
			// The red fill image and the white line's RectTransform are both children of the bar.
			var go = Build.Ui(name, parent);
			return Build.Add<NeedBar>(go, "redMeter", Build.Ui("Red", go.transform).AddComponent<Image>(),
				"whiteLine", (RectTransform)Build.Ui("White", go.transform).transform);
		}

		/// <summary>The trade line between two cities: an arc each way with the icons of the goods carried.</summary>
		static void RelationsLinePrefab(GameObject go)
		{
			// Each call makes a new inactive object with a SpriteRenderer and a TradeSprite that
			// holds all six goods sprites.
			System.Func<string, GameObject> sprite = name =>
			{
				var s = Inactive(Build.Obj(name, go.transform));
				s.AddComponent<SpriteRenderer>();
				Build.Add<TradeSprite>(s, "foodSprite", Build.Sprite("Food"), "metalSprite", Build.Sprite("Metal"),
					"gemSprite", Build.Sprite("Gems"), "goldSprite", Build.Sprite("Gold"), "obsidianSprite", Build.Sprite("Obsidian"),
					"wealthSprite", Build.Sprite("Wealth"));
				return s;
			};
			// Two separate LineRenderers, one for goods sent and one for goods received.
			var outgoing = Build.Obj("Outgoing", go.transform).AddComponent<LineRenderer>();
			var incoming = Build.Obj("Incoming", go.transform).AddComponent<LineRenderer>();
			// The sprite helper runs fourteen times here: the two trade sprites, six incoming
			// goods and six outgoing ones. The "Food" child it creates is the one
			// DrawTradeRelationsLine uses as its sprite prefab.
			Build.Add<RelationsLine>(go, "xOffset", 1f, "outgoingLine", outgoing, "inComingLine", incoming,
				"outGoingTradeSprite", sprite("OutgoingSprite").GetComponent<TradeSprite>(),
				"inComingTradeSprite", sprite("IncomingSprite").GetComponent<TradeSprite>(),
				"foodSpriteGO", sprite("Food"), "metalSpriteGO", sprite("Metal"), "gemsSpriteGO", sprite("Gems"),
				"goldSpriteGO", sprite("Gold"), "obsidianSpriteGO", sprite("Obsidian"), "wealthSpriteGO", sprite("Wealth"),
				"outfoodSpriteGO", sprite("OutFood"), "outmetalSpriteGO", sprite("OutMetal"), "outgemsSpriteGO", sprite("OutGems"),
				"outgoldSpriteGO", sprite("OutGold"), "outobsidianSpriteGO", sprite("OutObsidian"), "outwealthSpriteGO", sprite("OutWealth"));
		}
	}
}
