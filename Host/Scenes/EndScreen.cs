// The EndScreen scene: the story of a finished world told by the chronicler (StoryBuilder over the graveyard record's
// statistics), and its chronicle on the spiral. GameInitializer loads it and calls EndScreen.Initialize(record, onExit).
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Crest.Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the scene's objects in dependency order, so that each reference a component needs
		/// exists before that component is added, ending with the EndScreen component that ties
		/// them together.
		/// </summary>
		static void EndScreen()
		{
			Build.Obj("EventSystem").AddComponent<EventSystem>();
			// The MainCamera tag lets Camera.main find this camera. The same camera is passed to
			// the spiral and to EndScreen.
			var camera = Build.Obj("Main Camera", null, "MainCamera").AddComponent<Camera>();
			// Empty transforms that only mark two camera poses: one for the story and one for the
			// spiral. Both are handed to EndScreen as cameraHistoryTransform and
			// cameraSpiralTransform.
			var historyView = Build.Obj("CameraHistory").transform;
			historyView.position = new Vector3(0f, 2f, -6f);
			var spiralView = Build.Obj("CameraSpiral").transform;
			spiralView.SetPositionAndRotation(new Vector3(0f, 3f, -16f), Quaternion.Euler(8f, 0f, 0f));
			var chronicler = Chronicler(null);
			var spiral = Spiral(null, camera);
			// The spiral, the HideChronicle button and the chronicle panel start inactive, so that
			// the scene opens on the story alone.
			spiral.gameObject.SetActive(false);

			var canvas = Build.Canvas("Canvas").transform;
			var screen = Build.Ui("EndScreen", canvas);
			var title = Build.Label("Title", screen.transform);
			var body = Build.Label("Story", screen.transform);
			var exit = Build.Button("Exit", screen.transform, "Exit");
			var show = Build.Button("ShowChronicle", screen.transform, "Chronicle");
			var hide = Build.Button("HideChronicle", screen.transform, "Story");
			hide.gameObject.SetActive(false);

			var chronicle = Build.Ui("Chronicle", canvas);
			// HistoryIcons returns the registered asset after the first call, so the button prefab
			// and the chronicler screen share one instance.
			var icons = HistoryIcons();
			var speech = FadingGroup("SpeechBubble", chronicle.transform, false);
			var filters = Build.Ui("Filters", chronicle.transform);
			var chroniclerScreen = Build.Add<EndScreenChroniclerScreen>(chronicle, "chronicler", chronicler, "spiral", spiral,
				"scrollbar", Build.Ui("Scrollbar", chronicle.transform).AddComponent<ScrollbarCustom>(),
				"historyEventIcons", icons,
				"historyEventOverview", Overview(chronicle.transform),
				"chroniclerSpeechBubble", speech,
				"chroniclerSpeechText", Build.Label("Text", speech.transform),
				"historyEventButtonPrefab", HistoryEventButtonPrefab(icons).GetComponent<HistoryEventButton>(),
				"historyEventButtonsParent", Build.Ui("Events", chronicle.transform).transform,
				"filterAllToggle", FilterAllToggle(filters.transform),
				"filterTogglesPrefab", Build.Prefab("FilterToggle", go =>
				{
					go.AddComponent<RectTransform>();
					// The prefab's toggle is given no sprite; only its Image and its on state are
					// set here.
					FilterToggle(go, null);
				}).GetComponent<HistoryEventTypeToggler>(),
				"filterTogglesParent", filters.transform,
				"mouseScrollMultiplier", 10f);
			chronicle.SetActive(false);

			var fade = Build.Ui("Fade", canvas);
			fade.AddComponent<Image>().color = Color.black;
			var fadeGroup = fade.AddComponent<CanvasGroup>();
			// The fade starts fully transparent as well as inactive.
			fadeGroup.alpha = 0f;
			fade.SetActive(false);

			// global:: is needed because inside Scenes the name EndScreen refers to this method
			// rather than to the component type.
			Build.Add<global::EndScreen>(screen,
				"storyBuilderData", Build.Asset<StoryBuilderData>("Graveyard/StoryBuilderData"),
				"storyBuilderSettings", Build.Asset<StoryBuilderSettings>("Graveyard/StoryBuilderSettings"),
				"chronicler", chronicler, "titleText", title, "bodyText", body,
				"exitButton", exit, "showSpiralButton", show, "hideSpiralButton", hide,
				"screenFade", Build.Add<ScreenFade>(screen, "canvasGroup", fadeGroup),
				"chroniclerScreen", chroniclerScreen,
				"camera", camera, "cameraHistoryTransform", historyView, "cameraSpiralTransform", spiralView);
		}
	}
}
