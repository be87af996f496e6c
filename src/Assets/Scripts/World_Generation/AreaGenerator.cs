/*
 * Cuts an irregular patch of tiles out of an island with a cave-style cellular automaton.
 * GetRandomArea runs the steps in order on the shared tileCoords grid, where 1 is wall and 0 is
 * floor. It seeds random walls, smooths four times, and merges regions under 400 cells into their
 * surroundings. It then adds every floor cell's island tile, centred on centerTile, to the
 * caller's list. width, height and tileCoords are fields reset on each call, so the steps must run
 * in this order within one call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[IgnoreSaveValidator]
public class AreaGenerator : MonoBehaviour
{
    public string seed;
    public bool useRandomSeed;
    int width;
    int height;
    [Range(0, 100)]
    public int fillPercent;
    int[,] tileCoords;

    public static AreaGenerator instance { get; private set; }

    void Awake()
    {
        instance = this;
        positionsToPlace = Memory.New<List<Vector3>>();
    }

    void OnDestroy()
    {
        instance = null;
    }

    List<Vector3> positionsToPlace;

    /// <summary>
    /// The x and y arguments are the grid size. tileArea is filled in place, not cleared, so tiles
    /// from earlier calls stay in it.
    /// </summary>
    public void GetRandomArea(Tile centerTile, Island island, List<Tile> tileArea, int x, int y)
    {
        positionsToPlace.Add(new Vector3(centerTile.point.x, 0, centerTile.point.z));

        width = x;
        height = y;

        tileCoords = Memory.NewArray<int>(width, height);
        RandomFillArea(centerTile);

        for (int i = 0; i < 4; i++)
        {
            SmoothMap();
        }

        StartRegionFinding();

        GetTiles(island, centerTile, tileArea);
    }

    void RandomFillArea(Tile centerTile)
    {
        if (useRandomSeed)
        {
            seed = Time.time.ToString();
        }

        // Uses a polynomial hash with int arithmetic, so the same seed gives the same layout in
        // every run. Overflow wraps in the default unchecked context.
        int seedHash = 0; foreach (char c in seed) seedHash = seedHash * 31 + c; // string.GetHashCode differs from run to run
        System.Random rand = new System.Random(seedHash);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Border cells are always wall, which keeps the smoothing from opening the area's
                // edge.
                if (x == 0 || x == width - 1 || y == 0 || y == height - 1)
                {
                    tileCoords[x, y] = 1;
                    continue;
                }

                // rand.Next(0, 100) yields 0 to 99, so fillPercent 45 turns the values 0 to 44
                // into wall, a 45% chance.
                tileCoords[x, y] = (rand.Next(0, 100) < fillPercent) ? 1 : 0;
            }
        }
    }

    /// <summary>
    /// Updates in place while scanning, so later cells see neighbours already changed in this pass.
    /// More than 4 wall neighbours makes a wall, fewer than 4 makes floor, and exactly 4 leaves the
    /// cell as it is.
    /// </summary>
    void SmoothMap()
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                int edgeCount = GetEdgesCount(x, y);
                if (edgeCount > 4)
                    tileCoords[x, y] = 1;
                else if (edgeCount < 4)
                    tileCoords[x, y] = 0;
            }
        }
    }

    /// <summary>
    /// Counts wall cells among the 8 neighbours, with out-of-range neighbours counted as wall. A
    /// corner cell has 5 such neighbours, so it always smooths to wall.
    /// </summary>
    int GetEdgesCount(int gridX, int gridY)
    {
        int edgeCount = 0;
        for (int neighbourX = gridX - 1; neighbourX <= gridX + 1; neighbourX++)
        {
            for (int neighbourY = gridY - 1; neighbourY <= gridY + 1; neighbourY++)
            {
                if (neighbourX >= 0 && neighbourX < width && neighbourY >= 0 && neighbourY < height)
                {
                    if (neighbourX != gridX || neighbourY != gridY)
                        edgeCount += tileCoords[neighbourX, neighbourY];

                }
                else
                    edgeCount++;
            }
        }
        return edgeCount;
    }

    void GetTiles(Island island, Tile centerTile, List<Tile> tilesToReturn)
    {
        List2D<Tile> tileList = island.tiles2D;

        //get tiles from the grid (x, z)
        for (int x = 0; x < width; ++x)
        {
            for (int y = 0; y < height; ++y)
            {
                if (tileCoords[x, y] == 0)
                {
                    // Maps the grid onto island coordinates with centerTile at width/2, height/2.
                    // With width 21, x = 0 lands on centerTile.x - 10.
                    Tile t = tileList.Get((-width / 2) + x + centerTile.x, (-height / 2) + centerTile.y + y);

                    if (t == null)
                    {
                        Debug.LogWarning("a tile was null when using GetTile");
                        continue;
                    }

                    // The distance starts as the horizontal offset from the centre column. If the
                    // vertical offset is larger, it is replaced by twice that offset. With width =
                    // height = 21, the cell (12, 16) has horizontal 2 and vertical 6, so it gets
                    // 12.
                    if (x > width / 2)
                        t.distanceFromAreaCenter = x - width / 2;
                    else
                        t.distanceFromAreaCenter = width / 2 - x;

                    if (y > height / 2)
                    {
                        if (y - height / 2 > t.distanceFromAreaCenter)
                        {
                            t.distanceFromAreaCenter = 2 * ((y - height / 2));
                        }
                    }
                    else
                    {
                        if (height / 2 - y > t.distanceFromAreaCenter)
                        {
                            t.distanceFromAreaCenter = 2 * ((height / 2 - y));
                        }
                    }
                    
                    t.areaWidth = height;

                    if (t != null)
                        tilesToReturn.Add(t);
                }
            }
        }
    }

    #region Region finding

    /// <summary>
    /// Breadth-first flood fill over 4-connected cells of the same value as the origin. The x ==
    /// tile.x || y == tile.y test drops the diagonals, and mapFlags stops cells from being queued
    /// twice.
    /// </summary>
    List<Point> GetRegionTiles(int originX, int originY)
    {
        List<Point> regionTiles = Memory.New<List<Point>>();
        int[,] mapFlags = Memory.NewArray<int>(width, height);
        int tileType = tileCoords[originX, originY];

        Queue<Point> queue = Memory.New<Queue<Point>>();
        queue.Enqueue(new Point { x = originX, y = originY });
        mapFlags[originX, originY] = 1;

        while (queue.Count > 0)
        {
            Point tile = queue.Dequeue();
            regionTiles.Add(tile);

            for (int x = tile.x - 1; x <= tile.x + 1; x++)
            {
                for (int y = tile.y - 1; y <= tile.y + 1; y++)
                {
                    if (IsInAreaRange(x, y))
                    {
                        if (x == tile.x || y == tile.y)
                        {
                            if (mapFlags[x, y] == 0 && tileCoords[x, y] == tileType)
                            {
                                mapFlags[x, y] = 1;
                                queue.Enqueue(new Point { x = x, y = y });
                            }
                        }
                    }
                }
            }
        }
        return regionTiles;
    }

    /// <summary>
    /// Its own mapFlags marks every cell of each found region, so each cell belongs to exactly one
    /// returned region.
    /// </summary>
    List<List<Point>> GetRegions(int tileType)
    {
        List<List<Point>> regions = Memory.New<List<List<Point>>>();
        int[,] mapFlags = Memory.NewArray<int>(width, height);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (mapFlags[x, y] == 0 && tileCoords[x, y] == tileType)
                {
                    List<Point> newRegion = GetRegionTiles(x, y);
                    regions.Add(newRegion);

                    foreach (Point tile in newRegion)
                    {
                        mapFlags[tile.x, tile.y] = 1;
                    }
                }
            }
        }

        return regions;
    }

    /// <summary>
    /// Walls under 400 cells become floor first, then the floor regions are recomputed and those
    /// under 400 become wall. A grid with fewer than 400 cells therefore ends all wall, and
    /// GetTiles returns nothing for it.
    /// </summary>
    void StartRegionFinding()
    {
        List<List<Point>> walls = GetRegions(1);
        int wallThresholdSize = 400;

        foreach (List<Point> wall in walls)
        {
            if (wall.Count < wallThresholdSize)
            {
                foreach (Point tile in wall)
                {
                    tileCoords[tile.x, tile.y] = 0;
                }
            }
        }

        List<List<Point>> rooms = GetRegions(0);
        int roomThresholdSize = 400;

        foreach (List<Point> room in rooms)
        {
            if (room.Count < roomThresholdSize)
            {
                foreach (Point tile in room)
                {
                    tileCoords[tile.x, tile.y] = 1;
                }
            }
        }
    }

    bool IsInAreaRange(int x, int y)
    {
        return x >= 0 && x < width && y >= 0 && y < height;
    }
    #endregion
}
