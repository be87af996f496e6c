using ProtoBuf;
using Skynet;
using UnityEngine;

/// <summary>
/// The needs of one follower: actions raise the reality of a need, time lowers it, cravings follow reality
/// (quicker or slower with age) and a craving far from reality builds up challenge. Unmet cravings cost happiness
/// and make the follower want the tasks that serve the need. CityNeeds averages these over a city.
/// </summary>
[ProtoContract]
public class FollowerNeeds : MonoBehaviour
{
    [ProtoMember(1, OverwriteList = true)]
    public NeedValues[] values = new NeedValues[]{ new NeedValues(Need.Sustenance, true), new NeedValues(Need.Offspring, true),
                                                   new NeedValues(Need.Fellowship, true), new NeedValues(Need.Abundance, true),
                                                   new NeedValues(Need.Esteem, true), new NeedValues(Need.Safety, true) };

    private Follower follower;

    public void Init()
    {
        follower = GetComponent<Follower>();

        foreach (NeedValues value in values)
        {
            value.Reset();
            value.Reality = 0.5f;
            value.Craving = 0.5f;
        }
    }

    public void OnDeserialized()
    {
        follower = GetComponent<Follower>();
    }

    public void ActionDone(Need need, float temporaryMultiplier = 1)
    {
        values[(int)need].Reality += Values.follower.realityChangePerAction * temporaryMultiplier;
    }

    public void NegativeAction(Need need, float temporaryMultiplier = 1)
    {
        values[(int)need].Reality -= Values.follower.realityChangePerAction * temporaryMultiplier;
    }

    /// <summary>
    /// Ticks every age update. age01 is the follower's age as a part of its life.
    /// </summary>
    public void UpdateNeeds(float age01)
    {
        var followerValues = Values.follower;
        float craveMore = followerValues.craveMoreTick * followerValues.ageCraveMoreCurve.Evaluate(age01);
        float craveLess = followerValues.craveLessTick * followerValues.ageCraveLessCurve.Evaluate(age01);

        foreach (NeedValues value in values)
        {
            value.Reality -= followerValues.realityDecreaseTick;

            if (value.Reality > value.Craving)
                value.Craving = Mathf.Min(value.Craving + craveMore, value.Reality);
            else
                value.Craving = Mathf.Max(value.Craving - craveLess, value.Reality);

            if (Mathf.Abs(value.Craving - value.Reality) > followerValues.challengeProximity)
                value.Challenge += followerValues.challengeBuildTick;
            else
                value.Challenge -= followerValues.challengeLowerTick;
        }
    }

    /// <summary>
    /// Returns the change of happiness for this age: happiness moves toward the baseline less what the unmet
    /// cravings take from it, at most happinessSpeed at a time.
    /// </summary>
    public float GenerateHappinessFromNeeds()
    {
        var followerValues = Values.follower;
        float unmet = 0f;

        foreach (NeedValues value in values)
        {
            if (!value.CravingMet)
                unmet += value.Craving - value.Reality;
        }

        float target = followerValues.maxHappiness * (1f - unmet / values.Length);
        return Mathf.Clamp(target - follower.happiness, -followerValues.happinessSpeed, followerValues.happinessSpeed);
    }

    /// <summary>
    /// The follower needs food as much as its own store is short of full.
    /// </summary>
    public void CalculateSustenanceBaseNeed()
    {
        values[(int)Need.Sustenance].BaseNeed = 1f - follower.food / Values.storage.foodMax;
    }

    /// <summary>
    /// Own will: each need that reality falls short of (craving or base need) adds priority to the tasks serving it,
    /// the more the longer it has been challenged.
    /// </summary>
    public void AddPriorities(TaskQueue tasks, CityProperties cProps)
    {
        var followerValues = Values.follower;

        foreach (NeedValues value in values)
        {
            float priority = (Mathf.Max(value.Craving, value.BaseNeed) - value.Reality) * (1f + value.Challenge);

            if (value.need == Need.Sustenance && follower.food < follower.foodSatisfiedLevel)
                priority += followerValues.foodNotSatisfiedPrio;

            if (priority <= 0f)
                continue;

            switch (value.need)
            {
                case Need.Sustenance:
                    tasks.AddResourcePriority(PotentialResources.Food, cProps, priority,
                        follower.IsStarving ? FollowerOrder.Reason.FoodStarve : FollowerOrder.Reason.FoodCrave);
                    break;
                case Need.Offspring:
                    tasks.reproduce.AddPriority(priority, FollowerOrder.Reason.OffspringCrave);
                    break;
                case Need.Fellowship:
                    tasks.socialise.AddPriority(priority, FollowerOrder.Reason.SocialCrave);
                    tasks.createAlliance.AddPriority(priority, FollowerOrder.Reason.SocialCrave);
                    break;
                case Need.Abundance:
                    tasks.AddResourcePriority(PotentialResources.Prosperity, cProps, priority, FollowerOrder.Reason.SurplusCrave);
                    tasks.AddResourcePriority(PotentialResources.Production, cProps, priority, FollowerOrder.Reason.SurplusCrave);
                    break;
                case Need.Esteem:
                    tasks.buildMonument.AddPriority(priority, FollowerOrder.Reason.EsteemCrave);
                    tasks.buildExpertise.AddPriority(priority, FollowerOrder.Reason.EsteemCrave);
                    tasks.AddResourcePriority(PotentialResources.Expertise, cProps, priority, FollowerOrder.Reason.EsteemCrave);
                    break;
                case Need.Safety:
                    tasks.AddResourcePriority(PotentialResources.Metal, cProps, priority, FollowerOrder.Reason.SafetyCrave);
                    tasks.destroyAnimals.AddPriority(priority, FollowerOrder.Reason.SafetyCrave);
                    tasks.destroyAnimals.AddSmallPrioToDangerousAnimals();
                    break;
            }
        }
    }

    /// <summary>
    /// The two needs the follower craves most.
    /// </summary>
    public Need[] GetHighestTwoNeeds()
    {
        NeedValues first = null;
        NeedValues second = null;

        foreach (NeedValues value in values)
        {
            if (first == null || value.Craving > first.Craving)
            {
                second = first;
                first = value;
            }
            else if (second == null || value.Craving > second.Craving)
            {
                second = value;
            }
        }

        return new Need[] { first.need, second.need };
    }
}
