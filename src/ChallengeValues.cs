/*
 * Designer-set tuning for the challenge system: whether challenges stay after their city stops
 * qualifying, the cooldown between checks for new challenges after the first, and the food-ratio
 * threshold for starvation.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Values/Challenge Values", fileName = "ChallengeValues", order = 12)]
public class ChallengeValues : ScriptableObject {
    [Tooltip("Should completed challenges stick around?")]
    public bool keepCompletedChallenges;
    [Header("Urgent challenge: Starving")]
    [Tooltip("The ingame time, in ~seconds, between checks for new challenges.")]
    public float newChallengeCheckCooldown = 60;
    [Tooltip("The ratio between food gained and food eaten when starving challenge is eligible. If they have gained 200 food and eaten 400, the ratio is 0.5.")]
    public float foodGainedVsLostRatioTreshold = 1;
}
