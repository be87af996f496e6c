using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the Back key (Escape), closes the open EscapeMenuItem that was opened last.
/// </summary>
public class EscapeMenuControls : MonoBehaviour {
   static readonly List<EscapeMenuItem> openItems = new List<EscapeMenuItem>();

   public static void SetItemState(EscapeMenuItem item, bool open) {
      openItems.Remove(item);
      if (open) {
         openItems.Add(item);
      }
   }

   private void Update() {
      if (openItems.Count > 0 && cInput.GetKeyDown(KeyAction.Back)) {
         EscapeMenuItem item = openItems[openItems.Count - 1];
         openItems.RemoveAt(openItems.Count - 1);
         item.onEscape.Invoke();
      }
   }
}
