/*
 * Fills the assigned TooltipGraphic with this text while the pointer is over this object, placed
 * at the mouse or at this object's position. Exit or disabling clears it, and setting text while
 * showing redraws it at once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Tooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public enum PositionRef {
        Mouse,
        Center
    }

    public TooltipGraphic tooltip;
    public PositionRef positionRef;
    [Tooltip("The text without refreshing a tooltip that is showing.")]
    public string _text;

    public bool showing { get; private set; }

    public string text {
        get { return _text; }
        set {
            _text = value;
            if (showing) { Show(); }
        }
    }

    public void OnPointerEnter(PointerEventData ped) {
        showing = true;
        Show();
    }

    public void OnPointerExit(PointerEventData ped) {
        Hide();
    }

    private void OnDisable() {
        Hide();
    }

    private void Show() {
        if (tooltip == null) { return; }
        if (string.IsNullOrEmpty(_text)) {
            tooltip.ClearTooltip();
            return;
        }
        Vector3 position = positionRef == PositionRef.Center ? transform.position : Input.mousePosition;
        tooltip.ShowTooltip(_text, position);
    }

    private void Hide() {
        // Clears only if this tooltip was showing, so exiting or disabling one tooltip leaves
        // alone a graphic that another filled.
        if (showing && tooltip != null) { tooltip.ClearTooltip(); }
        showing = false;
    }
}
