/*
 * Low-altitude music state that advances clips like the high-altitude one and, on each Beat, asks
 * for a break once the camera is high.
 */
using UnityEngine;

public class AudioStateAltitudeLow : MusicState {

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
		stateName = "audiostatealtitudelow";
	}
	public override void Beat(){
		if (zoominput.GetAltitude () == CameraAltitude.High) {
			musicmanager.Break ();
		}
	}
	public override void EightBeat(){}
	public override string Break (){
		setspeed();
		Stop ();
		return "audiostatealtitudehigh";
	}
}
