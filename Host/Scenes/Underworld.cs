// The Underworld scene, loaded beside the Game scene by AncestorScreen (AdvisorManager.Init): the advisors of the dead
// doctrines and the chronicler with the time map of the recorded history, seen through a camera whose animator moves
// between them. AncestorScreen finds its parts by tag: UnderWorldScene (the camera, lights), UnderWorldCanvas
// (AdvisorScreen, ChroniclerScreen), AdvisorObjects, ChroniclerObjects.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Crest.Host
{
	public static partial class Scenes
	{
		static void Underworld()
		{
			var root = Build.Obj("Underworld", null, "UnderWorldScene");

			// The camera: its animator's states tagged AdvisorsCamera/ChroniclerCamera are where AncestorScreen shows a screen.
			var cameraObject = Build.Obj("UnderworldCamera", root.transform, "MainCamera"); // Camera.main while the world's camera rests
			var camera = cameraObject.AddComponent<Camera>();
			Build.Add<QualityOverride>(cameraObject, "qualityLevelOverride", 5, "shadowDistance", 40f); // the underworld in full quality
			var controller = new RuntimeAnimatorController { name = "UnderworldCamera" };
			controller.AddState("Overworld");
			controller.AddState("Advisors", "AdvisorsCamera");
			controller.AddState("Chronicler", "ChroniclerCamera");
			controller.AddState("Return");
			controller.AddTransition(null, "Overworld", "Reset");
			controller.AddTransition(null, "Advisors", "InstantAdvisor");
			controller.AddTransition(null, "Chronicler", "InstantChronicler");
			controller.AddTransition("Chronicler", "Advisors", "Advisors");
			controller.AddTransition("Advisors", "Chronicler", "Chronicler");
			controller.AddTransition(null, "Return", "Return");
			cameraObject.AddComponent<Animator>().runtimeAnimatorController = controller;
			cameraObject.AddComponent<AudioListener>().enabled = false;
			var cameraEvents = cameraObject.AddComponent<AdvisorCameraEvents>();
			Build.Obj("Light", root.transform).AddComponent<Light>();

			var advisorObjects = Build.Obj("Advisors", root.transform, "AdvisorObjects");
			var chroniclerObjects = Build.Obj("Chronicler", root.transform, "ChroniclerObjects");
			var chronicler = Chronicler(chroniclerObjects.transform);
			var spiral = Spiral(chroniclerObjects.transform, camera);

			var canvasObject = Build.Canvas("UnderworldCanvas");
			canvasObject.tag = "UnderWorldCanvas";
			var canvas = canvasObject.transform;
			var overworld = Build.Button("Overworld", canvas, "Back");
			var switchScreen = Build.Button("SwitchScreen", canvas, "Advisors / Chronicler");
			var doctrines = DoctrineUI();

			// The advisors: a seat for each, with a model for each doctrine that can sit there.
			var advisorPanel = FadingGroup("Advisors", canvas, false);
			var advisors = new List<AdvisorFeedback>();
			for (int i = 0; i < Build.Asset<AdvisorValues>("Values/AdvisorValues").advisorAmount; i++)
			{
				var seat = Build.Obj("Advisor" + i, advisorObjects.transform);
				var models = new List<GameObject>();
				var matches = new List<DoctrineType>();
				var sprites = new List<Sprite>();
				for (var doctrine = DoctrineType.Hegemony; doctrine < DoctrineType.Count; doctrine++)
				{
					var model = Build.Obj(doctrine.ToString(), seat.transform);
					model.AddComponent<Animator>();
					model.AddComponent<MeshRenderer>();
					model.SetActive(false);
					models.Add(model);
					matches.Add(doctrine);
					sprites.Add(doctrines.DoctrineSprite(doctrine));
				}
				var ui = Build.Ui("Advisor" + i, advisorPanel.transform);
				ui.AddComponent<Image>();
				var button = ui.AddComponent<Button>();
				var speech = FadingGroup("SpeechBubble", ui.transform, false);
				var small = FadingGroup("SmallBubble", ui.transform, false);
				var doctrineImage = Build.Ui("Doctrine", ui.transform);
				doctrineImage.AddComponent<Tooltip>();
				doctrineImage.AddComponent<LocalizedTooltip>();
				var feedback = Build.Add<AdvisorFeedback>(ui,
					"AdvisorSpeechBubbleCGController", speech,
					"AdviceText", Build.Label("Text", speech.transform),
					"AdvisorSmallBubbleCGController", small,
					"AdvisorSmallBubbleIcon", Build.Ui("Icon", small.transform).AddComponent<Image>(),
					"AdvisorNotificationBubbleCGController", FadingGroup("Notification", ui.transform, false),
					"DoctrineImage", doctrineImage.AddComponent<Image>(),
					"DoctrineModels", models, "DoctrineModelMatches", matches, "DoctrineSprites", sprites,
					"clickableRectTransform", ui.transform, "cameraEvents", cameraEvents, "hoverOutlineWidth", 0.02f,
					"reactionAnimationMinMaxDelay", new MinMaxFloat(0.2f, 1f),
					"focusTarget", seat.transform, "speechBubbleTarget", speech.transform);
				button.onClick.AddPersistentListener(feedback, "OnClick");
				advisors.Add(feedback);
			}
			Build.Add<AdvisorScreen>(advisorPanel.gameObject, "advisors", advisors,
				"likeSprite", Build.Sprite("Like"), "dislikeSprite", Build.Sprite("Dislike"),
				"likeColor", new Color(0.4f, 0.8f, 0.3f, 1f), "dislikeColor", new Color(0.85f, 0.3f, 0.25f, 1f),
				"fadedButtonColor", new Color(1f, 1f, 1f, 0.4f),
				"OverworldButton", overworld, "ChangeUnderworldButton", switchScreen,
				"extraAnimationTime", new MinMaxFloat(4f, 8f));

			// The chronicler's screen: the time map (history event buttons on the spiral, scrolled by wheel or
			// scrollbar), the overview of the event looked at and the chronicler telling it. The time map comes first so
			// that it is initialised by the chronicler's screen before it is first shown.
			var chroniclerPanel = FadingGroup("Chronicler", canvas, false);
			var panel = chroniclerPanel.gameObject;
			var timeMapGUI = panel.AddComponent<TimeMapGUI>();
			var timeMapController = panel.AddComponent<TimeMapController>();
			var chroniclerScreen = panel.AddComponent<ChroniclerScreen>();
			var icons = HistoryIcons();
			var scrollbar = Build.Ui("Scrollbar", panel.transform).AddComponent<ScrollbarCustom>();
			scrollbar.onValueChanged.AddPersistentListener(timeMapController, "SetPositionByScrollbar");
			var filters = Build.Ui("Filters", panel.transform);
			var filterAll = FilterAllToggle(filters.transform);
			var filterToggles = new List<HistoryEventTypeToggler>();
			foreach (var sprite in new HashSet<Sprite>(icons.sprites))
			{
				filterToggles.Add(FilterToggle(Build.Ui(sprite.name, filters.transform), sprite));
			}
			var speechBubble = FadingGroup("SpeechBubble", panel.transform, false);
			Build.Set(timeMapGUI, "eventOverview", Overview(panel.transform));
			Build.Set(timeMapGUI, "spiralChunks", spiral);
			Build.Set(timeMapGUI, "eventSurface", Build.Ui("Events", panel.transform).transform);
			Build.Set(timeMapGUI, "historyEventPrefab", HistoryEventButtonPrefab(icons));
			Build.Set(timeMapGUI, "eventIcons", icons);
			Build.Set(timeMapGUI, "filterAllToggle", filterAll);
			Build.Set(timeMapGUI, "filterToggles", filterToggles);
			Build.Set(timeMapController, "chroniclerScreen", chroniclerScreen);
			Build.Set(timeMapController, "timeMapGUI", timeMapGUI);
			Build.Set(timeMapController, "spiralChunks", spiral);
			Build.Set(timeMapController, "timeMapScrollbar", scrollbar);
			Build.Set(timeMapController, "targetCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
			Build.Set(timeMapController, "mouseScrollMultiplier", 100f);
			Build.Set(chroniclerScreen, "timeMapGUI", timeMapGUI);
			Build.Set(chroniclerScreen, "timeMapController", timeMapController);
			Build.Set(chroniclerScreen, "chronicler", chronicler);
			Build.Set(chroniclerScreen, "speechBubble", speechBubble);
			Build.Set(chroniclerScreen, "speechText", Build.Label("Text", speechBubble.transform));
		}
	}
}
