/*
 * Music state that only runs the base update; its Break stops playback and returns the altitude
 * state matching the camera, or an empty name.
 */
using UnityEngine;

public class AudioStateTime : MusicState {

	public ZoomInput zoominput;

	protected override void StateUpdate(){
		base.StateUpdate ();
	}
	protected override void StateStart(){
		stateName = "audiostatetime";
	}
	public override string Break (){
		setspeed();
		Stop ();
		tempclip.Stop ();

		switch (zoominput.GetAltitude()){
			case CameraAltitude.Low:
				return "audiostatealtitudelow";
			case CameraAltitude.High:
				return "audiostatealtitudehigh";
			default:
				return string.Empty;
		}
	}
}
