/*
 * A ScriptableObject asset that holds AudioClip references for the world's sounds. Each field is
 * filled in the Inspector and read by whatever code plays the sound. The Header attributes only
 * group the fields in the Inspector and have no effect on the values at run time. Because of
 * [CreateAssetMenu], an instance can be made from the Assets create menu; a scene needs such an
 * asset with its clips assigned before any field here is worth reading.
 */
using UnityEngine;

/// <summary>
/// Universal SFXStore defining the world's sound effects: events, buildings, workers and animals.
/// </summary>
[CreateAssetMenu]
public class SFXStore : ScriptableObject
{
    /// <summary>
    /// This header and the next both apply to the field disable. The Inspector draws them stacked
    /// above it: first the world title, then "General".
    /// </summary>
    [Header("-- World SFX --")]

    [Header("General")]
    public AudioClip disable;
    /// <summary>
    /// The two error sounds are separate fields rather than an array, so each caller names the one
    /// it wants.
    /// </summary>
    public AudioClip error;
    public AudioClip error2;

    /// <summary>
    /// Event clips stand alone: each game event has exactly one clip.
    /// </summary>
    [Header("Events")]
    public AudioClip eventAllianceEnded;
    public AudioClip eventAllianceStarted;
    public AudioClip eventGameOver;
    public AudioClip eventNewSettlement;
    public AudioClip eventWarEnded;
    public AudioClip eventWarStarted;
    public AudioClip event_birth;
    public AudioClip event_discovery;

    /// <summary>
    /// The monument has one completion clip for each of its three tiers, plus a separate clip for
    /// it rising when built.
    /// </summary>
    [Header("Buildings")]
    public AudioClip boatEmbark;
    public AudioClip buildingHutBuild;
    public AudioClip buildingHutCollapse;
    public AudioClip monumentBuiltRising;
    public AudioClip monumentCompletedTier1;
    public AudioClip monumentCompletedTier2;
    public AudioClip monumentCompletedTier3;

    /// <summary>
    /// Worker sounds are named by role, then action. A death is split into separate clips, such as
    /// body fall, knee fall and sigh or roar.
    /// </summary>
    [Header("Workers")]
    public AudioClip[] humanAllWalk;
    public AudioClip humanBuilderBuild;
    public AudioClip humanCannibalDieBodyFall;
    public AudioClip humanCannibalDieKneeFall;
    public AudioClip humanCannibalDiePainRoar;
    public AudioClip humanCannibalEat;
    public AudioClip humanExplorerDieKneeFall;
    public AudioClip humanExplorerDieSigh;
    public AudioClip humanFarmerBuild;
    public AudioClip humanFarmerDieBodyFall;
    public AudioClip humanFarmerDiePainSigh;
    public AudioClip humanFarmerFarmHoeDrag;
    public AudioClip humanFarmerFarmHoeHit;
    /// <summary>
    /// Rites, plants, woodcutting, runs, siege clangs and walks are arrays here, like humanAllWalk.
    /// Every other worker sound is a single clip.
    /// </summary>
    public AudioClip[] humanLovemakerRite;
    public AudioClip humanMinerBuild;
    public AudioClip humanMinerDieBodyFall;
    public AudioClip humanMinerDieSigh;
    public AudioClip humanMinerMine;
    public AudioClip humanSettlerBuild;
    public AudioClip humanSettlerDieBodyFall;
    public AudioClip humanSettlerDieKneeFall;
    public AudioClip humanSettlerDieSigh;
    public AudioClip humanTerraformerDigHoeDrag;
    public AudioClip humanTerraformerDigHoeHit;
    public AudioClip[] humanTerraformerPlant;
    public AudioClip humanTerraformerWater;
    public AudioClip[] humanTerraformerWoodcut;
    public AudioClip humanWarriorCheer;
    public AudioClip humanWarriorDefend;
    public AudioClip humanWarriorDieBodyFall;
    public AudioClip humanWarriorDieKneeFall;
    public AudioClip humanWarriorDiePainSigh;
    public AudioClip humanWarriorFightImpact;
    public AudioClip humanWarriorFightSwordCling;
    public AudioClip humanWarriorFightSwordSwoosh;
    public AudioClip humanWarriorFightYell;
    public AudioClip[] humanWarriorRun;
    public AudioClip humanWarriorShieldBashImpact;
    public AudioClip humanWarriorShieldBashRoar;
    public AudioClip humanWarriorShout;
    public AudioClip[] humanWarriorSiegeClang;
    public AudioClip humanWarriorSiegeHiaa;
    public AudioClip humanWarriorSiegeHuaa;
    public AudioClip humanWarriorStompRoar;
    public AudioClip humanWarriorStompStomp;
    public AudioClip humanWarriorThreatenGrowl;
    public AudioClip humanWarriorThreatenSwordSwoosh;
    public AudioClip humanWarriorThreatenYell;
    public AudioClip humanWarriorVictoryRoarRuaaa;
    public AudioClip humanWarriorVictoryRoarWhah;
    public AudioClip[] humanWarriorWalk;
    /// <summary>
    /// These two worker sounds are not tied to any role, unlike the fields above.
    /// </summary>
    public AudioClip worker_associate;
    public AudioClip worker_bag;

    /// <summary>
    /// This group mixes an array of general sounds with two step clips, one per foot.
    /// </summary>
    [Header("Watusi")]
    public AudioClip[] watusi_sounds;
    /// <summary>
    /// Left and right steps are separate clips. Which one plays on which step is up to the caller.
    /// </summary>
    public AudioClip watusi_walkL;
    public AudioClip watusi_walkR;

    /// <summary>
    /// Each animal has die, eat, fight, mate and walk sounds; most also have idle sounds. The hippo
    /// has a mating climax clip in addition.
    /// </summary>
    [Header("Animals")]
    public AudioClip animalAntelopeDieFall;
    public AudioClip animalAntelopeDieScream;
    public AudioClip animalAntelopeEat;
    /// <summary>
    /// Idle and walk sounds are arrays of variants for every animal that has them. Eat sounds are
    /// an array only for the hyena and the ostrich.
    /// </summary>
    public AudioClip[] animalAntelopeIdle;
    public AudioClip animalAntelopeMate;
    public AudioClip[] animalAntelopeWalk;
    public AudioClip animalHippoDie;
    public AudioClip animalHippoEat;
    public AudioClip animalHippoFight;
    public AudioClip animalHippoMate;
    public AudioClip animalHippoMatingClimax;
    public AudioClip[] animalHippoWalk;
    public AudioClip animalHyenaDie;
    public AudioClip[] animalHyenaEat;
    public AudioClip animalHyenaFight;
    public AudioClip[] animalHyenaIdle;
    public AudioClip animalHyenaMate;
    public AudioClip[] animalHyenaWalk;
    public AudioClip animalLionDie;
    public AudioClip animalLionEat;
    public AudioClip animalLionFight;
    public AudioClip[] animalLionIdle;
    public AudioClip animalLionMate;
    public AudioClip[] animalLionWalk;
    /// <summary>
    /// Like the workers, the ostrich's death is split into a body fall clip and a sigh clip; the
    /// other animals have a single death clip.
    /// </summary>
    public AudioClip animalOstrichDieBodyFall;
    public AudioClip animalOstrichDieSigh;
    public AudioClip[] animalOstrichEat;
    public AudioClip animalOstrichFight;
    public AudioClip[] animalOstrichIdle;
    public AudioClip animalOstrichMate;
    public AudioClip[] animalOstrichWalk;
}
