/*
 * Bends a straight sea route around islands. Starting from the segment pointA–pointB, each
 * iteration scans every island except the two endpoint islands. At the first path segment that
 * cuts an island's circle, whose radius is size times moveMultiplier, it inserts a point on that
 * circle and moves to the next island. Each island therefore adds at most one point per pass.
 */
using UnityEngine;

using System.Collections.Generic;

using Smooth.Pools;

/// <summary>
/// Class to generate sea paths avoiding islands
/// </summary>
public static class SeaPaths
{
    public static void GeneratePath(IEnumerable<Island> islands, Island islandA, Vector2 pointA, Island islandB, Vector2 pointB, IList<Vector2> path, float moveMultiplier, int iterations)
    {
        // The path is appended to, not cleared, so any points already in it become part of the
        // walked route.
        path.Add(pointA);
        path.Add(pointB);

        // Pooled scratch list, released at the end.
        List<Vector2> collisionPoints = ListPool<Vector2>.Instance.Borrow();

        for (int k = 0; k < iterations; k++)
        {

            foreach (Island island in islands)
            {
                if(island == islandA || island == islandB)
                    continue;

                Vector2 islandCenter = island.transform.localPosition.ToFlatV2();
                float islandSize = island.size;

                int currentPoint = 0;
                for (int j = 1; j < path.Count; ++j)
                {
                    if(path.Count > 10000){
                        Debug.Log("Too long path");
                        break;
                    }
                    Vector2 currentPointCoord = path[currentPoint];
                    Vector2 nextPointCoord = path[j];

                    collisionPoints.Clear();
                    if (Collision.CircleLine(currentPointCoord, nextPointCoord, islandCenter, islandSize * moveMultiplier, collisionPoints))
                    {
                        Vector2 midPoint = Vector2.zero;
                        int count = 0;
                        foreach (Vector2 p in collisionPoints)
                        {
                            midPoint += p;
                            count++;
                        }

                        // The midpoint of the intersections is pushed out to the circle. With
                        // center (0,0), radius 3, and a segment along y=1 from x=-5 to 5, the
                        // midpoint is (0,1) and the new point is (0,3).
                        midPoint /= count;

                        Vector2 collisionDir = (midPoint - islandCenter).normalized;

                        Vector2 newPoint = collisionDir * islandSize * moveMultiplier;

                        path.Insert(j, islandCenter + newPoint);

                        break;

                    }   
                    currentPoint++;
                }
            }
        }

        ListPool<Vector2>.Instance.Release(collisionPoints);
    }
}
