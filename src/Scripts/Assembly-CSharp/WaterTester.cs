/*
 * Water brush on the shared tester panel; its label reads Remove water while left Control is held
 * and Add water otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Testers/Water")]
public class WaterTester : TesterBase
{

    [SerializeField]
    private ExtendedMode extendedMode;

    private Timer timer = new Timer(0.2f);

    protected override void Apply(Island island, Tile tile, List<Tile> tiles)
    {
        if (timer.AddTime(Time.unscaledDeltaTime))
        {
        }
    }
    
    protected override void GUIUpdate(Tile tile, List<Tile> tiles)
    {
        GUILayout.Label("Mode: " + (Input.GetKey(KeyCode.LeftControl) ? "Remove water" : "Add water") + " (Ctrl)");
    }

    private enum ExtendedMode
    {
        Leave, Set, Unset
    }
}
