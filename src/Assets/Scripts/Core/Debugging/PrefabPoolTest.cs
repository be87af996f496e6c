/*
 * Draws Borrow and Release buttons that take objects from the attached PrefabPool and return them
 * last-in first-out; Release does nothing when none are held.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PrefabPool))]
public class PrefabPoolTest : MonoBehaviour {
  PrefabPool pool;
  Stack<GameObject> borrowed = new Stack<GameObject>();

  private void Awake() {
    pool = GetComponent<PrefabPool>();
  }

  private void OnGUI() {
    if (GUILayout.Button("Borrow")) {
      borrowed.Push(pool.Borrow());
    }
    if (GUILayout.Button("Release")) {
      if (borrowed.Count > 0) {
        pool.Release(borrowed.Pop());
      }
    }
  }
}
