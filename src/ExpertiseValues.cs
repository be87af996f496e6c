/*
 * Holds the designer-set tables that CityExpertise and Expertise read: the building prefabs,
 * looked up by their expertiseType, and one goal array per expertise type. Each array is
 * cumulative, with entry i being the total needed for level i, and its length minus one is the
 * maximum level. maxExpertises is compared with the number of placed expertise buildings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ExpertiseValues", menuName = "Values/Expertise Values", order = 20)]
public class ExpertiseValues : ScriptableObject
{
    [Space]
    [Tooltip("Add prefabs here. Only add one of each type.")]
    public ExpertiseBuilding[] buildingPrefabs;

    [Header("Granary")]
    [Tooltip("How much gathered food required to get to each expertise level.")]
    public int[] granaryLevelTiers;

    [Header("Mining")]
    [Tooltip("How much gathered minerals required to get to each expertise level.")]
    public int[] miningLevelTiers;

    [Header("Diplomacy")]
    [Tooltip("How many successful alliances required to get to each expertise level.")]
    public int[] diplomacyLevelTiers;

    [Header("Warfare")]
    [Tooltip("How many wars won required to get to each expertise level.")]
    public int[] warfareLevelTiers;

    [Header("Trading")]
    [Tooltip("How many successful trade routes required to get to each expertise level.")]
    public int[] tradeLevelTiers;

    [Header("Construction")]
    [Tooltip("How many building constructed required to get to each expertise level.")]
    public int[] constructionLevelTiers;

    [Header("General")]
    [Tooltip("The amount of expertises a city can have the same time.")]
    public int maxExpertises = 2;
}
