using Smooth.Algebraics;
using Smooth.Collections;
using Smooth.Pools;
using ProtoBuf;
using System;
using UnityEngine;

/// <summary>
/// Per-city doctrine state. Only currentDoctrine and the timer and flag fields are serialized;
/// specificValues is looked up again from currentDoctrine after loading.
/// </summary>
[ProtoContract]
public class CityDoctrine : MonoBehaviour
{
    [ProtoMember(1)]
    public DoctrineType currentDoctrine;
    public CityDoctrineValues specificValues;
    /// <summary>
    /// Starts with an empty handler so it can be invoked without a null check.
    /// </summary>
    public event Action<DoctrineType> OnTypeChanged = (theType) => { };

    [ProtoMember(3)]
    bool doctrineReceived;
    public bool HasRecievedDoctrine { get { return doctrineReceived; } }

    /// <summary>
    /// Reads specificValues, so it needs a doctrine value set to have been assigned or restored
    /// first.
    /// </summary>
    public DoctrineType Type { get { return specificValues.doctrineType; } }

    DoctrineManager doctrineManager;
    [SerializeField]
    City city;

    [SerializeField]
    GameObject hegemonyStatue;
    [SerializeField]
    GameObject maintainersStatue;
    [SerializeField]
    GameObject profiteersStatue;
    [SerializeField]
    GameObject flexibleStatue;
    [SerializeField]
    GameObject unitedStatue;
    [SerializeField]
    GameObject preserversStatue;
    [SerializeField]
    GameObject defaultTower;

    // DOCTRINE VALUES
    public DoctrineGeneralValues generalValues;

    /// <summary>
    /// The immunity and change timers count AgeUpdate calls, not seconds.
    /// </summary>
    [ProtoMember(4)]
    bool immuneToChange;
    [ProtoMember(5)]
    int immunityTimer;
    [ProtoMember(6)]
    int changeTimer;

    // DOCTRINE DOMINANCE TRACKER
    [ProtoMember(7)]
    float timeWhenDoctrineWasChanged;

    /// <summary>
    /// This leaves specificValues untouched. Type and the decor updates need a value set assigned
    /// before they are used.
    /// </summary>
    public void Initialize()
    {
        doctrineReceived = false;
        immuneToChange = false;
        timeWhenDoctrineWasChanged = GameTime.GetTotalTime;
        currentDoctrine = DoctrineType.Undefined;

        ResetImmunityTimer();
    }

    void ResetImmunityTimer()
    {
        immunityTimer = generalValues.immunityTime;
    }

    /// <summary>
    /// specificValues is not serialized. It must be rebuilt from currentDoctrine before the leader
    /// animator, statue and hut decor read it.
    /// </summary>
    [ProtoAfterDeserialization]
    void OnDeserialized()
    {
        DoctrineManagerCheck();
        specificValues = doctrineManager.GetDoctrineValuesByType(currentDoctrine);

        city.cityLeaderAnimator.SetCurrentDoctrine(specificValues.doctrineType);

        // Update dodads
        UpdateStatue();
        UpdateFollowerHutsDecor();
    }

    void DoctrineManagerCheck()
    {
        if (!doctrineManager)
        {
            doctrineManager = DoctrineManager.GetInstance();
        }
    }

    /// <summary>
    /// Until a first doctrine is received, only the first-doctrine check runs. When immunity
    /// expires, changeTimer is set to 0, so the very next call drops it below zero and runs a
    /// change check at once.
    /// </summary>
    public void AgeUpdate()
    {
        if (!HasRecievedDoctrine)
        {
            FirstDoctrineCheck();
            return;
        }

        if (immuneToChange)
        {
            immunityTimer--;
            if (immunityTimer <= 0)
            {
                immuneToChange = false;
                changeTimer = 0;
            }
        }
        else
        {
            changeTimer--;
            if (changeTimer <= 0)
            {
                ChangeDoctrineCheck();
                ResetChangeTimer();
            }
        }
    }

    void ResetChangeTimer()
    {
        changeTimer = generalValues.doctrineChangeCooldown;
    }

    public void GiveRandomDoctrine()
    {
        DoctrineManagerCheck();
        SetNewDoctrineValues(doctrineManager.GetRandomDoctrineValue());
    }

    public void SetNewDoctrineValues(CityDoctrineValues values)
    {
        // Null or identical values change nothing, and OnTypeChanged is not raised.
        if (!values || specificValues == values) return;

        if (immuneToChange)
        {
            Debug.LogWarningFormat("{0}: Tried to change doctrine to {1} but is IMMUNE!", city.CityName, values.doctrineType);
            return;
        }

        // This must run before currentDoctrine is overwritten, so the elapsed time is booked to
        // the outgoing doctrine.
        RegisterTimeForDominance();

        specificValues = values;
        currentDoctrine = values.doctrineType;
        // A blank (Undefined) doctrine clears the received flag and grants no immunity. AgeUpdate
        // then returns to first-doctrine checks.
        doctrineReceived = values.doctrineType != DoctrineType.Undefined;
        immuneToChange = doctrineReceived;
        ResetImmunityTimer();
        // Rejudging reads specificValues, so it has to come after the assignment above.
        city.cProps.faith.RejudgeAllCommandments();

        city.cityLeaderAnimator.SetCurrentDoctrine(values.doctrineType);

        // Update dodads
        UpdateStatue();
        UpdateFollowerHutsDecor();

        if (doctrineReceived)
        {
            InformationPanel.instance.Open("DoctrineAquire", false);
            ReassessAssociationsOnDoctrineChange();
            TutorialFlags.Set(TutorialFlags.Flag.CityReceivedDoctrine);
            DynamicTargetFinder.instance.SetDoctrinedCity(gameObject);
        }

        OnTypeChanged(Type);
    }

    public void RegisterTimeForDominance()
    {
        // A start time of exactly 0 counts as no elapsed time.
        float timeElapsed = timeWhenDoctrineWasChanged == 0 ? 0 : GameTime.GetTotalTime - timeWhenDoctrineWasChanged;
        DoctrineDominanceTracker.RegisterDoctrineTime(currentDoctrine, timeElapsed);
        timeWhenDoctrineWasChanged = GameTime.GetTotalTime;
    }

    void ReassessAssociationsOnDoctrineChange()
    {
        var commandments = CommandmentManager.GetInstance().commandments;

        // For each commandment in the world do:
        for (int i = 0; i < commandments.Count; i++)
        {
            Commandment commandment = commandments[i];
            if (commandments != null && city.cProps.associations.ShellAssociationExistsForCommandment(commandment))
            {
                CommandmentFoundation foundation = commandment.GetFoundationByCity(city);
                // The city counts as the source when its own foundation is the commandment's main
                // foundation.
                bool thisCityIsSourceOfCommandment = commandment.foundation == foundation;

                // this city is the source of the association i.e. they mainly prefer this commandment-version.
                if (thisCityIsSourceOfCommandment)
                {
                    ShellAssociation shellAssociation = city.cProps.associations.GetShellAssociationByCommandment(commandment);
                    if (shellAssociation.foundation.IsValid)
                    {
                        CityFaith.CommandmentLikeState liked = shellAssociation.GetShellAssociationLikedStateByCity(city);
                        if (liked == CityFaith.CommandmentLikeState.Disliked || liked == CityFaith.CommandmentLikeState.Unpopular)
                        {
                            shellAssociation.ChangeShellAssociation(city.cProps.associations, true);
                        }
                    }
                }
                else // this city is not the source of the association i.e. they mainly prefer another continuation of that specific commandment
                {
                    // specificValues already holds the new doctrine here, so this judges the
                    // city's current foundation by the new doctrine.
                    CityFaith.CommandmentLikeState likedBefore = JudgeCommandmentFoundationReturnLikedState(foundation);
                    if (likedBefore == CityFaith.CommandmentLikeState.Disliked || likedBefore == CityFaith.CommandmentLikeState.Unpopular)
                    {
                        // Re-add them back to the original foundation, possible re-arrange backgroundvacant rank.
                        commandment.AddCityToFollowingOriginal(city, true, true);

                        // Look for alternative associations in doctrine manually since commandment.arrangeAssociations does not take this into account.
                        CityFaith.CommandmentLikeState currentLikedState = JudgeCommandmentFoundationReturnLikedState(commandment.foundation);
                        CommandmentAssociation association = commandment.FindMostLikedApplicableAssociationByCity(city);
                        CityFaith.CommandmentLikeState associationLikedState = (association != null ? JudgeCommandmentFoundationReturnLikedState(association.foundation) : CityFaith.CommandmentLikeState.Neutral);

                        // Lower enum values are better (Popular is 0, Unpopular is 4). This falls
                        // back when there is no association or the original is strictly better
                        // liked than it.
                        bool fallBackOnOriginal = (association == null || currentLikedState < associationLikedState);
                        if (fallBackOnOriginal)
                        {
                            city.cProps.associations.ResetBoredomOfCommandment(commandment); // Reset their boredom so they dont loose interest entirely
                        }
                        else if (associationLikedState == CityFaith.CommandmentLikeState.Liked || associationLikedState == CityFaith.CommandmentLikeState.Neutral)
                        {
                            // The city only moves to the association when that association is
                            // judged Liked or Neutral.
                            association.AddCityToFollowingAndRemoveFromOriginal(city, true); // Joins an existing alternate association of that commandment 
                        }

                        // Order removal of the "ghost-association" since the algorithm ignores their original foundation.
                        commandment.OrderRemovalOfNotFollowedAssociations();
                    }
                }
            }
        }
    }

    // Set Doctrine by index & get the specific values
    public void SetNewDoctrineValuesByType(DoctrineType p_type)
    {
        DoctrineManagerCheck();

        // Count marks the end of the enum and is not a doctrine.
        if (p_type == DoctrineType.Count) return;
        SetNewDoctrineValues(doctrineManager.GetDoctrineValuesByType(p_type));
    }

    // update the decoration on the follower huts.
    void UpdateFollowerHutsDecor()
    {
        // Clearing each hut first leaves only the current doctrine's decor showing.
        for (int i = 0; i < city.followers.Count; i++)
        {
            city.followers[i].homeHut.DisableAllDecor();
            city.followers[i].homeHut.ActivateDecorByDoctrineType(specificValues.doctrineType);
        }
    }

    // activate statue belonging to this doctrine
    void UpdateStatue()
    {
        // Deactivate all
        DeactivateAllStatues();

        // Every statue stays hidden when no doctrine values are set.
        if (!specificValues)
        {
            return;
        }

        // Activate correct statue
        GameObject statue = GetStatueByDoctrineType(specificValues.doctrineType);
        if (statue)
        {
            statue.SetActive(true);
        }
    }

    public void GiveBlankDoctrine()
    {
        DoctrineManagerCheck();

        SetNewDoctrineValues(doctrineManager.GetBlankDoctrine());
    }

    /// <summary>
    /// The result depends only on c1 and c2, not on this component. It is 0 when either city has no
    /// values.
    /// </summary>
    public float GetDoctrineDistance(City c1, City c2)
    {
        if (!c1.cProps.doctrine.specificValues || !c2.cProps.doctrine.specificValues)
            return 0;

        float distance = DoctrineManager.GetDistanceBetweenNeedsFocuses(c1.cProps.doctrine.specificValues.needsFocus, c2.cProps.doctrine.specificValues.needsFocus);
        return distance;
    }

    // Judge the likedstate of a commandment given the foundation
    public CityFaith.CommandmentLikeState JudgeCommandmentFoundationReturnLikedState(CommandmentFoundation p_foundation)
    {
        // A null foundation is logged and judged Neutral.
        if (p_foundation == null)
        {
            Debug.LogError("Foundation was null", this);
            return CityFaith.CommandmentLikeState.Neutral;
        }

        // Update is needsfocus is set on the particular foundation
        if (p_foundation.needsFocus.isSet == false)
        {
            // The needs focus is filled in on first use. If it still can't be set, the foundation
            // is judged Neutral.
            doctrineManager.SetNeedsFocusOfCommandmentFoundation(p_foundation);

            if (p_foundation.needsFocus.isSet == false)
            {
                return CityFaith.CommandmentLikeState.Neutral;
            }
        }

        // Under the Undefined doctrine every foundation is judged Neutral.
        if (specificValues.doctrineType == DoctrineType.Undefined) return CityFaith.CommandmentLikeState.Neutral;

        // Compare the city's and the foundation's needsfocus.
        float diff = DoctrineManager.GetDistanceBetweenNeedsFocuses(specificValues.needsFocus, p_foundation.needsFocus);

        // Distance picks which judgement/likedstate is returned.
        CityFaith.CommandmentLikeState likedState = CityFaith.CommandmentLikeState.Popular;
        // Thresholds are tested from largest to smallest, which assumes unpopular ≥ dislike ≥
        // neutral ≥ like. With like 0.2, neutral 0.4, dislike 0.6, unpopular 0.8, a diff of 0.5
        // gives Neutral.
        if (diff >= generalValues.unpopularThreshold)
            likedState = CityFaith.CommandmentLikeState.Unpopular;
        else if (diff >= generalValues.dislikeThreshold)
            likedState = CityFaith.CommandmentLikeState.Disliked;
        else if (diff >= generalValues.neutralThreshold)
            likedState = CityFaith.CommandmentLikeState.Neutral;
        else if (diff >= generalValues.likeThreshold)
            likedState = CityFaith.CommandmentLikeState.Liked;
        else
            likedState = CityFaith.CommandmentLikeState.Popular;

        return likedState;
    }

    // Deactivate statues
    void DeactivateAllStatues()
    {
        hegemonyStatue.SetActive(false);
        maintainersStatue.SetActive(false);
        profiteersStatue.SetActive(false);
        flexibleStatue.SetActive(false);
        unitedStatue.SetActive(false);
        preserversStatue.SetActive(false);
        defaultTower.SetActive(false);
    }

    // return the correct statue
    GameObject GetStatueByDoctrineType(DoctrineType p_type)
    {
        // Undefined shows the default tower. Any other unlisted value returns null, so nothing is
        // shown.
        switch (p_type)
        {
            case DoctrineType.Hegemony: return hegemonyStatue;
            case DoctrineType.Profiteers: return profiteersStatue;
            case DoctrineType.United: return unitedStatue;
            case DoctrineType.Maintainers: return maintainersStatue;
            case DoctrineType.Flexible: return flexibleStatue;
            case DoctrineType.Preservers: return preserversStatue;
            case DoctrineType.Undefined: return defaultTower;
            default: break;
        }
        return null;
    }

    public void FirstDoctrineCheck()
    {
        // You can't get a doctrine if you have less than given number of followers
        if (city.followers.Count < generalValues.numberOfFollowersFirstDoctrine) return;

        // Values 0 to 5 are cast to DoctrineType, so the six doctrines must be the first six enum
        // values.
        for (int i = 0; i < 6; i++)
        {
            DoctrineManagerCheck();
            DoctrineType type = (DoctrineType)i;

            // get what speciality of need the doctrine has
            CityDoctrineValues tempDoctrineValues = doctrineManager.GetDoctrineValuesByType(type);

            // If they don't have the number one need of the doctrine they can't have the doctrine
            if (!city.needs.IsRealityImportance(tempDoctrineValues.needsFocus.GetImportanceByNeed(tempDoctrineValues.numberOneNeed), tempDoctrineValues.numberOneNeed)) continue;

            // Sum up how much they mirror the doctrine's needfocus
            int doctrineMirror = GetDoctrineLikeness(city.needs, type, false);

            // If it matches more than generalValues.needsMatchForFirstDoctrine it means they choose / get that particular doctrine
            if (doctrineMirror >= generalValues.needsMatchForFirstDoctrine)
            {
                // The first qualifying doctrine only opens the choice. LookForNewDoctrine then
                // picks the best match over all six doctrines, which may not be this one.
                LookForNewDoctrine();
                // They will only match one doctrine if any
                return; // exit for-loop
            }
        }
    }

    public void ChangeDoctrineCheck()
    {
        if (immuneToChange) return;

        // Doctrine has been received;
        if (HasRecievedDoctrine)
        {
            // check how badly they mirror the needsfocus they follow
            int doctrineMirror = GetDoctrineLikeness(city.needs, specificValues.doctrineType, false);

            // if the doctrine mirror is less than a value then look for a new doctrine
            if (doctrineMirror <= (6 - generalValues.needsDiffToChangeDoctrine))
            {
                LookForNewDoctrine();
            }
        }
    }

    public void LookForNewDoctrine()
    {
        // get all the doctrines that they could be
        var doctrineLikeness = ListPool<int>.Instance.Borrow();
        var bestMatchingValueIndices = ListPool<int>.Instance.Borrow();
        doctrineLikeness.Reserve(6); // amount of different doctrines
        for (int i = 0; i < 6; i++)
        {
            doctrineLikeness.Add(GetDoctrineLikeness(city.needs, (DoctrineType)i));
        }

        // get highest value of likeness, add their index to list
        int highestValue = 0;
        for (int j = 0; j < doctrineLikeness.Count; j++)
        {
            if (doctrineLikeness[j] > highestValue)
            {
                highestValue = doctrineLikeness[j];
                bestMatchingValueIndices.Clear();
                bestMatchingValueIndices.Add(j);
            }
            else if (doctrineLikeness[j] == highestValue)
            {
                bestMatchingValueIndices.Add(j);
            }
        }

        // get random doctrine that has the highest value
        DoctrineType highestLikenessDoctrine = (DoctrineType)bestMatchingValueIndices.Random().value;

        // set the city's doctrine to the new highest doctrine
        SetNewDoctrineValues(DoctrineManager.GetInstance().GetDoctrineValuesByType(highestLikenessDoctrine));

        ListPool<int>.Instance.Release(bestMatchingValueIndices);
        ListPool<int>.Instance.Release(doctrineLikeness);
    }

    /// <summary>
    ///  DOCTRINE LIKENESS-
    /// Counts how many of the current needs are below the doctrine thresholds
    /// When bonusvalue is true it checks against the highermost (Nmbr1) set need that it has, if it is below the threshold the counter
    /// goes up by 3 instead of 1, like a bonus for setting the right trigger-needfocus and importance.
    /// </summary>
    public int GetDoctrineLikeness(CityNeeds needs, DoctrineType doctrineType, bool bonusValue = true)
    {
        // Null needs or the Count sentinel give a likeness of 0.
        if (!needs || doctrineType == DoctrineType.Count) return 0;

        DoctrineManagerCheck();
        // Get needfocus of the doctrine
        CityDoctrineValues values = doctrineManager.GetDoctrineValuesByType(doctrineType);

        if (!values) return 0;

        // With the bonus the maximum is 3 + 5 = 8; without it, 6.
        int nmbr1Value = bonusValue ? 3 : 1;
        int doctrineLikeness = 0;
        for (int i = 0; i < 6; i++)
        {
            Need need = (Need)i;
            if (needs.IsRealityImportance(values.needsFocus.GetImportanceByNeed(need), need))
            doctrineLikeness += (need == values.numberOneNeed ? nmbr1Value : 1);
        }

        return doctrineLikeness;
    }
}
