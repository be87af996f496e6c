/*
 * Holds the tuning numbers for berry bushes as a ScriptableObject asset: follower range, starting
 * food and spawn counts, growth timing in ages, energy drain and planting limits. It also offers a
 * static range check that scans every bush on the current map against a follower's home hut.
 */
using UnityEngine;

/// <summary>
/// Adds a Values/Berry Bush Values entry to the Unity Create menu, at position 7 within that menu.
/// </summary>
[CreateAssetMenu(fileName = "BerryBushValues", menuName = "Values/Berry Bush Values", order = 7)]
public class BerryBushValues : ScriptableObject
{
    [Tooltip("Max distance from a bush to be considered in range."), Header("Follower")]
    public int maxRangeFromBush;

    [Tooltip("How much food does the bush contain."), Header("Start Values")]
    public MinMaxInt startFood;
    [Tooltip("How many clusters of bushes should spawn on each island.")]
    public MinMaxInt spawnClustersCount;
    [Tooltip("How many individual bushes should spawn in each cluster.")]
    public MinMaxInt spawnCountPerCluster;

    [Tooltip("How many ages does it take for the bush to appear after after being planted."), Header("Growth")]
    public int agesToGrowFromPlanting;
    [Tooltip("How many ages does it take to grow berries? Starts counting from AgesToGrowFromPlanting.")]
    public int agesToGrowBerries;
    [Tooltip("How many ages does it take to regrow berries after they are picked?")]
    public int agesToRegrowBerries;
    [Tooltip("How many ages as withered is the bush before it is removed.")]
    public int agesWitheredBeforeRemoved;
    [Range(0f, 1f), Tooltip("What scale should the growing mesh have from the start of the growth. (Goes up to 1 when fully grown).")]
    public float startScale;

    [Tooltip("How much energy does growing drain from surrounding tiles. This is the total energy drained for all tiles in the habitat and not for each individual tile."), Header("Energy")]
    public float energyDrain;
    [Tooltip("How large tile radius for the circle around the bush where tiles are drained.")]
    public int drainRadius;
    [Tooltip("Minimum average energy level of the tiles within the drain radius. If it goes below, the bush withers.")]
    public float minEnergyToLive;

    [Tooltip("How much food must a follower invest in order to create a new berry bush."), Header("Planting")]
    public int foodCostToPlant;
    [Tooltip("At least how many tiles from the city center must the new bush be?")]
    public int minDistanceFromCityCenter;
    [Tooltip("Minimum distance between berry bush clusters when planting.")]
    public int distanceBetweenClusters;

    /// <summary>
    /// Reads the range from Values.berries, not from this asset, because the method is static.
    /// Returns true at the first bush that matches, and false when the map has no bushes or none is
    /// close enough.
    /// </summary>
    public static bool IsFollowerInRange(Follower follower) {
        foreach (BerryBush bush in Map.current.berryBushes) {
            // The comparison is strict, so with a range of 5, a distance of 4 counts as in range
            // but a distance of 5 does not.
            if (TileHelpers.Distance(bush.centerTile, follower.homeHut.centerTile) < Values.berries.maxRangeFromBush) {
                return true;
            }
        }
        return false;
    }
}
