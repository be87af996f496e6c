/*
 * Holds one city's running opinion of another city, plus the war, alliance, trade and concern
 * state between them. Each update, callers add deltas into opinionModifiers (by AddOpinionChange
 * or IncreaseReligionModifiers), then call UpdateOpinionWithCurrentModifiers. That call folds the
 * sum into opinion, clamps it to -100..100, adds the deltas into historicOpinionModifiers and
 * zeroes them for the next round. GetCurrentFeeling maps the stored opinion onto the bands set in
 * DiplomacyRules.instance, so that component must be alive.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
[ProtoContract]
public class CityOpinion
{
	[ProtoMember(1)]
	public City theirCity;
	[ProtoMember(2)]
	public City ourCity;
	[ProtoMember(3)]
    float concern;
	[ProtoMember(4)]
	float opinion;
	[ProtoMember(5)]
	float lastOpinionDifference;
    [ProtoMember(9)]

    public int tradeBoatsActive;
	[ProtoMember(10)]
	public bool sendingDiplomat;
	[ProtoMember(11)]
	public bool atWar;
	[ProtoMember(12)]
	public float warInclination;
	[ProtoMember(13)]
	public bool allianceActive;
	[ProtoMember(14)]
	public float allianceInclination;
	[ProtoMember(15)]
	public bool allianceCommandedByGod;

    [ProtoMember(8)]
    public bool canTradeDirectly = true;

    /// <summary>
    /// Neither dictionary has a ProtoMember tag, so protobuf-net leaves them out of the saved
    /// state. historicOpinionModifiers keeps the lifetime total per category. opinionModifiers
    /// holds only the deltas since the last update.
    /// </summary>
    public Dictionary<OpinionAffectedBy, float> historicOpinionModifiers = new Dictionary<OpinionAffectedBy, float>();
    public Dictionary<OpinionAffectedBy, float> opinionModifiers = new Dictionary<OpinionAffectedBy, float>();

    public float LastOpinionChange { get { return lastOpinionDifference; } }

    public float Opinion
    {
        get { return opinion; }
    }

    public float Concern
    {
        get
        {
            return concern;
        }
        set
        {
            // Only the top is capped, at 100. Negative values pass through unchanged.
            concern = Mathf.Min(value, 100);
        }
    }
    

    /// <summary>
    /// Fills opinionModifiers with every OpinionAffectedBy value except Undefined, each at 0. The
    /// indexers in IncreaseReligionModifiers and GetCurrentOpinionModifiers rely on these keys
    /// already being present.
    /// </summary>
    public CityOpinion()
    {
        foreach (OpinionAffectedBy affectedBy in (OpinionAffectedBy[])System.Enum.GetValues(typeof(OpinionAffectedBy)))
        {
            if (affectedBy != OpinionAffectedBy.Undefined)
            {
                opinionModifiers.Add(affectedBy, 0);
            }
        }
    }

    /// <summary>
    /// Only Undefined is missing from the dictionary, so that is the case that logs an error and
    /// drops the amount.
    /// </summary>
    public void AddOpinionChange(float amount, OpinionAffectedBy affectedBy)
    {
        if (opinionModifiers.ContainsKey(affectedBy))
        {
            opinionModifiers[affectedBy] += amount;
        }
        else
            Debug.LogError(affectedBy + " was not found in opinionModifiers dictionary.");
	}

	/// <summary>
	/// Worked example: opinion 90, allied, modifiers summing to -10. The sum is halved to -5,
	/// opinion becomes 85 and LastOpinionChange is -5. Unallied at 95 with +10, opinion clamps to
	/// 100 and LastOpinionChange records only 5.
	/// </summary>
	public void UpdateOpinionWithCurrentModifiers()
	{
		float lastOpinion = opinion;
		float modifierTotal = GetCurrentOpinionModifiers();

        //reduce alot of negative opinions in the game if theyre allied
        if (modifierTotal < 0 && allianceActive)
        {
            modifierTotal /= 2f;
        }

        opinion += modifierTotal;
        opinion = Mathf.Clamp(opinion, -100, 100);

		lastOpinionDifference = opinion - lastOpinion;
		ClearOpinionModifiersAndAddToHistory();
    }

    /// <summary>
    /// Adds this round's doctrine, association and commandment terms. Calling it twice before an
    /// update counts them twice.
    /// </summary>
    public void IncreaseReligionModifiers()
    {
        float doctrineMatchBonus = DoctrineMatchBonus();
        float followingCommandments = FollowingCommandments();
        float followingAssociations = FollowingAssociations();

        opinionModifiers[OpinionAffectedBy.Doctrine] += doctrineMatchBonus;
        opinionModifiers[OpinionAffectedBy.BlessedOrCondemned] += followingAssociations;
        opinionModifiers[OpinionAffectedBy.CommandmentViews] += followingCommandments;
    }

    /// <summary>
    /// Sums only the eleven categories read here. Any other key in the dictionary does not count
    /// toward the total.
    /// </summary>
    public float GetCurrentOpinionModifiers()
    {
        float doctrine = opinionModifiers[OpinionAffectedBy.Doctrine];
        float commandments = opinionModifiers[OpinionAffectedBy.CommandmentViews];
        float associations = opinionModifiers[OpinionAffectedBy.BlessedOrCondemned];
        float TransChange = opinionModifiers[OpinionAffectedBy.BorderTransgression];
        float brokenAlliance = opinionModifiers[OpinionAffectedBy.BrokenAlliance];
        float createAlliance = opinionModifiers[OpinionAffectedBy.CreateAllianceCommandment];
        float priestConverting = opinionModifiers[OpinionAffectedBy.PriestConverting];
        float waredUs = opinionModifiers[OpinionAffectedBy.WagedWarOnUs];
        float waredAlly = opinionModifiers[OpinionAffectedBy.WagedWarOnAllies];
        float createWar = opinionModifiers[OpinionAffectedBy.WageWarCommandment];
        float destroyWar = opinionModifiers[OpinionAffectedBy.StopWarCommandment];

        return doctrine + commandments + associations + TransChange + priestConverting + waredUs + waredAlly + brokenAlliance + createWar + createAlliance + destroyWar;
    }

    /// <summary>
    /// Checks thresholds from highest to lowest and takes the first that opinion meets. With love
    /// 60, indifference max 20, indifference min -20 and hate max -60, an opinion of 30 is Like and
    /// -20 is Indifference.
    /// </summary>
    public CityFeelings GetCurrentFeeling()
    {
        DiplomacyRules rules = DiplomacyRules.instance;
        return opinion >= rules.loveMinValue ?
                CityFeelings.Love :
                    opinion >= rules.indifferenceMaxValue ?
                        CityFeelings.Like :
                            opinion >= rules.indifferenceMinValue ?
                                CityFeelings.Indifference :
                                    opinion >= rules.hateMaxValue ?
                                        CityFeelings.Dislike : CityFeelings.Hate;
    }

    void ClearOpinionModifiersAndAddToHistory()
    {
        // ToList takes a copy of the keys, so values can be written while looping without changing
        // the collection being enumerated.
        foreach (OpinionAffectedBy affectedBy in opinionModifiers.Keys.ToList())
        {
            if (historicOpinionModifiers.ContainsKey(affectedBy))
            {
                historicOpinionModifiers[affectedBy] += opinionModifiers[affectedBy];
            }
            else
            {
                historicOpinionModifiers.Add(affectedBy, opinionModifiers[affectedBy]);
            }
            opinionModifiers[affectedBy] = 0;
        }
    }

    /// <summary>
    /// Passes our doctrine first, so the table in DiplomacyRules is read from this city's point of
    /// view.
    /// </summary>
    public float DoctrineMatchBonus()
    {
        DoctrineType ourDoctrine = ourCity.cProps.doctrine.currentDoctrine;
        DoctrineType theirDoctrine = theirCity.cProps.doctrine.currentDoctrine;
        return DiplomacyRules.GetDoctrineMatch(ourDoctrine, theirDoctrine);
    }

    public float FollowingAssociations()
    {
        List<Commandment> commandments = CommandmentManager.instance.commandments;
        float r = 0;
        foreach (Commandment comm in commandments)
        {
            CommandmentAssociation association = comm.GetAssociationByCity(theirCity);

            if (association == null) continue;

            // Condemned is checked before blessed, so an association that is both adds only the
            // condemned value.
            if (association.IsCondemned)
            {
                r += DiplomacyRules.instance.followsCondemnedAssociation;
            }
            else if (association.IsBlessed)
            {
                r += DiplomacyRules.instance.followsBlessedCommandment;
            }
        }

        return r;
    }

    /// <summary>
    /// For each commandment, the two cities on the same side (both liked or both disliked) add
    /// sharingCommandmentViews, and opposite sides add baseDislikeForDisagreeingOnCommandments. If
    /// either city is on neither list, that commandment adds nothing. For example, two shared
    /// commandments and one opposed one give 2 * sharing + dislike.
    /// </summary>
    public float FollowingCommandments()
    {
        DiplomacyRules rules = DiplomacyRules.instance;
        List<Commandment> commandments = CommandmentManager.instance.commandments;
        float r = 0;
        foreach (Commandment comm in commandments)
        {
            if (comm.LikedCities.Contains(ourCity))
            {
                if (comm.LikedCities.Contains(theirCity))
                {
                    r += rules.sharingCommandmentViews;
                }
                else if (comm.DislikedCities.Contains(theirCity))
                {
                    r += rules.baseDislikeForDisagreeingOnCommandments;
                }
            }
            else if (comm.DislikedCities.Contains(ourCity))
            {
                if (comm.DislikedCities.Contains(theirCity))
                {
                    r += rules.sharingCommandmentViews;
                }
                else if (comm.LikedCities.Contains(theirCity))
                {
                    r += rules.baseDislikeForDisagreeingOnCommandments;
                }
            }
        }

        return r;
    }

    public void IncreaseAllianceInclination()
    {
        allianceInclination += DiplomacyRules.instance.successfulDiplomatAllianceInclinationIncrease;
        allianceInclination = Mathf.Clamp(allianceInclination, 0, 100);
    }

    /// <summary>
    /// Sets opinion directly. It skips the -100..100 clamp and leaves LastOpinionChange unchanged.
    /// </summary>
    public void OverrideOpinion(float newOpinion)
    {
        opinion = newOpinion;
    }
}
