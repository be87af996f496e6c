/*
 * Tracks whether a clip is running, and flags it done once the owner's source comes within 0.6
 * seconds of the clip's end.
 */
using UnityEngine;

public class MusicClip : MonoBehaviour {
	public AudioClip clip;
	public float bpm;
	private bool doneplaying;
	private float playingtime;

	private bool running;

	public void ClipUpdate (MusicState _owner){
		if (running) {
			playingtime = _owner.audiosource.time;

			if (playingtime >= clip.length - 0.6f) {

				doneplaying = true;
				playingtime = 0;

			}
		}

	}

	public bool isrunning(){
		return running;
	}

	public void Play(){
		running =  true;
	}

	public void Stop(){
		running = false;
	}

	/// <summary>
	/// The done flag is read only once: it returns true a single time and is then cleared.
	/// </summary>
	public bool Done () {
		if (doneplaying) {
			doneplaying = false;
			return true;
		} else return false;
	}
}
