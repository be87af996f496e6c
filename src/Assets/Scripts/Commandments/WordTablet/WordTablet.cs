/*
 * Publishes whether the tablet is shown, through a static property and a tutorial flag.
 */
using UnityEngine;

public class WordTablet : MonoBehaviour {
  public static bool IsOpen { get; private set; }

  private void OnEnable() {
    IsOpen = true;
    TutorialFlags.Set(TutorialFlags.Flag.WordTabletOpen);
  }

  private void OnDisable() {
    IsOpen = false;
    TutorialFlags.Clear(TutorialFlags.Flag.WordTabletOpen);
  }
}
