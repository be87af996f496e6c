/*
 * Moves the view between the overworld and an additively loaded underworld scene that holds an
 * advisor screen and a chronicler screen. Initialize starts the scene load, and Update calls
 * InitLevel once it finishes; GoToScreen ignores requests until then. Entering the underworld
 * pauses game time and dives the camera rig toward a raycast target while a GUI overlay darkens,
 * then ShowAncestorScreen swaps cameras, skybox and object sets. Leaving fades to opaque on
 * fadeTimer, restores the overworld, then reverses the dive while the overlay clears, ending in
 * HideAncestorScreen. Switching between the two screens instead waits on underworld camera
 * animator states.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AncestorScreen : MonoBehaviour {

	public enum ScreenMode { Overworld, Advisor, Chronicler }

	#region Transition
	[Header("Transition")]
	[SerializeField] [Tooltip("The line on which we interpolate the dive angle and position")] private AnimationCurve diveCurve;

	[SerializeField] [Tooltip("The angle at which the target position for the dive is chosen. (90 is straight down, 0 is straight ahead)")]
	private float TravelLineDiveAngle = 35f;
	[SerializeField] [Tooltip("The target Pitch Angle during the dive, should be same as first frame of underworld camera animation.")]
	private float DiveTargetPitch = 70f;
	/// <summary>
	/// Seconds for the dive phase. fadeTimer gets 0.6 of it (2 gives 1.2 s), but only as read in
	/// Initialize, while transitionTimer's delay is reapplied on every accepted GoToScreen.
	/// </summary>
	public float transitionTime = 2;

	/// <summary>
	/// While fadein or fadeout is set, false means Update runs the fadeTimer phase and OnGUI reads
	/// fadeTimer; true means the transitionTimer phase drives both.
	/// </summary>
	private bool faded = true;
	[SerializeField] [Tooltip("The objects that are activated when switching to the overworld")]
	private List<GameObject> OverworldObjects;
	[SerializeField] private Texture FadedTexture;
	/// <summary>
	/// Holds one screen request that arrived while an information page was open; Update replays it
	/// once no page is open and no switch or panel fade-in is pending.
	/// </summary>
	class OrderedTransition {
		public ScreenMode screenMode;
		public OrderedTransition(ScreenMode mode) {
			screenMode = mode;
		}
	}
	OrderedTransition orderedTransition;
	bool fadein;
	bool fadeout;
	/// <summary>
	/// Set when the dive ends; Update keeps it until the underworld camera animator reaches the
	/// target screen's tagged state, then fades that screen's panel in.
	/// </summary>
	bool fadeToUnderworld;

	Timer transitionTimer;
	Timer fadeTimer;
	bool transitioning;
	/// <summary>
	/// True while the underworld camera moves between the advisor and chronicler views; it
	/// suppresses the overlay, blocks queued requests and overworld returns, and ShowAncestorScreen
	/// clears it.
	/// </summary>
	bool underWorldSwitch;

	[SerializeField] private ScriptableSpeed scriptableSpeed;
	[SerializeField] private MusicPlaylist musicManager;
	[SerializeField] private EnvironmentalSoundManager environmentalSound;

	public bool Transitioning { get { return transitioning; } }
	#endregion
	#region Variables
	private AdvisorScreen advisorScreen;
	private CanvasGroupController advisorScreenCGController; //used for managing fade out for transition back to overworld
	private ChroniclerScreen chroniclerScreen;
	private CanvasGroupController chroniclerScreenCGController;

	#region Ancestor Screen
	[Header("Ancestor Screen")]
	public ScreenMode currentScreenMode;
	public ScreenMode targetScreenMode;
	public CameraController worldCamera;
	[SerializeField] private Transform cameraRig;
	[SerializeField] private float maximumDiveDistance;
	float maxDistSqr;
	#endregion

	#region WorldHelpers
	GameTime gTime;
	#endregion

	#region Visuals
 	[SerializeField] private Material underWorldSkyBox;
	[SerializeField] private Material overWorldSkyBox;

	[SerializeField] private float UnderWorldGUIFadeTime = .2f; //time to fade gui panel in chronicler animation
	#endregion

	[System.NonSerialized] public bool isAncestorScreenActive;
	[System.NonSerialized] public bool isChroniclerScreenActive;
	[System.NonSerialized] public bool showInformationScreen;

	AdvisorManager advisorManager;
	/// <summary>
	/// Dive end pose and also the start of the return climb; GoToScreen computes it only when
	/// entering from the overworld.
	/// </summary>
	private Vector3 TargetPosition;
	private Vector3 oldCameraPosition;
	private Vector3 oldCameraRotation;
	private float oldSpeed;
	/// <summary>
	/// Both take GUI.color's RGB at Initialize; oldColor is fully transparent, fadedColor fully
	/// opaque, and OnGUI lerps the overlay between them.
	/// </summary>
	private Color oldColor;
	private Color fadedColor;
	private Vector3 TargetRotation;

	private List<GameObject> AdvisorObjects = Memory.New<List<GameObject>>();
	private List<GameObject> ChroniclerObjects = Memory.New<List<GameObject>>();
	private List<GameObject> SharedAncestorObjects = Memory.New<List<GameObject>>();

	private Camera ancestorCamera;

	string informationPageName = "Ancestors";

	private bool sceneFinishedLoading;
	private bool initializedLoading;
	private AsyncOperation loadEvent;
	private ThreadPriority tPriority;

	Animator underWorldCameraAnimator;
	int cameraInstantChroniclerID;
	int cameraInstantAdvisorsID;

	int cameraAdvisorsTransitionID;
	int cameraChroniclerTransitionID;
	int cameraOverworldTransitionID;
	int cameraResetID;
	#endregion

	/// <summary>
	/// Must run first: it creates both timers, captures the overlay colors and stores the
	/// AdvisorManager that InitLevel later passes to the advisor screen, then starts the load.
	/// </summary>
	public void Initialize(AdvisorManager AdvisorManager)
	{
		transitionTimer = new Timer(transitionTime);
		fadeTimer = new Timer(.6f *transitionTime);
		advisorManager = AdvisorManager;
		showInformationScreen = false;
		Color g = GUI.color;
		fadedColor = new Color(g.r, g.g, g.b, 1.0f);
		oldColor = new Color(g.r, g.g, g.b, 0.0f);
		gTime = GameTime.GetInstance();
		oldSpeed = gTime.timeScale;
		maxDistSqr = maximumDiveDistance *maximumDiveDistance;

		// Only lights present before the underworld load starts are collected; all
		// OverworldObjects are hidden in the underworld and shown again on return.
		Light[] OverworldLights = (Light[])FindObjectsOfType(typeof(Light));
		for (int i = 0; i < OverworldLights.Length; i++)
		{
			OverworldObjects.Add(OverworldLights[i].gameObject);
		}

		LoadLevel();
	}
	
	/// <summary>
	/// Saves the current background loading priority and lowers it for the load; InitLevel restores
	/// it, and initializedLoading lets Update start polling.
	/// </summary>
	void LoadLevel()
	{
		initializedLoading = true;
		loadEvent = SceneManager.LoadSceneAsync("Underworld", LoadSceneMode.Additive);
		if (loadEvent != null)
		{
			loadEvent.priority = 0;
		}
		tPriority = Application.backgroundLoadingPriority;
		Application.backgroundLoadingPriority = ThreadPriority.Low;
	}

	/// <summary>
	/// Runs once when the load completes: finds the underworld camera, animator, panels and tagged
	/// object groups, wires the advisor screen to the manager, then deactivates the camera and
	/// every ancestor object so the overworld is unchanged until a screen is shown.
	/// </summary>
	void InitLevel()
	{
		Application.backgroundLoadingPriority = tPriority;
		sceneFinishedLoading = true;
		var scene = GameObject.FindGameObjectWithTag("UnderWorldScene");
		ancestorCamera = scene.GetComponentInChildren<Camera>();

		underWorldCameraAnimator = ancestorCamera.GetComponent<Animator>();
		underWorldCameraAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
		cameraAdvisorsTransitionID = Animator.StringToHash("Advisors");
		cameraInstantAdvisorsID = Animator.StringToHash("InstantAdvisor");
		cameraChroniclerTransitionID = Animator.StringToHash("Chronicler");
		cameraInstantChroniclerID = Animator.StringToHash("InstantChronicler");
		cameraOverworldTransitionID = Animator.StringToHash("Return");
		cameraResetID = Animator.StringToHash("Reset");

		// The listener is enabled, but its camera object is deactivated below, so it only hears
		// once ShowAncestorScreen activates that camera.
		AudioListener audio = ancestorCamera.GetComponent<AudioListener>();
		audio.enabled = true;
		ancestorCamera.gameObject.SetActive(false);

		// Shared objects appear on both screens: the tagged ones, the scene's lights, the UI
		// canvas and the overworld button.
		SharedAncestorObjects = new List<GameObject>(GameObject.FindGameObjectsWithTag("AncestorObjectsShared"));
		var lights = scene.GetComponentsInChildren<Light>();
		for (int i = 0; i < lights.Length; i++)
		{
			SharedAncestorObjects.Add(lights[i].gameObject);
		}

		GameObject ancestorUICanvas = GameObject.FindGameObjectWithTag("UnderWorldCanvas");
		SharedAncestorObjects.Add(ancestorUICanvas);


		advisorScreen = ancestorUICanvas.GetComponentInChildren<AdvisorScreen>();
		advisorManager.advisorScreen = advisorScreen;
		advisorScreenCGController = advisorScreen.gameObject.GetComponent<CanvasGroupController>();


		// Only the first object with this tag is taken, whereas the chronicler group takes every
		// tagged object.
		AdvisorObjects.Add(GameObject.FindGameObjectWithTag("AdvisorObjects"));
		advisorScreen.Initialize(advisorManager);

		SharedAncestorObjects.Add(advisorScreen.OverworldButton.gameObject);
		for (int i = 0; i < AdvisorObjects.Count; i++)
		{
			AdvisorObjects[i].SetActive(false);
		}

		ChroniclerObjects = new List<GameObject>
			(GameObject.FindGameObjectsWithTag("ChroniclerObjects"));
		chroniclerScreen = ChroniclerScreen.instance;
		chroniclerScreenCGController = chroniclerScreen.gameObject.GetComponent<CanvasGroupController>();
		for (int i = 0; i < ChroniclerObjects.Count; i++)
		{
			ChroniclerObjects[i].SetActive(false);
		}

		for (int i = 0; i < SharedAncestorObjects.Count; i++)
		{
			SharedAncestorObjects[i].SetActive(false);
		}
	}

	void Update()
	{
		#region Update Checks
		if (initializedLoading && !sceneFinishedLoading)
		{
			if (loadEvent != null && loadEvent.isDone && loadEvent.progress == 1)
			{
				InitLevel();
			}
		}

		// A queued request is tried once and cleared straight after, whether or not GoToScreen
		// accepted it.
		if (!underWorldSwitch && !fadeToUnderworld && !InformationPanel.instance.IsAnyPageOpen)
		{
			if (orderedTransition != null)
			{
				GoToScreen(orderedTransition.screenMode);
				RemoveOrderedTransition();
			}
		}

		if ((underWorldSwitch || fadeToUnderworld))
		{
			if ((targetScreenMode == ScreenMode.Chronicler &&
				underWorldCameraAnimator.GetCurrentAnimatorStateInfo(0).IsTag("ChroniclerCamera")) ||
				(targetScreenMode == ScreenMode.Advisor &&
				underWorldCameraAnimator.GetCurrentAnimatorStateInfo(0).IsTag("AdvisorsCamera")))
			{
				if (underWorldSwitch)
				{
					// A screen switch completes through ShowAncestorScreen, which swaps object
					// sets; after a dive the objects are already set, so only the panel fades in.
					ShowAncestorScreen();
				}
				else if (fadeToUnderworld)
				{
					fadeToUnderworld = false;
					if (targetScreenMode == ScreenMode.Chronicler)
					{
						chroniclerScreenCGController.Show(UnderWorldGUIFadeTime);
					}
					else if (targetScreenMode == ScreenMode.Advisor)
					{
						advisorScreenCGController.Show(UnderWorldGUIFadeTime);
					}
				}
			}
		}
		else if (transitioning && faded)
		{
			// With the ancestor screen active this is the return climb from the dive target to the
			// saved pose, timed on unscaled time.
			if (isAncestorScreenActive)
			{
				if (transitionTimer.AddTime(Time.unscaledDeltaTime))
				{
					transitioning = false;
					transitionTimer.Reset();
					HideAncestorScreen();
				}
				else
				{
					// With a linear diveCurve, at 25% progress the rig sits a quarter of the way
					// from TargetPosition toward oldCameraPosition.
					cameraRig.localEulerAngles = Vector3.Slerp(TargetRotation, oldCameraRotation, diveCurve.Evaluate(transitionTimer.GetPercentDone()));
					cameraRig.position = Vector3.Lerp(TargetPosition, oldCameraPosition, diveCurve.Evaluate(transitionTimer.GetPercentDone()));
				}
			}
			else // if going into ancestor world
			{
				// When the dive timer completes the overlay is fully opaque, so panels are hidden
				// instantly, the underworld is shown, and fadeToUnderworld defers the panel fade
				// until the camera arrives.
				if (transitionTimer.AddTime(Time.unscaledDeltaTime))
				{
					advisorScreenCGController.Hide(0);
					chroniclerScreenCGController.Hide(0);
					transitioning = false;
					transitionTimer.Reset();
					ShowAncestorScreen();
					fadeToUnderworld = true;
				}
				else
				{
					cameraRig.localEulerAngles = Vector3.Slerp(oldCameraRotation, TargetRotation, diveCurve.Evaluate(transitionTimer.GetPercentDone()));
					cameraRig.position = Vector3.Lerp(oldCameraPosition, TargetPosition, diveCurve.Evaluate(transitionTimer.GetPercentDone()));
				}
			}
		}
		else if (!faded)
		{
			if (fadeTimer.AddTime(Time.unscaledDeltaTime))
			{
				if (fadein || fadeout)
				{
					faded = true;
					fadein = false;
					fadeout = false;
					if (isAncestorScreenActive)
					{
						underWorldCameraAnimator.SetTrigger(cameraResetID);

						ancestorCamera.gameObject.SetActive(false);
						cameraRig.gameObject.SetActive(true);
						RenderSettings.skybox = overWorldSkyBox;
						RenderSettings.fog = true;
						DynamicGI.UpdateEnvironment();
						for (int i = 0; i < AdvisorObjects.Count; i++)
						{
							AdvisorObjects[i].SetActive(false);
						}
						for (int i = 0; i < ChroniclerObjects.Count; i++)
						{
							ChroniclerObjects[i].SetActive(false);
						}
						for (int i = 0; i < SharedAncestorObjects.Count; i++)
						{
							SharedAncestorObjects[i].SetActive(false);
						}
						for (int i = 0; i < OverworldObjects.Count; i++)
						{
							OverworldObjects[i].SetActive(true);
						}
						fadein = true;
					}
					else
					{
						isAncestorScreenActive = true;
					}
				}
			}
		}
		#endregion
	}

	#region Interface
	void OnGUI()
	{
		if(underWorldSwitch)
		{
			return;
		}

		// fadein lerps the full-screen texture from opaque to clear and fadeout the reverse, timed
		// by fadeTimer in the fade phase and transitionTimer in the dive phase; the flag is
		// cleared here once transitionTimer completes.
		if (fadein)
		{
			if (faded)
			{
				if (transitionTimer.GetPercentDone() < 1.0f)
				{
					GUI.color = Color.Lerp(fadedColor, oldColor, transitionTimer.GetPercentDone());
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), FadedTexture);
				}
				else
				{
					fadein = false;
				}
			}
			else
			{
				GUI.color = Color.Lerp(fadedColor, oldColor, fadeTimer.GetPercentDone());
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), FadedTexture);
			}
		}
		else if (fadeout)
		{
			if (faded)
			{
				if (transitionTimer.GetPercentDone() < 1.0f)
				{
					GUI.color = Color.Lerp(oldColor, fadedColor, transitionTimer.GetPercentDone());
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), FadedTexture);
				}
				else
				{
					fadeout = false;
				}
			}
			else
			{
				GUI.color = Color.Lerp(oldColor, fadedColor, fadeTimer.GetPercentDone());
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), FadedTexture);
			}
		}
	}

	/// <summary>
	/// Single entry point for screen changes. Requests are dropped while a transition or fade runs,
	/// before the scene is ready, or for the screen already targeted; opening the chronicler with
	/// showInformationScreen set opens the info page, which makes the request queue until that page
	/// closes.
	/// </summary>
	public void GoToScreen(ScreenMode targetScreen)
	{
		if (transitioning || fadein || fadeout || !sceneFinishedLoading)
		{
			return;
		}
		if (targetScreen == targetScreenMode)
		{
			return;
		}

		if(targetScreen == ScreenMode.Chronicler)
		{
			if(showInformationScreen)
			{
				InformationPanel.instance.Open(informationPageName, false);
			}
		}

		if (InformationPanel.instance.IsAnyPageOpen)
		{
			OrderTransition(targetScreen);
			return;
		}

		if (targetScreen == ScreenMode.Advisor)
		{
			AnalyticHelper.GotoAdvisors();
		}
		else if (targetScreen == ScreenMode.Chronicler)
		{
			AnalyticHelper.GotoChronicler();
		}

		UpdateTutorialFlagsByScreenMode(targetScreen);

		underWorldSwitch = false;
		targetScreenMode = targetScreen;

		transitioning = true;
		transitionTimer.delay = transitionTime;
		// Entering from the overworld: the rig pose and game speed are saved for
		// HideAncestorScreen, and game time stays stopped and interaction locked for the whole
		// stay.
		if (!isAncestorScreenActive && targetScreenMode != ScreenMode.Overworld)
		{
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldOpen, 1f);
			musicManager.SwitchBetweenUnderworld(true);
			worldCamera.enabled = false;
			oldCameraPosition = cameraRig.position;
			oldCameraRotation = cameraRig.localEulerAngles;
			oldSpeed = gTime.timeScale;
			gTime.timeScale = 0.000f;
			scriptableSpeed.lockInteractivity = true;
			// faded true with fadeout set makes Update run the dive and OnGUI darken the screen
			// over transitionTimer.
			faded = true;
			fadeout = true;
			fadein = false;
			Vector3 rayDir = Quaternion.AngleAxis(TravelLineDiveAngle, cameraRig.right) * cameraRig.forward; //instead, use a quaternion axis
			Ray checkRay = new Ray(cameraRig.position, rayDir);
			
			Debug.DrawRay(cameraRig.position, rayDir, Color.yellow, 10);

			RaycastHit hit;
			// Target is the first collider hit within 300 units, else the ray's crossing of the
			// y=0 plane; if both miss, TargetPosition keeps its previous value.
			if(Physics.Raycast(checkRay, out hit, 300))
			{
				TargetPosition = hit.point;
			}
			else
			{
				Plane ground = new Plane(Vector3.up, Vector3.zero);
				
				float dist = 0;
				if(ground.Raycast(checkRay, out dist))
				{
					TargetPosition = checkRay.GetPoint(dist);
				}
			}
			// The target is lifted 10 units, then clamped: with maximumDiveDistance 50 (maxDistSqr
			// 2500), a target 80 units away becomes the ray point 50 units out, without the lift.
			TargetPosition.y += 10;
			float distSqr = Vector3.SqrMagnitude(TargetPosition - cameraRig.position);
			if(distSqr > maxDistSqr)
			{
				TargetPosition = checkRay.GetPoint(maximumDiveDistance);
			}
			TargetRotation = new Vector3(DiveTargetPitch, cameraRig.localEulerAngles.y, 0);
		}
		else if (targetScreen == ScreenMode.Overworld)
		{
			// Leaving the underworld: the Return animation starts and the fade phase begins with
			// faded false, leading into the Update path that restores the overworld.
			environmentalSound.isInUnderworld = false;
			musicManager.SwitchBetweenUnderworld(false);
			underWorldCameraAnimator.SetTrigger(cameraOverworldTransitionID);

			fadeTimer.Reset();
			fadeout = true;
			fadein = false;
			faded = false;
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldClose, 1f);

            if (currentScreenMode == ScreenMode.Advisor)
            {
                advisorScreen.ClearAdvice(-1);
            }
		}
		else if (targetScreen == ScreenMode.Chronicler &&
			currentScreenMode == ScreenMode.Advisor)
		{
			// Stays in the underworld: no fade or dive, transitioning is cleared, and Update calls
			// ShowAncestorScreen once the camera animation reaches the target state.
			underWorldSwitch = true;
			faded = false;
			fadeout = false;
			fadein = false;
			transitioning = false;
			advisorScreen.ClearAdvice(-1);
			underWorldCameraAnimator.SetTrigger(cameraChroniclerTransitionID);

			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldCharacterChange, 1f);
		}
		else if (targetScreen == ScreenMode.Advisor &&
			currentScreenMode == ScreenMode.Chronicler)
		{
			underWorldSwitch = true;
			faded = false;
			fadeout = false;
			fadein = false;
			transitioning = false;
			underWorldCameraAnimator.SetTrigger(cameraAdvisorsTransitionID);
			SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldCharacterChange, 1f);
        }
	}

	/// <summary>
	/// ChroniclerEverShown is only set here; the other flags track the current screen, and
	/// returning to the overworld clears the underworld and advisor flags.
	/// </summary>
	private void UpdateTutorialFlagsByScreenMode(ScreenMode mode)
	{
		bool isInAnyAncestorScreen = mode == ScreenMode.Advisor || mode == ScreenMode.Chronicler;
		if (mode == ScreenMode.Chronicler)
		{
			TutorialFlags.Set(TutorialFlags.Flag.ChroniclerShown);
			TutorialFlags.Set(TutorialFlags.Flag.ChroniclerEverShown);
		}
		else
		{
			TutorialFlags.Clear(TutorialFlags.Flag.ChroniclerShown);
		}
		if (isInAnyAncestorScreen)
		{
			TutorialFlags.Set(TutorialFlags.Flag.UnderworldShown);
		}
		else
		{
			TutorialFlags.Clear(TutorialFlags.Flag.UnderworldShown);
			TutorialFlags.Clear(TutorialFlags.Flag.AdvisorsButtonPressed);
			TutorialFlags.Clear(TutorialFlags.Flag.AdvisorsShown);
		}
	}

	public void AdvisorScreenButtonPressed()
	{
		GoToAdvisorScreen();
		TutorialFlags.Set(TutorialFlags.Flag.AdvisorsButtonPressed);
	}

	public void GoToAdvisorScreen()
	{
		GoToScreen(ScreenMode.Advisor);
	}
	public void GoToChroniclerScreen()
	{
		GoToScreen(ScreenMode.Chronicler);
	}
	/// <summary>
	/// Refuses during a screen switch, when already in the overworld, or while the current panel is
	/// not fully shown; otherwise both panels fade out as the return starts.
	/// </summary>
	public void GoToOverworldScreen()
	{


		if (underWorldSwitch)
		{
			return;
		}
		if (currentScreenMode == ScreenMode.Overworld)
		{
			return;
		}
		if (currentScreenMode == ScreenMode.Advisor)
		{
			if (!advisorScreenCGController.IsShown)
			{
				return;
			}
		}
		if (currentScreenMode == ScreenMode.Chronicler)
		{
			if (!chroniclerScreenCGController.IsShown)
			{
				return;
			}
		}

		if (advisorScreenCGController.IsShown)
		{
			advisorScreenCGController.Hide(UnderWorldGUIFadeTime);
		}
		if (chroniclerScreenCGController.IsShown)
		{
			chroniclerScreenCGController.Hide(UnderWorldGUIFadeTime);
		}

		GoToScreen(ScreenMode.Overworld);
	}

	

	/// <summary>
	/// Rig off, ancestor camera on, underworld skybox without fog, overworld objects hidden and
	/// shared ones shown, then the target screen's object set is activated.
	/// </summary>
	public void ShowAncestorScreen()
	{
		cameraRig.gameObject.SetActive(false);
		ancestorCamera.gameObject.SetActive(true);
		RenderSettings.skybox = underWorldSkyBox;
		RenderSettings.fog = false;
		DynamicGI.UpdateEnvironment();
		isAncestorScreenActive = true;
        for (int i = 0; i < OverworldObjects.Count; i++)
        {
            OverworldObjects[i].SetActive(false);
        }
        for (int i = 0; i < SharedAncestorObjects.Count; i++)
        {
            SharedAncestorObjects[i].SetActive(true);
        }
		if (targetScreenMode == ScreenMode.Advisor)
		{
			for (int i = 0; i < ChroniclerObjects.Count; i++)
			{
				ChroniclerObjects[i].SetActive(false);
			}
			for (int i = 0; i < AdvisorObjects.Count; i++)
			{
				AdvisorObjects[i].SetActive(true);
			}

			// After a dive the camera jumps straight to the screen through the Instant trigger;
			// during a switch it is already there, so the panel only fades in.
			if(!underWorldSwitch)
			{
				underWorldCameraAnimator.SetTrigger(cameraInstantAdvisorsID);
				advisorScreen.Show();
			}
			else
			{
				advisorScreenCGController.Show(UnderWorldGUIFadeTime);
			}
		}
		else if (targetScreenMode == ScreenMode.Chronicler)
		{
			if(!underWorldSwitch)
			{
				underWorldCameraAnimator.SetTrigger(cameraInstantChroniclerID);
			}
			else
			{
				chroniclerScreenCGController.Show(UnderWorldGUIFadeTime);
			}
			advisorScreen.isAdvisorScreenActive = false;
			for (int i = 0; i < AdvisorObjects.Count; i++)
			{
				AdvisorObjects[i].SetActive(false);
			}
			for (int i = 0; i < ChroniclerObjects.Count; i++)
			{
				ChroniclerObjects[i].SetActive(true);
			}
		}
		else
		{
			fadein = true;
		}
		currentScreenMode = targetScreenMode;

        environmentalSound.isInUnderworld = true;
        underWorldSwitch = false;
        fadeout = false;
        faded = false;
	}

	/// <summary>
	/// Same guards as GoToOverworldScreen; both object sets stay active while the camera moves, and
	/// ShowAncestorScreen later deactivates the one not shown.
	/// </summary>
	public void SwitchUnderworldScreen()
	{
		if (underWorldSwitch)
		{
			return;
		}

		if (currentScreenMode == ScreenMode.Advisor)
		{
			if (!advisorScreenCGController.IsShown)
			{
				return;
			}
		}
		if (currentScreenMode == ScreenMode.Chronicler)
		{
			if (!chroniclerScreenCGController.IsShown)
			{
				return;
			}
		}

		if (currentScreenMode == ScreenMode.Chronicler)
		{
			GoToScreen(ScreenMode.Advisor);
		}
		else if (currentScreenMode == ScreenMode.Advisor)
		{
			GoToScreen(ScreenMode.Chronicler);
		}
		for (int i = 0; i < ChroniclerObjects.Count; i++)
		{
			ChroniclerObjects[i].SetActive(true);
		}
		for (int i = 0; i < AdvisorObjects.Count; i++)
		{
			AdvisorObjects[i].SetActive(true);
		}

		if (advisorScreenCGController.IsShown)
		{
			advisorScreenCGController.Hide(UnderWorldGUIFadeTime);
		}
		if (chroniclerScreenCGController.IsShown)
		{
			chroniclerScreenCGController.Hide(UnderWorldGUIFadeTime);
		}
		SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.underworldCharacterChange, 1f);

	}

	/// <summary>
	/// Final step of the return: restores the game speed, rig pose and camera control saved when
	/// the dive began, and unlocks interaction.
	/// </summary>
	public void HideAncestorScreen()
	{
		fadein = false;
		fadeout = false;
		isAncestorScreenActive = false;
		advisorScreen.isAdvisorScreenActive = false;
		gTime.timeScale = oldSpeed;
		scriptableSpeed.lockInteractivity = false;
		cameraRig.position = oldCameraPosition;
		cameraRig.localEulerAngles = oldCameraRotation;
		worldCamera.enabled = true;
		currentScreenMode = ScreenMode.Overworld;

	}
	#endregion

	/// <summary>
	/// Only one request is kept; a newer one replaces an older one.
	/// </summary>
	void OrderTransition(ScreenMode mode)
	{
		orderedTransition = new OrderedTransition(mode);
	}

	void RemoveOrderedTransition()
	{
		orderedTransition = null;
	}
}
