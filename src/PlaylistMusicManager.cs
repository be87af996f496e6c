/*
 * Plays its states in turn and moves to the next one, wrapping to the first, when the current one
 * reports nearlydone. It can stop advancing while it saves the song position, then resume playback
 * from that position.
 */
using UnityEngine;

public class PlaylistMusicManager: MonoBehaviour {
	[SerializeField]
	private SimpleMusicState[] MusicStates;
	
	private int stateplaying;
	private float songPosition;
	bool Playing = true;

	public void FadeOutAndSavePosition(){
		Playing = false;
		songPosition = MusicStates[stateplaying].getSongPosition();
		MusicStates[stateplaying].Stop();

	}
	public void FadeInFromSavedPosition(){
		Playing = true;
		MusicStates[stateplaying].Play(songPosition);

	}
	
	void Update () {
		if (Playing && MusicStates[stateplaying].nearlydone()) {
			
			MusicStates[stateplaying].Stop();
			if (stateplaying < MusicStates.Length - 1) stateplaying += 1; else stateplaying = 0;
			MusicStates[stateplaying].Play(0);
		}
		
		
		
	}
	
	void Start () {
		MusicStates[0].Play(0);
	}
}
