using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A need meter: the red fill shows how much is needed, the white line how much is had (both 0..1).
/// </summary>
public class NeedBar : MonoBehaviour {
   public Image redMeter;
   public RectTransform whiteLine;

   public void SetRedMeter(float value) {
      redMeter.fillAmount = Mathf.Clamp01(value);
   }

   public void SetWhiteLine(float value) {
      float x = Mathf.Clamp01(value);
      whiteLine.anchorMin = new Vector2(x, whiteLine.anchorMin.y);
      whiteLine.anchorMax = new Vector2(x, whiteLine.anchorMax.y);
   }
}
