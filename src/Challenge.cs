/*
 * The base record of one challenge tied to a city, holding its type and a completion flag;
 * protobuf serializes the two subclasses through the listed include tags. The flag is set once the
 * city's predictions no longer show it dying of that challenge type.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
[ProtoInclude(30, typeof(ChallengeStarving))]
[ProtoInclude(31, typeof(ChallengeOldAge))]
public class Challenge
{

    public enum ChallengeType
    {
        Undefined,
        Starvation,
        OldAge
    }

    [ProtoMember(1)] public ChallengeType challengeType { get; protected set; }
    [ProtoMember(2)] public City city { get; protected set; }
    [ProtoMember(3)] public bool completed { get; protected set; }

    public bool GetCompelted { get { return this.completed; } }
    public ChallengeType GetChallengeType { get { return this.challengeType; } }
    public City GetCity { get { return this.city; } }

    public Challenge() { }


    public virtual void Initialize(City city)
    {
        this.city = city;
        this.completed = false;
        this.challengeType = ChallengeType.Undefined;
    }

    /// <summary>
    /// Within these files, completed is reset to false only by Initialize; here it can only change
    /// from false to true.
    /// </summary>
    public virtual void CheckCompletion()
    {
        if (!this.city.cProps.predictionAverages.GetAreDyingOfChallenge(this.challengeType))
        {
            this.completed = true;
        }
    }

    public static bool CityIsEligibleForChallenge(City city)
    {
        return false;
    }
}
