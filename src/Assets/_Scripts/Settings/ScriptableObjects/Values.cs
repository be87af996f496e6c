using UnityEngine;

#region Helper Classes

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
