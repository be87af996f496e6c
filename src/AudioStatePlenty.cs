/*
 * Music state that hands over to the fill-in state when its clip is done or when births per
 * deltaTime fall low.
 */
using UnityEngine;

public class AudioStatePlenty : MusicState {

	protected override void StateUpdate(){
		base.StateUpdate ();
		
		tempclip.ClipUpdate (this);
	}

	protected override void StateStart(){
		stateName = "audiostateplenty";
	}

	public override void Beat(){
		if (tempclip.Done ()){
			musicmanager.BreakTo("audiostatefillin");
		}
	}
	public override void EightBeat(){
		// Example: 2 births over a getdeltaTime() of 100 gives 0.02, at or below 0.03, so it
		// switches with playfromzero set.
		if ( (musicmanager.births / musicmanager.getdeltaTime() <= .03f )){
			musicmanager.playfromzero = true;
			musicmanager.BreakTo("audiostatefillin");
		}
	}
	public override string Break (){
		setspeed ();
		tempclip.Stop ();
		Stop ();
		return string.Empty;
	}
} 
