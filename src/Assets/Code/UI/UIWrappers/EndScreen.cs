/*
 * Shows the end-of-run screen for one save: it loads the save, regenerates the story text from its
 * statistics with the random generator seeded from the save date, and wires buttons that switch
 * between the story view and the history spiral. Switching swaps the per-frame camera update,
 * which Update runs only once Initialize(data) has been reached.
 */
using System;
using System.Linq;
using Behaviors.Serializable;
using Behaviors.Unscaled;
using UnityEngine;
using UnityEngine.UI;

public class EndScreen : MonoBehaviour
{
	public StoryBuilderData storyBuilderData;
	public StoryBuilderSettings storyBuilderSettings;

	[Space]
	public ChroniclerAnimator chronicler;
	public Text titleText;
	public Text bodyText;
	public Button exitButton;
	public Button showSpiralButton;
	public Button hideSpiralButton;
	public ScreenFade screenFade;
	public EndScreenChroniclerScreen chroniclerScreen;

	[Space]
	public new Camera camera;
	public Transform cameraHistoryTransform;
	public Transform cameraSpiralTransform;
	public float cameraTransitionTime = 1.0f;
	public AnimationCurve cameraTransitionCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

	public Action CameraUpdate { get; private set; }
	public bool IsInitialized { get; private set; }

	public Action SwitchScene { get; private set; }

	/// <summary>
	/// If loading fails nothing is wired and IsInitialized stays false, so Update never moves the
	/// camera.
	/// </summary>
	public void Initialize(string path, Action switchScene)
	{
		if (!ChroniclerSaveData.Load(path, out ChroniclerSaveData.Data data))
			return;

		Initialize(data);

		// Assigned last so that when the screen has faded to black, the subsequent function is not called, preventing trouble when the player immediately starts a new game
		this.SwitchScene = switchScene;
	}

	public void Initialize(ChroniclerSaveData.Data data)
	{
		exitButton.onClick.AddListener(() =>
		{
			chronicler.Exit();

			showSpiralButton.interactable = false;
			hideSpiralButton.interactable = false;

			// SwitchScene is read when the button is clicked, so it is null if only
			// Initialize(data) was called.
			screenFade.StartFadeOut(this.SwitchScene);
		});

		showSpiralButton.onClick.AddListener(() =>
		{
			chroniclerScreen.gameObject.SetActive(true);
			showSpiralButton.gameObject.SetActive(false);
			hideSpiralButton.gameObject.SetActive(true);

			titleText.enabled = false;
			bodyText.enabled = false;

			// The camera glides to the spiral view over cameraTransitionTime along the curve; the
			// hide button does the reverse toward the history view.
			CameraUpdate = Behavior.TransformLerpUpdate(camera.transform, cameraSpiralTransform.position, cameraSpiralTransform.rotation, cameraTransitionCurve, cameraTransitionTime);
		});

		hideSpiralButton.onClick.AddListener(() =>
		{
			chronicler.Talk();
			chroniclerScreen.gameObject.SetActive(false);
			showSpiralButton.gameObject.SetActive(true);
			hideSpiralButton.gameObject.SetActive(false);

			titleText.enabled = true;
			bodyText.enabled = true;

			CameraUpdate = Behavior.TransformLerpUpdate(camera.transform, cameraHistoryTransform.position, cameraHistoryTransform.rotation, cameraTransitionCurve, cameraTransitionTime);
		});

		// Until a spiral button is pressed, the camera is pinned to the history transform every
		// frame.
		CameraUpdate = () =>
		{
			camera.transform.position = cameraHistoryTransform.position;
			camera.transform.rotation = cameraHistoryTransform.rotation;
		};

		IsInitialized = true;

		// The global random state is saved, seeded from the save date cast to int, and put back
		// after generation, so reopening a save reproduces its story without disturbing other
		// random users.
		var state = UnityEngine.Random.state;
		var seed = (int)data.header.date;

		UnityEngine.Random.InitState(seed);

		try
		{
			var story = StoryBuilder.GenerateStory(storyBuilderSettings, storyBuilderData, data.body.statistics);
			UnityEngine.Random.state = state;

			// The first line becomes the title, the second is dropped, and the rest are joined
			// with no separator, each empty line turning into a paragraph break.
			var lines = story.Lines();
			var firstLine = lines.First();
			var remainingLines = lines.Skip(2)
				.Select(str => str == string.Empty ? "\n\n" : str).ToArray();

			var title = firstLine;
			var body = string.Concat(remainingLines);
			titleText.text = title;
			bodyText.text = body;

			chroniclerScreen.HistoryEvents = data.body.historyEvents;
		}
		catch (Exception exception)
		{
			titleText.text = string.Empty;
			bodyText.text = "Failed to generate story.";

			Debug.LogException(exception);
		}
	}

	/// <summary>
	/// Each enable plays the chronicler's salute as already complete, then sets it talking, with
	/// the spiral screen hidden until requested.
	/// </summary>
	private void OnEnable()
	{
        chronicler.Salute();
        chronicler.SetSaluteCompelte(true);
        chronicler.Talk();

		chroniclerScreen.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (IsInitialized)
		{
			CameraUpdate.Invoke();
		}
	}
}
