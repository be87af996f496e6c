/*
 * Holds the tuning values for map generation and for the simulation of cities, huts, harbours,
 * monuments, farms and ore lodes, as one ScriptableObject asset created from the Values/Map Values
 * menu. It has no methods and every field is public, so any code holding the asset reads the same
 * values, and an edit in the inspector reaches all of those readers. Field initializers only seed
 * a newly created asset. An existing asset keeps its serialized values, so changing a default here
 * does not retune assets already saved.
 */
using UnityEngine;
using System;
using Ionic.Zip;
using System.Linq;

/// <summary>Stores all values and data needed for the Map</summary>
[CreateAssetMenu(fileName = "MapValues", menuName = "Values/Map Values")]
public class MapValues : ScriptableObject
{
	/// <summary>
	/// Being const, this value is fixed at compile time and is not serialized; it exists so the
	/// Range attribute below can use it as its upper bound.
	/// </summary>
	[Tooltip("How close together are the points in the border. Should be a number between 1 and 20")]
	public const int CityBorderDetailMax = 20;

	/// <summary>
	/// Range only limits the inspector slider to 1 through 20; a value assigned from code is not
	/// clamped by it.
	/// </summary>
	[Range(1, CityBorderDetailMax)]
	public int cityBorderDetail = 1;

	/// <summary>
	/// Because this header comes after cityBorderDetail, that field is drawn above the City heading
	/// in the inspector.
	/// </summary>
	[Header("City")]
	[Tooltip("Amount of water close to city location necessary to build it")]
	public float necessaryEnergyForCity;

	[Tooltip("How many tiles are the minimum between cities?")]
	public int tilesBetweenCities;

	[Tooltip("In steps, how large is a city's influence?")]
	public int cityInfluenceRange = 20;

	[Tooltip("In steps, how large is a city's boundary?")]
	public int cityBoundariesCircle;

	public float borderHeightOverGround;

	public float borderMaxAllowedHeight;

	[Tooltip("How many steps in from the city boundary are the huts?")]
	public int hutStepsFrom;

	[Tooltip("In what degree angle are hut tiles offset?")]
	public int hutAngleOffset;

	[Tooltip("How many steps between huts in the circle? (used when random hut positions is active)")]
	public int hutStepsBetween;

	[Tooltip("How many steps in from the city are the word feedback buildings?")]
	public int worldFeedbackBuildingsSteps;

	/// <summary>
	/// Three is only the starting length for a new asset; the inspector can resize the serialized
	/// array, so indexes 0 to 2 stay valid only while the asset keeps three entries.
	/// </summary>
	[Tooltip("What step offset does each individual world feedback building have? (they are three: first is faith, second is production, third is prosperity)")]
	public int[] worldFeedbackBuildingStepOffsets = new int[3];

	[Tooltip("How many followers can there be in a city?")]
	public int followerCap;

	[Tooltip("How long before a death hut is removed?")]
	public int deathHutDuration;

	[Tooltip("How long before a razed town despawns")]
	public int razeDespawnThreshold;

	[Tooltip("How many feedback Objects can there be in a city?")]
	public int feedbackObjectCap;

	[Tooltip("How many followers does a city need to have before followers can move from it?")]
	public int followersNeededToMove;

	/// <summary>
	/// Under the multiplier scale the tooltip gives, the default of 1 leaves Esteem unchanged and
	/// 0.5 would halve it.
	/// </summary>
	[Tooltip("How big of an effect does erecting a monument have on all followers Esteem in the city? (0.0 = 0%, 1.0 = 100%, 2.5 = 250%)")]
	public float erectedEsteemModifier = 1f;

	[Tooltip("How big of an effect does upgrading a monument to tier 1 have on all followers Esteem in the city? (0.0 = 0%, 1.0 = 100%, 2.5 = 250%)")]
	public float tier1EsteemModifier = 1f;

	[Tooltip("How big of an effect does upgrading a monument to tier 2 have on all followers Esteem in the city? (0.0 = 0%, 1.0 = 100%, 2.5 = 250%)")]
	public float tier2EsteemModifier = 1f;

	[Tooltip("How much happiness is awarded by having a fully built monument in a city?")]
	public float happinessCompleteMonument = 1f;

	/// <summary>
	/// Following this tooltip and the curve's, a base of 3 with 10 inhabitants and a curve value of
	/// 1.5 at X = 10 gives 3 × 10 × 1.5 = 45.
	/// </summary>
	[Tooltip("Base energy drain is multiplied by inhabitants count (followers + children).")]
	public int cityEnergyDrainBase;

	[Tooltip("Radius for the energy drain.")]
	public int cityEnergyDrainRadius;

	/// <summary>
	/// Keys should span the inhabitant counts a city can reach, because outside its keys the
	/// curve's wrap mode decides the value.
	/// </summary>
	[Tooltip("What multiplier should be used on the base drain at a certain inhabitants amount (followers + children). Y = multiplier, X = inhabitants.")]
	public AnimationCurve cityEnergyDrainMultiplier;

	[Header("City - Filler huts")]
	[Tooltip("How much is the tile domain radius reduced when placing filler huts?")]
	public int fillerHutSpawnAreaReduction;

	[Tooltip("How big of a distance must there be between the city center and filler huts?")]
	public int fillerHutClearDistanceCenter;

	[Tooltip("How big of a distance must there be between the follower huts & world feedback buildings center and filler huts?")]
	public int fillerHutClearDistanceHut;

	/// <summary>
	/// No Range attribute bounds this fraction, so the inspector accepts values below 0 or above 1;
	/// 0.25 over 40 tiles marks about 10.
	/// </summary>
	[Tooltip("What percentage of tiles will have filler huts (they are randomly placed)? (0.0 = 0%, 1.0 = 100%)")]
	public float fillerHutSaturation;

	[Header("City - Harbour")]
	[Tooltip("What is the minumum tile amount of type Coast for a harbour to be spawned?")]
	public int harbourSpawnMinTileCount;

	[Tooltip("What is the maximum tile distance from a city where a harbours can be built (checks influence tiles)")]
	public int harbourMaxDistance;

	[Tooltip("What percentage of tiles will have harbour buildings (they are randomly placed)? (0.0 = 0%, 1.0 = 100%)")]
	public float harbourBuildingSaturation;

	[Tooltip("How far away should stuff spawn into the water?")]
	public MinMaxFloat harbourMooringOffset;

	[Header("City - Monument")]
	[Tooltip("How many ages must pass for a city to be able to build monuments?")]
	public int agesRequiredForMonument;

	[Tooltip("How many resources must be abundant for a city to be able to build monuments?")]
	public int abundantResourcesRequiredForMonument;


	// Farm
	[Header("Farm")]
	[Tooltip("Whats the max limit of crops allowed on a farm?")]
	public int maxCrops;

	public int farmDrainRadius = 4;
	
	[Tooltip("What amount of water is drained from farm tiles each update? (this exact amount is drained from the center farm tile, the extra tiles and a filled circle of additional tiles are also drained by a smaller amount based on this value)")]
	public float farmEnergyDrain;

	[Tooltip("Every N time units, one crop decays")]
	public int cropDecayFrequency;

	[Tooltip("The minimum amount of water a tile needs to have in order for followers to build farms on them")]
	public float farmBuildMinEnergyAmount;

	[Tooltip("Time units before a farm is abandoned")]
	public int farmTimeUnitsBeforeAbandoned;

	[Tooltip("The avarage amount of energy in the drain radius needed before the farm is destroyed")]
	public float farmMinEnergyBeforeDestroyed;

	/// <summary>
	/// This Space and the ore chunk fields below still fall under the Farm heading, because the Ore
	/// header is declared further down.
	/// </summary>
	[Space(10)]
	[Tooltip("Whats the min of start chunks in an ore? (is randomized between min and max)")]
	public int oreMinStartChunks;

	[Tooltip("Whats the max limit of chunks allowed on a mine?")]
	public int oreMaxChunks;

	[Tooltip("How many tiles are the minimum between ores?")]
	public int tilesBetweenOres;

	[Header("Ore")]
	[Space(10)]
	[Tooltip("What is the minimum amount of volcanic tiles required for a lode to be valid for obsidian placement?")]
	public int minObsidianVolcanicTiles = 20;

	[Space(10)]
	[Tooltip("What is the amount of ores generated in a metal lode? (is randomized between min and max)")]
	public MinMaxInt metalOresPerLode = new MinMaxInt(4,8);

	[Tooltip("What is the amount of ores generated in a gem lode? (is randomized between min and max)")]
	public MinMaxInt gemOresPerLode = new MinMaxInt(4,8);

	[Tooltip("What is the amount of ores generated in a gold lode? (is randomized between min and max)")]
	public MinMaxInt goldOresPerLode = new MinMaxInt(4,8);

	[Tooltip("What is the amount of ores generated in a obsidian lode? (is randomized between min and max)")]
	public MinMaxInt obsidianOresPerLode = new MinMaxInt(4,8);

	/// <summary>
	/// As the tooltip describes, a gem lode that rolls 6 ores and has mountain-edge tiles would end
	/// with 8 at the default of 2.
	/// </summary>
	[Space(10)]
	[Tooltip("How many extra ores are created if lode has preferred biome tiles? (gems prefer mountain egde, obsidian prefer volcanic)")]
	public int extraOresInPreferredBiome = 2;

	/// <summary>
	/// With the default of 0.5, a lode of 8 ores puts 4 in its preferred biome.
	/// </summary>
	[Tooltip("How many percent of ores are placed in preferred biome? (0.5 = 50%)")]
	public float preferredBiomePercent = 0.5f;


	[Tooltip("How many ages does it take for ores to increase in chunks?")]
	public int oreUpdateFrequency;

	/// <summary>
	/// Both overgrowth multipliers scale work time, so values above 1 slow mining: a 40 unit job
	/// takes 50 at 1.25 and 60 at 1.5.
	/// </summary>
	[Space(10)]
	[Tooltip("By what multiplier is work time affected when working a mine in the savannah (slightly overgrowth)? Multiplies the standard value (1.5 = 150%)")]
	public float slightOvergrowthWorkTimeMultiplier = 1.25f;

	[Tooltip("By what multiplier is work time affected when working a mine in dry jungle (moderate overgrowth)? Multiplies the standard value (1.5 = 150%)")]
	public float moderateOvergrowthWorkTimeMultiplier = 1.5f;


	/// <summary>
	/// Counted in the same time units as cropDecayFrequency and farmTimeUnitsBeforeAbandoned, going
	/// by their tooltips.
	/// </summary>
	[Tooltip("How many timeunits does a destroyed mine burn for?")]
	public int razedMineBurningTime = 200;
}
