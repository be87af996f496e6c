/*
 * Samples a RandomBias.Int every frame and shows a tally of how often each value from min to max
 * came up, with pause and speed controls.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomBiasTest : MonoBehaviour {
  [SerializeField]
  RandomBias.Int testInt;
  List<int> testResult;
  bool running = true;
  Vector2 scroll;
  int runsPerUpdate = 1;

  private void Start() {
    // One counter per value, min and max included; a result num is counted at num - min, so min 2
    // and max 5 give four slots and a 3 lands in slot 1.
    testResult = new List<int>(testInt.max - testInt.min + 1);
    for (int i = 0; i < testResult.Capacity; i++) {
      testResult.Add(0);
    }
  }

  private void Update() {
    if (running) {
      for (int i = 0; i < runsPerUpdate; i++) {
        var num = testInt.GetRandomValue();
        testResult[num - testInt.min]++;
      }
    }
  }

  private void OnGUI() {
    // The toggle shows "Pause" pressed while not running, so the value is inverted on the way in
    // and out.
    running = !GUILayout.Toggle(!running, "Pause", GUI.skin.button);
    GUILayout.Label(string.Format("Speed: {0}", runsPerUpdate));
    // Runs per frame come from a 0 to 100 slider; 0 stops sampling without pausing.
    runsPerUpdate = Mathf.RoundToInt(GUILayout.HorizontalSlider(runsPerUpdate, 0, 100));

    GUILayout.Label("Result");
    int sum = 0;
    foreach (var i in testResult) {
      sum += i;
    }
    GUILayout.Label(string.Format("Total: {0}", sum));

    int c = 0;
    scroll = GUILayout.BeginScrollView(scroll, GUILayout.Width(200));
    foreach (var i in testResult) {
      // Share in per mille; e.g. 25 hits out of 200 shows 125‰.
      GUILayout.Label(string.Format("{0}: {1:F0}‰ ({2})", testInt.min + c++, (float)i / sum * 1000, i));
    }
    GUILayout.EndScrollView();
  }
}
