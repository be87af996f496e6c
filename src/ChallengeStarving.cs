/*
 * A challenge of starvation: a city qualifies when predictions show it starving and its ratio of
 * food gained to food lost is at or below a shared threshold.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class ChallengeStarving : Challenge
{
    /// <summary>
    /// Overwritten from ChallengeValues in ChallengeSystem.Awake; at 1, a ratio of 1.5 doesn't
    /// qualify.
    /// </summary>
    public static float foodGainedVsLostRatioTreshold = 1;

    public ChallengeStarving() { }



    public override void Initialize(City city)
    {
        base.Initialize(city);
        this.challengeType = ChallengeType.Starvation;
    }

    public static bool CityIsEligibleForChallenge(City city)
    {
        return (city.cProps.predictionAverages.GetAreDyingOfChallenge(ChallengeType.Starvation) && 
            city.cProps.predictionAverages.GetFoodGainedVsLostRatio <= foodGainedVsLostRatioTreshold);
    }
}
