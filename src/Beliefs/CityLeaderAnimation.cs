/*
 * Drives a city leader's Animator. The one-shot reactions (victory, defeat, command) set a trigger
 * and drop every idle-variation layer back to zero weight, while Update ticks three independent
 * timers. Idle variations fire at random intervals only while the Animator's Idle bool is true.
 * Doctrine triggers repeat on a random cooldown once SetCurrentDoctrine has chosen a doctrine, and
 * the association balloon hides itself after a show time measured in unscaled time. Trigger names
 * are hashed once in Awake, so the serialized names must be set before the object wakes, and Start
 * shows the balloon object and hides the coin and butterfly meshes until their Activate calls.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
[SelectionBase]
public class CityLeaderAnimation : MonoBehaviour
{
    #region =================== fields ======================
    /// <summary>
    /// Inspector names of the Animator triggers for each doctrine; Awake hashes them, and
    /// ActivateDoctrineTrigger fires the hash that matches currentDoctrine.
    /// </summary>
    [SerializeField]
    string flexibleTrigger;
    [SerializeField]
    string hegemonyTrigger;
    [SerializeField]
    string maintainersTrigger;
    [SerializeField]
    string preserversTrigger;
    [SerializeField]
    string profiteersTrigger;
    [SerializeField]
    string unitedTrigger;

    [HeaderAttribute("Balloons")]
    public AssociationBalloon associationBalloon;

    [HeaderAttribute("Specific Animators")]
    [SerializeField]
    private Animator coin;
    [SerializeField]
    private SkinnedMeshRenderer coinMeshRenderer;
    [SerializeField]
    private Animator butterfly;
    [SerializeField]
    private SkinnedMeshRenderer butterflyMeshRenderer;

    Animator animator;

    /// <summary>
    /// showAssociationBalloon keeps the hide timer running; currentIsDeclaration stops a
    /// non-declaration balloon from replacing a declaration that is still shown.
    /// </summary>
    bool showAssociationBalloon = false;
    bool currentIsDeclaration = false;

    /// <summary>
    /// Each entry pairs a layer with its trigger; StartRandomIdleVariation raises one layer's
    /// weight to 1, and the one-shot reactions set all of them back to 0.
    /// </summary>
    [SerializeField]
    List<AnimationVariationInfo> idleVariationIDs = new List<AnimationVariationInfo>();

    /// <summary>
    /// Bounds in seconds for the random wait between idle variations, e.g. any value from 2 to 25
    /// with the defaults.
    /// </summary>
    [SerializeField]
    float idleVarTimeMin = 2f;
    [SerializeField]
    float idleVarTimeMax = 25f;

    int victoryID;
    int commandID;
    int defeatedID;
    int idleID;

    int flexibleTriggerID;
    int hegemonyTriggerID;
    int maintainersTriggerID;
    int preserversTriggerID;
    int profiteersTriggerID;
    int unitedTriggerID;

    Timer idleVarTimer = new Timer(2f);

    Timer associateBalloonTimer = new Timer(2f);

    [HeaderAttribute("Doctrine Triggers")]
    [SerializeField]
    MinMaxFloat doctrineTriggerCooldown = new MinMaxFloat(1f, 2f);
    Timer doctrineTriggerTimer;
    DoctrineType currentDoctrine = DoctrineType.Undefined;
#endregion

    #region =================== behaviour functions ======================

    // Use this for initialization
    void Awake()
    {
        animator = GetComponent<Animator>();
        victoryID = Animator.StringToHash("Victorious");
        commandID = Animator.StringToHash("Command");
        defeatedID = Animator.StringToHash("Defeated");
        idleID = Animator.StringToHash("Idle");

        flexibleTriggerID = Animator.StringToHash(flexibleTrigger);
        hegemonyTriggerID = Animator.StringToHash(hegemonyTrigger);
        maintainersTriggerID = Animator.StringToHash(maintainersTrigger);
        preserversTriggerID = Animator.StringToHash(preserversTrigger);
        profiteersTriggerID = Animator.StringToHash(profiteersTrigger);
        unitedTriggerID = Animator.StringToHash(unitedTrigger);

        // Layers are resolved once here, so a missing layer is warned about a single time and its
        // entry is skipped afterwards through its valid flag.
        for (int i = 0; i < idleVariationIDs.Count; i++)
        {
            idleVariationIDs[i].Init(animator);
        }

        RandomizeIdleVariationDelay();
    }

    void Start()
    {
        associationBalloon.gameObject.SetActive(true);
        DeactivateCityLeaderButterfly();
        DeactivateCityLeaderCoin();
    }

    public void Success()
    {
        if (!animator) return;

        animator.SetTrigger(victoryID);
        StopAllIdleVariations();
    }

    public void Defeat()
    {
        if (!animator)
        {
            return;
        }

        animator.SetTrigger(defeatedID);
        StopAllIdleVariations();
    }

    public void Command()
    {
        if (!animator) return;

        animator.SetTrigger(commandID);
        StopAllIdleVariations();
    }

    public void UpdateIdle()
    {
        // The countdown only advances while the Animator reports Idle, so time spent in other
        // states doesn't bring the next variation closer; once AddTime returns true a variation
        // plays and a new random wait is drawn.
        if (animator.GetBool(idleID))
        {
            if (idleVarTimer.AddTime(GameTime.deltaTime))
            {
                StartRandomIdleVariation();
                RandomizeIdleVariationDelay();
            }
        }
    }

    void StartRandomIdleVariation()
    {
        if (idleVariationIDs.Count == 0)
        {
            Debug.LogWarning("No idle variations.");
            return;
        }

        // The integer overload excludes its upper bound, so every index in the list can be picked;
        // an invalid entry just means no variation this round, and UpdateIdle still draws a new
        // delay.
        int rnd = Random.Range(0, idleVariationIDs.Count);

        if (idleVariationIDs[rnd].valid)
        {
            animator.SetTrigger(idleVariationIDs[rnd].triggerID);
            animator.SetLayerWeight(idleVariationIDs[rnd].layerID, 1);
        }
    }

    void StopAllIdleVariations()
    {
        for (int i = 0; i < idleVariationIDs.Count; i++)
        {
            animator.SetLayerWeight(idleVariationIDs[i].layerID, 0);
        }
    }

    void RandomizeIdleVariationDelay()
    {
        idleVarTimer.delay = Random.Range(idleVarTimeMin, idleVarTimeMax);
    }

    void Update()
    {
        UpdateIdle();
        UpdateAssociationBalloon();
        UpdateDoctrineTrigger();
    }

    void UpdateDoctrineTrigger()
    {
        // Undefined means no doctrine has been set, so the timer, which only SetCurrentDoctrine
        // configures, is left untouched.
        if (currentDoctrine == DoctrineType.Undefined) return;

        if (doctrineTriggerTimer.AddTime(Time.deltaTime))
        {
            ActivateDoctrineTrigger();
            ResetDoctrineTriggerTimer();
        }
    }

    void UpdateAssociationBalloon()
    {
        if (showAssociationBalloon)
        {
            // Unscaled time lets the balloon still hide while game time is slowed or paused.
            if (associateBalloonTimer.AddTime(Time.unscaledDeltaTime))
            {
                showAssociationBalloon = false;
                currentIsDeclaration = false;
                associationBalloon.Hide();
            }
        }
    }

    public void ShowAssociationBalloon(CommandmentFoundation p_original, CommandmentFoundation p_association, bool p_isDeclaration)
    {
        // A thought balloon arriving while a declaration is shown is dropped; a declaration always
        // replaces whatever is shown and also plays the command animation.
        if (currentIsDeclaration && !p_isDeclaration) return;

        associationBalloon.Show(p_original, p_association, p_isDeclaration);

        showAssociationBalloon = true;
        currentIsDeclaration = p_isDeclaration;

        if (p_isDeclaration)
        {//execute command animation
            Command();
            float delay = Values.commandment.associationBalloonDeclareShowTime;
            associateBalloonTimer.delay =  delay;
        }
        else
        {
            float delay = Values.commandment.associationBalloonThinkShowTime;
            associateBalloonTimer.delay = delay;
        }

        // Reset runs after the delay is assigned, so each new balloon is timed with its own show
        // time rather than the previous balloon's.
        associateBalloonTimer.Reset();
    }
    #endregion

    #region =================== Doctrine triggers ======================

    public void SetCurrentDoctrine(DoctrineType doctrine)
    {
        // The timer gets its delay before the doctrine is stored, so by the time
        // UpdateDoctrineTrigger sees a defined doctrine there is a cooldown to count; passing
        // Undefined stops the triggers.
        ResetDoctrineTriggerTimer();
        currentDoctrine = doctrine;
    }

    private void ResetDoctrineTriggerTimer()
    {
        doctrineTriggerTimer.delay = doctrineTriggerCooldown.RandomValue();
        doctrineTriggerTimer.Reset();
    }

    void ActivateDoctrineTrigger()
    {
        // Undefined, or any value outside these six cases, fires no trigger.
        switch (currentDoctrine)
        {
            case DoctrineType.Flexible:
                animator.SetTrigger(flexibleTriggerID);
                break;
            case DoctrineType.Hegemony:
                animator.SetTrigger(hegemonyTriggerID);
                break;
            case DoctrineType.Maintainers:
                animator.SetTrigger(maintainersTriggerID);
                break;
            case DoctrineType.Preservers:
                animator.SetTrigger(preserversTriggerID);
                break;
            case DoctrineType.Profiteers:
                animator.SetTrigger(profiteersTriggerID);
                break;
            case DoctrineType.United:
                animator.SetTrigger(unitedTriggerID);
                break;
        }
    }
    #endregion

    #region =================== Specific Animators ======================
    /// <summary>
    /// Coin and butterfly each fire their own Animator's Play trigger and show their mesh; the
    /// Deactivate methods only hide the mesh and leave the animator alone.
    /// </summary>
    public void ActivateCityLeaderCoin()
    {
        coin.SetTrigger("Play");
        coinMeshRenderer.enabled = true;
    }



    public void DeactivateCityLeaderCoin()
    {
        coinMeshRenderer.enabled = false;
    }

    public void ActivateCityLeaderButterfly()
    {
        butterfly.SetTrigger("Play");
        butterflyMeshRenderer.enabled = true;
    }

    public void DeactivateCityLeaderButterfly()
    {
        butterflyMeshRenderer.enabled = false;
    }
    #endregion
}
