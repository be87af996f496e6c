/*
 * Draws tile lines by middle-clicking on the island. The first click only records a tile; every
 * later click adds the line from the previously clicked tile to the new one into tiles, and the
 * new tile becomes the next start. R empties the list and restarts the chain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("Testers/Line")]
public class LineTester : MonoBehaviour
{
    public Island island;
    public LayerMask layerMask;

    private Point clicked;
    private int clickedCount;

    private List<Tile> tiles = new List<Tile>();

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.R))
        {
            tiles.Clear();
            clickedCount = 0;
        }

        if (EventSystem.current.IsPointerOverGameObject())
            return;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
        {
            transform.position = hit.point + Vector3.up * 0.5f;
            if (Input.GetMouseButtonUp(2))
            {
                Tile tile = island.GetTile(hit.transform.GetSiblingIndex(), hit.triangleIndex);
                if (clickedCount > 0)
                {
                    IslandGetters.GetLine(island, tiles, clicked.x, clicked.y, tile.x, tile.y);
                }
                // Stored through Tile's implicit Point conversion, keeping only x and y.
                clicked = tile;
                clickedCount++;
            }
        }
    }
}
