/*
 * Graphic that renders no geometry yet still answers raycasts while active, unless the nearest
 * CanvasGroup is non-interactable or does not block raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvisibleGraphic : Graphic
{
    /// <summary>
    /// Only the nearest CanvasGroup found by GetComponentInParent is checked, and the screen point
    /// is not examined here.
    /// </summary>
    public override bool Raycast(Vector2 sp, Camera eventCamera)
    {
        CanvasGroup cg = GetComponentInParent<CanvasGroup>();
        if (cg != null)
        {
            if (!cg.interactable || !cg.blocksRaycasts)
            {
                return false;
            }
        }
		
		return gameObject.activeInHierarchy;
    }
	
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
	
    /// <summary>
    /// Dirty notifications are ignored, so no rebuild is queued for this graphic.
    /// </summary>
    public override void SetMaterialDirty() { return; }
    public override void SetVerticesDirty() { return; }
}
