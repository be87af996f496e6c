/*
 * Designer asset holding the ranges used for island generation. state chooses which settings
 * apply: one isolated settings block, a per-island list, or a single global block.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "IslandValues", menuName = "Values/Island Values")]
public class IslandValues : ScriptableObject {
    public GenerationState state;

    [Serializable]
    public class IslandSettings {
        public MinMaxInt metalLodes = new MinMaxInt(0, 0);
        public MinMaxInt gemLodes = new MinMaxInt(0, 0);
        public MinMaxInt goldLodes = new MinMaxInt(0, 0);
        public MinMaxInt obsidianLodes = new MinMaxInt(0, 0);

        [Space(10)] public MinMaxInt volcanicAreas = new MinMaxInt(0, 0);
    }

    public enum GenerationState {
        Isolated,
        Specific,
        Global
    }

    [Range(1, 3)] public int islandCount;
    public MinMaxInt islandSpacing = new MinMaxInt(0, 0);

    [Space(10)] public MinMaxInt volcanoRadius = new MinMaxInt(0, 0);

    [Header("Ore")]
    [Tooltip("Into how many lodes/segments are islands split?")]
    public int lodesPerIsland = 8;

    [HideInInspector]
    public IslandSettings isolatedIsland = new IslandSettings();

    [HideInInspector]
    public List<IslandSettings> specificIslands = new List<IslandSettings>();

    [HideInInspector]
    public IslandSettings globalIslands = new IslandSettings();

    /// <summary>
    /// In Specific mode, keeps exactly one IslandSettings per island. For example, islandCount 3
    /// with one entry adds two entries, and lowering the count to 2 drops the last entry.
    /// </summary>
    void OnValidate() {
        if (state == GenerationState.Specific) {
            while (specificIslands.Count < islandCount) {
                specificIslands.Add(new IslandSettings());
            }

            while (specificIslands.Count > islandCount) {
                specificIslands.RemoveAt(specificIslands.Count - 1);
            }
        }
    }
}
