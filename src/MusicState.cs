/*
 * Base class for a music layer. Awake adds a looping AudioSource and an AudioFade, loads the first
 * MusicClip and sets the fade speed from that clip's bpm. Play and Stop pair a clip's running flag
 * with a fade in or out. Next steps through the clip list with wrap-around, and subclasses
 * override the beat hooks and Break.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class MusicState : MonoBehaviour {
	public string stateName;

	public UnityEngine.Audio.AudioMixerGroup mixerGroup;
	
	[System.NonSerialized]
	public AudioSource audiosource;

	[System.NonSerialized]
	public bool fading;
	
	[System.NonSerialized]
	public float bpm;

	public List<MusicClip> musicClips;
	protected int i;

	protected MusicManager musicmanager;
	protected MusicClip tempclip;
	private AudioFade audiofade;

	float songposition;
	float timeplayed;

	float timer;

	void Awake () {
		musicmanager = MusicManager.GetInstance();
		stateName = "musicstate";
		audiosource = gameObject.AddComponent<AudioSource>();
		audiofade = gameObject.AddComponent<AudioFade>();
		
		audiosource.loop = true;
		audiosource.playOnAwake = false;
		audiosource.bypassReverbZones = true;
		
		audiosource.outputAudioMixerGroup = mixerGroup;

		// The state needs at least one clip; with none, tempclip stays null and only an error is
		// logged.
		if (musicClips.Count > 0) {
			tempclip = musicClips[0];
			audiosource.clip = tempclip.clip;
			bpm = tempclip.bpm;
			setspeed();
		} else Debug.LogError(stateName + ": no. of clips in state is 0!",this);
		audiosource.volume = 0f;
		
		audiofade.ignoreTimeScale = true;
		audiofade.max = 1f;
		audiofade.min = 0f;
		audiofade.startStop = true;
		audiofade.onStart = ValueFade.StartAction.Nothing;
		setspeed();

		timer = 0;
	}

	void Start () {
		StateStart();
	}

	public bool nearlydone(){
		if (audiosource.time >= audiosource.clip.length - 2) {
			return true;
		} else return false;
	}

	void Update () {

		songposition = audiosource.time;
		timeplayed += Time.unscaledDeltaTime;

		// fading stays true for audiofade.speed seconds of unscaled time after a fade starts, then
		// clears.
		if (fading) {
			timer += Time.unscaledDeltaTime;
			if (timer >= audiofade.speed) {
				timer = 0;
				fading = false;
			}
		}



		StateUpdate();
	}

	public virtual void SixBeat () {}
	
	protected virtual void StateUpdate () {}
	protected virtual void StateStart () {}
	public virtual float getSongPosition() {
		return songposition;
	}
	//input functions
	public virtual void Beat () {}
	public virtual void EightBeat () {}
	public virtual string Break () {setspeed();Stop();return string.Empty;}



	//AUDIO functions

	//set the Next music of passed state to play
	public void Next () {
		// Advances i and wraps to 0 after the last clip, so three clips play in the order 0, 1, 2,
		// 0.
		int n = musicClips.Count - 1;

		if (i < n) {
			tempclip.Done();
			tempclip.Stop();
			i++;
		} else {
			tempclip.Done();
			tempclip.Stop();
			i = 0;
		}
		tempclip = musicClips[i];
		audiosource.clip = tempclip.clip;
		bpm = tempclip.bpm;



		setspeed (10);
		Play(0f);
		tempclip.Play();
	}

	public void setspeed(float seconds) {
		audiofade.speed = seconds;
	}

	/// <summary>
	/// The fade lasts half a beat, so 120 bpm gives 60 / 120 / 1 / 2 = 0.25.
	/// </summary>
	public void setspeed() {
		float noteValue = 1;	//time = 1 / noteValue
		float timePerMinute =  60;
		float interval;
		float timeperbeat =  timePerMinute / bpm;
		interval = timeperbeat / noteValue / 2; //time value per beat
		
		audiofade.speed = interval;
	}

	/// <summary>
	/// Volume is set to 0 before the fade, so each Play ramps up from silence at the given
	/// position.
	/// </summary>
	public virtual void Play (float position) {
		audiosource.time = position;
		audiosource.volume = 0;
		tempclip.Play();
		FadeIn();
	}

	public MusicClip currentClip(){
		return tempclip;
	}

	public void Stop () {
		tempclip.Stop();
		FadeOut();
	}

	public void FadeIn () {
		audiofade.StartFadeIn();
		fading = true;
	}

	public void FadeOut () {
		audiofade.StartFadeOut();
		fading = true;
	}
}
