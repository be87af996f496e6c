/*
 * Plays a worker's sounds, mostly through methods that take a volume and play a clip from the
 * shared GlobalSFXStore. Awake collects the object's AudioSources and gives them one shared random
 * pitch. PlaySound uses the first source, and PlaySoundPrio prefers the second source and falls
 * back to the first; both play only while the main camera is within the first source's
 * maxDistance. Birth and symbol sounds instead go through the SFXPlayer singleton, gated by the
 * distance to the cached camera.
 */
using UnityEngine;

public class WorkerSound : MonoBehaviour
{
    /// <summary>
    /// Sources on this object: index 0 carries ordinary sounds and sets the hearing range, and
    /// index 1, when present, carries the prioritised ones.
    /// </summary>
    AudioSource[] audiosource;
    Transform camera;
    /// <summary>
    /// Range for global event sounds, measured against the cached camera; symbol sounds allow 1.5
    /// times this, i.e. 60.
    /// </summary>
    const float perceptiondistance = 40f;
    /// <summary>
    /// Total width of the random pitch shift, centred on each source's own pitch.
    /// </summary>
    const float maxpitchrange = 0.4f;

    void FollowerSoundMoreBirths()
    {
    }

    void Awake()
    {
        audiosource = GetComponents<AudioSource>();
        //random pitch to differentiate every instance of sound in game.
        float offset = Random.Range(0, maxpitchrange);
        if (audiosource.Length > 0)
        {
            // The shift spans -0.2 to +0.2 around the existing pitch, e.g. a pitch of 1 becomes
            // anything from 0.8 to 1.2; the second source copies the result so both sources of one
            // worker sound alike.
            audiosource[0].pitch = audiosource[0].pitch - (maxpitchrange / 2f) + offset;
            if (audiosource.Length > 1)
                audiosource[1].pitch = audiosource[0].pitch;
        }
        // Cached for Distance(); the play helpers read Camera.main afresh on each call instead.
        camera = Camera.main.transform;

    }

    void PlaySound(AudioClip clip, float volume)
    {
        // The sound is skipped when the object has no AudioSource or the camera is at or beyond
        // the first source's maxDistance.
        if (audiosource.Length > 0 && Vector3.Distance(transform.position, Camera.main.transform.position) < audiosource[0].maxDistance)
            audiosource[0].PlayOneShot(clip, volume);
    }

    void PlaySoundPrio(AudioClip clip, float volume)
    {
        if (audiosource.Length > 0 && Vector3.Distance(transform.position, Camera.main.transform.position) < audiosource[0].maxDistance)
        {
            // The second source takes prioritised sounds; with only one source the call falls back
            // to PlaySound, which repeats the distance test.
            if (audiosource.Length > 1 && audiosource[1] != null)
            {
                audiosource[1].PlayOneShot(clip, volume);
            }
            else
                PlaySound(clip, volume);
        }
    }

    void PlaySoundPrio(AudioClip clip, float volume, float _delay)
    {
        // Needs at least two sources and plays only when the second is idle, assigning its clip
        // instead of layering a one-shot.
        if (audiosource.Length > 1 && Vector3.Distance(transform.position, Camera.main.transform.position) < audiosource[0].maxDistance)
        {
            AudioSource a = audiosource[1];

            if (!a.isPlaying)
            {
                a.clip = clip;
                a.Play();
                a.PlayDelayed(_delay);
            }
        }
    }

    //bag
    public void BagSound()
    {
        // The bag sound always uses full volume through the prioritised path.
        PlaySoundPrio(GlobalSFXStore.Store.worker_bag, 1);
    }

    //MISC FUNCTIONS
    float Distance()
    {
        float _distance = Vector3.Distance(this.transform.position, camera.position);
        return _distance;
    }

    // Global Happenings
    public void BirthGlobal()
    {
        // Births play through the shared SFXPlayer rather than this object's sources, so the limit
        // is the 40-unit perception distance, not maxDistance.
        if (Distance() <= perceptiondistance)
        {
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.event_birth, 1f);
            FollowerSoundMoreBirths();
        }
    }

    // association symbol
    public void SoundAssociateSymbol()
    {
        if (Distance() <= perceptiondistance * 1.5) // slightly longer distance
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.worker_associate, 1f);
    }

    //discover symbol
    public void SoundDiscoverSymbol()
    {
        if (Distance() <= perceptiondistance * 1.5) // slightly longer distance
            SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.Store.event_discovery, 1f);
    }

    #region HUMAN CALLS
    //ALL GODPOWERS
    public void WalkAll(float volume)
    {
        // Zero is treated as unset and becomes the default volume, here 1, so none of these calls
        // can request silence; every human call below follows this rule.
        float vol = volume != 0 ? volume : 1f;
        // The int Random.Range excludes its upper bound, so any clip in the array can be chosen.
        int index = Random.Range(0, GlobalSFXStore.Store.humanAllWalk.Length);
        PlaySound(GlobalSFXStore.Store.humanAllWalk[index], vol);
    }

    //BUILDER
    public void BuilderBuild(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        // Single-clip actions like this go to the prioritised second source, while clips picked at
        // random from arrays, such as footsteps, mostly use PlaySound on the first.
        PlaySoundPrio(GlobalSFXStore.Store.humanBuilderBuild, vol);
    }

    //CANNIBAL
    public void CannibalDieBodyFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanCannibalDieBodyFall, vol);
    }
    public void CannibalDieKneeFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanCannibalDieKneeFall, vol);
    }
    public void CannibalDiePainRoar(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanCannibalDiePainRoar, vol);
    }
    public void CannibalEat(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanCannibalEat, vol);
    }

    //EXPLORER
    public void ExplorerDieKneeFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanExplorerDieKneeFall, vol);
    }
    public void ExplorerDieSigh(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanExplorerDieSigh, vol);
    }

    //FARMER
    public void FarmerBuild(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanFarmerBuild, vol);
    }
    public void FarmerDieBodyFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanFarmerDieBodyFall, vol);
    }
    public void FarmerDiePainSigh(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanFarmerDiePainSigh, vol);
    }
    public void FarmerFarmHoeDrag(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanFarmerFarmHoeDrag, vol);
    }
    public void FarmerFarmHoeHit(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanFarmerFarmHoeHit, vol);
    }

    //LOVEMAKER
    public void LovemakerRite(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        int index = Random.Range(0, GlobalSFXStore.Store.humanLovemakerRite.Length);
        // Lovemaker is the one array-based sound routed through the prioritised source.
        PlaySoundPrio(GlobalSFXStore.Store.humanLovemakerRite[index], vol);
    }

    //MINER
    public void MinerBuild(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanMinerBuild, vol);
    }
    public void MinerDieBodyFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanMinerDieBodyFall, vol);
    }
    public void MinerDieSigh(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanMinerDieSigh, vol);
    }
    public void MinerMine(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanMinerMine, vol);
    }

    //SETTLER
    public void SettlerBuild(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanSettlerBuild, vol);
    }
    public void SettlerDieBodyFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanSettlerDieBodyFall, vol);
    }
    public void SettlerDieKneeFall(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanSettlerDieKneeFall, vol);
    }
    public void SettlerDieSigh(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanSettlerDieSigh, vol);
    }

    //TERRAFORMER
    public void TerraformerDigHoeDrag(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanTerraformerDigHoeDrag, vol);
    }
    public void TerraformerDigHoeHit(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanTerraformerDigHoeHit, vol);
    }
    public void TerraformerPlant(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        int index = Random.Range(0, GlobalSFXStore.Store.humanTerraformerPlant.Length);
        // Planting and woodcutting pick a random clip and play on the first source, like walking.
        PlaySound(GlobalSFXStore.Store.humanTerraformerPlant[index], vol);
    }
    public void TerraformerWater(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanTerraformerWater, vol);
    }
    public void TerraformerWoodcut(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        int index = Random.Range(0, GlobalSFXStore.Store.humanTerraformerWoodcut.Length);
        PlaySound(GlobalSFXStore.Store.humanTerraformerWoodcut[index], vol);
    }

    //WARRIOR
    public void WarriorCheer(float volume)
    {
        // Many warrior calls default to 0.6 instead of 1 when passed 0; the default is set per
        // method, so check each one before relying on it.
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorCheer, vol);
    }
    public void WarriorDefend(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDefend, vol);
    }
    public void WarriorDieBodyFall(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDieBodyFall, vol);
    }
    public void WarriorDieKneeFall(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDieKneeFall, vol);
    }
    public void WarriorDiePainSigh(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorDiePainSigh, vol);
    }
    public void WarriorFightImpact(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightImpact, vol);
    }
    public void WarriorFightSwordCling(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightSwordCling, vol);
    }
    public void WarriorFightSwordSwoosh(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightSwordSwoosh, vol);
    }
    public void WarriorFightYell(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorFightYell, vol);
    }
    public void WarriorRun(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        // Running, siege clangs and walking pick a random clip from their arrays and play on the
        // first source.
        int index = Random.Range(0, GlobalSFXStore.Store.humanWarriorRun.Length);
        PlaySound(GlobalSFXStore.Store.humanWarriorRun[index], vol);
    }
    public void WarriorShieldBashImpact(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorShieldBashImpact, vol);
    }
    public void WarriorShieldBashRoar(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorShieldBashRoar, vol);
    }
    public void WarriorShout(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorShout, vol);
    }
    public void WarriorSiegeClang(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        int index = Random.Range(0, GlobalSFXStore.Store.humanWarriorSiegeClang.Length);
        PlaySound(GlobalSFXStore.Store.humanWarriorSiegeClang[index], vol);
    }
    public void WarriorSiegeHiaa(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorSiegeHiaa, vol);
    }
    public void WarriorSiegeHuaa(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorSiegeHuaa, vol);
    }
    public void WarriorStompRoar(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorStompRoar, vol);
    }
    public void WarriorStompStomp(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorStompStomp, vol);
    }
    public void WarriorThreatenGrowl(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorThreatenGrowl, vol);
    }
    public void WarriorThreatenSwordSwoosh(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorThreatenSwordSwoosh, vol);
    }
    public void WarriorThreatenYell(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorThreatenYell, vol);
    }
    public void WarriorVictoryRoarRuaaa(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorVictoryRoarRuaaa, vol);
    }
    public void WarriorVictoryRoarWhah(float volume)
    {
        float vol = volume != 0 ? volume : .6f;
        PlaySoundPrio(GlobalSFXStore.Store.humanWarriorVictoryRoarWhah, vol);
    }
    public void WarriorWalk(float volume)
    {
        float vol = volume != 0 ? volume : 1f;
        // Like WalkAll, a random footstep clip on the first source at a default volume of 1.
        int index = Random.Range(0, GlobalSFXStore.Store.humanWarriorWalk.Length);
        PlaySound(GlobalSFXStore.Store.humanWarriorWalk[index], vol);
    }
    #endregion
}
