/*
 * Brush that sets every tile in the shaped area to the type picked with keys 0 to 9 and marks each
 * tile dirty on the island.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("Testers/Type")]
public class TypeTester : TesterBase
{

    [SerializeField]
    private Tile.Type type;

    private Dictionary<int, Tile.Type> types;

    private void Awake()
    {
        // Key i maps to the i-th value in numeric order: 0 is None, 4 Farm, 7 Mountain (10) and 9
        // MountainEdge (12); Jungle (17) sits beyond key 9.
        Array values = Enum.GetValues(typeof(Tile.Type));
        int count = values.Length;
        types = new Dictionary<int, Tile.Type>(count);
        for (int i = 0; i < count; i++)
        {
            types.Add(i, (Tile.Type)values.GetValue(i));
        }
    }

    protected override void Refresh()
    {
        for (int i = 0; i < 10; i++)
        {
            Tile.Type type;
            if (Input.GetKeyDown(KeyCode.Alpha0 + i) && types.TryGetValue(i, out type))
            {
                this.type = type;
            }
        }
    }

    protected override void Apply(Island island, Tile tile, List<Tile> tiles)
    {
        foreach (var item in tiles)
        {
            item.SetType(type);
            island.SetDirty(item);
        }
    }

    protected override void GUIUpdate(Tile tile, List<Tile> tiles)
    {
        GUILayout.Label("Set type: " + type);
    }
}
