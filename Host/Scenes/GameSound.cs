// The Game scene, sound and the rest: the sound libraries and the 2D player, the music playlist and its underworld
// music, the ambience of the ground under the camera, the 3D world's pitch on the speed toggles, the sounds of workers,
// animals, huts and boats (animation events on their clips), click sounds, the bulletin board's list, the select popup,
// the follower popups, tooltips, the minimap, the terrain tooltip, the options (UI scale, input profile, tutorial), the Steam review popup and the snow.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Crest.Host
{
	internal sealed partial class GameScene
	{
		public AudioMixer mixer;
		public MusicPlaylist music;
		public EnvironmentalSoundManager ambience;
		public SFXSpeedControl sfxSpeed;
		public SelectPopup selectPopup;
		public FollowerPopup followerPopup;
		public SimpleFollowerPopup simpleFollowerPopup;
	}

	public static partial class Scenes
	{
		static partial void GameSound(GameScene g)
		{
			var ui = g.canvas;

			// ---- GlobalSFXStore and SFXPlayer: the sound libraries with placeholder clips, the 2D player ----
			Build.Add<GlobalSFXStore>(Build.Obj("GlobalSFXStore", g.managers), "_store", Clips(ScriptableObject.CreateInstance<SFXStore>()),
				"_storeUI", Clips(ScriptableObject.CreateInstance<SFXStoreUI>()));
			Build.Obj("SFXPlayer", g.managers).AddComponent<SFXPlayer>();

			// ---- Music: a playlist of songs (never the last six again), the underworld's music, the 3D world's pitch ----
			g.mixer = new AudioMixer { name = "MainMixer" };
			var musicObject = Build.Obj("Music", g.managers);
			var songs = new AudioClip[8];
			for (int i = 0; i < songs.Length; i++) songs[i] = Song("Song " + (i + 1), 150f + 10f * i);
			musicObject.AddComponent<AudioSource>().playOnAwake = false;
			musicObject.AddComponent<AudioSource>().playOnAwake = false;
			var underworld = Build.Obj("UnderworldMusic", musicObject.transform).AddComponent<AudioSource>();
			underworld.clip = Song("Underworld", 120f);
			underworld.loop = true;
			underworld.playOnAwake = false;
			g.music = Build.Add<MusicPlaylist>(musicObject, "fadeDuration", 4f, "silenceDuration", 2f, "crossfade", false,
				"musicClips", songs, "startingSongs", new[] { 0, 1 }, "underworldMusic", underworld);
			g.sfxSpeed = Build.Add<SFXSpeedControl>(musicObject, "audioMixer", g.mixer);
			var speed = Build.Get<ScriptableSpeed>(g.ancestorScreen, "scriptableSpeed");
			string[] toggles = { "pauseToggle", "speed1Toggle", "speed2Toggle", "speed3Toggle" };
			for (int i = 0; i < toggles.Length; i++)
			{
				var toggle = Build.Get<Toggle>(speed, toggles[i]);
				toggle.onValueChanged.AddPersistentListener(g.sfxSpeed, "SetSpeed", i);
				toggle.gameObject.AddComponent<ButtonAudio>();
				Build.Add<LocalizedTooltip>(toggle.gameObject, "key", "TOOLTIP_SPEED_" + i);
				Build.Set(toggle.GetComponent<Tooltip>(), "tooltip", g.tooltip);
			}

			// ---- Ambience: a looping sound a kind of ground, loud as that ground's share under the camera, and the wind ----
			var ambienceObject = Build.Obj("Ambience", g.managers);
			var sounds = new List<EnvironmentalSoundManager.EnvironmentSound>();
			foreach (EnvironmentalSoundManager.Type type in System.Enum.GetValues(typeof(EnvironmentalSoundManager.Type)))
			{
				var source = Build.Obj(type.ToString(), ambienceObject.transform).AddComponent<AudioSource>();
				source.clip = Song("Ambience " + type, 60f);
				source.loop = true;
				sounds.Add(new EnvironmentalSoundManager.EnvironmentSound { type = type, audioSource = source });
			}
			g.ambience = Build.Add<EnvironmentalSoundManager>(ambienceObject, "environmentSounds", sounds, "minZoomToUpdate", 0.2f,
				"masterMixer", g.mixer, "volumeRolloffOnZoom", AnimationCurve.Linear(0f, 0.1f, 1f, 1f),
				"windVolumeOnZoom", AnimationCurve.Linear(0f, 1f, 1f, 0.2f));
			Build.Set(g.ancestorScreen, "musicManager", g.music);
			Build.Set(g.ancestorScreen, "environmentalSound", g.ambience);

			WorldSounds(g);

			// ---- BulletinBoard: the button that opens the list of messages, the remove button of each message ----
			var board = g.bulletinBoard.gameObject;
			var openList = Build.Button("Open", board.transform, "Messages");
			openList.onClick.AddPersistentListener(g.bulletinBoard, "ToggleMessageList");
			openList.gameObject.AddComponent<ButtonAudio>();
			var messagePrefab = Build.Get<GameObject>(g.bulletinBoard, "messageUIPrefab");
			foreach (var message in new[] { messagePrefab.GetComponent<BulletinMessageUI>(), Build.Get<BulletinMessageUI>(g.bulletinBoard, "newMessageUI") })
			{
				Build.Get<Button>(message, "removeButton").onClick.AddPersistentListener(message, "OnRemoveButtonClick");
			}

			// ---- Select popup (monuments), opened by clicking a selectable object; the Initializer sets it up ----
			var rightWindows = Build.Get<RightWindows>(g.cityPopup, "rightWindows");
			var select = Inactive(Build.Ui("SelectPopup", rightWindows.transform));
			var monumentPage = Build.Ui("MonumentPage", select.transform);
			var meters = Build.Ui("BuildMeters", monumentPage.transform);
			GameObject metal = Build.Ui("Metal", meters.transform), gems = Build.Ui("Gems", meters.transform),
				gold = Build.Ui("Gold", meters.transform), obsidian = Build.Ui("Obsidian", meters.transform);
			System.Func<GameObject, Image> fill = parent => Build.Ui("Fill", parent.transform).AddComponent<Image>();
			var buildMeters = Build.Add<BuildProjectMeters>(meters, "metalParent", metal, "gemsParent", gems, "goldParent", gold,
				"obsidianParent", obsidian, "metalMeter", fill(metal), "gemsMeter", fill(gems), "goldMeter", fill(gold), "obsidianMeter", fill(obsidian),
				"lowColor", Color.red, "midColor", Color.yellow, "highColor", Color.green, "colorLerpCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
			var monument = Build.Add<SelectMonumentPage>(monumentPage, "headerSprite", Build.Sprite("Monument"),
				"cityBuilderText", Build.Label("Builder", monumentPage.transform), "citySymbolImage", Build.Ui("Symbol", monumentPage.transform).AddComponent<Image>(),
				"tierText", Build.Label("Tier", monumentPage.transform), "descriptionText", Build.Label("Description", monumentPage.transform),
				"buildProjectMeters", buildMeters);
			g.selectPopup = Build.Add<SelectPopup>(select, "headerImage", Build.Ui("Header", select.transform).AddComponent<Image>(),
				"headerText", Build.Label("Title", select.transform), "pages", new SelectPage[] { monument }, "rightWindows", rightWindows);
			Build.Button("Close", select.transform, "x").onClick.AddPersistentListener(g.selectPopup, "Close");
			Build.Button("Info", select.transform, "?").onClick.AddPersistentListener(g.selectPopup, "ShowCurrentPageInfo");
			Build.Add<Initializer>(Build.Obj("Initializer", g.managers), "initializables", new Initializable[] { g.selectPopup });

			// ---- Follower popups: the selected follower (name, needs, what it does and why) and the selected simple follower ----
			// a click on a follower or its hut selects it, a click on a monument opens the select popup
			EditPrefab(g.map.followerPrefab, go => go.layer = LayerMask.NameToLayer("Follower"));
			EditPrefab(g.map.simpleFollowerPrefab, go => go.layer = LayerMask.NameToLayer("Follower"));
			EditPrefab(g.map.followerHutPrefab, go =>
			{
				go.layer = LayerMask.NameToLayer("Hut");
				go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
			});
			EditPrefab(g.map.cityPrefab, go => go.transform.Find("Monument").gameObject.layer = LayerMask.NameToLayer("Selection"));
			g.followerPopup = FollowerPopupUI(g, rightWindows);
			g.simpleFollowerPopup = SimpleFollowerPopupUI(g, rightWindows);
			Build.Set(g.feedbackControls.huts, "FollowerPopup", g.followerPopup);
			Build.Set(g.feedbackControls.huts, "SimpleFollowerPopup", g.simpleFollowerPopup);

			// ---- Minimap: a camera high over the islands; clicking the map moves the main camera there ----
			var miniMapCameraObject = Build.Obj("MiniMapCamera");
			miniMapCameraObject.transform.SetPositionAndRotation(new Vector3(0f, 400f, 0f), Quaternion.Euler(90f, 0f, 0f));
			var miniMapCamera = miniMapCameraObject.AddComponent<Camera>();
			miniMapCamera.orthographic = true;
			miniMapCamera.orthographicSize = 250f;
			var miniMap = Build.Ui("MiniMap", ui);
			var miniMapRect = (RectTransform)miniMap.transform;
			miniMapRect.sizeDelta = new Vector2(250f, 250f);
			miniMap.AddComponent<RawImage>();
			var miniMapCameraScript = Build.Add<MiniMapCamera>(miniMapCameraObject, "mainCameraObject", g.camera.gameObject,
				"cameraController", g.cameraController, "miniMapRect", miniMapRect, "mapWidth", 500f, "mapHeight", 500f,
				"mouseClickPosOffsetX", -250f, "mouseClickPosOffsetZ", -250f);
			Build.Add<MiniMap>(miniMap, "miniMapCamera", miniMapCameraScript);
			Build.Add<MiniMapMarker>(Build.Obj("MiniMapMarker", g.camera.transform), "height", 300f, "rotation", new Vector3(90f, 0f, 0f));

			// ---- Terrain tooltip: the tile under the pointer (type, water, vegetation, a resource near it), after a still moment;
			// its getter looks through the main camera and rests with it in the underworld ----
			var tileGetter = Build.Add<TileInfoGetter>(Build.Obj("TileInfoGetter", g.camera.transform), "layerMask", new LayerMask { value = 1 << LayerMask.NameToLayer("Terrain") }, "size", 1);
			var tileTooltip = Build.Ui("TileInfoTooltip", ui);
			tileTooltip.AddComponent<Animator>();
			tileTooltip.AddComponent<CanvasGroup>();
			Build.Add<TileInfoTooltip>(tileTooltip, "tileTypeText", Build.Label("Type", tileTooltip.transform), "tileWaterLevelText", Build.Label("Water", tileTooltip.transform),
				"tileVegetationLevelText", Build.Label("Vegetation", tileTooltip.transform), "tileResourceText", Build.Label("Resource", tileTooltip.transform),
				"getter", tileGetter, "tooltipOffsetX", 20f, "tooltipOffsetY", -20f, "timeToDisplay", 0.5f);

			// ---- Options: the UI scale (the canvas and the windows on the right follow it), the keyboard's input profile, the tutorial ----
			ui.gameObject.AddComponent<CanvasScale>();
			var windowScale = Build.Add<UIScalerMinMax>(rightWindows.gameObject, "minScale", new Vector3(0.8f, 0.8f, 1f), "maxScale", new Vector3(1.2f, 1.2f, 1f));
			var options = Inactive(Build.Ui("Options", ui));
			foreach (var size in new[] { ("Small", 0.35f), ("Medium", 0.55f), ("Large", 0.75f) })
			{
				var scale = Build.Button("UIScale" + size.Item1, options.transform, size.Item1);
				scale.onClick.AddPersistentListener(ui.GetComponent<CanvasScale>(), "UpdateScaleToAllWrapper", size.Item2);
				scale.onClick.AddPersistentListener(windowScale, "UpdateScaleToAllWrapper", size.Item2);
			}
			var profiles = new[] { "QWERTY", "AZERTY", "DVORAK" };
			for (int i = 0; i < profiles.Length; i++)
			{
				int profile = i;
				Build.Button(profiles[i], options.transform, profiles[i]).onClick.AddListener(() => Startup.UpdateInput(profile));
			}
			// the tutorial (its chains and the information pages that pause the game until closed), off until the player turns it on
			var tutorial = RelationsToggle("Tutorial", options.transform, "Tutorial");
			tutorial.isOn = global::Options.Tutorial;
			tutorial.onValueChanged.AddListener(on =>
			{
				PlayerPrefsExt.SetBool("options/tutorial", on);
				global::Options.Load();
			});
			var openOptions = Build.Button("OptionsButton", ui, "Options");
			openOptions.onClick.AddPersistentListener(options, "SetActive", true);
			Build.Button("Close", options.transform, "x").onClick.AddPersistentListener(options, "SetActive", false);

			// ---- Steam review popup: asks for a review after five hours of play, until closed ----
			var review = Build.Ui("SteamReviewPopup", ui);
			Build.Label("Text", review.transform, "Enjoying Crest? Please leave a review on Steam.");
			Build.Add<SteamReviewPopup>(review, "hoursPlayedBeforeEnable", 5f, "animationRate", 2f, "animationMagnitude", 0.05f,
				"closeButton", Build.Button("Close", review.transform, "Close"), "openURLButton", Build.Button("Review", review.transform, "Review"));

			// ---- Weather: the snow cloud SeasonManager puts 30 units over each island while the rain season lasts ----
			var snow = Build.Prefab("SnowCloud", go =>
			{
				go.transform.position = new Vector3(0f, 30f, 0f);
				Build.Add<SnowCloud>(go, "snow", Build.Obj("Snow", go.transform).AddComponent<ParticleSystem>());
			});
			Build.Set(g.seasonManager, "snowCloudPrefab", snow.GetComponent<SnowCloud>());
		}

		/// <summary>The sounds of the living world: animation events on the workers', animals' and boats' clips.</summary>
		static void WorldSounds(GameScene g)
		{
			var map = g.map;
			// followers: each worker model walks with steps and works with its job's sounds
			var models = map.followerPrefab.GetComponent<FollowerModels>();
			WorkerSounds(Build.Get<GameObject>(models, "farmerPrefab"), "WalkAll", "Working", "FarmerFarmHoeHit", "Building", "FarmerBuild", "Dying", "FarmerDieBodyFall");
			WorkerSounds(Build.Get<GameObject>(models, "minerPrefab"), "WalkAll", "Working", "MinerMine", "Building", "MinerBuild", "Dying", "MinerDieBodyFall");
			WorkerSounds(Build.Get<GameObject>(models, "lovemakerPrefab"), "WalkAll", "Working", "LovemakerRite");
			WorkerSounds(Build.Get<GameObject>(models, "cannibalPrefab"), "WalkAll", "Working", "CannibalEat", "Dying", "CannibalDieBodyFall");
			WorkerSounds(Build.Get<GameObject>(models, "settlerPrefab"), "WalkAll", "Building", "SettlerBuild", "Dying", "SettlerDieBodyFall");
			WorkerSounds(Build.Get<GameObject>(models, "hunterPrefab"), "WalkAll", "Dying", "ExplorerDieKneeFall");
			WorkerSounds(Build.Get<GameObject>(models, "warriorPrefab"), "WarriorWalk", "Run", "WarriorRun", "Working", "WarriorFightSwordSwoosh", "Dying", "WarriorDieBodyFall");
			WorkerSounds(Build.Get<GameObject>(models, "socialiserPrefab"), "WalkAll");
			WorkerSounds(Build.Get<GameObject>(models, "spearFisherPrefab"), "WalkAll");
			WorkerSounds(Build.Get<GameObject>(models, "fishFeederPrefab"), "WalkAll");
			WorkerSounds(Build.Get<GameObject>(models, "terraformerPrefab"), "WalkAll", "Working", "TerraformerPlant", "Building", "TerraformerDigHoeHit");
			WorkerSounds(Build.Get<GameObject>(models, "builderPrefab"), "WalkAll", "Building", "BuilderBuild");
			// a child's first clip tells the world of the birth
			var simple = map.simpleFollowerPrefab.GetComponent<SimpleFollower>();
			WorkerSounds(Build.Get<GameObject[]>(simple, "childTierPrefabs")[0], "WalkAll", null, "BirthGlobal");
			WorkerSounds(Build.Get<GameObject>(simple, "warriorPrefab"), "WarriorWalk", "Run", "WarriorRun", "Working", "WarriorFightSwordSwoosh");

			// animals: steps, eating, mating, fighting and dying
			AnimalSounds(map.antelopePrefab, "Antelope", "AntelopeDieScream");
			AnimalSounds(map.lionPrefab, "Lion", "LionDie");
			AnimalSounds(map.hyenaPrefab, "Hyena", "HyenaDie");
			AnimalSounds(map.ostrichPrefab, "Ostrich", "OstrichDieSigh");
			AnimalSounds(map.hippoPrefab, "Hippo", "HippoDie");
			EditPrefab(Build.Get<GameObject>(simple, "cowPrefab"), go =>
			{
				SoundSources(go, 100f);
				go.AddComponent<AnimalSound>();
				var animator = go.GetComponent<Animator>();
				var controller = new AnimatorOverrideController(animator.runtimeAnimatorController);
				controller.AddEvent("Walking", 0.5f, "Watusi_WalkL");
				controller.AddEvent("Walking", 1f, "Watusi_WalkR");
				controller.AddEvent(null, 2f, "Watusi_SoundCycle");
				animator.runtimeAnimatorController = controller;
			});

			// huts rise and fall, a death hut appears, a monument rises
			var building = typeof(BuildingAudio).GetNestedType("Building", System.Reflection.BindingFlags.NonPublic);
			EditPrefab(map.followerHutPrefab, go => Build.Add<BuildingAudio>(go, "buildingType", System.Enum.Parse(building, "DistrictHut")));
			EditPrefab(map.deathHutPrefab, go => Build.Add<BuildingAudio>(go, "buildingType", System.Enum.Parse(building, "DeathHut")));
			EditPrefab(map.cityPrefab, go => Build.Add<BuildingAudio>(go.transform.Find("Monument").gameObject,
				"buildingType", System.Enum.Parse(building, "Monument")));
		}

		/// <summary>A worker model's sound sources and WorkerSound; its clips send the step sound while walking and the
		/// given (parameter, function) events: looping while a bool is set, once for a trigger (Dying) or the first clip (null).</summary>
		static void WorkerSounds(GameObject model, string step, params string[] events)
		{
			EditPrefab(model, go =>
			{
				SoundSources(go, 100f);
				go.AddComponent<WorkerSound>();
				var animator = go.GetComponent<Animator>();
				var controller = new AnimatorOverrideController(animator.runtimeAnimatorController);
				controller.AddEvent("Walking", 0.5f, step);
				for (int i = 0; i + 1 < events.Length; i += 2)
				{
					bool once = events[i] == null || events[i] == "Dying";
					controller.AddEvent(events[i], once ? 0.3f : 1f, events[i + 1], 0f, !once);
				}
				animator.runtimeAnimatorController = controller;
				// at sea the worker sits in a boat, which sounds as it is launched
				var animation = go.GetComponent<FollowerAnimation>();
				if (animation != null && Build.Get<GameObject>(animation, "boat") == null)
				{
					var boat = Inactive(Build.Obj("Boat", go.transform));
					SoundSources(boat, 100f);
					boat.AddComponent<BoatAnimation>();
					boat.AddComponent<BoatAudio>();
					Build.Set(animation, "boat", boat);
				}
			});
		}

		static void AnimalSounds(GameObject adult, string kind, string die)
		{
			var baby = Build.Get<GameObject>(adult.GetComponent<Animal>(), "babyAnimalPrefab");
			foreach (var prefab in new[] { adult, baby })
			{
				EditPrefab(prefab, go =>
				{
					SoundSources(go, 100f);
					go.AddComponent<AnimalSound>();
					var animator = go.GetComponent<Animator>();
					var controller = new AnimatorOverrideController(animator.runtimeAnimatorController);
					controller.AddEvent("Walking", 0.6f, kind + "Walk");
					controller.AddEvent("Eating", 1.5f, kind + "Eat");
					controller.AddEvent("Mating", 1.5f, kind + "Mate");
					controller.AddEvent("Attacking", 1f, kind + "Fight");
					controller.AddEvent("Dying", 0.3f, die, 0f, false);
					animator.runtimeAnimatorController = controller;
				});
			}
		}

		/// <summary>Two 3D sources heard within the distance: the sounds, and the ones that must not cut each other off.</summary>
		static void SoundSources(GameObject go, float maxDistance)
		{
			for (int i = 0; i < 2; i++)
			{
				var source = go.AddComponent<AudioSource>();
				source.playOnAwake = false;
				source.spatialBlend = 1f;
				source.maxDistance = maxDistance;
			}
		}

		/// <summary>Changes a prefab asset after it was built (its new objects and components are part of the asset).</summary>
		static void EditPrefab(GameObject prefab, System.Action<GameObject> edit)
		{
			using (Engine.BuildingPrefabs()) edit(prefab);
		}

		/// <summary>A long placeholder clip (songs, ambience loops).</summary>
		static AudioClip Song(string name, float seconds)
		{
			return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
		}

		/// <summary>Fills every clip of a sound library with a placeholder clip named after the field.</summary>
		static T Clips<T>(T store) where T : ScriptableObject
		{
			foreach (var f in typeof(T).GetFields())
			{
				if (f.FieldType == typeof(AudioClip)) f.SetValue(store, Build.Clip(f.Name));
				else if (f.FieldType == typeof(AudioClip[])) f.SetValue(store, new[] { Build.Clip(f.Name + " 1"), Build.Clip(f.Name + " 2"), Build.Clip(f.Name + " 3") });
			}
			return store;
		}

		static FollowerPopup FollowerPopupUI(GameScene g, RightWindows rightWindows)
		{
			var go = Inactive(Build.Ui("FollowerPopup", rightWindows.transform));
			var t = go.transform;
			var nameObject = Build.Ui("Name", t);
			nameObject.AddComponent<InputField>().textComponent = Build.Label("Text", nameObject.transform);
			var nameField = Build.Add<FilteredInputField>(nameObject, "messageText", Build.Label("Message", nameObject.transform));
			Image Icon(string name, Transform parent) => Build.Ui(name, parent).AddComponent<Image>();
			Image[] Icons(string name, int count)
			{
				var parent = Build.Ui(name, t);
				var icons = new Image[count];
				for (int i = 0; i < count; i++) icons[i] = Icon(name + " " + (i + 1), parent.transform);
				return icons;
			}
			var happiness = Icon("Happiness", t);
			Build.Add<Tooltip>(happiness.gameObject, "tooltip", g.tooltip);
			happiness.gameObject.AddComponent<LocalizedTooltip>();
			var fertility = Icons("Fertility", 3);
			foreach (var child in fertility)
			{
				Icon("Background", child.transform);
				Icon("Filling", child.transform);
			}
			var needs = Build.Label("Needs", t);
			var popup = Build.Add<FollowerPopup>(go, "nameField", nameField, "CityNameText", Build.Label("City", t),
				"CityIcon", CityIconUI(g, t), "HappinessImage", happiness,
				"workTimeFill", Icon("WorkTime", t), "workTimeArrows", Icon("WorkTimeArrows", t),
				"workTimeRestingArrowSprite", Build.Sprite("Resting"), "workTimeWorkingArrowSprite", Build.Sprite("Working"),
				"fullWorktimeColor", Color.green, "noWorktimeColor", Color.red, "percentForNoWorkTimeColor", 0.2f,
				"FoodStorageSymbols", Icons("FoodStorage", 3), "FoodEatenSymbols", Icons("FoodEaten", 3), "HungerBar", Icon("Hunger", t),
				"HungerSymbols", Icons("HungerSymbols", 3), "FertilitySymbols", fertility,
				"ActionText", Build.Label("Action", t), "ActionReasonText", Build.Label("Reason", t),
				"doingFirsPartKey", "FOLLOWERPOPUP_DOING", "actionStringStartKey", "FOLLOWERPOPUP_ACTION_", "reasonStringStartKey", "FOLLOWERPOPUP_REASON_",
				"ageFill", Icon("Age", t), "needsMultiKey", needs.gameObject.AddComponent<LocalizedTextMultiKey>(),
				"NormalColor", Color.white, "GrayedColor", Color.gray, "cameraRig", g.cameraTransform,
				"distanceFromSnapTarget", 30f, "angleUpwardFromSnapTarget", 45f, "rightWindows", rightWindows);
			Build.Button("Close", t, "x").onClick.AddPersistentListener(popup, "ClosePopup");
			Build.Button("SnapTo", t, "Go to").onClick.AddPersistentListener(popup, "SnapTo");
			Build.Button("Info", t, "?").onClick.AddPersistentListener(popup, "ShowInformationPage");
			return popup;
		}

		static SimpleFollowerPopup SimpleFollowerPopupUI(GameScene g, RightWindows rightWindows)
		{
			var go = Inactive(Build.Ui("SimpleFollowerPopup", rightWindows.transform));
			var t = go.transform;
			var popup = Build.Add<SimpleFollowerPopup>(go, "NameText", Build.Label("Name", t), "CityNameText", Build.Label("City", t),
				"CityIcon", CityIconUI(g, t), "ActionText", Build.Label("Action", t), "cameraRig", g.cameraTransform,
				"distanceFromSnapTarget", 30f, "angleUpwardFromSnapTarget", 45f, "rightWindows", rightWindows);
			Build.Button("Close", t, "x").onClick.AddPersistentListener(popup, "ClosePopup");
			Build.Button("SnapTo", t, "Go to").onClick.AddPersistentListener(popup, "SnapTo");
			return popup;
		}

		static CityIcon CityIconUI(GameScene g, Transform parent)
		{
			var go = Build.Ui("CityIcon", parent);
			Build.Add<Tooltip>(go, "tooltip", g.tooltip);
			return Build.Add<CityIcon>(go, "citySymbol", go.AddComponent<Image>());
		}
	}
}
