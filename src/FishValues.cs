/*
 * Holds the tuning values for fish schools, published through IslandFishManager.values and read by
 * the schools and the manager for spawning, stock, regrowth, seasonal restriction and destruction.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FishValues", menuName = "Values/Fish Values", order = 4)]
public class FishValues : ScriptableObject
{
	/// <summary>
	/// The spawn point count plus rainSeasonExtraSchoolCount gives the number of spawn positions
	/// CreateSpawnPoints tries to place.
	/// </summary>
	[Header("Fish School Spawn")]
	[Tooltip("Defines the number of possible spawn locations for fish schools")]
	public int spawnPointCount = 30;

	/// <summary>
	/// Each spawn position lies this far from its coast-edge tile, in the direction that points
	/// away from the nearest inland tile.
	/// </summary>
	[Tooltip("How far in Unity distance away from the coast edge are fish school spawn points placed?")]
	public float distanceFromCoast = 8f;

	/// <summary>
	/// These schools spawn unrestricted at game start, and rainSeasonExtraSchoolCount more are
	/// spawned restricted alongside them.
	/// </summary>
	[Tooltip("Defines the number of fish schools that are created when starting a new game")]
	public int startingSchoolCount = 20;

	/// <summary>
	/// Caps every write to a school's stock and is the denominator of its visual fullness.
	/// </summary>
	[Header("Fish School Food")]
	[Tooltip("What is the highest amount of food packages that a fish school can have stored?")]
	public int maxFoodPackages = 30;

	[Tooltip("What amount of food packages does a fish school start with when spawned at the start of the game?")]
	public MinMaxInt startingFoodPackagesGameStart = new MinMaxInt(1, 30);

	[Tooltip("What amount of food packages does a fish school start with when spawned during the game?")]
	public MinMaxInt startingFoodPackagesDuringGame = new MinMaxInt(1, 5);

	/// <summary>
	/// This value is scaled by the school's replenish multiplier and added up fractionally, so
	/// whole packages arrive only once the running total passes 1.
	/// </summary>
	[Tooltip("How many food packages are added at each age update?")]
	public float foodPackageIncreasePerAge = 1f;

	[Header("Follower Fishing")]
	[Tooltip("Below what metal amount is a follower considered to have a low fishing skill?")]
	public float lowSkillMetal = 10f;

	[Tooltip("Above what metal amount is a follower considered to have a high fishing skill?")]
	public float highSkillMetal = 50f;

	[Space(10f)]
	[Tooltip("How much fish per catch (package) does a low skilled follower get?")]
	public float lowSkillFishAmount = 10f;

	[Tooltip("How much fish per catch (package) does a medium skilled follower get?")]
	public float mediumSkillFishAmount = 15f;

	[Tooltip("How much fish per catch (package) does a high skilled follower get?")]
	public float highSkillFishAmount = 20f;

	/// <summary>
	/// Every change made through ChangeReplenishMultiplier is clamped to this range.
	/// </summary>
	[Space(10f)]
	[Tooltip("Between what values are the fish food replenish multiplier clamed?")]
	public MinMaxFloat foodReplenishMultiplierClamp = new MinMaxFloat(0f, 1f);

	/// <summary>
	/// With the defaults, each use takes 0.2 off, so five uses in a row bring a fresh school's
	/// multiplier from 1 down to about 0.
	/// </summary>
	[Tooltip("By what amount is the replenish multipler changed with each follower use? (one use = beginning of a spear fishing action)")]
	public float foodReplenishUseMultiplierAdd = -0.2f;

	[Tooltip("By what amount is the replenish multipler changed with each follower feeding action? (updates each time unit a follower spends feeding fish)")]
	public float foodReplenishFeedingMultiplierAdd = 0.05f;

	/// <summary>
	/// The multiplier moves toward 1 by this step, from either side, on each age in which the
	/// school is neither blocked nor reserved.
	/// </summary>
	[Tooltip("By what amount is the replenish multipler restored each age update? (does not happen if replenish-blocked)")]
	public float foodReplenishRecoveringMultiplierAdd = 0.3f;

	/// <summary>
	/// Used when StartReplenishBlock is called with its default, which is how the manager blocks a
	/// school it finds empty.
	/// </summary>
	[Tooltip("How many age updates (time unit updates) does it take until a fish school starts replenishing again after having been fished out?")]
	public int foodReplenishBlockAfterOverfishing = 30;

	[Tooltip("What is the minimum distance (in unity metrics) that a harbour needs to be from a fish school for it to be valid?")]
	public float schoolMinHarbourDistance = 1500f;

	[Header("Seasonal Fishing")]
	[Tooltip("Defines the number of additional spawn locations and fish schools available for fishing during rain season")]
	public int rainSeasonExtraSchoolCount = 10;

	[Tooltip("Defines the number of fish schools that are turned off during rain season")]
	public int drySeasonSchoolRestrictionCount = 10;

	/// <summary>
	/// A new cooldown is rolled from this range each time a queued restriction change is applied.
	/// </summary>
	[Tooltip("Defines the number of ages between fish school restriction updates")]
	public MinMaxInt restrictionAgeCooldown = new MinMaxInt(2, 3);

	/// <summary>
	/// Also sets the number of updates that GetUpdateCountToFullyDestroy reports.
	/// </summary>
	[Header("Destroy Fish")]
	[Tooltip("How many food packages are destroyed each update when a follower is destroying fish")]
	public int packagesDestroyedPerUpdate = 3;

	[Tooltip("How many age updates (time unit updates) does it take until a fish school starts replenishing again after having been subject to destruction?")]
	public int foodReplenishBlockAfterDestruction = 30;
}
