/*
 * Keeps a beat with a coroutine that waits on unscaled time and raises UnityEvents. Tick fires on
 * every step, NewMeasure when the step counter returns to 1, and SixSteps and EightMeasure on
 * longer fixed cycles. ChangeTempo recomputes the step interval and sets a drum pitch on the
 * mixer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;

using System.Collections;
using System.Collections.Generic;

public class Metronome : MonoBehaviour {
	[ SerializeField() ]
	private int Base;

	[ SerializeField() ]
	private int Step;

	[ SerializeField() ]
	private float BPM;

	[SerializeField]
	private int CurrentStep = 1;

	[SerializeField]
	private int CurrentMeasure;

	[SerializeField]
	private AudioMixer mainMixer;

	public UnityEvent Tick;
	public UnityEvent NewMeasure;
	public UnityEvent EightMeasure;
	public UnityEvent SixSteps;

	private float interval;
	private Coroutine routine;
	private int eightMeasures;
	private int sixSteps;
	private List<AudioClip> clips;
	
	private void Awake(){
		clips = Memory.New< List<AudioClip> >();
	}

	public float MeasureTime() {
		float time = 60.0f / BPM; 
		return time * 2.0f;
	}

	public void QueueClip(AudioClip clip){
		if(clips.Count > 2)clips.RemoveAt(0) ;
		clips.Add(clip);
	}

	public void OnEightMeasure(){
		EightMeasure.Invoke();
	}
	
	public void OnTick(){
		Tick.Invoke();
		if(clips.Count > 0)clips.RemoveAt(0) ;
	}
	
	public void OnNewMeasure(){
		NewMeasure.Invoke();
	}

	public void OnSixSteps(){
		SixSteps.Invoke();
	}

	void Start(){
		StartMetronome();
	}
	
	/// <summary>
	/// The step interval is 60 / BPM divided by Base / 4, so Base 8 at 120 bpm gives 0.5 / 2 = 0.25
	/// seconds per tick. Any running tick coroutine is stopped first so that two never run at once.
	/// </summary>
	public void StartMetronome(){
		if(null != routine)StopCoroutine(routine);
		CurrentStep = 1;
		eightMeasures = 1;
		sixSteps  = 1;
		float noteValue = Base / 4.0f;	//time = 1 / noteValue
		float timePerMinute =  60.0f;
		interval = timePerMinute / BPM;
		interval = interval / noteValue; //time value per note
		routine = StartCoroutine (DoTick ());
	}

	public void ChangeTempo(float _bpm){
		BPM = _bpm;
		
		float noteValue = Base / 4.0f;	//time = 1 / noteValue
		float timePerMinute =  60.0f;
		interval = timePerMinute / BPM;
		interval = interval / noteValue; //time value per note

		float pitchpercentage;
		
		// Sets the pitch halfway between 1 and bpm / 80: 80 bpm gives 1, and 120 bpm gives (1.5 +
		// 1) / 2 = 1.25.
		pitchpercentage = _bpm / 80;
		pitchpercentage = (pitchpercentage + 1) / 2;
		
		mainMixer.SetFloat("DrumPitch",1 * pitchpercentage);
	}

	IEnumerator DoTick(){
		while (enabled) {
			OnTick();

			if(CurrentStep == 1 ){
				OnNewMeasure();
			}

			// A new tempo applies from the next tick, because this wait copies the interval before
			// counting down.
			float wait = interval;
			while(wait > 0){
				yield return null;
				wait -= Time.unscaledDeltaTime;
			}

			// sixSteps counts 1 to 9 and then wraps, so SixSteps fires once every 9 ticks;
			// eightMeasures counts 1 to 17 and fires EightMeasure on 14, once every 17 ticks.
			if (sixSteps == 6) OnSixSteps();
			if (sixSteps == 9) sixSteps = 0;
			
			CurrentStep++;


			if (eightMeasures == 14) OnEightMeasure();
			if (eightMeasures == 17) eightMeasures = 0;
			sixSteps++;
			eightMeasures++;

			if(CurrentStep > Step)
			{
				CurrentStep = 1;
				CurrentMeasure++;
			}
		}
	}
}
