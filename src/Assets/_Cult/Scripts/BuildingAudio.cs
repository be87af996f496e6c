/*
 * Plays one-shot building sounds from the shared SFX store. Awake picks a clip from the building
 * type chosen in the inspector, and every enable plays it. Monument completion sounds are played
 * separately, chosen by tier.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BuildingAudio : MonoBehaviour
{
	private enum Building
	{
		DistrictHut,
		DeathHut,
		Monument,
	}

	[SerializeField]
	private Building buildingType;
	private AudioClip clip = null;
	public AudioSource AudioSource { get; private set;}
  
	void Awake()
	{
		AudioSource = GetComponent<AudioSource>();
		// The clip is chosen once here, so changing buildingType after Awake leaves the clip as it
		// was.
		SetClip();
	}
 
	void OnEnable()
	{		
		PlayAppear();
	}

	private void SetClip()
  {
		switch (buildingType) {
			case Building.DeathHut:
				clip = GlobalSFXStore.Store.buildingHutCollapse;
				break;
			case Building.DistrictHut:
				clip = GlobalSFXStore.Store.buildingHutBuild;
				break;
			case Building.Monument:
				clip = GlobalSFXStore.Store.monumentBuiltRising;
				break;
		}
	}

	public void PlayAppear()
	{
		if (AudioSource != null && clip != null) {
			AudioSource.PlayOneShot(clip);
		}
	}

	public void PlayMonumentAppear(int tier)
	{		
		if (AudioSource != null) {
			AudioClip endClip = null;

			// Tier is zero-based: 0 plays the tier 1 clip, and any tier outside 0 to 2 plays
			// nothing.
			switch (tier) 
			{
				case 0:
					endClip = GlobalSFXStore.Store.monumentCompletedTier1;
					break;
				case 1:
					endClip = GlobalSFXStore.Store.monumentCompletedTier2;
					break;
				case 2:
					endClip = GlobalSFXStore.Store.monumentCompletedTier3;
					break;
			}

			if (endClip != null) {
				AudioSource.PlayOneShot(endClip);			
			}
		}
	}
}
