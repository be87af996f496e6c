/*
 * Holds the tunable season lengths and snow settings. SeasonManager loads this asset from
 * Resources at "Values/SeasonValues", so the asset must sit at that path.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Values/Season Values", fileName = "SeasonValues", order = 10)]
public class SeasonValues : ScriptableObject
{
	[Header("Seasons")]
	[Tooltip("How many periods of a cycle does the rain season last? (randomized between min and max each cycle)")]
	public MinMaxInt rainSeasonPeriods = new MinMaxInt(2, 3);
	/// <summary>
	/// With 8 periods, the dry season starts at index periods/2 from the random rain start. A rain
	/// start of 5 gives (5+4)%8 = 1.
	/// </summary>
	[Tooltip("How many periods of a cycle does the dry season last? (randomized between min and max each cycle) It starts half a cycle after the rain season.")]
	public MinMaxInt drySeasonPeriods = new MinMaxInt(2, 3);

	[Header("Snow")]
	[Tooltip("How fast do snow clouds bob up and down? (radians per second)")]
	public float snowCloudWiggleSpeed = 1f;
	[Tooltip("How far do snow clouds bob up and down?")]
	public float snowCloudWiggleAmount = 0.2f;
	[Tooltip("Between what tile heights do mountains go from bare to fully snowy?")]
	public MinMaxFloat snowyTileHeightTransition = new MinMaxFloat(1f, 4f);
}
