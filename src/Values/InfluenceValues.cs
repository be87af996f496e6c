/*
 * Asset holding influence tuning: the starting amount, the per-period base gain and the cap, the
 * costs of commandments, blessings and condemnations, the reward interval, and the contribution of
 * each kind of city.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "InfluenceValues", menuName = "Values/Influence Values", order = 4)]
public class InfluenceValues : ScriptableObject
{
    [HideInInspector]
    public int minAmount;
    public int influenceUndecidedCity;
    public int baseAmount = 3;
    public int startAmount = 3;
    public int maxAmount = 100;

    [Space]

    //commandment creation
	public int commandmentCost = 3;
    public int blessingCost = 2;
    public int condemnationCost = 2;

    //game travel
    [Space]
    [Tooltip("How often is influence rewarded?")]
    public int periodsPerReward = 4;

    [Space]
    public int influenceFaithfulCity = 1;
    public int influenceFaithlessCity = -1;
}
