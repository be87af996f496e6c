/*
 * Sets the linked MiniMapCamera's touchingMiniMap flag while the pointer is over this UI element
 * and clears it when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MiniMap : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public MiniMapCamera miniMapCamera;

	public void OnPointerEnter(PointerEventData eventData)
	{
		miniMapCamera.touchingMiniMap = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		miniMapCamera.touchingMiniMap = false;
	}
}
