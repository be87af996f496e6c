/*
 * Holds inspector-set trade constants (amounts, exchange rates, diplomacy cost multipliers,
 * shortage thresholds, desire and spending limits) behind a scene singleton that clears itself on
 * destroy. The StandardCostToBuy methods turn a standard trade amount into a price in wealth.
 */
using UnityEngine;

public class TradeRules : MonoBehaviour
{
	public static TradeRules instance { get; private set; }

	// Income & Expenditures
	[Header("Basic Rules")]
	public int numberOfTradesPerTradeDeal;

	[Header("Standard Trade Amounts")]
	public int standardTradeFood;
	public int standardTradeMetal;
	public int standardTradeGems;
	public int standardTradeGold;
	public int standardTradeObsidian;

	[Header("Base Exchange Rates")]
	public float foodToMetal;
	public float foodToGems;
	public float foodToGold;
	public float foodToObsidian;
	public float metalToGems;
	public float metalToGold;
	public float metalToObsidian;
	public float gemsToGold;
	public float gemsToObsidian;
	public float goldToObsidian;
	public float wealthToFood;
	public float wealthToMetal;
	public float wealthToGems;
	public float wealthToGold;
	public float wealthToObsidian;

	[Header("Diplomacy Trade Effects")]
	public float costMultiplierForDislike;
	public float costMultiplierForHate;
	public float costMultiplierForLike;
	public float costMultiplierForLove;

	[Header("Expertise")]
	[Tooltip("How many percentage points per expertise level to increase wealth from selling.")]
	public float expertiseExtraWealthPerLevel = 0.1f;

	[Range(0f, 1f)]
	public float foodShortageAtPercentOfMax;
	[Range(0f, 1f)]
	public float metalShortageAtPercentOfMax;
	public float safetyLevelToWantMetal;
	public float bonusTradeDesireFromCommandment;

	public int tradeDesireIncrease;
	public int minimumDesireToTrade = 50;
	public int maxSpendAmount;
	public int minimumSpendAmount;
	public int maximumTradersActive = 3;

	private void Awake()
	{
		// The last TradeRules to run Awake becomes the instance.
		instance = this;	
	}

	private void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Price is amount × wealth rate, truncated toward zero by the int cast: 10 food at 1.75 wealth
	/// each costs 17, not 17.5.
	/// </summary>
	public int StandardCostToBuyFood()
	{
		return (int)(standardTradeFood * wealthToFood);
	}

	public int StandardCostToBuyMetal()
	{
		return (int)(standardTradeMetal * wealthToMetal);
	}

	public int StandardCostToBuyGems()
	{
		return (int)(standardTradeGems * wealthToGems);
	}

	public int StandardCostToBuyGold()
	{
		return (int)(standardTradeGold * wealthToGold);
	}

	public int StandardCostToBuyObsidian()
	{
		return (int)(standardTradeObsidian * wealthToObsidian);
	}
}
