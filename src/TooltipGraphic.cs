/*
 * A tooltip panel: showing writes the label, moves the panel to the position plus offset and
 * activates it; clearing empties the label and deactivates it. The first instance to wake becomes
 * the shared one, and every instance starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipGraphic : MonoBehaviour {

    private static TooltipGraphic instance;

    [SerializeField]
    protected Text label;
    [Tooltip("Offset from the position the tooltip is shown at.")]
    [SerializeField]
    private Vector2 offset;

    public static TooltipGraphic GetInstance() {
        return instance;
    }

    private void Awake() {
        if (instance == null) { instance = this; }
        ClearTooltip();
    }

    private void OnDestroy() {
        if (instance == this) { instance = null; }
    }

    public void ShowTooltip(string text, Vector3 position) {
        SetLabel(text);
        transform.position = position + (Vector3)offset;
        gameObject.SetActive(true);
    }

    public virtual void SetLabel(string text) {
        label.text = text;
    }

    public void ClearTooltip() {
        label.text = string.Empty;
        gameObject.SetActive(false);
    }
}
