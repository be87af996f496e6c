/*
 * Base for tile-editing brushes. Each frame it reads size changes from T and G, lets the subclass
 * read its own input through Refresh, then raycasts the mouse onto an island. It rebuilds tiles in
 * the chosen shape around the hovered tile and calls Apply while the middle button is held. OnGUI
 * draws a bottom-right panel that starts with the subclass's GUIUpdate lines, followed by
 * hovered-tile details.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class TesterBase : MonoBehaviour
{

    [SerializeField]
    private Shape shape;

    [SerializeField]
    private LayerMask layerMask;

    [SerializeField]
    private int size;

    private Tile tile;

    private List<Tile> tiles = new List<Tile>();

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.T))
        {
            size++;
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            size--;
        }

        // Runs every frame before picking, so subclasses can read keys even when the mouse hits
        // nothing.
        Refresh();

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
        {
            transform.position = hit.point + Vector3.up * 0.5f;
            Island isle = hit.transform.GetComponentInParent<Island>();
            tile = isle.GetTile(hit.transform.GetSiblingIndex(), hit.triangleIndex);
            tiles.Clear();

            switch (shape)
            {
            case Shape.Neighbors:
                tiles.Add(tile);
                // The hovered tile goes in first; GetNeighbors receives size but never more than
                // 5.
                IslandGetters.GetNeighbors(isle, tiles, tile.x, tile.y, Mathf.Min(size, 5));
                break;
            case Shape.CloseNeighbors:
                tiles.Add(tile);
                IslandGetters.GetCloseNeighbors(isle, tiles, tile.x, tile.y);
                break;
            case Shape.FilledCircle:
                IslandGetters.GetFilledCircle(isle, tiles, tile.x, tile.y, size);
                break;
            case Shape.Circle:
                IslandGetters.GetCircle(isle, tiles, tile.x, tile.y, size);
                break;
            case Shape.Donut:
                IslandGetters.GetDonut(isle, tiles, tile.x, tile.y, 5, size);
                break;
            case Shape.FilledRectangle:
                // Minus binds tighter than &, so x is (tile.x - size) with the low bit cleared.
                // For example, tile.x 8 and size 3 give x 4, y tile.y - 1, width 6 and height 3.
                IslandGetters.GetFilledRectangle(isle, tiles, tile.x - size & ~1, tile.y - size / 2, size * 2 & ~1, size);
                break;
            }
            
            // GetMouseButton is true on every frame the button is down, so Apply repeats while
            // dragging.
            if (tiles.Count > 0 && Input.GetMouseButton(2))
            {
                Apply(isle, tile, tiles);
            }
        }
    }

    /// <summary>
    /// Receives the island, the hovered tile and the shaped list; it is called only when that list
    /// is non-empty.
    /// </summary>
    protected abstract void Apply(Island island, Tile tile, List<Tile> tiles);

    protected virtual void Refresh() { }

    protected virtual void GUIUpdate(Tile tile, List<Tile> tiles) { }

    private void OnGUI()
    {
        // Box of 200 by 360 pixels kept 10 pixels from the bottom-right corner of the screen.
        GUILayout.BeginArea(new Rect(Screen.width - 200 - 10, Screen.height - 360 - 10, 200, 360), GUI.skin.box);

        GUIUpdate(tile, tiles);

        if (tile != null)
        {
            GUILayout.Label(string.Format("X: {0} Y: {1} Count: {2} Isle index: {3}", tile.x, tile.y, tiles.Count, tile.isleIndex));
            GUILayout.Label(string.Format("Type: {0}", tile.type));
            GUILayout.Label(string.Format("Flags: {0}", tile.flags));
            GUILayout.Label(string.Format("Height: {0} ({1:F2})", tile.height, tile.point.y));
            GUILayout.Label(string.Format("Energy: {0:F1} / {1:F1}", tile.Energy, tile.EnergyCap));
            GUILayout.Label(string.Format("Distance from water: {0}", tile.DistanceFromWater));
            GUILayout.Label(string.Format("Distance from Area Center: {0}", tile.distanceFromAreaCenter));
        }
        GUILayout.EndArea();
    }

    private enum Shape
    {
        Neighbors,
        CloseNeighbors,
        FilledCircle,
        Circle,
        Donut,
        FilledRectangle
    }
}
