/*
 * Scene component holding the tuning numbers for diplomacy, exposed through a static instance that
 * Awake sets and OnDestroy clears. The static helpers all read that instance, so they need one
 * live DiplomacyRules in the scene. They look up border-transgression reactions per doctrine, read
 * a directional doctrine-compatibility table, and test whether a CityOpinion may form or break an
 * alliance. CityOpinion adds several of these values straight into its opinion deltas, so their
 * signs decide whether they raise or lower opinion.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiplomacyRules : MonoBehaviour
{
    /// <summary>
    /// CityOpinion.GetCurrentFeeling compares opinion against these bands from the top down. Each
    /// band is reachable only if loveMinValue &gt;= indifferenceMaxValue &gt;= indifferenceMinValue
    /// &gt;= hateMaxValue.
    /// </summary>
    [Header("Feeling Bounds")]
    public int indifferenceMinValue;
    public int indifferenceMaxValue;
    public int loveMinValue;
    public int hateMaxValue;
    
    [Header("Alliances")]    
    [Tooltip("Inclination changes each Age Update. Ranges from 0 - 100. From 80 they start sending diplomats.")]
    public float allianceChangeWhenLove;
    [Tooltip("Inclination changes each Age Update. Ranges from 0 - 100. From 80 they start sending diplomats.")]
    public float allianceChangeWhenLike;
    [Tooltip("Inclination changes each Age Update. Ranges from 0 - 100. From 80 they start sending diplomats.")]
    public float allianceChangeWhenDislike;
    [Tooltip("Inclination changes each Age Update. Ranges from 0 - 100. From 80 they start sending diplomats.")]
    public float allianceChangeWhenHate;
    [Tooltip("Alliance inclination increase when a diplomat has been sent.")]
    public float successfulDiplomatAllianceInclinationIncrease;
    [Tooltip("The minimum alliance inclination needed to form an alliance")]
    [Range(0, 100)]
    public float minimunAllianceInclinationNeeded;

    [Header("War")]
    [Tooltip("War inclination ranges from 0-100. How much should it increase per age while they hate the other")]
    public float warInclinationIncreasePerAge;
    [Tooltip("How much it should decrease when the relation is indifferent or better.")]
    public float warInclinationDecreasePerAge;
    [Tooltip("Minimum war inclination needed for war")]
    [Range(0, 100)]
    public float minWarInclinationNeeded;
    [Tooltip("Minimum war inclination needed for war if Doctrine is Hegemony.")]
    [Range(0, 100)]
    public float minWarInclinationNeededHegemony;
    [Tooltip("This increase to war inclination happens when a follower performs the CreateWar task. The amount is halved for association.")]
    public float createWarInclinationIncrease;
       
    [Header("Positive Opinion Modifiers (Over Time)")]
    [Tooltip("How much will opinion increase when both cities like a commandment, (or both dislike it).")]
    public int sharingCommandmentViews;
    /// <summary>
    /// CityOpinion.FollowingAssociations adds this once per blessed association of the other city.
    /// </summary>
    [Tooltip("How much will opinion increase if the others follow a blessed association")]
    public float followsBlessedCommandment;
    [Header("Positive Opinion Modifiers (One Shots")]
    [Tooltip("How much will the opinion increase when a Create Alliance Commandment is active.")]
    public int opinionForCreateAllianceCommandment;
    [Tooltip("How much will opinion increase if follower perform DestroyWar task.")]
    public float opinionForDestroyWarCommandment;

    [Header("Negative Opinion Modifiers (Over Time)")]
    [Tooltip("How much will opinion decrease when not liking the same commandments")]
    public int baseDislikeForDisagreeingOnCommandments;
    /// <summary>
    /// Added as it stands for each condemned association, so a negative value lowers opinion.
    /// </summary>
    [Tooltip("How much is the opinion changed towards cities that follows a condemned association")]
    public float followsCondemnedAssociation;

    [Header("Negative Opinion Modifiers (One Shots)")]
    [Tooltip("How angry if partner breaks off an alliance?")]
    public int opinionForBrokenAlliance;
    [Tooltip("How much angrier they get at disliked cities if a produce war commandment exists")]
    public int opinionForWarCommandment;
    [Tooltip("How angry if they attacks an ally")]
    public int opinionForAttackingAnAlly;
    [Tooltip("How angry if someone attacks our city.")]
    public int warVictimOpinionModifier;
    [Tooltip("Negative opinion change if another city tries to convert using Priests.")]
    public float priestConvertingOpinionChange;

    /// <summary>
    /// GetDoctrineMatch returns one of these four values, 0, or twice loveDoctrine.
    /// </summary>
    [Header("Doctrine Dispostion Effects")]
    public float hateDoctrine;
    public float dislikeDoctrine;
    public float likeDoctrine;
    public float loveDoctrine;

    /// <summary>
    /// Read only through GetBorderTransgressionPerDoctrine.
    /// </summary>
    [Header("Border Transgressions")]
    [SerializeField, Tooltip("How the doctrines react to border transgressions.")]
    BorderTransgressionValues borderTransgressionOpinionEffect;

    [Header("Concern")]
    [Tooltip("Increases concern of other cities passively every age update.")]
    public float concernIncreasePerAge = 0.12f;
    [Tooltip("Concern increase every age update that someone is inside the borders")]
    public float concernIncreaseBorderTransgression = 0.2f;
    [Tooltip("How high must concern be before cities can start to trade.")]
    [Range(0, 100)]
    public float minimumConcernToTrade = 20f;
    [Tooltip("How high must concern be before cities can start war or create alliances?")]
    [Range(0, 100)]
    public float minimumConcernToAllianceOrWar = 80f;
    [Tooltip("Bonus inclination per expertise level in Diplomacy.")]
    public float expertiseBonusInclination = 0.1f;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Until Awake runs, or after the object is destroyed,
    /// the static helpers below throw on the null instance.
    /// </summary>
    public static DiplomacyRules instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Starts from noDoctrine, so Undefined, and any value not listed here, gets the noDoctrine
    /// reaction.
    /// </summary>
    public static float GetBorderTransgressionPerDoctrine(DoctrineType doctrine)
    {
        float value = instance.borderTransgressionOpinionEffect.noDoctrine;
        switch (doctrine)
        {
            case DoctrineType.Undefined:
                break;
            case DoctrineType.Flexible:
                value = instance.borderTransgressionOpinionEffect.flexible;
                break;
            case DoctrineType.Hegemony:
                value = instance.borderTransgressionOpinionEffect.hegemony;
                break;
            case DoctrineType.Maintainers:
                value = instance.borderTransgressionOpinionEffect.maintainers;
                break;
            case DoctrineType.Preservers:
                value = instance.borderTransgressionOpinionEffect.preservers;
                break;
            case DoctrineType.Profiteers:
                value = instance.borderTransgressionOpinionEffect.profiteers;
                break;
            case DoctrineType.United:
                value = instance.borderTransgressionOpinionEffect.united;
                break;
        }
        return value;
    }

    /// <summary>
    /// The table is directional: left is the city holding the opinion, right is the city judged.
    /// For example, Flexible toward Maintainers gives dislikeDoctrine, but Maintainers toward
    /// Flexible gives hateDoctrine. Preservers toward Preservers is the only pair that doubles
    /// loveDoctrine. Hegemony toward Hegemony gives only likeDoctrine. Pairs without a case, such
    /// as Preservers toward Undefined or Undefined toward Flexible, fall through and return 0.
    /// </summary>
    public static float GetDoctrineMatch(DoctrineType left, DoctrineType right)
    {
        switch (left)
        {
            case DoctrineType.Flexible:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return instance.likeDoctrine;
                    case DoctrineType.Hegemony:
                        return instance.hateDoctrine;
                    case DoctrineType.Maintainers:
                        return instance.dislikeDoctrine;
                    case DoctrineType.Undefined:
                        return 0;
                    case DoctrineType.Profiteers:
                        return instance.likeDoctrine;
                    case DoctrineType.United:
                        return 0;
                    case DoctrineType.Flexible:
                        return instance.loveDoctrine;
                }
                break;
            case DoctrineType.Hegemony:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return instance.hateDoctrine;
                    case DoctrineType.Hegemony:
                        return instance.likeDoctrine;
                    case DoctrineType.Maintainers:
                        return 0;
                    case DoctrineType.Undefined:
                        return 0;
                    case DoctrineType.Profiteers:
                        return instance.dislikeDoctrine;
                    case DoctrineType.United:
                        return instance.hateDoctrine;
                    case DoctrineType.Flexible:
                        return instance.hateDoctrine;
                }
                break;
            case DoctrineType.Maintainers:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return instance.dislikeDoctrine;
                    case DoctrineType.Hegemony:
                        return 0;
                    case DoctrineType.Maintainers:
                        return instance.loveDoctrine;
                    case DoctrineType.Undefined:
                        return 0;
                    case DoctrineType.Profiteers:
                        return instance.likeDoctrine;
                    case DoctrineType.United:
                        return instance.dislikeDoctrine;
                    case DoctrineType.Flexible:
                        return instance.hateDoctrine;
                }
                break;
            case DoctrineType.Preservers:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return instance.loveDoctrine * 2;
                    case DoctrineType.Hegemony:
                        return instance.hateDoctrine;
                    case DoctrineType.Maintainers:
                        return instance.dislikeDoctrine;
                    case DoctrineType.Profiteers:
                        return instance.hateDoctrine;
                    case DoctrineType.United:
                        return instance.loveDoctrine;
                    case DoctrineType.Flexible:
                        return instance.likeDoctrine;
                }
                break;
            case DoctrineType.Undefined:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return 0;
                    case DoctrineType.Hegemony:
                        return 0;
                    case DoctrineType.Maintainers:
                        return 0;
                    case DoctrineType.Undefined:
                        return 0;
                    case DoctrineType.Profiteers:
                        return 0;
                    case DoctrineType.United:
                        return 0;
                }
                break;
            case DoctrineType.Profiteers:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return instance.dislikeDoctrine;
                    case DoctrineType.Hegemony:
                        return 0;
                    case DoctrineType.Maintainers:
                        return instance.likeDoctrine;
                    case DoctrineType.Undefined:
                        return 0;
                    case DoctrineType.Profiteers:
                        return instance.likeDoctrine;
                    case DoctrineType.United:
                        return instance.hateDoctrine;
                    case DoctrineType.Flexible:
                        return instance.likeDoctrine;
                }
                break;
            case DoctrineType.United:
                switch (right)
                {
                    case DoctrineType.Preservers:
                        return instance.likeDoctrine;
                    case DoctrineType.Hegemony:
                        return instance.hateDoctrine;
                    case DoctrineType.Maintainers:
                        return instance.dislikeDoctrine;
                    case DoctrineType.Undefined:
                        return 0;
                    case DoctrineType.Profiteers:
                        return instance.hateDoctrine;
                    case DoctrineType.United:
                        return instance.loveDoctrine;
                    case DoctrineType.Flexible:
                        return 0;
                }
                break;
        }
        return 0;
    }

    public static float GetPriestConvertingOpinionEffect()
    {
        return instance.priestConvertingOpinionChange;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this reads as (no alliance yet, inclination above
    /// minimum, concern above minimum) or allianceCommandedByGod. A god command alone is enough,
    /// even when an alliance is already active. Both comparisons are strict, so inclination exactly
    /// at the minimum fails.
    /// </summary>
    public static bool IsAlliancePossible(CityOpinion opinion)
    {
        return !opinion.allianceActive && opinion.allianceInclination > instance.minimunAllianceInclinationNeeded && opinion.Concern > instance.minimumConcernToAllianceOrWar || opinion.allianceCommandedByGod;
    }

    /// <summary>
    /// Like and Love keep an active alliance. Any feeling from Indifference down makes it
    /// breakable.
    /// </summary>
    public static bool IsAllianceBreakable(CityOpinion opinion)
    {
        CityFeelings currentFeeling = opinion.GetCurrentFeeling();
        return opinion.allianceActive && (currentFeeling == CityFeelings.Indifference || currentFeeling == CityFeelings.Dislike || currentFeeling == CityFeelings.Hate);
    }

    /// <summary>
    /// Holds one opinion effect per doctrine, plus noDoctrine as the fallback.
    /// </summary>
    [System.Serializable]
    public class BorderTransgressionValues
    {
        public float noDoctrine, flexible, hegemony, maintainers, preservers, profiteers, united;
    }
}
