using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The icon, colour and tooltip of each need, and the small need icons built from them.
/// </summary>
[CreateAssetMenu(fileName = "NeedUIData", menuName = "UI/Need UI Data")]
public class NeedUIData : ScriptableObject {
   [Serializable]
   public class NeedUI {
      public Need need;
      public Sprite sprite;
      public Color color = Color.white;
   }

   public NeedUI[] needs;
   public string tooltipKeyPrefix = "POPUP_CITYNEEDS_TEXT_";

   /// <summary>
   /// Spawns the prefab (an Image with a LocalizedTooltip) under parent, showing the given need.
   /// </summary>
   public GameObject CreateNeedUI(GameObject prefab, Transform parent, Need need) {
      GameObject needUI = Instantiate(prefab, parent, false);
      NeedUI data = Array.Find(needs, n => n.need == need);

      Image image = needUI.GetComponent<Image>();
      image.sprite = data.sprite;
      image.color = data.color;
      needUI.GetComponent<LocalizedTooltip>().SetKey(tooltipKeyPrefix + need.ToString().ToUpper());
      return needUI;
   }
}
