/*
 * Exposes named ScriptableObject assets as static properties, each loaded from the Values resource
 * folder on first access and cached in a private field. Load is the single gate: it loads only
 * when the cache is null and returns whatever it holds. The faith and influence helpers turn a
 * city's faith state into numbers from those assets, and the influence reward sums them over the
 * map. StorageValues is one of the asset types, editable from the create-asset menu.
 */
using UnityEngine;

/// <summary>Gives access to the game's value assets (Resources/Values) and the numbers computed from them.</summary>
public static class Values
{
    static FollowerValues _follower;
    static CommandmentValues _commandment;
    static MapValues _map;
    static StorageValues _storage;
    static BerryBushValues _berries;
    static IslandValues _island;
    static CityFaithValues _cityFaith;
    static InfluenceValues _influenceValues;
    static WordTreeValues _wordTree;
    static WaterValues _water;
    static ExpertiseValues _expertise;
    static CalendarValues _calendar;
    /// <summary>
    /// All five animals share the AnimalValues type but each has its own asset and cache field.
    /// </summary>
    static AnimalValues _antelopeValues;
    static AnimalValues _lionValues;
    static AnimalValues _ostrichValues;
    static AnimalValues _hyenaValues;
    static AnimalValues _hippoValues;

    public static FollowerValues follower { get { return Load(ref _follower, "FollowerValues"); } }
    public static CommandmentValues commandment { get { return Load(ref _commandment, "CommandmentValues"); } }
    public static MapValues map { get { return Load(ref _map, "MapValues"); } }
    public static StorageValues storage { get { return Load(ref _storage, "StorageValues"); } }
    public static BerryBushValues berries { get { return Load(ref _berries, "BerryBushValues"); } }
    public static IslandValues island { get { return Load(ref _island, "IslandValues"); } }
    public static CityFaithValues cityFaith { get { return Load(ref _cityFaith, "CityFaithValues"); } }
    public static InfluenceValues influenceValues { get { return Load(ref _influenceValues, "InfluenceValues"); } }
    public static WordTreeValues wordTree { get { return Load(ref _wordTree, "WordTreeValues"); } }
    public static WaterValues water { get { return Load(ref _water, "WaterValues"); } }
    public static ExpertiseValues expertise { get { return Load(ref _expertise, "ExpertiseValues"); } }
    public static CalendarValues calendar { get { return Load(ref _calendar, "CalendarValues"); } }

    public static AnimalValues antelopeValues { get { return Load(ref _antelopeValues, "AntelopeValues"); } }
    public static AnimalValues lionValues { get { return Load(ref _lionValues, "LionValues"); } }
    public static AnimalValues ostrichValues { get { return Load(ref _ostrichValues, "OstrichValues"); } }
    public static AnimalValues hyenaValues { get { return Load(ref _hyenaValues, "HyenaValues"); } }
    public static AnimalValues hippoValues { get { return Load(ref _hippoValues, "HippoValues"); } }

    /// <summary>
    /// Because T is constrained to ScriptableObject, == uses Unity's object equality, so a
    /// destroyed asset also counts as null and is loaded again.
    /// </summary>
    static T Load<T>(ref T value, string name) where T : ScriptableObject
    {
        if (value == null)
        {
            // For example, "FollowerValues" loads "Values/FollowerValues" from a Resources folder;
            // a missing asset returns null, nothing is cached, and each later access tries again.
            value = Resources.Load<T>("Values/" + name);
        }
        return value;
    }

    /// <summary>
    /// Unlisted types log a warning and return null, so callers must handle null.
    /// </summary>
    public static AnimalValues AnimalTypeValues(AnimalType type)
    {
        switch (type)
        {
            case AnimalType.Antelope: return antelopeValues;
            case AnimalType.Lion: return lionValues;
            case AnimalType.Ostrich: return ostrichValues;
            case AnimalType.Hyena: return hyenaValues;
            case AnimalType.Hippo: return hippoValues;
            default:
                Debug.LogWarningFormat("Animal type not implemented: {0}", type);
                return null;
        }
    }

    public static AnimalValues GetAnimalValuesByType(AnimalType type)
    {
        return AnimalTypeValues(type);
    }

    #region Faith

    /// <summary>
    /// Maps each like-state to its configured faith effect; any other state adds nothing.
    /// </summary>
    public static float FaithFromLikeState(CityFaith.CommandmentLikeState likeState)
    {
        switch (likeState)
        {
            case CityFaith.CommandmentLikeState.Popular: return cityFaith.popularCommandmentEffect;
            case CityFaith.CommandmentLikeState.Liked: return cityFaith.likedCommandmentEffect;
            case CityFaith.CommandmentLikeState.Disliked: return cityFaith.dislikedCommandmentEffect;
            case CityFaith.CommandmentLikeState.Unpopular: return cityFaith.unpopularCommandmentEffect;
            default: return 0f;
        }
    }

    /// <summary>
    /// Love is checked before hate, and a city that meets neither test is Undecided.
    /// </summary>
    public static FaithFeeling FeelingFromCity(City city)
    {
        CityFaith faith = city.cProps.faith;
        if (faith.IsFaithAtOrAboveLove)
        {
            return FaithFeeling.Faithful;
        }
        if (faith.IsFaithBelowHate)
        {
            return FaithFeeling.Faithless;
        }
        return FaithFeeling.Undecided;
    }

    #endregion

    #region Influence

    public static int CommandmentInfluenceCost { get { return influenceValues.commandmentCost; } }

    public static int CondemnationInfluenceCost { get { return influenceValues.condemnationCost; } }

    /// <summary>
    /// The city's feeling picks one of three configured amounts; Undecided is also the fallback for
    /// any other value.
    /// </summary>
    public static int InfluenceFromCity(City city)
    {
        switch (FeelingFromCity(city))
        {
            case FaithFeeling.Faithful: return influenceValues.influenceFaithfulCity;
            case FaithFeeling.Faithless: return influenceValues.influenceFaithlessCity;
            default: return influenceValues.influenceUndecidedCity;
        }
    }

    /// <summary>The influence all standing cities give the player at a reward period.</summary>
    public static int TotalInfluenceReward(Map map)
    {
        // Razed cities add nothing, so a map with two faithful cities and one razed city yields
        // twice influenceFaithfulCity, and an empty map yields 0.
        int reward = 0;
        foreach (City city in map.cities)
        {
            if (!city.isRazed)
            {
                reward += InfluenceFromCity(city);
            }
        }
        return reward;
    }

    public static int ClampInfluence(int influence)
    {
        // With minAmount 0 and maxAmount 100, 130 becomes 100 and -5 becomes 0.
        return Mathf.Clamp(influence, influenceValues.minAmount, influenceValues.maxAmount);
    }

    #endregion
}

#region Helper Classes

/// <summary>
/// Appears under Values in the create-asset menu; Values.storage loads it by the name
/// "StorageValues".
/// </summary>
[CreateAssetMenu(fileName = "StorageValues", menuName = "Values/Storage Values", order = 10)]
public class StorageValues : ScriptableObject
{
    [Header("Resources")]
    [Tooltip("Whats the limit for how much food a follower can have?")]
    public float foodMax;
    [Tooltip("Whats the limit for how much metals a follower can have?")]
    public int metalMax;
    [Tooltip("Whats the limit for how much gems a follower can have?")]
    public int gemsMax;
    [Tooltip("Whats the limit for how much gold a follower can have?")]
    public int goldMax;
    [Tooltip("Whats the limit for how much obsidian a follower can have?")]
    public int obsidianMax;

    [Tooltip("How much Wealth does a new city start with")]
    public int wealthStart;
    [Tooltip("Whats the limit for how much Wealth a follower can have?")]
    public int wealthMax;

    [Tooltip("What percentage of the maximum amount of resources possible is considered satisfactory?")]
    [Range(0f, 1f)] public float satisfiedPercentage;
    [Tooltip("What percentage of the maximum amount of resources possible is considered abundance?")]
    [Range(0f, 1f)] public float abundancePercentage;
    [Tooltip("Whats the limit for how much food can be stored in the city?")]
    public int maxStoredFoodInCity;
}
#endregion
