/*
 * Designer-tuned asset for the global faith layer: the bonus range and recovery, the love and hate
 * thresholds, the time-unit windows that classify presence and their rewards, and the sprite shown
 * for each global feeling.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "GlobalFaithValues", menuName = "Values/Global Faith Values", order = 4)]
public class GlobalFaithValues : ScriptableObject
{
	[Serializable]
	public struct FeelingSpritePair
	{
		public GlobalFaithFeeling feeling;
		public Sprite sprite;
	}

	[Header("Faith units")]
	public float minimumFaithUnits = -100;
	public float maximumFaithUnits = 100;
	[Tooltip("Amount of faith recovery per time update (if below zero)")]
	public float faithRecovery = 2;
	[Tooltip("If current faith is at or above this threshold, love indicator is turned on")]
	public float loveFaithUnitThreshold = 75;
	[Tooltip("If current faith is below this threshold, hate indicator is turned on")]
	public float hateFaithUnitThreshold = 40;
	
	[Header("Presence - Frequency")]
	[Tooltip("Time unit frequency for upholding a continous presence")]
	public int continuousPresenceTimeUnit = 40;
	[Tooltip("Time unit frequency for upholding a small presence")]
	public int smallPresenceTimeUnits = 120;
	[Tooltip("Time unit frequency for sinking to no presence (will loop, happens each x units)")]
	public int noPresenceTimeUnits = 260;
	
	[Header("Presence - Faith unit rewards")]
	[Tooltip("Faith units awarded for upholding a continous presence")]
	public float continuousPresenceReward = 10;
	[Tooltip("Faith units awarded for upholding a small presence")]
	public float smallPresenceReward = 5;
	[Tooltip("Faith units awarded for sinking to no presence (will loop, happens each x units)")]
	public float noPresenceReward = -10;
	[Tooltip("Amount of commandments for calculating the average time between them")]
	public int commandmentMemoryAmount = 2;

	[Tooltip("The cost of global faith when adding a second condition to a commandment (Percentage based, values should be between 0 and 100)")]
	public float specifyCommandmentGlobalFaithCost = -15;

	[Space]
	public List<FeelingSpritePair> feelingsSprites;

	/// <summary>
	/// Looks up the pair for the given feeling and returns its sprite; when no pair matches, the
	/// fallback logs an error naming the feeling and this asset type and returns null.
	/// </summary>
	public Sprite FeelingSprite(GlobalFaithFeeling feeling)
	{
		return feelingsSprites.AsEnumerable()
			.Find(pair => pair.feeling == feeling)
			.Select(pair => pair.sprite)
			.FromMaybe(() =>
			{
				Debug.LogErrorFormat("No sprite is defined for {0} ({1}) in {2}", feeling, feeling.GetType(), GetType());
				return null;
			});
	}
}
