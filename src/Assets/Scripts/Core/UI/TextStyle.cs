/*
 * Keeps a UI Text upper-cased when allCaps is set, re-applying the style whenever something else
 * writes a new value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[DisallowMultipleComponent]
public class TextStyle : MonoBehaviour {
  [SerializeField]
  bool allCaps = false;
  Text text;
  string originalValue;
  string appliedValue;

  void Awake() {
    text = GetComponent<Text>();
  }

  void Start() {
    originalValue = text.text;
    ApplyStyle();
  }

  void LateUpdate() {
    // Compares with appliedValue, so this component's own write doesn't retrigger, while any
    // outside change becomes the new original.
    if (text.text != appliedValue) {
      originalValue = text.text;
      ApplyStyle();
    }
  }

  void ApplyStyle() {
    appliedValue = originalValue;
    if (allCaps) {
      appliedValue = appliedValue.ToUpper();
    }
    text.text = appliedValue;
  }
}
