/*
 * Fades an AudioSource's volume, optionally starting playback before a fade toward a positive goal
 * and stopping it after a fade to zero.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Fader/Audio")]
public class AudioFade : ValueFade
{
	new private AudioSource audio;

	[Tooltip("Stops audio after fading out and vice versa")]
	public bool startStop;

	private void Awake()
	{
		audio = GetComponent<AudioSource>();
	}

	protected override float GetValue()
	{
		return audio.volume;
	}

	protected override void SetValue(float value)
	{
		audio.volume = value;
	}

	protected override void OnBeginFade(float goal)
	{
		if (startStop && goal > 0 && !audio.isPlaying)
			audio.Play();
	}

	protected override void OnEndFade(float goal)
	{
		// Stopping at the end, not the start, keeps the fade-out audible.
		if (startStop && goal <= 0 && audio.isPlaying)
			audio.Stop();
	}
}
