/*
 * Shows progress as a sprite only, and both Set overloads ignore the progress value passed in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressDisplayIcon : MonoBehaviour, IProgressDisplay {
	[SerializeField]
	Image	image;

	public ProgressDisplayIcon () {
	}

	public void Set(float f, Sprite sprite, string p_tooltipKey = "") {
		if(null == image)
			return;
		image.sprite = sprite;

		LocalizedTooltip l_tooltip = GetComponent<LocalizedTooltip>();
		if(l_tooltip)
		{
			// Null and empty keys both reach SetKey as string.Empty.
			l_tooltip.SetKey(string.IsNullOrEmpty(p_tooltipKey) ? string.Empty : p_tooltipKey);
		}
	}
	
	public void Set(float f)
	{}
	public void StopReset ()	{}
}
