/*
 * Scene-wide access point for doctrine data and for the math that compares need focuses.
 * GetInstance finds the tagged object once and caches it until that object is destroyed. A
 * commandment gets its needs focus by matching it against the library's evaluations and combining
 * the ones that fit. Two focuses are then compared by a weighted, clamped distance over six needs.
 * The manager also maps doctrine types to their value assets and sprites, falling back to the
 * blank value asset.
 */
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using Smooth.Collections;

public class DoctrineManager : MonoBehaviour
{
	private static DoctrineManager instance;
    [SerializeField] DoctrineCommandmentLibrary commandmentLibrary;
    [SerializeField] CityDoctrineValues blankValue;
    [SerializeField] DoctrineUIData uiData;
    [SerializeField] CityDoctrineValues[] values;

    [SerializeField] Sprite[] doctrineSprites;

    public static DoctrineManager GetInstance()
    {
        // Looks the object up by tag whenever nothing is cached. It also looks it up when the
        // cached object has been destroyed, because Unity's bool conversion treats a destroyed
        // object as false.
        if (!instance)
            instance = Tag.GetComponent<DoctrineManager>("DoctrineManager");
        return instance;
    }

    void Awake()
    {
    }

    void OnDestroy()
    {
        // Clearing the static cache makes the next GetInstance search again instead of returning a
        // destroyed manager.
        instance = null;
    }

    public CityDoctrineValues GetRandomDoctrineValue()
    {
		return this.values.Random().value;
    }

    public CityDoctrineValues GetBlankDoctrine()
    {
        return this.blankValue;
    }

    #region Doctrine Focus Matchup
    /// <summary>
    /// The integer values 0, 1 and 2 are used directly in arithmetic by NeedImportanceDifference,
    /// so reordering or renumbering them changes every focus distance.
    /// </summary>
    public enum NeedImportance : int
    {
        Low = 0,
        Medium,
        High
    }
    /// <summary>
    /// One importance and one weight per need. An importance-and-weight pair is read and written
    /// through the Need-keyed accessors rather than by field name.
    /// </summary>
    [System.Serializable] [ProtoContract]
    public class DoctrineNeedsFocus
    {
        /// <summary>
        /// This field has no ProtoMember and is NonSerialized, so neither protobuf nor Unity stores
        /// it. In this code it is set only by SetNeedsFocusOfCommandmentFoundation.
        /// </summary>
        [System.NonSerialized] public bool isSet;

        /// <summary>
        /// Protobuf member numbers identify fields in serialized data, so they must stay unique and
        /// unchanged for previously written data to read back correctly.
        /// </summary>
        [ProtoMember(1)][SerializeField]
        NeedImportance sustinanceFocus = NeedImportance.Medium;
        [ProtoMember(2)][SerializeField][Range(0f, 1f)]
        float sustinanceWeight = 1f;

        [ProtoMember(3)][SerializeField]
        NeedImportance offspringFocus = NeedImportance.Medium;
        [ProtoMember(4)][SerializeField][Range(0f, 1f)]
        float offspringWeight = 1f;
        
        [ProtoMember(5)][SerializeField]
        NeedImportance fellowshipFocus = NeedImportance.Medium;
        [ProtoMember(6)][SerializeField][Range(0f, 1f)]
        float fellowshipWeight = 1f;
        
        [ProtoMember(7)][SerializeField]
        NeedImportance abundanceFocus = NeedImportance.Medium;
        [ProtoMember(8)][SerializeField][Range(0f, 1f)]
        float abundanceWeight = 1f;

		[ProtoMember(9)][SerializeField]
		NeedImportance esteemFocus = NeedImportance.Medium;
		[ProtoMember(10)][SerializeField][Range(0f, 1f)]
		float esteemWeight = 1f;
		
		[ProtoMember(11)][SerializeField]
		NeedImportance safetyFocus = NeedImportance.Medium;
		[ProtoMember(12)][SerializeField][Range(0f, 1f)]
		float safetyWeight = 1f;


        /// <summary>
        /// A Need outside the six handled cases reads as Medium, which is the value that scores 0
        /// in GetScoreByImportance.
        /// </summary>
        public NeedImportance GetImportanceByNeed(Need need)
        {
            switch (need)
            {
                case Need.Sustenance:
                    return sustinanceFocus;
                case Need.Offspring:
                    return offspringFocus;
                case Need.Fellowship:
                    return fellowshipFocus;
                case Need.Abundance:
                    return abundanceFocus;
				case Need.Esteem:
					return esteemFocus;
				case Need.Safety:
					return safetyFocus;
            }
            return NeedImportance.Medium;
        }

        public void SetImportanceByNeed(Need p_need, NeedImportance p_importance)
        {
            switch (p_need)
            {
                case Need.Sustenance:
                    sustinanceFocus = p_importance;
                    break;
                case Need.Offspring:
                    offspringFocus = p_importance;
                    break;
                case Need.Fellowship:
                    fellowshipFocus = p_importance;
                    break;
                case Need.Abundance:
                    abundanceFocus = p_importance;
                    break;
				case Need.Esteem:
					esteemFocus = p_importance;
					break;
				case Need.Safety:
					safetyFocus = p_importance;
					break;
            }
        }

        /// <summary>
        /// Unlike importance, an unhandled Need yields weight 0. That removes the need from any
        /// distance computed with this focus.
        /// </summary>
        public float GetWeightByNeed(Need p_need)
        {
            switch (p_need)
            {
                case (Need.Sustenance):
                    return sustinanceWeight;
                case (Need.Offspring):
                    return offspringWeight;
                case (Need.Fellowship):
                    return fellowshipWeight;
                case (Need.Abundance):
                    return abundanceWeight;
				case Need.Esteem:
					return esteemWeight;
				case Need.Safety:
					return safetyWeight;
            }
            return 0f;
        }

        public void SetWeightByNeed(Need p_need, float p_weight)
        {
            switch (p_need)
            {
                case (Need.Sustenance):
                    sustinanceWeight = p_weight;
                    break;
                case (Need.Offspring):
                    offspringWeight = p_weight;
                    break;
                case (Need.Fellowship):
                    fellowshipWeight = p_weight;
                    break;
                case (Need.Abundance):
                    abundanceWeight = p_weight;
                    break;
				case Need.Esteem:
					esteemWeight = p_weight;
					break;
				case Need.Safety:
					safetyWeight = p_weight;
					break;
            }
        }
    }

    public static float NeedImportanceDifference(NeedImportance p_imp1, NeedImportance p_imp2, float p_weight = 1f)
    {
        // The result is signed and scaled. For example, High versus Low with weight 0.5 gives (2 -
        // 0) * 0.5 = 1, while Low versus High gives -1.
        return ((int)p_imp1 - (int)p_imp2) * p_weight;
    }

    public static readonly int FocusDistanceSmall = 3;
    public static readonly int FocusDistanceBig = 6;
    /// <summary>
    /// Lower results mean closer focuses. Each need adds its absolute importance difference times
    /// the product of both focuses' weights. Each exactly matching need with a positive weight
    /// subtracts twice that weight as a bonus. For example, all six needs one step apart at weight
    /// 1 give 6, and all six two steps apart give 12, which is clamped to 10.
    /// </summary>
    public static float GetDistanceBetweenNeedsFocuses(DoctrineNeedsFocus p_focus1, DoctrineNeedsFocus p_focus2)
    {
        float distanceSum = 0f;
        float weightSum = 0f;
        // the lower this distance the closer the focuses? are to each other.
        for (int i = 0; i < 6; i++)
        {
            // Casting 0 through 5 to Need assumes the six needs are the first six members of that
            // enum.
            NeedImportance importance1 = p_focus1.GetImportanceByNeed((Need)i);
            NeedImportance importance2 = p_focus2.GetImportanceByNeed((Need)i);

            //weight is which importance we want to respect the most
            float weight = p_focus1.GetWeightByNeed((Need)i) * p_focus2.GetWeightByNeed((Need)i);

            float distance = Mathf.Abs(NeedImportanceDifference(importance1, importance2, weight));

            //if the importance is equal, extra improtance should be asigned to matching on the non-weighted importances.
            if (distance == 0f && weight > 0f)
                weightSum += weight* 2;

            distanceSum += distance;
        }
        // Matches can outweigh a full mismatch. For example, one need High versus Low at weight 1
        // adds 2, while five matching needs at weight 1 add 10 to weightSum, so 2 - 10 clamps to
        // 0.
        float distanceSumClamped = Mathf.Clamp(distanceSum - weightSum, 0f, 10f);
        return distanceSumClamped;

    }
    #endregion

    #region Doctrine Commandment Distance
    /// <summary>
    /// One rule in the library. A commandment fits when each non-empty list contains its condition,
    /// action and target respectively, and the rule's needsEffect then counts toward that
    /// commandment's focus.
    /// </summary>
    [System.Serializable]
    public class DoctrineCommandmentEval
    {
        [Tooltip("For setting element name in commandment library list.")]
        public string name;
        [Header("Description")]
        public List<Word> conditions = new List<Word>();
        public List<Verb> actions = new List<Verb>();
        public List<Word> targets = new List<Word>();
        [Header("Effect on needs")]
		public DoctrineNeedsFocus needsEffect = new DoctrineNeedsFocus();

        public bool CommandmentFitsDescription(CommandmentFoundation p_foundation)
        {
            // An empty list skips its check, so an eval with all three lists empty fits every
            // commandment.
            if (conditions.Count > 0 && !conditions.Contains(p_foundation.condition))
                return false;
            if (actions.Count > 0 && !actions.Contains(p_foundation.action))
                return false;
            if (targets.Count > 0 && !targets.Contains(p_foundation.target))
                return false;
            return true;
        }
    }

    /// <summary>
    /// Each fitting eval votes -1, 0 or +1 per need, and only the sign of the summed votes decides
    /// importance. Two High votes and one Low give +1, so High; one High and one Low cancel to
    /// Medium. Weights are averaged over the fitting evals, so weights of 1 and 0.5 give 0.75.
    /// </summary>
    public void SetNeedsFocusOfCommandmentFoundation(CommandmentFoundation p_foundation)
    {
        int[] needsScore = new int[6];
        float[] needsWeights = new float[6];
        for (int i = 0; i < 6; i++)
        {
            needsScore[i] = 0;
            needsWeights[i] = 0f;
        }
        int fittingEvalCount = 0;

        // For all commandments in library that fits the commandment, sum up needs scores
        for (int i = 0; i < commandmentLibrary.commandmentEvaluations.Length; i++)
        {
            var eval = commandmentLibrary.commandmentEvaluations[i];
            if (!eval.CommandmentFitsDescription(p_foundation))
                continue;
            
            fittingEvalCount++;
            for (int j = 0; j < 6; j++)
            {
                // The importance vote ignores weights; weights are summed separately for
                // averaging.
                needsScore[j] += GetScoreByImportance(eval.needsEffect.GetImportanceByNeed((Need)j));
                needsWeights[j] += eval.needsEffect.GetWeightByNeed((Need)j);
            }
        }

        // Set needs importance and focus based on eval sum divided by number of fitting evals
        for (int i = 0; i < 6; i++)
        {
            p_foundation.needsFocus.SetImportanceByNeed((Need)i, GetImportanceFromScore(needsScore[i]));
            // With no fitting eval, every importance becomes Medium and every weight 0, so this
            // focus contributes nothing to later distances.
            if (fittingEvalCount > 0)
                p_foundation.needsFocus.SetWeightByNeed((Need)i, needsWeights[i] / fittingEvalCount);
            else
                p_foundation.needsFocus.SetWeightByNeed((Need)i, 0f);
        }

        // If one or more commandment evals fit the commandment, it has focus
        p_foundation.needsFocus.isSet = fittingEvalCount > 0;
    }

    int GetScoreByImportance(NeedImportance p_importance)
    {
        return p_importance == NeedImportance.Low ? -1 :
               p_importance == NeedImportance.High ? 1 :
               0;
    }

    /// <summary>
    /// Any negative total maps to Low and any positive total to High, however large, so a 3-to-1
    /// split weighs the same as 1-to-0.
    /// </summary>
    NeedImportance GetImportanceFromScore(int p_score)
    {
        return p_score < 0 ? NeedImportance.Low :
               p_score > 0 ? NeedImportance.High :
               NeedImportance.Medium;
    }

    #endregion

    /// <summary>
    /// A linear scan that returns the first asset of the requested type. When none matches, callers
    /// get blankValue rather than null.
    /// </summary>
    public CityDoctrineValues GetDoctrineValuesByType(DoctrineType p_type)
    {
        for (int i = 0; i < this.values.Length; i++)
        {
            if(this.values[i].doctrineType == p_type)
            {
				return this.values[i];
            }
        }
        return blankValue;
    }

	public Sprite GetSpriteByDoctrineType(DoctrineType p_type)
	{
        return uiData.DoctrineSprite(p_type);
	}

    /// <summary>
    /// Only DoctrineType.Count is rejected here, so Undefined still passes; IsValidSpecificDoctrine
    /// rejects both.
    /// </summary>
    public static bool IsValidDoctrine(DoctrineType p_type)
    {
        return p_type != DoctrineType.Count;
    }

    public static bool IsValidSpecificDoctrine(DoctrineType p_type)
    {
        return IsValidDoctrine(p_type) && p_type != DoctrineType.Undefined;
    }
}
