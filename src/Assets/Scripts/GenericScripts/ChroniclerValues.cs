/*
 * Holds settings, kept in an editable asset, for how often the chronicler records what the
 * followers did and died of most, and how many times it must have happened to be recorded.
 */
using UnityEngine;

/// <summary>
/// The order of 30 sets where this entry sits in the Values create-asset menu.
/// </summary>
[CreateAssetMenu(fileName = "ChroniclerValues", menuName = "Values/Chronicler Values", order = 30)]
public class ChroniclerValues : ScriptableObject {

	[Header("Follower activity")]
	[Tooltip("Every how many periods does the chronicler write down what the followers did most?")]
	public int followerActivityCheckPeriodInterval = 2;

	[Tooltip("How many times must the most performed activity have been done within the interval to be written down?")]
	public int followerActivityMinimumCount = 5;

	[Header("Follower deaths")]
	[Tooltip("Every how many periods does the chronicler write down what the followers died of most?")]
	public int followerDeathCheckPeriodInterval = 4;

	[Tooltip("How many followers must have died of the most common cause within the interval to be written down?")]
	public int followerDeathMinimumCount = 1;
}
