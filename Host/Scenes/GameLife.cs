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
		/// <summary>
		/// Parent transform for every manager object that GameLife and LifePrefabs create, so it
		/// has to be assigned before any Build.Obj call passes g.managers as the parent.
		/// </summary>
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
		/// <summary>
		/// Builds the managers and their UI in order, then hands over to LifePrefabs. The order
		/// matters because later blocks read fields set by earlier ones: FeedbackControls is passed
		/// into the CityCreator, and g.cityCreator must exist before LifePrefabs gives it the city
		/// prefab.
		/// </summary>
		static partial void GameLife(GameScene g)
		{
			// Created first because the stats object, the feedback controls, the trade lines, the
			// city creator and the RemnantManager all use it as their parent.
			g.managers = Build.Obj("Managers").transform;
			var ui = g.canvas;

			// ---- GlobalGameStatsManager: game-wide switches ----
			Build.Add<GlobalGameStatsManager>(Build.Obj("GlobalGameStats", g.managers), "drawCityBorders", false,
				"migrationCooldownTime", 60f);

			// ---- BulletinBoard: the news of the world, the newest shown for a while ----
			var board = Build.Ui("BulletinBoard", ui);
			// The board has two children: the slot for the newest message and the list panel,
			// which holds a "Messages" container and a count label.
			var newMessage = Build.Ui("NewMessage", board.transform);
			var list = Build.Ui("MessageList", board.transform);
			// The same prefab is passed as both messageUIPrefab and newMessageUIPrefab, so list
			// entries and a newly posted message are built from one layout.
			var messagePrefab = Build.Prefab("BulletinMessage", go => BulletinMessageUI(go));
			// The message shown in the newMessage slot is not an instance of the prefab.
			// BulletinMessageUI builds it directly under that slot, with the same parts the prefab
			// has.
			g.bulletinBoard = Build.Add<BulletinBoard>(board, "newMessageTime", 5f, "messageUIPrefab", messagePrefab,
				"newMessageUIPrefab", messagePrefab, "messageCountText", Build.Label("MessageCount", board.transform),
				"newMessageParent", (RectTransform)newMessage.transform,
				"newMessageCanvasControl", newMessage.AddComponent<CanvasGroupController>(),
				"messageListParent", Build.Ui("Messages", list.transform).transform, "listPanelAnimator", ClosingPanelAnimator(list),
				"escapeMenu", list.AddComponent<EscapeMenuItem>(), "newMessageUI", BulletinMessageUI(Build.Ui("Message", newMessage.transform)),
				"followerSprite", Build.Sprite("Follower"), "associationSprite", Build.Sprite("Association"),
				"cmdLikeSprite", Build.Sprite("Like"), "cmdDislikeSprite", Build.Sprite("Dislike"), "cmdNeutralSprite", Build.Sprite("Neutral"),
				"rainSeasonSprite", Build.Sprite("Rain"), "drySeasonSprite", Build.Sprite("Dry"), "temperateSeasonSprite", Build.Sprite("Temperate"),
				"influenceSprite", Build.Sprite("Influence"));
			// Also stored on g.context, so code that works through the context reaches the same
			// board instance as the scene field.
			g.context.bulletinBoard = g.bulletinBoard;
			// The list's EscapeMenuItem was added in the Build.Add call above, so GetComponent
			// finds that instance. Its onEscape event gets a persistent call to ShowMessageList on
			// the board with the argument false.
			Build.Get<UnityEngine.Events.UnityEvent>(list.GetComponent<EscapeMenuItem>(), "onEscape").AddPersistentListener(g.bulletinBoard, "ShowMessageList", false);

			// ---- FeedbackControls: selection of cities, huts and followers ----
			var nameplates = Build.Ui("CityNameplates", ui);
			// Each nameplate gets a RectTransform before its CityNameplate, so it is laid out as a
			// UI object. It also has a name label, a symbol Image and an offset of 8 on the y
			// axis.
			var nameplate = Build.Prefab("CityNameplate", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<CityNameplate>(go, "nameText", Build.Label("Name", go.transform),
					"citySymbol", Build.Ui("Symbol", go.transform).AddComponent<Image>(), "offset", new Vector3(0f, 8f, 0f));
			});
			// A single FeedbackLayer, created at runtime rather than loaded, is shared by hut and
			// death-hut feedback with a maxDistance of 300. Balloons get their own layer of 150 in
			// LifePrefabs.
			var feedbackLayer = ScriptableObject.CreateInstance<FeedbackLayer>();
			feedbackLayer.maxDistance = 300f;
			var tooltipObject = Build.Ui("Tooltip", ui);
			// The tooltip is built here, ahead of the death-hut feedback, because that component
			// receives it as defaultTooltip.
			g.tooltip = Build.Add<TooltipGraphic>(tooltipObject, "label", Build.Label("Label", tooltipObject.transform));
			// One progress-icon prefab serves as both barPrefab and iconsPrefab of the follower
			// feedback.
			var progressIcon = Build.Prefab("ProgressDisplay", go =>
			{
				go.AddComponent<RectTransform>();
				Build.Add<ProgressDisplayIcon>(go, "image", go.AddComponent<Image>());
			});
			// Follower feedback with its mood, age, hunger, fertility and resource sprites.
			// numPreloadUIs is 4 and baseScale is 50.
			var hutFeedback = Build.Add<FollowerFeedback>(Build.Ui("FollowerFeedback", ui), "camera", g.camera, "map", g.map,
				"feedbackLayer", feedbackLayer, "baseScale", 50f, "numPreloadUIs", 4, "barPrefab", progressIcon, "iconsPrefab", progressIcon,
				"moodUnhappyIcon", Build.Sprite("Unhappy"), "moodNeutralIcon", Build.Sprite("Neutral"), "moodHappyIcon", Build.Sprite("Happy"),
				"ageIcon", Build.Sprite("Age"), "hungerHungryIcon", Build.Sprite("Hungry"), "hungerFullIcon", Build.Sprite("Full"),
				"hungerOverfedIcon", Build.Sprite("Overfed"), "fertilityIcon", Build.Sprite("Fertility"), "metalIcon", Build.Sprite("Metal"),
				"gemsIcon", Build.Sprite("Gems"), "goldIcon", Build.Sprite("Gold"), "obsidianIcon", Build.Sprite("Obsidian"));
			// Death-hut feedback uses the same camera, map and feedback layer as the hut feedback
			// above.
			var deathHutFeedback = Build.Add<DeathHutFeedback>(Build.Ui("DeathHutFeedback", ui), "camera", g.camera, "map", g.map,
				"feedbackLayer", feedbackLayer, "backgroundSprite", Build.Sprite("DeathHutBackground"),
				"causeOfDeathSprite", Build.Sprite("CauseOfDeath"), "defaultTooltip", g.tooltip);
			// FeedbackControls takes both feedback components, a trade-relations line drawer on
			// its own object under the managers, and the nameplate parent and prefab.
			g.feedbackControls = Build.Add<FeedbackControls>(Build.Obj("FeedbackControls", g.managers), "camera", g.camera, "map", g.map,
				"huts", hutFeedback, "deathHuts", deathHutFeedback,
				"drawRelationsLine", Build.Obj("TradeRelationsLines", g.managers).AddComponent<DrawTradeRelationsLine>(), // line prefabs: relations area
				"cityNameplateParent", nameplates.transform, "cityNameplatePrefab", nameplate);
			// Sets the controls back on the map, so the map and the controls each hold a reference
			// to the other.
			Build.Set(g.map, "feedbackControls", g.feedbackControls);

			// ---- CityCreator (tag CityCreator): the city prefab, symbols and name keys ----
			g.cityCreator = Build.Add<CityCreator>(Build.Obj("CityCreator", g.managers, CityCreator.TAG),
				"feedbackControls", g.feedbackControls,
				"citySymbolNameKey", "CITY_NAME_SYMBOL_", "cityAreaNameKey", "CITY_NAME_AREA_", "cityAreaDefaultKey", "DEFAULT",
				"cityNameableWords", new[] { Word.Antelope, Word.Lion, Word.Ostrich, Word.Hyena, Word.Hippo, Word.Metals, Word.Gems },
				"cityNameableTileTypes", new[] { Tile.Type.Desert, Tile.Type.Savannah, Tile.Type.DryJungle, Tile.Type.Mountain, Tile.Type.Ocean },
				"cityNameableTileFlags", new[] { Tile.Flag.River, Tile.Flag.Lake });
			// Eight city symbols with 1-based names and sprites: index 0 gives "Symbol 1" with
			// sprite "CitySymbol1", and index 7 gives "Symbol 8" with "CitySymbol8".
			var symbols = new CitySymbol[8];
			for (int i = 0; i < symbols.Length; i++)
			{
				symbols[i] = new CitySymbol { symbolName = "Symbol " + (i + 1), colorA = Color.white, colorB = Color.black,
					sprite = Build.Sprite("CitySymbol" + (i + 1)), symbolBorderMaterial = new Material((Shader)null) };
			}
			// The symbols are assigned only after the loop has filled every element of the array.
			Build.Set(g.cityCreator, "citySymbolSprites", symbols);
			// Like the feedback controls, the city creator is also made known to the map.
			Build.Set(g.map, "cityCreator", g.cityCreator);

			// Runs last, because it sets the cityPrefab of g.cityCreator and parents objects to
			// g.managers, both of which are assigned above.
			LifePrefabs(g);
		}

		/// <summary>
		/// Deactivates the object and returns it, so a hidden child (selection markers, cargo
		/// details, a destroyed model) can be created inline as an argument.
		/// </summary>
		static GameObject Inactive(GameObject go)
		{
			go.SetActive(false);
			return go;
		}

		/// <summary>
		/// Creates a named child under parent and returns the SpriteRenderer added to it. Balloon
		/// instances use it for each of their sprite layers.
		/// </summary>
		static SpriteRenderer SpriteChild(string name, GameObject parent)
		{
			return Build.Obj(name, parent.transform).AddComponent<SpriteRenderer>();
		}

		/// <summary>
		/// Fills go with a message layout of title, description, icon, action button, fade group
		/// and remove button. The "Icon" object is both iconBackground and the holder of iconImage.
		/// It serves both the message prefab and the standing newest-message instance.
		/// </summary>
		static BulletinMessageUI BulletinMessageUI(GameObject go)
		{
			var icon = Build.Ui("Icon", go.transform);
			return Build.Add<BulletinMessageUI>(go, "titleText", Build.Label("Title", go.transform),
				"descriptionText", Build.Label("Description", go.transform), "iconBackground", icon,
				"iconImage", icon.AddComponent<Image>(), "actionButton", Build.Button("Action", go.transform),
				"newFadeCanvas", Build.Ui("New", go.transform).AddComponent<CanvasGroupController>(), "removeButton", Build.Button("Remove", go.transform, "x"));
		}
	}
}
