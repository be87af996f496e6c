/*
 * Plays the shared boat-embark clip once each time this component is enabled, and skips it if the
 * store has none.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BoatAudio : MonoBehaviour
{	
	private AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();	
	}

	void OnEnable()
	{
			var clip = GlobalSFXStore.Store.boatEmbark;
			if (clip != null)
			{
				audioSource.PlayOneShot(clip);
			}
	}	
}
