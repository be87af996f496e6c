using UnityEngine;
using UnityEngine.EventSystems;

public class CmdButtonDrag : MonoBehaviour, IDragHandler, IEndDragHandler {
    [HideInInspector]
    public bool hasOnDropRun;

    private void Awake() {
        //The dragged word must not hide the slot under the pointer from the drop
        CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null) { canvasGroup = gameObject.AddComponent<CanvasGroup>(); }
        canvasGroup.blocksRaycasts = false;
    }

    public void OnDrag(PointerEventData ped) {
        transform.position = ped.position;
    }

    /// <summary>
    /// A drop target is expected to set hasOnDropRun before drag end; otherwise the dragged copy is
    /// destroyed here.
    /// </summary>
    public void OnEndDrag(PointerEventData ped) {
        if (!hasOnDropRun) { Destroy(gameObject); }
    }
}
