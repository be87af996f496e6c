/*
 * Decides a city's alliance and war moves toward another city described by a CityOpinion. Each
 * change is mirrored onto the other city's opinion of this one so both sides agree.
 * TrySendAllianceEnvoy rolls against alliance inclination and sends diplomat followers along a
 * path between the two city centres. BreakAlliance clears alliance state on both sides.
 * TryCreateWar weighs island, concern, doctrine and military power, then CreateWar picks a reason
 * from the most negative historic opinion modifier and starts the war. Awake must run first
 * because every method reads thisCity.
 */
using ProtoBuf;
using Smooth.Pools;
using UnityEngine;

[ProtoContract]
public class CityDiplomacy : MonoBehaviour {

    City thisCity;

    void Awake()
    {
        thisCity = GetComponent<City>();
    }

    public void TrySendAllianceEnvoy(CityOpinion opinion)
    {
        // Envoys only go between cities on the same island, since SpawnDiplomat finds the path on
        // this city's island.
        if (thisCity.island != opinion.theirCity.island) return;

        CityOpinion opposingOpinion = opinion.theirCity.cityRelations.GetOpinionByCity(thisCity);

        if (IsSendingDiplomatAllowed(opinion))
        {
            // Both opinions are flagged before spawning so IsSendingDiplomatAllowed on either city
            // sees the envoy in progress.
            opinion.sendingDiplomat = true;
            opposingOpinion.sendingDiplomat = true;
            SpawnDiplomat(opinion.theirCity);
        }
    }

    public void BreakAlliance(CityOpinion opinion)
    {
        CityOpinion opposingOpinion = opinion.theirCity.cityRelations.GetOpinionByCity(opinion.ourCity);

        opinion.allianceActive = false;
        opposingOpinion.allianceActive = false;

        opinion.allianceInclination = 0;
        opposingOpinion.allianceInclination = 0;

        opinion.allianceCommandedByGod = false;
        opposingOpinion.allianceCommandedByGod = false;

        // After both sides are reset, only the other city's opinion of this one takes the
        // BrokenAlliance penalty.
        opinion.theirCity.cityRelations.ChangeOpinionOfCity(opinion.ourCity, OpinionAffectedBy.BrokenAlliance);
    }

    public void TryCreateWar(CityOpinion opinion)
    {
        City otherCity = opinion.theirCity;

        if (thisCity.island != opinion.theirCity.island
            || otherCity.cityRelations.IsCurrentlyAtWar()
            || opinion.Concern < DiplomacyRules.instance.minimumConcernToAllianceOrWar)
        {
            return;
        }

        // Profiteers go to war without comparing military power.
        if (thisCity.cProps.doctrine.currentDoctrine == DoctrineType.Profiteers)
        {
            CreateWar(opinion);
            return;
        }

        float thisMilitaryPower = War.CalculateMilitaryPower(thisCity);
        float otherMilitaryPower = War.CalculateMilitaryPower(otherCity);

        // For example, power 40 against 90 is not stronger, but 40 > 30, so a coin flip decides;
        // against 150, 40 < 50 and no war starts.
        if (thisMilitaryPower > otherMilitaryPower)
        {
            CreateWar(opinion);
            return;
        }
        else if (thisMilitaryPower > otherMilitaryPower / 3)
        {
            float randomNumber = Random.Range(0.0f, 1.0f);

            if (randomNumber > 0.5f)
            {
                CreateWar(opinion);
                return;
            }
        }
    }

    bool IsSendingDiplomatAllowed(CityOpinion opinion)
    {
        // Inclination works as a percentage: an inclination of 30 passes this roll about 30% of
        // the time, and an inclination of 0 never passes.
        float randomNumber = Random.Range(0f, 100f);
        return randomNumber < opinion.allianceInclination
            && !opinion.allianceActive
            && !thisCity.cityRelations.IsCurrentlySendingDiplomats()
            && !opinion.theirCity.cityRelations.IsCurrentlySendingDiplomats();
    }

    void CreateWar(CityOpinion opinion)
    {
        OpinionAffectedBy affectedBy = OpinionAffectedBy.Undefined;
        // Starting at zero means only negative modifiers are picked; if none is negative,
        // affectedBy stays Undefined and the reason becomes Ambition.
        float highestModiferValue = 0;
        foreach (OpinionAffectedBy type in opinion.historicOpinionModifiers.Keys)
        {
            float modifierValue = 0;
            opinion.historicOpinionModifiers.TryGetValue(type, out modifierValue);
            if (modifierValue < highestModiferValue)
            {
                highestModiferValue = modifierValue;
                affectedBy = type;
            }
        }

        ReasonForWar reason = DetermineReasonForWar(affectedBy, opinion, highestModiferValue);
        if (reason != ReasonForWar.Count)
        {
            CityOpinion opposingOpinion = opinion.theirCity.cityRelations.GetOpinionByCity(thisCity);

            opinion.atWar = true;
            opposingOpinion.atWar = true;

            opinion.ourCity.needs.ActionDoneForAll(Need.Esteem, 1);
            opinion.theirCity.needs.ActionDoneForAll(Need.Esteem, 1);

            Map.current.war.CreateAndAttack(thisCity, opinion.theirCity, reason);
        }
    }

    ReasonForWar DetermineReasonForWar(OpinionAffectedBy affectedBy, CityOpinion opinion, float highestModifier)
    {
        ReasonForWar reason = ReasonForWar.Count;

        // For example, a worst modifier of -20 is too weak to name a grievance. A modifier of -30
        // still yields Ambition if DoctrineMatchBonus() is below -30.
        if (Mathf.Abs(highestModifier) < 25
            || affectedBy == OpinionAffectedBy.Undefined
            || opinion.DoctrineMatchBonus() < highestModifier)
        {
            return reason = ReasonForWar.Ambition;
        }

        if (thisCity.cProps.doctrine.currentDoctrine == DoctrineType.Profiteers)
        {
            return reason = ReasonForWar.Resources;
        }

        switch (affectedBy)
        {
            case OpinionAffectedBy.BorderTransgression: return ReasonForWar.BorderControl;
            case OpinionAffectedBy.BrokenAlliance: return ReasonForWar.Hate;
            case OpinionAffectedBy.PriestConverting: return ReasonForWar.Religion;
            case OpinionAffectedBy.WagedWarOnAllies: return ReasonForWar.Hate;
            case OpinionAffectedBy.WagedWarOnUs: return ReasonForWar.Hate;
            default: return ReasonForWar.Ambition;
        }
    }

    void SpawnDiplomat(City theirCity)
    {
        Tile thisTile = thisCity.centerTile;
        Tile otherTile = theirCity.centerTile;
        Island island = thisCity.island;

        // Find path
        var path = ListPool<Point>.Instance.Borrow();
        island.FindPath(thisTile, otherTile, path, false);

        if (path.Count == 0)
        {
            return;
        }

        // Picks two points near the far end of the path, but never before its halfway point. A
        // 30-point path gives indices 19 and 22; a 10-point path gives 5 for both.
        int firstIndex = Mathf.Max(path.Count - 11, path.Count / 2);
        int secIndex = Mathf.Max(path.Count - 8, path.Count / 2);

        // The points are copied out before the list goes back to the pool.
        Point from = path[firstIndex];
        Point to = path[secIndex];
        ListPool<Point>.Instance.Release(path);

        Tile firstTile = island.GetTile(from);
        Tile secondTile = island.GetTile(to);

        SimpleFollowerCreator.instance.CreateDiplomatFollowers(Map.current, island, thisCity, theirCity, firstTile, secondTile, true);
    }
}
