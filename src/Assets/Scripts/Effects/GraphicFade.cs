/*
 * Blends a UI Graphic's color from a (transparent white by default) at fade 0 to b at fade 1;
 * SetValue stores the fade and recolors at once.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Fader/Graphic")]
[RequireComponent(typeof(Graphic))]
public class GraphicFade : ValueFade
{
	private Graphic graphic;

	[RangeAttribute(0, 1)]
	public float fade;

	public Color a = new Color(1, 1, 1, 0);
	public Color b = Color.white;

	protected override void Init()
	{
		graphic = GetComponent<Graphic>();
	}

	protected override float GetValue()
	{
		return fade;
	}

	protected override void SetValue(float value)
	{
		fade = value;
		UpdateColor();
	}

	private void UpdateColor()
	{
		// The Graphic is also fetched here in case SetValue runs before Init has assigned it.
		if (graphic == null)
			graphic = GetComponent<Graphic>();
		graphic.color = Color.Lerp(a, b, fade);
	}
}
