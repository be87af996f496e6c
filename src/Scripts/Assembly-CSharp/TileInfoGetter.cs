/*
 * Feeds terrain tooltips while the tooltip option is on. Each frame it finds the tile under the
 * mouse, then looks at that tile and its neighbors within size. It sets resourceString from the
 * first of them that has ore or a berry bush centred on it, or to empty if none does. When the
 * raycast misses the layer, tile is set to null.
 */
using System;
using Smooth.Pools;
using UnityEngine;

/// <summary>
/// For showing terrain infomation on tooltips
/// </summary>
public class TileInfoGetter : MonoBehaviour
{
    [SerializeField]
    private LayerMask layerMask;

    [SerializeField]
    private int size;

    [NonSerialized]
    public Tile tile;

    [NonSerialized]
    public string waterLevelString;

    [NonSerialized]
    public string vegetationLevelString;
    
    [NonSerialized]
    public string resourceString;

    private void Update()
    {
        // Returns before any work, so tile and resourceString keep their last values while
        // tooltips are off.
        if (!Options.TerrainTooltip)
        {
            return;
        }

        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
        {
            transform.position = hit.point + Vector3.up * 0.5f;
            Island isle = hit.transform.GetComponentInParent<Island>();
            tile = isle.GetTile(hit.transform.GetSiblingIndex(), hit.triangleIndex);

            // Pooled list, handed back at the end of this branch.
            var tiles = ListPool<Tile>.Instance.Borrow();

            tiles.Add(tile);

            IslandGetters.GetNeighbors(isle, tiles, tile.x, tile.y, size);
            
            bool foundResource = false;
            
            var berryBushes = Map.current.berryBushes;
            foreach (var t in tiles)
            {
                // For each tile, ore is checked before berries, and the first hit ends the scan.
                if (t.HasOre())
                {
                    resourceString = "Resource: " + t.hasOreType;
                    foundResource = true;
                    break;
                }

                if (berryBushes.Find(b => b.centerTile == t))
                {
                    resourceString = "Resource: " + "Berries";
                    foundResource = true;
                    break;
                }
            }

            if (!foundResource)
            {
                resourceString = string.Empty;
            }

            ListPool<Tile>.Instance.Release(tiles);
        }
        else
        {
            tile = null;
        }
    }
}
