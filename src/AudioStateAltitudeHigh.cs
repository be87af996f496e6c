/*
 * High-altitude music state that resets speed and moves to the next clip whenever the current clip
 * is done.
 */
using UnityEngine;

public class AudioStateAltitudeHigh : MusicState {

	public ZoomInput zoominput;

	protected override void StateUpdate(){
		base.StateUpdate ();
		
		tempclip.ClipUpdate (this);
		if (tempclip.Done ()){
			setspeed();
			Next();
		}
	}
	protected override void StateStart(){
		stateName = "audiostatealtitudehigh";
	}
	public override void Beat(){}
	public override void SixBeat(){
		// The camera altitude is only polled on SixBeat, so going low takes effect at that beat.
		if (zoominput.GetAltitude () == CameraAltitude.Low) {
			musicmanager.Break ();
		}
	}
	public override void EightBeat(){}
	public override string Break (){
		setspeed();
		Stop ();
		
		return "audiostatealtitudelow";
	}
}
