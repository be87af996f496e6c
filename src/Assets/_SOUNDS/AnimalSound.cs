/*
 * Plays animal sound effects, taking clips from the shared GlobalSFXStore.Store and choosing them
 * through one public method per species and action. Awake must run first: it collects the object's
 * AudioSources, gives this animal a random pitch, and caches the main camera. Each sound goes one
 * of two ways. PlaySound uses the first AudioSource. PlaySoundPrio uses a second AudioSource if
 * one exists and falls back to the first otherwise. Both paths stay silent when the main camera is
 * farther away than the first source's maxDistance.
 */
using UnityEngine;

/// <summary>
/// Play sound with AudioSource
/// </summary>
public class AnimalSound : MonoBehaviour {
	
	/// <summary>
	/// All AudioSource components on this object, filled in Awake. Index 0 carries ordinary
	/// playback. Index 1, if present, carries the prioritized sounds, so they stay apart from
	/// footsteps on index 0.
	/// </summary>
	private AudioSource[] audiosource;		// Sound events for this NPC
	/// <summary>
	/// Cached in Awake from Camera.main and read only by Distance. The play methods look up
	/// Camera.main themselves on every call.
	/// </summary>
	private GameObject camera;				// Main Camera
	private float distance;					// Distan between camera and object
	/// <summary>
	/// Random offset drawn once per instance in Awake, from 0 up to maxpitchrange.
	/// </summary>
	private float pitch;					// randomize pitch
	private const float maxpitchrange = 0.4f;// randomize pitch by 
	private const float perceptiondistance = 25f;	// Distance which is characters uses auditory perception
	private int soundloop;					// Count sound index
	
	void Awake (){
		audiosource = GetComponents<AudioSource>();
		pitch = Random.Range(0,maxpitchrange);
		// The net shift is pitch minus 0.2, so it lies between -0.2 and +0.2. For example, with a
		// drawn 0.1 a source at pitch 1.0 ends at 0.9. Index 0 is read unconditionally, so the
		// object needs at least one AudioSource.
		audiosource[0].pitch -= 0.2f - pitch;
		if (audiosource.Length > 1){
			// The prioritized source gets the same pitch, so both voices of one animal sound
			// alike.
			audiosource[1].pitch = audiosource[0].pitch;	
		}
        
		camera = Camera.main.gameObject;	
	}
	
	/// <summary>
	/// Unlike the volume overload, this swaps the clip on source 0 and calls Play. It is skipped
	/// while that source is playing, instead of cutting the current sound off or layering over it.
	/// </summary>
	void PlaySound(AudioClip clip){
		// play sound with maximal distance attentuation set in unity
		if (audiosource!=null && !audiosource[0].isPlaying && Vector3.Distance(transform.position, Camera.main.transform.position) < audiosource[0].maxDistance){
			audiosource[0].clip = clip;
			audiosource[0].Play();
		}
	}
	
	void PlaySoundPrio(AudioClip clip, float volume){
		// play with prioritize audioclips
		if (audiosource.Length > 1){
			// Range is measured against source 0's maxDistance even though the sound plays on
			// source 1.
			if (audiosource[1] != null && Vector3.Distance(transform.position, Camera.main.transform.position) < audiosource[0].maxDistance){
				audiosource[1].PlayOneShot(clip, volume);	
			}
		}
		else {
			// With a single AudioSource, the prioritized sound becomes an ordinary one-shot on
			// source 0.
			PlaySound(clip, volume);
		}
	}
	
	void PlaySound(AudioClip clip, float volume){
		// play sound without disturb any existing audioclip by current sound
		if (audiosource != null && Vector3.Distance(transform.position, Camera.main.transform.position) < audiosource[0].maxDistance){
			// PlayOneShot layers over whatever source 0 is already playing. Beyond maxDistance the
			// call does nothing.
			audiosource[0].PlayOneShot(clip, volume);
		}
	}
	
	/// <summary>
	/// Stores the camera distance in the distance field and also returns it, using the camera
	/// cached in Awake rather than a fresh Camera.main lookup.
	/// </summary>
	private float Distance(){
		// calculating distance
		distance = Vector3.Distance(transform.position, camera.transform.position);
		return distance;
	}

    //============================================================================================================
    //======= Main Method Watusi
    //============================================================================================================


    public void Watusi_SoundCycle() {
        // An index past the end of watusi_sounds logs an error and plays nothing.
        if (soundloop >= GlobalSFXStore.Store.watusi_sounds.Length)
        {
            Debug.LogError(" soundloop is higher than number of sounds in cow ... ");
            return;
        }
        else
        {
            float randomNumber = Random.Range(0f, 1f);

            // About 30 percent of calls play the current clip at volume 0.8; the rest stay silent.
            if (randomNumber < 0.3f)
                PlaySound(GlobalSFXStore.Store.watusi_sounds[soundloop], 0.8f);

            // The index advances whether or not a sound played and wraps after 2, giving the
            // sequence 0, 1, 2, 0. Only the first three entries of watusi_sounds are reached.
            if (soundloop < 2)
                soundloop = soundloop + 1;
            else
                soundloop = 0;

        }
    }

    public void Watusi_WalkL(){
        // Left and right steps use separate clips at a fixed low volume of 0.2, layered on source
        // 0.
        PlaySound(GlobalSFXStore.Store.watusi_walkL, 0.2f);
    }

    public void Watusi_WalkR()
    {
        PlaySound(GlobalSFXStore.Store.watusi_walkR, 0.2f);
    }
    //============================================================================================================
    //======= Main Method AntelopePlayFootstep
    //============================================================================================================

    public void AntelopeDieFall (float volume){
		// A volume of 0 means unset and becomes full volume 1.0. Any other value, including a
		// negative one, passes through unchanged. Every species method below opens with the same
		// rule.
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		// Death, eating and fighting sounds take the prioritized path, so they play on source 1
		// when it exists.
		PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeDieFall, audioClipVolume);
	}
	
	public void AntelopeDieScream (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeDieScream, audioClipVolume);
	}
	
	public void AntelopeEat (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeEat, audioClipVolume);
	}
	
	public void AntelopeIdle (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		// Random.Range with ints excludes the upper bound, so the index runs from 0 to Length
		// minus 1. The array must hold at least one clip.
		int randomAntelopeIdleClip = Random.Range (0, GlobalSFXStore.Store.animalAntelopeIdle.Length);
		PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeIdle[randomAntelopeIdleClip], audioClipVolume);
	}
	
	public void AntelopeMate (float volume){
		// Mate sounds default to the quieter 0.6 and play only when RandomizeTrue succeeds,
		// roughly three times in ten.
		float audioClipVolume = (volume != 0.0f) ? volume : 0.6f;
		if (RandomizeTrue())
				PlaySoundPrio(GlobalSFXStore.Store.animalAntelopeMate, audioClipVolume);
	}
	
	public void AntelopeWalk (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		int randomAntelopeWalkClip = Random.Range (0, GlobalSFXStore.Store.animalAntelopeWalk.Length);
		// Footsteps go through source 0 as layered one-shots rather than through the prioritized
		// source.
		PlaySound(GlobalSFXStore.Store.animalAntelopeWalk[randomAntelopeWalkClip], audioClipVolume);
	}
	
	//============================================================================================================
	//======= Main Method HippoPlayFootstep
	//============================================================================================================
	
	public void HippoDie (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.animalHippoDie, audioClipVolume);
	}
	
	public void HippoEat (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.animalHippoEat, audioClipVolume);
	}
	
	public void HippoFight (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.animalHippoFight, audioClipVolume);
	}
	
	public void HippoMate (float volume){
		// Same pattern as the antelope: a default of 0.6 and a random gate before playing.
		float audioClipVolume = (volume != 0.0f) ? volume : 0.6f;
		if (RandomizeTrue())
				PlaySoundPrio(GlobalSFXStore.Store.animalHippoMate, audioClipVolume);
	}
	
	public void HippoMatingClimax (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		PlaySoundPrio(GlobalSFXStore.Store.animalHippoMatingClimax, audioClipVolume);
	}
	
	
	public void HippoWalk (float volume){
		float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
		int randomHippoWalkClip = Random.Range (0, GlobalSFXStore.Store.animalHippoWalk.Length);
		// The random pick follows the same bounds as the idle clips: index 0 to Length minus 1,
		// and the array must not be empty.
		PlaySound(GlobalSFXStore.Store.animalHippoWalk[randomHippoWalkClip], audioClipVolume);
	}

    //============================================================================================================
    //======= Main Method HyenaPlayFootstep
    //============================================================================================================

    public void HyenaDie(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalHyenaDie, audioClipVolume);
    }

    public void HyenaEat(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomHyenaEatClip = Random.Range(0, GlobalSFXStore.Store.animalHyenaEat.Length);
        // Hyena eat clips are picked at random but routed through source 0 like footsteps, not the
        // prioritized source.
        PlaySound(GlobalSFXStore.Store.animalHyenaEat[randomHyenaEatClip], audioClipVolume);
    }

    public void HyenaFight(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalHyenaFight, audioClipVolume);
    }

    public void HyenaIdle(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomHyenaIdleClip = Random.Range(0, GlobalSFXStore.Store.animalHyenaIdle.Length);
        // Idle sounds for the hyena also take the ordinary path, while antelope, lion and ostrich
        // idles use the prioritized one.
        PlaySound(GlobalSFXStore.Store.animalHyenaIdle[randomHyenaIdleClip], audioClipVolume);
    }

    public void HyenaMate(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 0.6f;
        // Like every Mate method, this passes a 0.6 default and plays only when RandomizeTrue
        // returns true.
        if (RandomizeTrue())
            PlaySoundPrio(GlobalSFXStore.Store.animalHyenaMate, audioClipVolume);
    }


    public void HyenaWalk(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomHyenaWalkClip = Random.Range(0, GlobalSFXStore.Store.animalHyenaWalk.Length);
        PlaySound(GlobalSFXStore.Store.animalHyenaWalk[randomHyenaWalkClip], audioClipVolume);
    }

    //============================================================================================================
    //======= Main Method LionPlayFootstep
    //============================================================================================================

    public void LionDie(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalLionDie, audioClipVolume);
    }

    public void LionEat(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalLionEat, audioClipVolume);
    }

    public void LionFight(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalLionFight, audioClipVolume);
    }

    public void LionIdle(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomLionIdleClip = Random.Range(0, GlobalSFXStore.Store.animalLionIdle.Length);
        // The randomly chosen lion idle clip goes to the prioritized source.
        PlaySoundPrio(GlobalSFXStore.Store.animalLionIdle[randomLionIdleClip], audioClipVolume);
    }

    public void LionMate(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 0.6f;
        if (RandomizeTrue())
            PlaySoundPrio(GlobalSFXStore.Store.animalLionMate, audioClipVolume);
    }


    public void LionWalk(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomLionWalkClip = Random.Range(0, GlobalSFXStore.Store.animalLionWalk.Length);
        // Unlike the other species, lion footsteps take the prioritized path, so with two sources
        // they play on source 1.
        PlaySoundPrio(GlobalSFXStore.Store.animalLionWalk[randomLionWalkClip], audioClipVolume);
    }

    //============================================================================================================
    //======= Main Method OstrichPlayFootstep
    //============================================================================================================

    public void OstrichDieBodyFall(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalOstrichDieBodyFall, audioClipVolume);
    }

    public void OstrichDieSigh(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalOstrichDieSigh, audioClipVolume);
    }

    public void OstrichEat(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomOstrichEatClip = Random.Range(0, GlobalSFXStore.Store.animalOstrichEat.Length);
        // Ostrich eat and idle clips use the prioritized source, unlike the hyena's.
        PlaySoundPrio(GlobalSFXStore.Store.animalOstrichEat[randomOstrichEatClip], audioClipVolume);
    }

    public void OstrichFight(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        PlaySoundPrio(GlobalSFXStore.Store.animalOstrichFight, audioClipVolume);
    }

    public void OstrichIdle(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomOstrichIdleClip = Random.Range(0, GlobalSFXStore.Store.animalOstrichIdle.Length);
        PlaySoundPrio(GlobalSFXStore.Store.animalOstrichIdle[randomOstrichIdleClip], audioClipVolume);
    }

    public void OstrichMate(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 0.6f;
        if (RandomizeTrue())
            PlaySoundPrio(GlobalSFXStore.Store.animalOstrichMate, audioClipVolume);
    }


    public void OstrichWalk(float volume)
    {
        float audioClipVolume = (volume != 0.0f) ? volume : 1.0f;
        int randomOstrichWalkClip = Random.Range(0, GlobalSFXStore.Store.animalOstrichWalk.Length);
        // Ostrich footsteps return to the ordinary source 0 path.
        PlaySound(GlobalSFXStore.Store.animalOstrichWalk[randomOstrichWalkClip], audioClipVolume);
    }

    //============================================================================================================

    public bool RandomizeTrue()
    {
        // The int overload excludes 101, giving 101 values from 0 to 100. Values 0 to 30 return
        // true, so the chance is 31 in 101, about 30.7 percent.
        int random = Random.Range(0, 101);

        if (random > 30)
            return false;
        else
            return true;
    }



}
