/*
 * Marks the boundary tiles of the mountain area as MountainEdge, turns tiles on the boundary
 * between above-sea and below-sea tiles into CoastSeaEdge with a radius-2 Coast ring around them,
 * then adds a random number of rivers and runs the water system's initial burst. Both passes build
 * a boolean mask over tiles2D and pass it to MarchingSquares.FindEdges. PopulateMountainEdgeTiles
 * fills the river start list shared with GenerateRivers, so GenerateCoroutine or OnDeserialized
 * must run first, after Awake has set _island.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Smooth.Collections;
using Smooth.Pools;

/// <summary>
/// Generates rivers coming from the mountain range and changes some tiles to type CoastSeaEdge
/// </summary>
[RequireComponent(typeof(Island))]
[AddComponentMenu("Island/Generator/Water")]
public class WaterGenerator : MonoBehaviour
{
    /// <summary>
    /// Candidate river sources, gathered from every mountain edge and shuffled.
    /// </summary>
    private List<Tile> _mountainEdgeTiles;
    private Island _island;

    private void PopulateMountainEdgeTiles()
    {
        var tiles = _island.tiles2D;

        int count = tiles.Count;
        var grid = new bool[count];
        for (int i = 0; i < count; i++)
        {
            var tile = tiles[i];
            if (tile == null)
                continue;
            // Null tiles leave their cell false, so they count as outside the mountain area.
            grid[i] = (tile.type == Tile.Type.Mountain || tile.type == Tile.Type.MountainEdge);
        }

        var edges = MarchingSquares.FindEdges(grid, tiles.Width, tiles.Height);
        _mountainEdgeTiles = new List<Tile>();
        foreach (var edge in edges)
        {
            _mountainEdgeTiles.Reserve(edge.Count);
            foreach (var point in edge)
            {
                var tile = tiles[point];
                _mountainEdgeTiles.Add(tile);
            }
        }
        // Shuffling means the first-match Find in GenerateRivers picks a random source tile.
        _mountainEdgeTiles.Shuffle();
    }

    /// <summary>
    /// Generates <paramref name="count"/> rivers starting from the mountain edges and flowing to the sea.
    /// </summary>
    /// <param name="count">Total count of rivers to generate</param>
    public void GenerateRivers(int count)
    {
        if (!_island.water)
            return;

        var water = Values.water;

        // count is compared before it is decremented, so 3 gives three rivers and 0 or less gives
        // none. The list never shrinks here, so the Count check only stops the loop when there are
        // no mountain edges.
        while (_mountainEdgeTiles.Count > 0 && count-- > 0)
        {
            Tile startTile = _mountainEdgeTiles.Find((t) => !t.HasFlagAll(Tile.Flag.River));
            _island.water.AddRiver(water.riverWater.RandomValue(), startTile);
        }
    }

    public IEnumerator GenerateCoroutine()
    {
        PopulateMountainEdgeTiles();
        // Set edge tiles to type MountainEdge
        foreach (var tile in _mountainEdgeTiles)
            tile.SetType(Tile.Type.MountainEdge);

        var tiles = _island.tiles2D;

        int count = tiles.Count;
        var grid = new bool[count];
        for (int i = 0; i < count; i++)
        {
            var tile = tiles[i];
            if (tile == null)
                continue;
            grid[i] = (tile.height != Tile.Height.BelowSea);
        }

        // Find island edges
        var islandEdges = MarchingSquares.FindEdges(grid, tiles.Width, tiles.Height);
        foreach (var edgeSet in islandEdges)
        {
            foreach (var point in edgeSet)
            {
                var tile = tiles[point];
                // Mountain, river and lake tiles keep their type.
                if (tile.type != Tile.Type.Mountain && !tile.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake))
                    tile.SetType(Tile.Type.CoastSeaEdge);

                // The pooled list is borrowed and released once for each edge point.
                var circleTiles = ListPool<Tile>.Instance.Borrow();
                _island.GetFilledCircle(circleTiles, point.x, point.y, 2);
                foreach (var t in circleTiles)
                {
                    // Skipping CoastSeaEdge keeps the ring from overwriting edge tiles that are
                    // already marked.
                    if (t.type != Tile.Type.Mountain && t.type != Tile.Type.CoastSeaEdge && 
                        !t.HasFlagAny(Tile.Flag.River | Tile.Flag.Lake))
                        t.SetType(Tile.Type.Coast);
                }
                ListPool<Tile>.Instance.Release(circleTiles);
            }
        }

        // Generate rivers
        var water = Values.water;
        int newRiverCount = water.riverCount.RandomValue();
        GenerateRivers(newRiverCount);

        if (_island.water)
        {
            yield return _island.water.InitialBurstCoroutine(water.waterIterations);
        }
    }

    public void OnDeserialized()
    {
        // After loading, the source list is rebuilt so that GenerateRivers can run again.
        PopulateMountainEdgeTiles();
    }

    private void Awake()
    {
        _island = GetComponent<Island>();
    }
}
