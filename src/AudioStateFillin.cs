/*
 * Fill-in music state: it plays its clip, then on the first Beat after the clip is done requests a
 * break that restarts from zero.
 */
using UnityEngine;

public class AudioStateFillin : MusicState {

	public ZoomInput zoominput;

	protected override void StateUpdate(){
		base.StateUpdate ();
		
		tempclip.ClipUpdate (this);
	}
	protected override void StateStart(){
		stateName = "audiostatefillin";
	}
	public override void Play(float position){
		base.Play (position);
	}
	public override void Beat(){
		base.Beat ();
		if (tempclip.Done()){
			musicmanager.playfromzero = true;
			musicmanager.Break();
		}
	}
	public override void EightBeat(){
	}
	public override string Break(){
		setspeed ();
		Stop ();
		tempclip.Stop ();
		// Game speed 3 leads to the time state; otherwise camera altitude picks the next state,
		// and any other altitude gives an empty name.
		if (musicmanager.gamespeed == 3) {
			return "audiostatetime";
		} else {
			switch (zoominput.GetAltitude ()) {
			    case CameraAltitude.Low:
				    return "audiostatealtitudelow";
			    case CameraAltitude.High:
				    return "audiostatealtitudehigh";
			    default:
				    return string.Empty;
			}
		}
	}
}
