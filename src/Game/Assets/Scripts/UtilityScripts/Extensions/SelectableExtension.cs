/*
 * Sets a Selectable's interactable flag only when it differs. When enabling, it also turns the
 * GameObject off and on again.
 */
using UnityEngine.UI;

public static class SelectableExtension {

    public static void SetInteractable(this Selectable source, bool condition) {

        if(source.interactable != condition) {

            source.interactable = condition;

            // Force refreshing the UI element
            if(condition) {

                source.gameObject.SetActive(false);
                source.gameObject.SetActive(true);
            }
        }
    }
}
