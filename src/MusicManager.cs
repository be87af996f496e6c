/*
 * Selects the in-game music state from metronome events and game signals. Break, BreakSpecific or
 * BreakTo store a state name, and the next Tick switches to that state through SetState. EightBeat
 * moves to the plenty state when recent births run high. BreakSpeed reacts to the speed read from
 * SFXSpeedControl, which Awake takes from the same object.
 */
using UnityEngine;
using UnityEngine.Events;

public class MusicManager : MonoBehaviour {
	private static MusicManager instance;
	public const string TAG = "MusicManager";

	public Metronome metronome;
	public AudioStateTime timestate;
	public AudioStateAltitudeLow altitudelowstate;
	public AudioStateAltitudeHigh altitudehighstate;
	public AudioStatePlenty plentystate;
	public AudioStateFillin fillinstate;

	[System.NonSerialized]
	public int gamespeed;
	private const float DELTA_TIME = 60f;

	[System.NonSerialized]
	public float births;

	[System.NonSerialized]
	public bool playfromzero;

	private SFXSpeedControl sfxspeedcontrol;

	private string returnstate = string.Empty;

	private float songposition;

	private MusicState workingstate;
	private MusicState oldstate;

	/// <summary>
	/// Caches the instance once found; OnDestroy clears the cache, so a later call looks it up
	/// again.
	/// </summary>
	public static MusicManager GetInstance()
	{
		if(!instance)
		{
			instance = Tag.GetComponent<MusicManager>( MusicManager.TAG );
		}
		return instance;
	}
	
	void OnDestroy()
	{
		MusicManager.instance = null;
	}
	
	public string getOldState(){
		return  oldstate.stateName;
	}

	public float getdeltaTime(){
		return DELTA_TIME;
	}

	private void Beat () {
		workingstate.Beat();

		switch (returnstate){
		// Each recognised name is switched to and then cleared, so the change happens once and on
		// a tick. Any other name stays pending.
		case "audiostatealtitudelow": SetState(altitudelowstate);returnstate = string.Empty; break;
		case "audiostatealtitudehigh": SetState(altitudehighstate);returnstate = string.Empty; break;
		case "audiostatetime": SetState(timestate);returnstate = string.Empty; break;
		case "audiostatefillin": SetState(fillinstate);returnstate = string.Empty; break;
		default: break;
		}
		
		
		
	}
	
	public void SixBeat () {
		workingstate.SixBeat();
	}

	public void BreakTo(string _statename){
		workingstate.Break();
		returnstate = _statename;
	}

	public void Break () {
		returnstate = workingstate.Break();
	}

	public void BreakSpeed(bool doChange = true){
		if(doChange){
			gamespeed = sfxspeedcontrol.speed;
			// Speed 1 breaks only the time state and queues whatever Break returns. Speed 3
			// switches straight to the time state found in the scene. Speeds 0 and 2 leave the
			// music unchanged.
			switch (gamespeed){
			case 0: break;
			case 1: if(workingstate.stateName == "audiostatetime") returnstate = workingstate.Break(); break;
			case 2: break;
			case 3: SetState(FindObjectOfType<AudioStateTime>()); break;
			default: break;
			}
		}

	}

	public void BreakSpecific(MusicState _state){
		if(workingstate.stateName == _state.stateName) returnstate = workingstate.Break();
	}
	
	private void EightBeat () {
		workingstate.EightBeat();

		// births is divided by DELTA_TIME, so more than 1.8 births starts the plenty state from 0,
		// unless plenty or fillin is already playing. Each call then drains 2 births, floored at
		// 0: with 5 births the state switches and 3 remain.
		if (births/DELTA_TIME > 0.03f && workingstate.stateName != "audiostateplenty") {
			if(workingstate.stateName == "audiostatefillin")return;
			playfromzero = true;
			SetState (plentystate);
		}
		births -= 2;
		if (births<0)births = 0;
	}

	public void SetState (MusicState _state) {
		if (workingstate.stateName == _state.stateName && workingstate.currentClip().isrunning()) return;

		if (workingstate != null) {

			oldstate = workingstate;
			if (workingstate.currentClip().isrunning()) workingstate.Break();
			songposition = workingstate.getSongPosition();
		}

		workingstate = _state;

		if (songposition > workingstate.audiosource.clip.length) {
			metronome.ChangeTempo(workingstate.bpm);
			workingstate.Play(0);
		} else {
			metronome.ChangeTempo(workingstate.bpm);
			if (!playfromzero) workingstate.Play(songposition); else {workingstate.Play(0);playfromzero = false;}
		}
		
	}

	void Start () {

		metronome.Tick.AddListener(Beat);
		metronome.SixSteps.AddListener(SixBeat);
		metronome.EightMeasure.AddListener(EightBeat);

		workingstate = altitudehighstate;
		metronome.ChangeTempo (workingstate.bpm);
		workingstate.Play (0);



	}

	void Awake()
	{
		sfxspeedcontrol = GetComponent<SFXSpeedControl>();
		if (sfxspeedcontrol == null) Debug.LogError("musicmanager has no sfxspeedcontrol!",this);
	}
}
