/*
 * Tunable numbers for an island's water, kept as an asset made from the Values menu: how many
 * rivers there are and how much they carry, how far water reaches, how much energy a tile can hold
 * and which energy bands make which biome.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WaterValues", menuName = "Values/Water Values")]
public class WaterValues : ScriptableObject
{
	[Header("Rivers")]
	[Tooltip("How many rivers run from the mountains to the sea? (is randomized between min and max)")]
	public MinMaxInt riverCount = new MinMaxInt(0, 0);

	[Tooltip("How much water does a river carry? (is randomized between min and max)")]
	public MinMaxFloat riverWater = new MinMaxFloat(0f, 0f);

	[Tooltip("In how many steps does the water spread over the island when it is generated?")]
	public int waterIterations = 10;

	[Tooltip("How much collected water covers the mountains fully in snow?")]
	public float waterThresholdForFullSnow = 1f;

	[Header("Energy")]
	[Tooltip("In steps, how far from a water source (river, lake or sea) does the water reach?")]
	public int maxDistanceToSource = 30;

	/// <summary>
	/// NewWater sets a tile's cap by lerping this range at 1 - distance / maxDistanceToSource. With
	/// 30, a tile at distance 0 gets max, one at 15 gets the midpoint, and one beyond 30 gets min.
	/// </summary>
	[Tooltip("How much energy can a tile hold? (max right beside water, min at the farthest distance the water reaches)")]
	public MinMaxFloat energyCap = new MinMaxFloat(0f, 0f);

	[Header("Biomes")]
	[Tooltip("Below this energy a tile is desert")]
	public float desertRangeMax;

	[Tooltip("Energy range of savannah tiles")]
	public MinMaxFloat savannahRange = new MinMaxFloat(0f, 0f);

	/// <summary>
	/// Energy at or above max makes jungle and energy from min up makes dry jungle. Below that,
	/// NewWater checks savannahRange.min, and anything lower is desert.
	/// </summary>
	[Tooltip("Energy range of dry jungle tiles (jungle above it)")]
	public MinMaxFloat dryJungleRange = new MinMaxFloat(0f, 0f);
}
