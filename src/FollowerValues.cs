/*
 * Holds the tuning values for followers as a Unity ScriptableObject asset: priorities, happiness,
 * needs, hunger, resources, construction, fertility, children, hunting, socialising, terraforming,
 * starting values and stamina. Nearly all fields are inspector-edited numbers that other code
 * reads directly. A few methods derive values. Per-action time units and stamina changes come from
 * a serialized array of per-action-type entries. Stamina efficiency is picked from three mood
 * tiers using the happiness thresholds. Food for a hunted animal is picked by animal type.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// The menu entry lets designers create the asset, and every object referencing that asset reads
/// the same shared instance, so edits apply to all followers using it.
/// </summary>
[CreateAssetMenu(fileName = "FollowerValues", menuName = "Values/Follower Values", order = 1)]
public class FollowerValues : ScriptableObject
{
	/// <summary>
	/// Header, Tooltip and Space only shape the inspector; they change neither the stored values
	/// nor their meaning in code.
	/// </summary>
	[Header("Action priorities")]
	[Tooltip("This number is added to sustinance priority if below food satisfaction when calculating own will.")]
	public float foodNotSatisfiedPrio = 1;

	[Tooltip("How much of an effect expertise has on follower will (value between 0f - 1f... 0.5 = 50%)")]
	public float expertiseWillEffect;

	[Tooltip("How much will a commandment affect action priority? This number is added to the priority of commandment-specific actions.")]
	public float commandmentPrio;

	/// <summary>
	/// Range only limits the inspector slider; values assigned from code or already stored in the
	/// asset are not clamped.
	/// </summary>
	[Header("Happiness")]
	[Tooltip("How quick does happiness change?"), Range(0f, 10f)]
	public float happinessSpeed = 1;

	[Tooltip("Happiness baseline, unfulfilled craves subtracts from this value")]
	public float maxHappiness;

	/// <summary>
	/// FollowerStaminaEfficiency treats happiness at or above this value as happy, so it is an
	/// inclusive lower bound.
	/// </summary>
	[Tooltip("Happiness required to be happy")]
	public float happyHappiness;

	/// <summary>
	/// FollowerStaminaEfficiency treats happiness at or below this value as unhappy. Keep it below
	/// happyHappiness, since the happy test runs first and wins if the two ranges overlap.
	/// </summary>
	[Tooltip("Unhappy below this value")]
	public float unhappyHappiness;

	[Header("Needs")]
	[Tooltip("How much does reality change with each action?"), Range(0f, 1f)]
	public float realityChangePerAction;

	[Tooltip("How much does reality change with time? Ticks every age update."), Range(0f, 0.25f)]
	public float realityDecreaseTick;

	[Tooltip("How far away must craving be from reality for challenge to build up?"), Range(0f, 0.25f), Space(10)]
	public float challengeProximity;
	[Tooltip("How quick does challenge build up? Ticks every age update."), Range(0f, 0.1f)]
	public float challengeBuildTick;
	[Tooltip("How quick does challenge cool down? Ticks every age update."), Range(0f, 0.1f)]
	public float challengeLowerTick;

	/// <summary>
	/// The tooltip describes a tick scaled by age through ageCraveMoreCurve; craveLessTick pairs
	/// with ageCraveLessCurve the same way.
	/// </summary>
	[Tooltip("How quick does cravings move toward a higher reality? Ticks every age update. This is multiplied by age, adjust with animation curve below (Age Crave Curve)."), Range(0f, 0.1f), Space(10)]
	public float craveMoreTick;
	[Tooltip("How quick does cravings move toward a lower reality? Ticks every age update. This is multiplied by age, adjust with animation curve below (Age Relax Curve)."), Range(0f, 0.1f)]
	public float craveLessTick;

	[Tooltip("How close to reality must craving be for it to be counted as \"reached\" when calculating happiness?"), Range(0f, 0.5f)]
	public float cravingHappinessProximity;

	/// <summary>
	/// FormerlySerializedAs lets assets saved under the old field name load into this renamed
	/// field; removing it would reset those curves in existing assets.
	/// </summary>
	[Tooltip("How quick goes craving increase by age?"), FormerlySerializedAs("ageCraveCurve")]
	public AnimationCurve ageCraveMoreCurve;

	[Tooltip("How quick goes craving decrease by age?"), FormerlySerializedAs("ageRelaxCurve")]
	public AnimationCurve ageCraveLessCurve;

	[Header("Time")]
	[Tooltip("Standard max age of follower")]
	public int standardMaxAge;

	[Tooltip("What percentage of a followers life is considered childhood?")]
	public float childhoodPercentage;

	[Tooltip("What percentage of a followers adult life is for working?")]
	public float workPeriodPercentage;

	[Header("Food and Hunger")]
	[Tooltip("How much food does a birthed follower start with?")]
	public float foodBirthStart;

	[Tooltip("What's the baseline for how much hunger the first followers starts with?")]
	public float hunger;

	[Tooltip("What's the baseline for how much hunger is required to kill a follower?")]
	public float hungerMax;

	[Tooltip("Whats the percentage of full hunger that should be considered 'overfed'?"), Range(0f, 1f)]
	public float hungerOverfedPercentage;

	[Tooltip("What percentage of full hunger needed before eating?"), Range(0f, 1f)]
	public float hungerNormalPercentage;

	[Tooltip("Whats the percentage of full hunger that should be considered 'starving'?"), Range(0f, 1f)]
	public float starvingPercentage;

	[Tooltip("What's the baseline for how much food a cannibalized follower is worth?")]
	public float cannibalFood;

	/// <summary>
	/// MinMaxFloat holds a range rather than one number; the tooltip describes hungerPerTurnOverfed
	/// as multiplying a value taken from this range.
	/// </summary>
	[Tooltip("How much hungrier does a follower become each age increase?")]
	public MinMaxFloat hungerPerTurn;

	[Tooltip("How much food is consumed to fulfill each point of hunger?")]
	public float foodPerHunger = 1;

	/// <summary>
	/// Per the tooltip, with a hunger gain of 2 per age and this set to 3, an overfed follower
	/// gains 6.
	/// </summary>
	[Tooltip("How many times extra hungrier does a follower become each age when overfed? Is multiplied with Hunger Per Turn.")]
	public float hungerPerTurnOverfed;

	/// <summary>
	/// The default of 40 applies only when the asset is first created; a saved asset keeps its own
	/// value.
	/// </summary>
	[Tooltip("How much food does a follower without children eat per meal?")]
	public float normalPortionSize = 40;

	/// <summary>
	/// The tooltip describes the threshold as re-rolled from this range whenever motivation resets,
	/// and cannibalReduceAges as setting how fast it decays.
	/// </summary>
	[Tooltip("How many times does a follower need to TRY be a cannibal before they actually do it? (it's randomized each time motivation is reset)")]
	public MinMaxInt cannibalMotivationNeeded;

	[Tooltip("How many ages does it take for cannibal motivation to drop? (it drops over time until at zero again)")]
	public int cannibalReduceAges;

	[Header("Resources")]
	[Tooltip("How much metal does a birthed follower start with?")]
	public float metalBirthStart;

	[Tooltip("How much food does a follower get per time unit spent working?")]
	public float foodGainPerTimeUnit;

	[Tooltip("How much metals does a follower get per time unit spent working?")]
	public float metalGainPerTimeUnit;

	[Tooltip("How much gems does a follower get per time unit spent working?")]
	public float gemGainPerTimeUnit;

	[Tooltip("How much gold does a follower get per time unit spent working?")]
	public float goldGainPerTimeUnit;

	[Tooltip("How much obsidian does a follower get per time unit spent working?")]
	public float obsidianGainPerTimeUnit;

	[Header("Foraging")]
	[Tooltip("How much food is taken from a berry bush each time unit update?")]
	public int berriesGatheredPerTimeunitUpdate;

	[Header("Expertise Values")]
	[Tooltip("How much of max (in %) does prosperity & production have to aquire to count as 'high'")]
	public float expertiseHighResourceBounds;
	[Tooltip("How much extra Food does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float foodGainPerExpertiseBonus;
	[Tooltip("How much extra Metal does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float metalGainPerExpertiseBonus;
	[Tooltip("How much extra Gems does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float gemGainPerExpertiseBonus;
	[Tooltip("How much extra Gold does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float goldGainPerExpertiseBonus;
	[Tooltip("How much extra Obsidian does a follower get per expertise bonus (value can be multiplied up to 5 times with max bonus)")]
	public float obsidianGainPerExpertiseBonus;
	[Tooltip("How much extra Resources does a follower get when trading per expertise bonus (in %) (value can be multiplied up to 5 times with max bonus)")]
	public float tradingPerExpertiseBonus;
	[Tooltip("How much faster the followers can build per expertise bonus(in %) (value can be multiplied up to 5 times with max bonus)")]
	public float constructionPerExpertiseBonus;
	[Tooltip("How much better does a follower get at forming alliances per expertise bonus (in %) (value can be multiplied up to 5 times with max bonus)")]
	public float diplomacyPerExpertiseBonus;
	[Tooltip("How much extra Military Power does a follower get per expertise bonus (in %) (value can be multiplied up to 5 times with max bonus)")]
	public float warfarePerExpertiseBonus;

	[Header("Construction")]
	[Tooltip("How much metals does a farm cost?")]
	public float farmMetalCost;
	[Tooltip("How much metals does a mine cost?")]
	public float mineMetalCost;
	[Tooltip("How much metals does a city cost?")]
	public float cityMetalCost;
	[Tooltip("How long does it take to pillage a farm or mine in Time Units?")]
	public int pillageTime;

	[Tooltip("How many time units does it take to build an expertise building/tier.")]
	public int expertiseBuildTime;

	[Header("Fertility")]
	[Tooltip("How much fertility is generating during fertility rite?")]
	public float fertilityBase;
	[Tooltip("How much extra fertility does each partner generate during fertility rite?")]
	public float fertilityPerPartner;
	[Tooltip("How much fertility changes every turn?")]
	public float fertilityChangePerTurn;
	[Tooltip("How much fertility does it require in order to create a new follower?")]
	public float fertilityPop;
	[Tooltip("How much food does a follower need in order to have a baby?")]
	public int foodRequiredBirth;

	[Header("Children")]
	[Tooltip("What's the maximum limit for how many kids a follower can have?")]
	public int childrenMax;
	[Tooltip("The age for a follower to move out of the parents hut")]
	public int ageToMoveOut;
	[Tooltip("The max age a follower living in a hut (a child) can get to (to prevent dying when moving out) in % 0.01 = 1 %, 1 = 100%")]
	public float ageChildMaxPercentage;
	[Tooltip("The distance from the center to the hut to the idle placement of the children (in tiles)")]
	public int childDistanceFromHut;
	[Tooltip("The distance between the idle placements of the children (in tiles)")]
	public int childDistanceFromEachother;
	[Tooltip("The age for a child to change model to the Child model from the baby model")]
	public int notBabyAge;
	/// <summary>
	/// Example of the tooltip formula: 10 children, 4 available huts and a limit of 5 give 10 - 4 =
	/// 6, which is more than 5, so the city counts as full.
	/// </summary>
	[Tooltip("This affects their own will to not make babies if the city has no room. It's calculate by (childrenInCity - availableHuts) > enoughChildrenInCity.")]
	public int enoughChildrenInCity;

	[Header("Hunting/Feeding and animals")]
	[Tooltip("How much food does an Antelope give a follower when hunted and killed?")]
	public float huntFoodAntelope;
	[Tooltip("How much food does an Ostrich give a follower when hunted and killed?")]
	public float huntFoodOstrich;
	[Tooltip("How much food does a Lion give a follower when hunted and killed?")]
	public float huntFoodLion;
	[Tooltip("How much food does a Hyena give a follower when hunted and killed?")]
	public float huntFoodHyena;
	[Tooltip("How much food does a Hippo give a follower when hunted and killed?")]
	public float huntFoodHippo;

	[Tooltip("Metal cost when you are low on metals")]
	public float huntMetalCost;
	[Tooltip("Metal cost when you have medium amount of metals")]
	public float huntMetalCostSatisfied;
	[Tooltip("Metal cost when you have high amount of metals")]
	public float huntMetalCostAbundance;

	[Tooltip("Attack per metal used for hunting")]
	public float huntAttackPerMetal;
	[Tooltip("Bonus attack when destroying animals with warrior")]
	public int huntWarriorBonus;

	[Tooltip("Food cost when you have medium amount of food")]
	public float feedAnimalCostSatisfied;
	[Tooltip("Food cost when you have high amount of food")]
	public float feedAnimalCostAbundance;

	/// <summary>
	/// Being a squared distance, a reach of 4 world units must be entered as 16.
	/// </summary>
	[Tooltip("How close to a fish school does a follower's home hut have to be to be considered in range of it? (Vector3 squared distance)")]
	public float inRangeOfFish;

	[Tooltip("For how many ages are dangerous targets avoided after having been attacked by animals?")]
	public int scaredForAges;

	[Header("Socialising Values")]
	[Tooltip("How many followers can socialise at once? (each one brings a partner, so 2 = 4 characters)")]
	public int maxFollowersSocialising;
	[Tooltip("The amount of social activeness a follower has to reach in order to count as 'Social'")]
	public float socialActivnessSocialAmount;
	[Tooltip("The maximum amount of a followers social activeness value")]
	public float maxSocialActivness;
	[Tooltip("The amount a followers social activeness value is increased each time they do the socialising action")]
	public float socialActivenessSocialisingIncrease;
	[Tooltip("The amount each followers social activeness value is increased each time the city allies with another")]
	public float socialActivenessAllianceIncrease;
	[Tooltip("The amount the social activeness value is decreased per Time Unit")]
	public float socialActivenessDeacrease;

	[Header("Terraforming")]
	[Tooltip("How large radius of the terraformed area.")]
	public int terraformArea;
	[Tooltip("How much water to drain when gathering from river or lake.")]
	public float gatherWaterAmount;
	/// <summary>
	/// When this is false, terraformWorkCycles sets how many updates a follower works before
	/// switching tasks.
	/// </summary>
	[Tooltip("Will only do Terraforming and not switch task until the project is finished or the follower runs out of timeunits. If disabled they will move on after 'workCycles' number of updates.")]
	public bool keepTerraforming;

	[Header("Starting Values")]
	[Tooltip("How much Wealth does the first city start with?")]
	public float firstCityWealthStart;

	[Tooltip("What's the minimum amount of energy followers of the first city can start with? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersEnergyStart;

	[Tooltip("What's the minimum amount of food followers of the first city can start with? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersFoodStart;

	[Tooltip("What's the minimum amount of fertility followers of the first city can start with? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersFertilityStart;

	[Tooltip("What's the minimum amount of metal followers of the first city can start with? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersMetalStart;

	[Tooltip("What's the minimum age followers of the first city can start as? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersAgeStart;

	[Tooltip("What's the minimum amount of hunger followers of the first city can start with? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersHungerStart;

	[Tooltip("What's the minimum amount of Social Activness the followers of the first city can start with? (it is randomized between min and max)")]
	public MinMaxFloat firstFollowersSocialActivenessStart;

	[Tooltip("What's the minimum amount of energy birthed followers start with? (it is randomized between min and max)")]
	public MinMaxFloat birthedFollowersEnergyStart;

	/// <summary>
	/// How much bearing does food have on the power of a city during warfare? (0.0 = 0%, 1.0 = 100%).
	/// </summary>
	[Tooltip("How much bearing does the storage amount of food have on military power in wars? (0.0 = 0%, 1.0 = 100%)")]
	public float warfareFoodMultiplier = 0.5f;

	/// <summary>
	/// How much bearing does metals have on the power of a city during warfare? (0.0 = 0%, 1.0 = 100%).
	/// </summary>
	[Tooltip("How much bearing does the storage amount of metals have on military power in wars? (0.0 = 0%, 1.0 = 100%)")]
	public float warfareMetalsMultiplier = 1f;


	/// <summary>
	/// The amount of time available in nearby mines that determines if the build mine action is vetoed or not.
	/// </summary>
	[Header("Working in general")]
	[Tooltip("The amount of time available in nearby mines that determines if the build mine action is vetoed or not.")]
	public int miningWorkTimeVetoLimit = 50;

	/// <summary>
	/// Compared with foodPerHunger (default 1), each child adds half as much food per point of
	/// hunger by default.
	/// </summary>
	[Tooltip("How much food is consumed to fulfill each point of hunger per child?")]
	public float foodPerHungerPerChild = 0.5f;

	[Header("Info pages")]
	public string pageEcology;
	public string pageSpeechBalloonDo;
	public string pageSpeechBalloonOwnWill;
	public string SpeechBalloonsAssociationProposal;
	public string SpeechBalloonsWritingAssociation;

	/// <summary>
	/// MinMaxInt(1, 2) is the default range used for new assets. The rolled value is compared
	/// against an attacker's flee strength.
	/// </summary>
	[Tooltip("What is the strength of a follower's chase? (a random value between min and max is chosen) (the value is compared to flee strength of an attacker when attempting to chase them down)")]
	public MinMaxInt chaseStrength = new MinMaxInt(1, 2);


	/// <summary>
	/// Uses the same default range as chaseStrength. The rolled value is compared against the
	/// adversary's fight strength to decide the winner.
	/// </summary>
	[Tooltip("What is the strength of a follower's fight? (a random value between min and max is chosen)  (the value is compared to fight strength of an adversary when deciding who the winner will be)")]
	public MinMaxInt fightStrength = new MinMaxInt(1, 2);


	[Tooltip("How many updates to work. I.e. times they will 'swing an axe' or 'plow the earth' before moving on to the next task.")]
	public int terraformWorkCycles = 8;
	[Tooltip("How much energy that is added or removed from a tile that is terraformed.")]
	public float terraformEnergyAmount = 0.5f;

	/// <summary>
	/// With the default 75 and neutral efficiency 0.9, the tooltip's rule gives a rest that
	/// restores up to 67.5 stamina.
	/// </summary>
	[Header("Follower Stamina & Actions")]
	[Tooltip("How much stamina can followers have for actions before resting?")]
	public float maxStamina = 75f;
	/// <summary>
	/// The three mood efficiencies are private and reach other code only through
	/// FollowerStaminaEfficiency. Their Range starts at 0.1, so the inspector cannot set a zero
	/// efficiency.
	/// </summary>
	[Space]

	[SerializeField, Range(0.1f, 1.0f), Tooltip(
		"How effecient is stamina recovering for happy followers? This is a percentage value and changes how much " +
		"stamina is fully recovered when the follower is resting and how fast it recovers. " +
		"For example, the value 0.9 makes the follower only recover 90% of their max stamina when resting and with " +
		"a recover speed of 90% compared to their normal recovery at 100%.")]
	private float happyMoodStaminaEfficiency = 1.00f;

	[SerializeField, Range(0.1f, 1.0f), Tooltip(
		"How effecient is stamina recovering for neutral followers? This is a percentage value and changes how much " +
		"stamina is fully recovered when the follower is resting and how fast it recovers. " +
		"For example, the value 0.9 makes the follower only recover 90% of their max stamina when resting and with " +
		"a recover speed of 90% compared to their normal recovery at 100%.")]
	private float neutralMoodStaminaEfficiency = 0.90f;

	[SerializeField, Range(0.1f, 1.0f), Tooltip(
		"How effecient is stamina recovering for unhappy followers? This is a percentage value and changes how much " +
		"stamina is fully recovered when the follower is resting and how fast it recovers. " +
		"For example, the value 0.9 makes the follower only recover 90% of their max stamina when resting and with " +
		"a recover speed of 90% compared to their normal recovery at 100%.")]
	private float unhappyMoodStaminaEfficiency = 0.70f;
	/// <summary>
	/// The value is negative, so it drains: walking 10 tiles at the default gives 10 * -0.5 = -5.
	/// </summary>
	[Space]

	[Tooltip("How much time units are drained per walked tile?")]
	public float staminaModificationPerWalkedTile = -0.5f;


	[Space]
	public int minOreChunksToMine = 5;

	/// <summary>
	/// The initializer builds one default entry per value EnumHelper.Values yields, but only for a
	/// newly created asset. Stored arrays replace it on load, so an action type added to the enum
	/// later has no entry in older assets. Lookups for it then hit the logged fallback and return
	/// 0.
	/// </summary>
	[Space]
	[SerializeField]
	FollowerActionTypeValues[] followerActionTypeValues = EnumHelper.Values<Skynet.FollowerActionType>().Select(DefaultFollowerActionTypeValues).ToArray();

	/// <summary>
	/// Serializable so Unity can store the array in the asset and show it in the inspector. It is a
	/// struct, so lookups work with copies of the entries.
	/// </summary>
	[Serializable]
	struct FollowerActionTypeValues
	{
		/// <summary>
		/// Both lookup methods match entries by this field alone.
		/// </summary>
		public Skynet.FollowerActionType actionType;
		[Space]
		public int timeUnits;
		/// <summary>
		/// Negative values cost stamina; the default entry uses -10.
		/// </summary>
		public float modifyStamina;
	}

	/// <summary>
	/// Looks up the entry whose actionType equals action and returns its timeUnits. If no entry
	/// matches, the fallback logs a warning and returns 0, so callers get zero time rather than an
	/// exception.
	/// </summary>
	public int FollowerActionTimeUnits(Skynet.FollowerActionType action)
	{
		return followerActionTypeValues.Find(x => x.actionType == action)
			.Select(p => p.timeUnits)
			.FromMaybe(() => {
				Debug.LogWarningFormat("Error: no defined '{0}' for '{1}'", "TimeUnits", action.ToString());
				return 0;
			});
	}

	/// <summary>
	/// Works like FollowerActionTimeUnits but returns modifyStamina, with 0f as the logged fallback
	/// when the action type has no entry.
	/// </summary>
	public float FollowerActionStaminaModification(Skynet.FollowerActionType action)
	{
		return followerActionTypeValues.Find(x => x.actionType == action)
			.Select(x => x.modifyStamina)
			.FromMaybe(() => {
				Debug.LogWarningFormat("Error: no defined '{0}' for '{1}'", "StaminaCost", action.ToString());
				return 0f;
			});
	}

	/// <summary>
	/// Picks one of three mood tiers from follower.happiness using happyHappiness and
	/// unhappyHappiness, both inclusive. Example with thresholds 70 and 30 and the default
	/// efficiencies: happiness 70 gives 1.0, 50 gives 0.9, and 30 gives 0.7.
	/// </summary>
	public float FollowerStaminaEfficiency(Follower follower)
	{
		// Calculate the stamina efficiency based on the follower's mood.
		return follower.happiness >= happyHappiness
					? happyMoodStaminaEfficiency												// If the follower is happy.
						: follower.happiness <= unhappyHappiness
							? unhappyMoodStaminaEfficiency										// If the follower is unhappy.
							: neutralMoodStaminaEfficiency;										// If the follower is neutral.
	}

	/// <summary>
	/// Used only by the array initializer. It gives every action type one time unit and a stamina
	/// change of -10 until a designer edits the entry.
	/// </summary>
	static FollowerActionTypeValues DefaultFollowerActionTypeValues(Skynet.FollowerActionType actionType)
	{
		return new FollowerActionTypeValues
		{
			actionType = actionType,
			timeUnits = 1,
			modifyStamina = -10,
		};
	}

	

	/// <summary>
	/// Maps each hunted animal type to its configured food value.
	/// </summary>
	public float GetFoodForHuntingAnimal(AnimalType type)
	{
		switch (type) {
			case AnimalType.Antelope: return huntFoodAntelope;
			case AnimalType.Ostrich: return huntFoodOstrich;
			case AnimalType.Lion: return huntFoodLion;
			case AnimalType.Hyena: return huntFoodHyena;
			case AnimalType.Hippo: return huntFoodHippo;
			// Any animal type without a case logs a warning and yields 0 food, so a hunt of that
			// animal feeds no one without an error.
			default:
				Debug.LogWarningFormat("Animal type not implemented: {0}", type);
				break;
		}

		return 0;
	}
}
