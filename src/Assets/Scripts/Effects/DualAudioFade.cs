/*
 * Crossfades two audio sources through the fade value: at 1 only sourceA sounds, at volumeA, and
 * at 0 only sourceB sounds, at volumeB. With startStop off, Init starts both sources. With
 * startStop on, a fade starts the source it moves toward and stops the source it fully leaves.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Fader/DualAudio")]
public class DualAudioFade : ValueFade
{
	[Tooltip("Stops audio after fading out and vice versa")]
	public bool startStop;
	public AudioSource sourceA;
	public AudioSource sourceB;

	[RangeAttribute(0, 1)]
	public float volumeA = 1;
	[RangeAttribute(0, 1)]
	public float volumeB = 1;

	protected override void Init()
	{
		if (!startStop) {
			sourceA.Play();
			sourceB.Play();
		}
	}

	protected override float GetValue()
	{
		// Dividing by volumeA turns the volume back into the 0..1 fade, so a volume of 0.4 with
		// volumeA 0.8 reads as 0.5.
		return sourceA.volume / volumeA;
	}

	protected override void SetValue(float value)
	{
		sourceA.volume = value * volumeA;
		sourceB.volume = (1 - value) * volumeB;
	}

	protected override void OnBeginFade(float goal)
	{
		if (startStop) {
			if (goal > 0 && !sourceA.isPlaying)
				sourceA.Play();
			else if (goal < 1 && !sourceB.isPlaying)
				sourceB.Play();
		}
	}

	protected override void OnEndFade(float goal)
	{
		if (startStop) {
			if (goal <= 0 && sourceA.isPlaying)
				sourceA.Stop();
			if (goal >= 1 && sourceB.isPlaying)
				sourceB.Stop();
		}
	}
}
