/*
 * A challenge of old age: it sets its type after the base setup, and a city qualifies whenever its
 * predictions show it dying of old age.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class ChallengeOldAge : Challenge
{
    public ChallengeOldAge() { }

    public override void Initialize(City city)
    {
        base.Initialize(city);
        this.challengeType = ChallengeType.OldAge;
    }

    public static bool CityIsEligibleForChallenge(City city)
    {
        return (city.cProps.predictionAverages.GetAreDyingOfChallenge(ChallengeType.OldAge));
    }
}
