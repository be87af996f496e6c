/*
 * Keeps a city's per-need averages across its followers and pushes city-wide changes down to each
 * follower's needs. CalculateBaseNeeds derives base need levels from city state (razing, free
 * huts, ages, children, hostile cities, dangerous animals and doctrine values) and writes them to
 * every follower. UpdateNeeds, GenerateHappinessFromNeeds and the action methods forward to each
 * follower's own needs. UpdateAverage then rebuilds needValues, which the IsReality checks compare
 * against thresholds scaled by range.max.
 */
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class CityNeeds : MonoBehaviour
{
    public MinMaxFloat range;
    public MinMaxFloat mediumRange;

    /// <summary>
    /// City-wide averages, one per need, read by (int)Need; a slot is only read as the right need
    /// if its position matches that enum value. UpdateAverage overwrites them in place.
    /// </summary>
    [System.NonSerialized]
    public NeedValues[] needValues = new NeedValues[]{ new NeedValues(Need.Sustenance, false), new NeedValues(Need.Offspring, false),
                                                                new NeedValues(Need.Fellowship, false), new NeedValues(Need.Abundance, false),
                                                                new NeedValues(Need.Esteem, false), new NeedValues(Need.Safety, false) };

    float diplomacyWarRatio = 0;
    /// <summary>
    /// Each read returns a new random value within 1 of the stored ratio, e.g. a stored 0.5 reads
    /// as anything from -0.5 to 1.5.
    /// </summary>
    public float DiplomacyWarRatio
    {
        get
        {
            return Random.Range(diplomacyWarRatio - 1, diplomacyWarRatio + 1);
        }

        set
        {
            diplomacyWarRatio = value;
        }
    }

    public NeedValues offspring { get { return needValues[(int)Need.Offspring]; } }
    public NeedValues sustenance { get { return needValues[(int)Need.Sustenance]; } }
    public NeedValues fellowship { get { return needValues[(int)Need.Fellowship]; } }
    public NeedValues abundance { get { return needValues[(int)Need.Abundance]; } }
    public NeedValues esteem { get { return needValues[(int)Need.Esteem]; } }
    public NeedValues safety { get { return needValues[(int)Need.Safety]; } }
    [SerializeField] private City city;

    public void SetBaseNeedForAll(Need need, float value)
    {
        // Count and Unassigned are not real needs, so they are ignored instead of being used as a
        // slot index.
        if (need == Need.Count || need == Need.Unassigned) return;

        int needID = (int) need;

        foreach (Follower follower in city.followers)
        {
            follower.needs.values[needID].BaseNeed = value;
        }
    }

    public void GenerateHappinessFromNeeds()
    {
        foreach(Follower follower in city.followers)
        {
            follower.AddHappiness(follower.needs.GenerateHappinessFromNeeds());
        }
    }

    public void UpdateNeeds()
    {
        foreach(Follower follower in city.followers)
        {
            // Age as a fraction of maximum age, e.g. 30 of 60 gives 0.5; followers past maxAge are
            // held at 1.
            float age01 = Mathf.Clamp01(follower.age / (float)follower.maxAge);
            follower.needs.UpdateNeeds(age01);
        }
    }

    public void ActionDoneForAll(Need need, float temporaryMultiplier = 1)
    {
        foreach (Follower follower in city.followers)
        {
            follower.needs.ActionDone(need, temporaryMultiplier);
        }
    }

    public void NegativeActionForAll(Need need, float temporaryMultiplier = 1)
    {
        
        foreach (Follower follower in city.followers)
        {
            follower.needs.NegativeAction(need, temporaryMultiplier);
        }
    }

    public bool IsRealityLow(Need need)
    {
        // Thresholds are fractions of range.max: with range.max 10 and mediumRange 0.3 to 0.7, a
        // Reality of 3 or less is low, 7 or more is high, and medium is strictly between, so the
        // boundary values count as low or high only.
        return needValues[(int)need].Reality <= mediumRange.min * range.max;
    }

    public bool IsRealityHigh(Need need)
    {
        return needValues[(int)need].Reality >= mediumRange.max * range.max;
    }

    public bool IsRealityMedium(Need need)
    {
        return needValues[(int)need].Reality < mediumRange.max * range.max && needValues[(int)need].Reality > mediumRange.min * range.max;
    }

    public bool IsRealityImportance(DoctrineManager.NeedImportance importance, Need need)
    {
        switch (importance)
        {
            case DoctrineManager.NeedImportance.Low:
                return IsRealityLow(need);
            case DoctrineManager.NeedImportance.Medium:
                return IsRealityMedium(need);
            case DoctrineManager.NeedImportance.High:
                return IsRealityHigh(need);
            default:
                Debug.LogError("Invalid importance");
                return false;
        }
    }

    public void UpdateAverage()
    {
        bool hasFollowers = city.followers.Count > 0;

        // Every average is reset; with no followers it keeps its reset value, otherwise it becomes
        // the sum of the followers' matching slots divided by the follower count.
        for (int i = 0; i < needValues.Length; i++)
        {
            NeedValues avg = needValues[i];

            avg.Reset();

            if (hasFollowers)
            {
                foreach (Follower follower in city.followers)
                {
                    avg.AddValues(follower.needs.values[i]);
                }

                avg.DivideBy(city.followers.Count);
            }
        }
    }

    public void CalculateBaseNeeds()
    {
        // A razed city zeroes all six base needs; otherwise each need is derived below.
        if (city.isRazed)
        {
            SetBaseNeedForAll(Need.Sustenance, 0);
            SetBaseNeedForAll(Need.Offspring, 0);
            SetBaseNeedForAll(Need.Safety, 0);
            SetBaseNeedForAll(Need.Fellowship, 0);
            SetBaseNeedForAll(Need.Abundance, 0);
            SetBaseNeedForAll(Need.Esteem, 0);
        }
        else
        {
            CityDoctrineValues values = city.cProps.doctrine.specificValues;

            foreach (Follower follower in city.followers)
            {
                follower.needs.CalculateSustenanceBaseNeed();
            }

            #region OffspringNeed

            int retiring = 0;

            foreach (Follower follower in city.followers)
            {
                if (follower.age >= follower.retirementAge)
                {
                    retiring++;
                }
            }

            int freeHuts = city.followerDomain.FreeHutTileCount;
            // Places needing a new member: free huts plus followers at retirement age, minus rite
            // participants; e.g. 4 huts, 2 retiring and 1 in a rite gives 5.
            int meanned = freeHuts + retiring - city.riteParticipants; //keep it in int since all are integers

            int childCount = 0;

            foreach (Follower follower in city.followers)
            {
                childCount += follower.children.Count;
            }

            // Zero or negative demand, or at least as many children as places, gives no offspring
            // need; otherwise the need is the unfilled share, e.g. 2 children for 5 places gives 1
            // - 0.4 = 0.6, before the doctrine adjustment and clamping to 0..1.
            bool childrenCountIsZero = meanned == 0 || childCount >= meanned;     //then child need will be 0
            float actualChildNeed = childrenCountIsZero ? 0 : 1f - childCount / (float)meanned;
            actualChildNeed = Mathf.Clamp01(actualChildNeed + values.adjustNeedOffspring);

            SetBaseNeedForAll(Need.Offspring, actualChildNeed);
            #endregion


            #region SafetyNeed

            int hostileCityCount = city.cityRelations.GetHostileCityCount();
            int maxCount = 2;     //after how many will the need be full
            // Hostile cities count up to 2 and dangerous animals up to 3, each part worth at most
            // 0.5; e.g. 1 hostile city gives 0.25 and 3 or more animals give 0.5, so safety need
            // is 0.75 plus the doctrine adjustment, clamped to 0..1.
            int countToUse = Mathf.Min(hostileCityCount, maxCount);

            float cityCountNeed = (countToUse / (float)maxCount) * 0.5f;

            int dangerCount = city.influence.dangerousAnimals.Count;
            int maxDangerCount = 3;
            int dangerCountToUse = Mathf.Min(dangerCount, maxDangerCount);

            float dangerNeed = (dangerCountToUse / (float)maxDangerCount) * 0.5f;

            float finalSafetyNeed = Mathf.Clamp01(cityCountNeed + dangerNeed + values.adjustNeedSafety);

            SetBaseNeedForAll(Need.Safety, finalSafetyNeed);
            #endregion

            // These three come straight from the city's doctrine values with no further
            // calculation.
            SetBaseNeedForAll(Need.Fellowship, values.needFellowship);
            SetBaseNeedForAll(Need.Abundance, values.needAbundance);
            SetBaseNeedForAll(Need.Esteem, values.needEsteem);
        }
    }
}
