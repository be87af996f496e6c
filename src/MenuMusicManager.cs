/*
 * Drives the menu and intro music from the metronome. Start subscribes to the Tick, SixSteps and
 * EightMeasure events and starts the menu state. Each Tick forwards the beat to the current state
 * and then runs checkact, so intro stages chosen through setact take effect on the next beat.
 * SetState swaps the current state and carries the song position across. Separate coroutines on
 * unscaled time fade the two ambience sources in and out.
 */
using UnityEngine;
using System.Collections;

public class MenuMusicManager : MonoBehaviour {
	public Metronome metronome;
	public AudioStateMenu menumusicstate;
	public AudioStateMenu introrainstickstate;
	public AudioStateMenu introrumblestate;
	public AudioStateMenu introzarathustrastate;
	public AudioStateMenu introtaikostate;
	public AudioStateMenu introselectstate;
	public AudioStateMenu introeeriestate;
	public AudioStateMenu introtalkingstate;

	[System.NonSerialized]
	public bool playfromzero;

	[System.NonSerialized]
	public int act;
	/// <summary>
	/// Starts at a value no case uses, so the first checkact after Start sees act (0 by default) as
	/// changed and runs case 0.
	/// </summary>
	private int oldact = 22;

	private string returnstate = string.Empty;

	private float songposition;

	private MusicState workingstate;
	private MusicState oldstate;

	public AudioSource fireAmbience,waterAmbience;
	public float waterVolume,fireVolume;
	public float fadeInTime,fadeOutTime;

	public string getOldState(){
		return  oldstate.stateName;
	}

	/// <summary>
	/// Only a real change is recorded: the previous value moves to oldact, so the next checkact
	/// sees a difference and runs that stage once.
	/// </summary>
	public void setact(int _act){
		if (_act != act) {oldact = act; act = _act;}
	}

	public void voice(int i)
	{
	}

	/// <summary>
	/// Runs on every tick but does work only when act differs from oldact. Case 0 stops each intro
	/// state whose clip is running and restarts the menu music; cases 1 to 9 start, stop or re-time
	/// the intro layers; other values only update oldact.
	/// </summary>
	public void checkact(){
		if (act != oldact) {
			oldact = act;

			switch(act){
			case 0: 
				{
					if (introeeriestate.currentClip().isrunning()){introeeriestate.Stop();}
					if (introtalkingstate.currentClip().isrunning()){introtalkingstate.Stop();}
					if (introrainstickstate.currentClip().isrunning()){introrainstickstate.Stop();}
					if (introrumblestate.currentClip().isrunning()){introrumblestate.Stop();}
					if (introzarathustrastate.currentClip().isrunning()){introzarathustrastate.Stop();}
					if (introselectstate.currentClip().isrunning()){introselectstate.Stop();}
					if (introtaikostate.currentClip().isrunning()){introtaikostate.Stop();}
					menumusicstate.Play(0);
				}
				break;
			case 1: 
				{ 
					menumusicstate.Stop(); 
					introrainstickstate.setspeed(introrainstickstate.fadeInSpeed); 
					introrainstickstate.Play(0);
					introrumblestate.setspeed(introrumblestate.fadeInSpeed);
					introrumblestate.Play(0.2f);}
				break;
			case 2:  
				{ 
					introselectstate.setspeed(20);
					introselectstate.PlayOneShot(); 
					introzarathustrastate.setspeed(introzarathustrastate.fadeInSpeed); 
					introzarathustrastate.Play(0);
				}
				break;
			case 3:  
				{
					introselectstate.PlayOneShot(); 
					introtaikostate.setspeed(introtaikostate.fadeInSpeed); 
					introtaikostate.Play(0);
				}
				break;
			case 4: 
				{
					introselectstate.PlayOneShot(); 
					introrainstickstate.setspeed(introrainstickstate.fadeOutSpeed);
					introrainstickstate.Stop(); 
				}
				break;
			case 5: 
				{
					introselectstate.PlayOneShot(); 
					introrumblestate.setspeed(introrumblestate.fadeOutSpeed);
					introrumblestate.Stop(); 
				}
				break;
			case 6:  
				{ 
					introselectstate.PlayOneShot(); 
				}
				break;
			case 7:  
				{ 
					introselectstate.PlayOneShot();
					introeeriestate.setspeed(20);
					introeeriestate.PlayOneShot();
				}
				break;
				
			case 8: 
				{
					introselectstate.PlayOneShot();
					introtalkingstate.setspeed(20);
					introtalkingstate.PlayOneShot(); 
				}
				break;

			case 9: 
				{
					introzarathustrastate.setspeed(introzarathustrastate.fadeOutSpeed);
					introzarathustrastate.Stop(); 
				}
				break;
			default: break;
			}
		}
	}

	private void Beat () {
		workingstate.Beat();

		checkact ();

		// A pending name set by Break or BreakTo is consumed here on the next tick; the menu name
		// is cleared with no state switch.
		switch (returnstate){
		case "menumusicstatemain": returnstate = string.Empty; break;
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


	public void BreakSpecific(MusicState _state){
		if(workingstate.stateName == _state.stateName) returnstate = workingstate.Break();
	}
	
	private void EightBeat () {
		workingstate.EightBeat();
	}

	public void PlayState(MusicState _state){
		if (workingstate.stateName == _state.stateName && workingstate.currentClip().isrunning()) return;
	}

	/// <summary>
	/// Breaks the current state, keeps it as oldstate and starts the new one at the old song
	/// position so the layers stay in step, after retempoing the metronome to the new bpm. A
	/// position past the new clip's length restarts at 0, and playfromzero also forces 0 and is
	/// cleared after one use.
	/// </summary>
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

		workingstate = menumusicstate;
		metronome.ChangeTempo(workingstate.bpm);
		workingstate.Play(0);

	}

	public void FadeInAmbience(){
		StartCoroutine(FadeIn(fireAmbience,fireVolume));
		StartCoroutine(FadeIn(waterAmbience,waterVolume));
	}
	
	public void FadeOutAmbience(){
		// Stopping every coroutine first cancels any fade-in still running, which would otherwise
		// keep raising the volume against the fade-out.
		StopAllCoroutines();

		StartCoroutine(FadeOut(fireAmbience,fireVolume));
		StartCoroutine(FadeOut(waterAmbience,waterVolume));
	}
	
	/// <summary>
	/// Adds Time.unscaledDeltaTime / fadeInTime per frame, so the target is reached in about volume
	/// × fadeInTime seconds: volume 0.5 with fadeInTime 2 takes about 1 second, even at timeScale
	/// 0. The last assignment clamps the final step's overshoot.
	/// </summary>
	IEnumerator FadeIn(AudioSource source,float volume){
		source.volume=0;
		source.Play();

		while (source.volume<volume){
			
			
			source.volume += (Time.unscaledDeltaTime / fadeInTime); 
			yield return null;
		}
		
		source.volume=volume;
	}
	
	IEnumerator FadeOut(AudioSource source,float volume){
		
		
		// Lowers the volume until it falls below 0.1, then snaps it to 0 and stops the source.
		while (source.volume>0.1f){
			
			source.volume -=   (Time.unscaledDeltaTime / fadeOutTime); 
			yield return null;
		}

		source.volume=0;
		source.Stop();
		

	}

}
