/*
 * Holds per-species tuning for animals as a ScriptableObject asset made from the Values menu.
 * Animal, animation and migration code read its fields and a few values derived from them.
 * FoodHungryLevel turns needPercentage into an absolute food amount. EnergyConsumtionPerAge
 * spreads herbivoreFoodConsumption over the ages an animal takes to drop from full to hungry. The
 * static helpers classify an AnimalType as herbivore and test whether a tile type is listed in an
 * asset's foodSourceTileTypes.
 */
using System.Linq;

using UnityEngine;

[CreateAssetMenu(menuName = "Values/Animal Values", order = 3, fileName = "AnimalValues")]
public class AnimalValues : ScriptableObject {

	#region General
	[Header("General")]
	[Tooltip("The animals corresponding word")]
	public Word identityWord;
	[Tooltip("Under what percentage of the maximum amount of resources possible does an animal considered it a need?")]
	public float needPercentage;
	[Tooltip("Once the animal is killed, how long will it take for the object to be destroyed?")]
	public float deathDestroyDelay;
	[Tooltip("How many idle animations does the animal have?")]
	public int idleAnimationCount;
	[Tooltip("What's the maximum age of the animal?")]
	public int maxAge;
	[Tooltip("Followers will try to walk around a habitat if this is enabled.")]
	public bool followersAvoidHabitat;
	#endregion

	#region Followers Interactions
	[Header("Fed by Followers")]
	[Tooltip("How high chance for accepting being fed by a follower? Lower values increase risk for Fight or Flight.")]
	[Range(0.0f, 1.0f)]
	public float chanceToBeFed;
	[Tooltip("How much more fertility increase does a mating animal get when fed by a follower? Decreases down to 0 by 1 every update.")]
	public int fedFertilityBoost;
	#endregion

	#region Start Values
	[Header("Start Values")]
	[Tooltip("What is the maximum age an animal can start with?")]
	public MinMaxInt ageStart;
	[Tooltip("How much food in the first animals? (randomized between min and max)")]
	public MinMaxFloat foodStart;
	[Tooltip("How much randiness in the first animals? (randomized between min and max)")]
	public MinMaxInt randinessStart;
	#endregion

	#region Food
	[Header("Food")]
	[Tooltip("How much food does a birthed animal start with?")]
	public float foodStartBirth;
	[Tooltip("How much food does an animal consume per age?")]
	public float foodPerTurn;
	[Tooltip("How much food does an animal gain from eating during a timeunit?")]
	public float foodIncreasePerTimeUnit;
	[Tooltip("How much food can an animal have?")]
	public float foodMax;
	[Tooltip("Decides if the animal is a carnivore or herbivore which decides where they get their food from (animals or vegetation).")]
	public bool isCarnivore;
	[Tooltip("If herbivore: What tile types can be used as food sources by this animal?")]
	public Tile.Type[] foodSourceTileTypes;
	[Tooltip("If carnivore: What animal types are eaten by this animal?")]
	public AnimalType[] eatTargets;
	[Tooltip("What squared distance is the maximum distance to a food source?")]
	public int maxDistanceToFoodSource;
	[Tooltip("How much tile energy does each individual drain when eating? This is the total energy drained for all tiles in the habitat and not for each individual tile.")]
	public float herbivoreFoodConsumption;
	#endregion

	#region Mating
	[Header("Mating")]
	[Tooltip("How much randiness is increased per age")]
	public int randinessIncrease;
	[Tooltip("How much randiness is decreased per time unit when animal is mating?")]
	public int randinessDecreaseDuringMating;
	[Tooltip("Whats the max level of randiness an animal can have?")]
	public int randinessMax;
	[Tooltip("Above and equal to what percentage of the maximum level of randiness is needed in an animal in order to be considered a potential partner?")]
	public float randinessMatePercentage;
	[Tooltip("How much fertility does an animal require in order to create a new animal?")]
	public int fertilityPop;
	#endregion

	#region Habitat
	[Header("Habitat")]
	[Tooltip("Whats the range of how many habitats the world can start with?")]
	public MinMaxInt habitatsStart;
	[Tooltip("Whats the range of how many animals each habitat starts with?")]
	public MinMaxInt inhabitantsPerHabitatStart;
	[Tooltip("The size of an animals habitat")]
	public int habitatRadius;
	[Tooltip("What type of tile does the animal prefer to have it's habitat in?")]
	public Tile.Type[] habitatPreferredTypes;
	[Tooltip("The amount of preferred tiles required in order for the animal to make it a habitat")]
	public int habitatPreferredTilesRequired;
	[Tooltip("When selecting new habitat location, how many tiles away from their old border does the animal look?")]
	public int movingRange;
	[Tooltip("When trying to find new habitat, how long before an animal can try again?")]
	public int movingWaitPeriod;
	[Tooltip("Highest amount of animals that can be in one habitat")]
	public int maxAnimalsInHabitat;
	#endregion

	#region Artificial Intelligence
	[Header("Artificial Intelligence")]
	[Tooltip("Actions added at each decide cycle. (It is recommended to have at least 2 to cover eating and reproducing)")]
	public int actionCountPerDecide;
	[Tooltip("What is the maximum reproduction order amount per decide? (this should be kept at 1 for now, unexpected behaviour might occur otherwise)")]
	public int orderLimitReproduction;
	[Tooltip("What is the maximum eat order amount per decide? (this should be kept at 1 for now, unexpected behaviour might occur otherwise)")]
	public int orderLimitEat;
	[Tooltip("Time units of rest per rest action (randomized between min and max each time the action is performed)")]
	public MinMaxInt restTime;
	[Range(0.0f, 1.0f)][Tooltip("At what rate does the animal walk instead of rest when idling (when not eating or reproducing). A lower value means less walking and more resting. Example: a 0.2 ratio means that the animal will likely rest five times as much as walk when idle.")]
	public float idleWalkRestRatio;
	[Tooltip("Does this animal hunt Followers if they don't find a suitable animal target for food? (only if carnivore)")]
	public bool huntsFollowersAsLastResort;
	#endregion

	#region Combat
	[Header("Combat")]
	[Tooltip("Does the animal fight instead of fleeing when attacked by an animal?")]
	public bool fightWhenAttackedByAnimal;
	[Tooltip("Does the animal fight instead of fleeing when attacked by a follower?")]
	public bool fightWhenAttackedByFollower;
	[Space(10)]
	[Tooltip("Does the animal attack animals or followers who enter their habitat?")]
	public bool aggressiveTerritorialBehavior;
	[Tooltip("How many times must a territorial aggressive animal be \"angered\" (having intruders in the habitat when deciding) before actually attacking intruders?")]
	public int territorialAngerBuildupThreshold;
	[Tooltip("How many tiles away will the animal try to escape to?")]
	public int escapeRadius;
	#endregion

    #region Scared into migration
    [Header("Scared into migration")]
	[Tooltip("What are the chances that this animal will attack a follower that is trying to scare it away?")]
	public float scaredOffAttackChance;
	[Tooltip("How many time units are spent playing the eat animation after having hunted and successfully killing prey? (carnivores only)")]
	public int carnivoreEatTime = 4;
	[Tooltip("How many ages until a territorial aggressive animal calms down and reduces their anger by 1?")]
    public int territorialAngerCalmedAges = 1;
	[Space(10)]
	[Tooltip("What is the strength of this animal's flee? (a random value between min and max is chosen) (the value is then compared to chase strength of an attacker when attempting to flee)")]
	public MinMaxInt fleeStrength = new MinMaxInt(1, 2);
	[Tooltip("What is the strength of this animal's chase? (a random value between min and max is chosen) (the value is compared to flee strength of an attacker when attempting to chase them down)")]
	public MinMaxInt chaseStrength = new MinMaxInt(1, 2);
    [Tooltip("What is the strength of this animal's fight? (a random value between min and max is chosen)  (the value is compared to fight strength of an adversary when deciding who the winner will be)")]
    public MinMaxInt fightStrength = new MinMaxInt(1, 2);
    [Tooltip("How many time units are spent playing the attack animation when attacking?")]
    public int fightTime = 1;
	#endregion

	#region Migration Herbivore
	[Header("Migration Herbivore")]
	[Tooltip("If avarage available food is lower than this, the habitat tries to move.")]
	public float minFoodToMigrate = 10;
	[Tooltip("If number of inhabitants is lower than this, they will check for nearby predators [RangeConsideredNearCarnivores]. If predators are nearby the will try to migrate.")]
	public int inhabitantsBeforeFleeing = 4;
	[Tooltip("Tile range for which to check for predators. Is only used if number of inhabitans is lower than [InhabitantsBeforeFleeing].")]
	public int rangeConsideredNearCarnivores = 70;
	#endregion

	#region Migration Carnivore
	[Header("Migration Carnivore")]
	[Tooltip("Used to check if a carnivore habitat is close to a herbivore habitat. Anything under this value is considered close.")]
	public int rangeConsideredNearHerbivoreHabitat = 100;
	[Tooltip("Used to see if a habitat is close to a human city.")]
	public int rangeConsideredNearCity = 100;
	[Range(0.0f, 1.0f)][Tooltip("Minimum percentage of hungry animals are needed before they try to find a new habitat closer to herbivores.")]
	public float percentageOfHungryCarnivores = 0.5f;
	#endregion

	/// <summary>
	/// Antelope, ostrich and hippo are herbivores; callers treat every other AnimalType as a
	/// carnivore. Gives the same result as AnimalTypeExtensions.IsHerbivore.
	/// </summary>
	public static bool IsHerbivore (AnimalType animalType) {
		return animalType == AnimalType.Antelope || animalType == AnimalType.Ostrich || animalType == AnimalType.Hippo;
	}

	/// <summary>
	/// Linear scan of the given asset's foodSourceTileTypes; an empty array makes every tile
	/// inedible.
	/// </summary>
	public static bool IsTileEdible (Tile.Type type, AnimalValues animalValues) {
		for(int i = 0; i < animalValues.foodSourceTileTypes.Length; i++) {
			if(type == animalValues.foodSourceTileTypes[i])
				return true;
		}
		return false;
	}

	/// <summary>
	/// Divides the drain by the number of ages from full to hungry. Example: foodMax 100,
	/// needPercentage 0.3 and foodPerTurn 10 give (100 - 30) / 10 = 7 ages, so
	/// herbivoreFoodConsumption 14 yields 2 per age. With float division, a needPercentage of 1
	/// makes the inner quotient zero and the result non-finite instead of throwing.
	/// </summary>
	public float EnergyConsumtionPerAge {
		get {
			return herbivoreFoodConsumption / ((foodMax - FoodHungryLevel) / foodPerTurn);
		}
	}

	/// <summary>
	/// Absolute food amount under which the animal counts food as a need.
	/// </summary>
	public float FoodHungryLevel {
		get {
			return foodMax * needPercentage;
		}
	}
}
