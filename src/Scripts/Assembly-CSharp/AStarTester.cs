/*
 * Interactive path-finding probe. Each frame it follows the mouse over the island mesh and tracks
 * the hovered tile. On middle-click it stores that tile as the start or the goal, depending on the
 * mode chosen with the number keys. Space or the Paint path button runs island.FindPath between
 * the two stored tiles, times the call, and converts the returned points into tiles; R or Clear
 * path empties that tile list. OnGUI shows the mode, the endpoints, the last search time and
 * hovered-tile details, while gizmos mark the start in green and the goal in red.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("Testers/AStar")]
public class AStarTester : MonoBehaviour
{

    [SerializeField]
    private Island island;

    [SerializeField]
    private LayerMask layerMask;

    private List<Tile> tiles = new List<Tile>();

    private List<Point> points = new List<Point>();

    [SerializeField]
    private Mode mode;

    private int modeCount;

    private Tile start, goal;

    private Tile tile;

    private float lastTime;

    private void Awake()
    {
        // Capped at 9 because modes are picked with keys 1 through 9; with the two current modes
        // this gives 2, so key 1 selects Start and key 2 selects Goal.
        modeCount = Mathf.Min(9, Enum.GetNames(typeof(Mode)).Length);
    }

    private void Update()
    {
        for (int i = 0; i < modeCount; i++)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1 + i))
            {
                mode = (Mode)i;
            }
        }

        if (Input.GetKeyUp(KeyCode.Space))
        {
            PaintPath();
        }
        else if (Input.GetKeyUp(KeyCode.R))
        {
            ClearPath();
        }

        // Picking stops here while the pointer is over EventSystem UI, so the hovered tile keeps
        // its last value.
        if (EventSystem.current.IsPointerOverGameObject())
            return;

        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
        {
            transform.position = hit.point + Vector3.up * 0.5f;
            Island isle = hit.transform.GetComponentInParent<Island>();
            // The hit child's sibling index selects the island mesh and the triangle index selects
            // the face; together they identify the tile.
            tile = isle.GetTile(hit.transform.GetSiblingIndex(), hit.triangleIndex);

            if (Input.GetMouseButtonUp(2))
            {
                switch (mode)
                {
                case Mode.Start:
                    start = tile;
                    break;
                case Mode.Goal:
                    goal = tile;
                    break;
                }
            }
        }
    }

    private void PaintPath()
    {
        if (start != null && goal != null)
        {
            // This local shadows the field, so only FindPath's real-time duration ends up stored
            // for the GUI label.
            float lastTime = Time.realtimeSinceStartup;
            points.Clear();
            island.FindPath(start, goal, points, false);
            this.lastTime = Time.realtimeSinceStartup - lastTime;
            
            tiles.Clear();

            for (int i = 0, count = points.Count; i < count; i++)
                tiles.Add(island.GetTile(points[i]));
        }
    }

    private void ClearPath()
    {
        tiles.Clear();
    }

    private void OnGUI()
    {
        // Box of 200 by 275 pixels kept 10 pixels from the bottom-left corner of the screen.
        GUILayout.BeginArea(new Rect(10, Screen.height - 275 - 10, 200, 275), GUI.skin.box);

        GUILayout.Label(string.Format("Mode: {0}", mode));
        if (start != null)
            GUILayout.Label(string.Format("Start: {0},{1}", start.x, start.y));
        if (goal != null)
            GUILayout.Label(string.Format("Goal: {0},{1}", goal.x, goal.y));
        GUILayout.Label(string.Format("Last time: {0} s", lastTime));

        GUILayout.Space(10);
        
        if (tile != null)
        {
            GUILayout.Label("X: " + tile.x + " Y: " + tile.y);
            GUILayout.Label("Type: " + tile.type + (tile.IsCity() ? " (city)" : string.Empty));
            GUILayout.Label("Height: " + tile.height + " (" + tile.point.y + ")");
            GUILayout.Space(10);
        }
        
        if (GUILayout.Button("Paint path"))
            PaintPath();
        
        if (GUILayout.Button("Clear path"))
            ClearPath();

        GUILayout.EndArea();
    }

    private void OnDrawGizmos()
    {
        if (start != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(island.GetTile((Point)start).point, Vector3.one);
        }

        if (goal != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(island.GetTile((Point)goal).point, Vector3.one);
        }
    }

    private enum Mode
    {
        Start, 
        Goal
    }
}
