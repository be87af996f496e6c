/*
 * Designer-tuned asset holding the per-city faith scale, the starting values, the love and belief
 * thresholds, and the faith effect of each commandment verdict.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CityFaithValues", menuName = "Values/City Faith Values", order = 4)]
public class CityFaithValues : ScriptableObject
{
	[HideInInspector]
	public float minimumFaithUnits = 0; // These buggers should always be zero. Establishing that this is unchangeable.
	[Header("Faith units - General")]
	[Tooltip("Minimum is zero")]
	public float maximumFaithUnits = 100;
	public float startingFaithUnits = 80;
	/// <summary>
	/// Used instead of startingFaithUnits only when no other city is on the map when the city
	/// initializes.
	/// </summary>
	public float startingFaithUnitsFirstCity = 100;
	[Tooltip("If current faith is at or above this threshold, player is loved")]
	public float loveFaithUnitThreshold = 75;
	[Tooltip("If current faith is at or above this threshold, player is believed in")]
	public float hateFaithUnitThreshold = 40;
	[Header("Faith units - Commandment effect")]
	[Tooltip("The effect on current faith units when placing an extremely liked commandment")]
	public float popularCommandmentEffect = 20;
	[Tooltip("The effect on current faith units when placing a liked commandment")]
	public float likedCommandmentEffect = 10;
	[Tooltip("The effect on current faith units when placing an extremely disliked commandment")]
	public float dislikedCommandmentEffect = -10;
	[Tooltip("The effect on current faith units when placing an extremely disliked commandment")]
	public float unpopularCommandmentEffect = -20;
}
