/*
 * Menu music state that steps through its clip list and can restart playback from the first clip,
 * without looping, through PlayOneShot.
 */
using UnityEngine;

public class AudioStateMenu : MusicState {

	private int clipcount;

	public float fadeInSpeed;
	public float fadeOutSpeed;

	private MenuMusicManager menumusicmanager;

	protected override void StateUpdate(){
		base.StateUpdate ();
		
		if (clipcount > 0) {
			tempclip.ClipUpdate (this);
			// Next is not called once i reaches the last index, so the final clip ends the
			// sequence.
			if (i != clipcount && tempclip.Done ()) {
				Next ();
			}
		}
	}

	protected override void StateStart(){
		if (string.IsNullOrEmpty(stateName))
		    stateName = "audiostatemenu";
		// clipcount is the last index, so with a single clip it is 0 and clip stepping is skipped.
		clipcount = musicClips.Count - 1;
		menumusicmanager = FindObjectOfType<MenuMusicManager> ();
		if (menumusicmanager == null){
			Debug.LogError(stateName + ": no valid menumusicmanager found!", this);
		}
			
	}

	public void PlayOneShot(){
		audiosource.loop = false;
		if (clipcount > 0) {
			i = 0;
			tempclip.Done ();
			tempclip.Stop ();
			tempclip = musicClips[i];
			audiosource.clip = tempclip.clip;
			bpm = tempclip.bpm;
			setspeed (10f);
			Play (0f);
			tempclip.Play ();
		}
		Play (0f);
	}

	public override void Beat(){
	}
	public override void SixBeat(){
	}
	public override void EightBeat(){
	}
	public override string Break (){
		setspeed();
		Stop ();
		return string.Empty;
	}
}
