/*
 * Lets an object be dragged to follow the mouse, exposes it through the static draggedObject
 * during the drag, and snaps it back to its start when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectDragger : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
  public static GameObject draggedObject;
  private Vector3 startPosition;

  public void OnBeginDrag(PointerEventData eventData) {
    startPosition = transform.position;
    draggedObject = gameObject;
  }

  public void OnDrag(PointerEventData eventData) {
    transform.position = Input.mousePosition;
  }

  public void OnEndDrag(PointerEventData eventData) {
    transform.position = startPosition;
    draggedObject = null;
  }
}
