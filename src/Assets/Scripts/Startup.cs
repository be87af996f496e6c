/*
 * Runs one-time game setup on the first Startup to start and keeps that object across scene loads.
 * Start spawns prefab lists, makes the localisation manager persist, sets key bindings, loads
 * options, volume and save data, then fires onDone. Options.Load comes before LoadVolume because
 * volume levels are read from Options, and the sceneLoaded hook reapplies them after every scene
 * change. A later Startup, such as one in a reloaded scene, destroys itself before doing any
 * setup. OnDestroy clears static state only for the kept instance.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour {

	/// <summary>
	/// LoadVolume writes to this mixer through the three exposed parameter names below. With no
	/// mixer assigned, volume setup is skipped.
	/// </summary>
	[SerializeField]
	private AudioMixer mixer;
	[SerializeField]
	private string masterVolumeName;
	[SerializeField]
	private string musicVolumeName;
	[SerializeField]
	private string effectsVolumeName;
	[Tooltip("These prefabs will be instantiated on startup")]
	[SerializeField]
	private GameObject[] prefabs;
	[Tooltip("These prefabs will only be instantiated in debug builds")]
	[SerializeField]
	private GameObject[] debugPrefabs;
	[Tooltip("These prefabs will only be instantiated in Steam builds")]
	[SerializeField]
	private GameObject[] steamPrefabs;
	/// <summary>
	/// Fired at the end of Start, once all setup above it has run.
	/// </summary>
	[SerializeField]
	private UnityEvent onDone;

	/// <summary>
	/// Set by the first Startup whose Start runs and cleared in its OnDestroy. Any other Startup
	/// that finds it set destroys its own GameObject.
	/// </summary>
	private static Startup instance;

	private void Start()
	{
		if (instance != null)
		{
			// Destroy only takes effect after the current frame's updates, so the return is what
			// stops this copy from running setup a second time.
			Destroy(gameObject);
			return;
		}
		
		instance = this;

		Debug.LogFormat("Crest {0}", "1.2");
		// Prefabs are spawned before the rest of setup, so they already exist when onDone fires.
		InstantiatePrefabs(prefabs);
		InstantiatePrefabs(steamPrefabs);
		LanguageManager.SetDontDestroyOnLoad();
		SetupInput();
		Options.Load();
		LoadVolume();
		SaveData.Init();
        ChroniclerSaveData.Init();
        onDone.Invoke();
		// DontDestroyOnLoad works only on a root GameObject. Once applied, this object survives
		// scene loads and keeps receiving sceneLoaded.
		DontDestroyOnLoad(gameObject);
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			// Only the registered instance clears the shared pools and unhooks sceneLoaded. A
			// destroyed duplicate never subscribed, so it skips this.
			Smooth.Pools.Pool.ClearAll();
			SceneManager.sceneLoaded -= OnSceneLoaded;
			instance = null;
		}
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		LoadVolume();
	}

	void InstantiatePrefabs(GameObject[] list)
	{
		foreach (var prefab in list)
		{
			Instantiate(prefab);
		}
	}

	void LoadVolume()
	{
		// Each normalized option is converted by AudioVolume.NormalizedToReal before being
		// written. A parameter name the mixer does not expose leaves that channel as it was.
		if (mixer)
		{
			mixer.SetFloat(masterVolumeName, AudioVolume.NormalizedToReal(Options.SoundMaster));
			mixer.SetFloat(musicVolumeName, AudioVolume.NormalizedToReal(Options.SoundMusic));
			mixer.SetFloat(effectsVolumeName, AudioVolume.NormalizedToReal(Options.SoundEffects));
		}
	}

	public static void SetupInput()
    {
        // Set before Init is called so the setting is already in effect when cInput initialises.
        cInput.usePlayerPrefs = false;
        cInput.Init();
        //Qwerty
        cInput.SetKey("CameraLeft", "A", "LeftArrow");
        cInput.SetKey("CameraRight", "D", "RightArrow");
        cInput.SetKey("CameraForward", "W", "UpArrow");
        cInput.SetKey("CameraBackward", "S", "DownArrow");
        cInput.SetKey("CameraUp", "R");
        cInput.SetKey("CameraDown", "F");
        cInput.SetKey("CameraDrag", "Mouse0");
        cInput.SetKey("CameraRotateOrbital", "Mouse1");
        cInput.SetKey("CameraRotateStationary", "Mouse2");
        cInput.SetKey("CameraRotateLeft", "Q");
        cInput.SetKey("CameraRotateRight", "E");

        // Drag rotation used by the nice GUI slider.
        cInput.SetKey("CameraRotateDragLeft", "Mouse Left");
        cInput.SetKey("CameraRotateDragRight", "Mouse Right");
        cInput.SetKey("CameraRotateDragUp", "Mouse Up");
        cInput.SetKey("CameraRotateDragDown", "Mouse Down");

        // Each axis combines two key names defined just above, so those keys must be set first.
        // The first name is the decreasing direction, the second the increasing one.
        cInput.SetAxis("CameraRotateDragX", "CameraRotateDragLeft", "CameraRotateDragRight", 100, 100);
        cInput.SetAxis("CameraRotateDragY", "CameraRotateDragDown", "CameraRotateDragUp", 100, 100);

        cInput.SetKey("CameraZoomIn", "Mouse Wheel Up");
        cInput.SetKey("CameraZoomOut", "Mouse Wheel Down");
        // Needed for zooming in when selecting the ZoomSlider.
        cInput.SetAxis("CameraZoom", "CameraZoomOut", "CameraZoomIn", 100, 100);

        cInput.SetKey("Speed1", "Alpha1");
        cInput.SetKey("Speed2", "Alpha2");
        cInput.SetKey("Speed3", "Alpha3");
        cInput.SetKey("Pause", "Space");

        cInput.SetKey("CommandTablet", "C");
        cInput.SetKey("WordTablet", "V");
        cInput.SetKey("Calender", "B");
        cInput.SetKey("GlobalFaith", "G");
        cInput.SetKey("Dispositions", "N");
        cInput.SetKey("WorldOverview", "O");
        cInput.SetKey("TechTree", "T");

        cInput.SetKey("MultiSelect", "LeftControl");
        cInput.SetKey("Back", "Escape");
    }

    /// <summary>
    /// Profiles 0 to 2 rebind the keyboard camera keys and panel keys under names that SetupInput
    /// defines; any other value changes nothing. Mouse, zoom, speed, Pause, MultiSelect and Back
    /// keep the bindings SetupInput gave them.
    /// </summary>
    public static void UpdateInput(int profile)
    {
        switch (profile)
        {
            case 0: // QWERTY
                cInput.ChangeKey("CameraLeft", "A", "LeftArrow");
                cInput.ChangeKey("CameraRight", "D", "RightArrow");
                cInput.ChangeKey("CameraForward", "W", "UpArrow");
                cInput.ChangeKey("CameraBackward", "S", "DownArrow");
                cInput.ChangeKey("CameraUp", "R");
                cInput.ChangeKey("CameraDown", "F");
                cInput.ChangeKey("CameraRotateLeft", "Q");
                cInput.ChangeKey("CameraRotateRight", "E");
                cInput.ChangeKey("CommandTablet", "C");
                cInput.ChangeKey("WordTablet", "V");
                cInput.ChangeKey("Calender", "B");
                cInput.ChangeKey("GlobalFaith", "G");
                cInput.ChangeKey("Dispositions", "N");
                cInput.ChangeKey("WorldOverview", "O");
                cInput.ChangeKey("TechTree", "T");
                break;
            case 1: //AZERTY
                // Q, Z and A take the physical places of QWERTY's A, W and Q, so movement and
                // rotation keys keep their positions on the keyboard.
                cInput.ChangeKey("CameraLeft", "Q", "LeftArrow");
                cInput.ChangeKey("CameraRight", "D", "RightArrow");
                cInput.ChangeKey("CameraForward", "Z", "UpArrow");
                cInput.ChangeKey("CameraBackward", "S", "DownArrow");
                cInput.ChangeKey("CameraUp", "R");
                cInput.ChangeKey("CameraDown", "F");
                cInput.ChangeKey("CameraRotateLeft", "A");
                cInput.ChangeKey("CameraRotateRight", "E");
                cInput.ChangeKey("CommandTablet", "C");
                cInput.ChangeKey("WordTablet", "V");
                cInput.ChangeKey("Calender", "B");
                cInput.ChangeKey("GlobalFaith", "G");
                cInput.ChangeKey("Dispositions", "N");
                cInput.ChangeKey("WorldOverview", "O");
                cInput.ChangeKey("TechTree", "T");
                break;
            case 2: // DVORAK
                cInput.ChangeKey("CameraLeft", "A", "LeftArrow"); //A
                cInput.ChangeKey("CameraRight", "E", "RightArrow"); //E
                cInput.ChangeKey("CameraForward", "Comma", "UpArrow"); //W
                cInput.ChangeKey("CameraBackward", "O", "DownArrow"); //S
                cInput.ChangeKey("CameraUp", "P"); //R
                cInput.ChangeKey("CameraDown", "U"); //F
                cInput.ChangeKey("CameraRotateLeft", "Quote"); //Q
                cInput.ChangeKey("CameraRotateRight", "Period"); //E
                cInput.ChangeKey("CommandTablet", "K"); //C
                cInput.ChangeKey("WordTablet", "X"); //V
                cInput.ChangeKey("Calender", "B"); //B
                cInput.ChangeKey("GlobalFaith", "G"); //G
                cInput.ChangeKey("Dispositions", "N"); //N
                cInput.ChangeKey("WorldOverview", "O"); //O
                cInput.ChangeKey("TechTree", "T"); //T
                break;
        }
    }

	public void SwitchScene(string scene)
	{
		// LoadScene replaces the open scenes by default. This persisting object stays, and the
		// load triggers OnSceneLoaded, which reapplies volume.
		SceneManager.LoadScene(scene);
	}
}
