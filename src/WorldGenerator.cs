/*
 * Places the starting islands: three points forming an equilateral triangle centred on the origin
 * are each jittered, the whole set is turned by one random angle about the up axis, and the first
 * islandCount of them are spawned from the prefab under parent, with the first marked inhabited.
 */
using System;
using UnityEngine;

public class WorldGenerator : MonoBehaviour
{
    [Tooltip("Uses self if None")]
    [SerializeField]
    private Transform parent;

    [SerializeField]
    private GameObject islandPrefab;
    
    void Awake()
    {
        if (!parent)
        {
            parent = transform;
        }
    }

    public void Generate(System.Collections.Generic.List<Island> islands)
    {
        var spacing = Values.island.islandSpacing;
        // For example, spacing min 10 and max 30 give range 10, jitter limit 5 and a side of 20
        // between the unjittered points.
        var range = (spacing.max - spacing.min) / 2f;
        var radius = range / 2f;

        var distace = spacing.max - range;
        
        var dir1 = new Vector2(0, Mathf.Sqrt(3) / 3 * distace);
        var dir2 = new Vector2(-distace / 2, -(Mathf.Sqrt(3) / 6) * distace);
        var dir3 = new Vector2(distace / 2, -(Mathf.Sqrt(3) / 6) * distace);

        var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up);

        var p1 = rotation * RandomPointInCircle(dir1, radius).ToFlatV3();
        var p2 = rotation * RandomPointInCircle(dir2, radius).ToFlatV3();
        var p3 = rotation * RandomPointInCircle(dir3, radius).ToFlatV3();

        
        
        var islandCount = Values.island.islandCount;
        
        if (islandCount > 0)
        {
            var island = CreateIsland(p1);
            island.isInhabited = true;
            islands.Add(island);
        }
        
        if (islandCount > 1)
        {
            islands.Add(CreateIsland(p2));
        }

        if (islandCount > 2)
        {
            islands.Add(CreateIsland(p3));
        }

        if (islandCount > 3)
        {
            Debug.LogError("Island count above 3 is not supported");
        }
    }

    /// <summary>
    /// Offsets each axis independently by up to r, so results fill a square of half-width r around
    /// p.
    /// </summary>
    private static Vector2 RandomPointInCircle(Vector2 p, float r)
    {
        var x = UnityEngine.Random.Range(-r, r);
        var y = UnityEngine.Random.Range(-r, r);
        return p + new Vector2(x, y);
    }

    public Island CreateIsland(Vector3 position)
    {
        var instance = PrefabHelper.Spawn<Island>(islandPrefab, position, Quaternion.identity, parent);

        return instance;
    }
}
