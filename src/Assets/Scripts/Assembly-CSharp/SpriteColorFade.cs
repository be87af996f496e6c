/*
 * Tints the attached SpriteRenderer from ValueFade's 0–1 value, blending color a at 0 toward color
 * b at 1 with Color.Lerp.
 */
using UnityEngine;

[AddComponentMenu("Fader/Sprite Color")]
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteColorFade : ValueFade
{	
	public Color a = new Color(1, 1, 1, 0);
	public Color b = Color.white;
	[Range(0,1)]
	public float fade = 0;
	
	private SpriteRenderer spriteRenderer;
	
	protected override void Init()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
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
		// SetValue may arrive before Init has run, so the renderer is looked up here if it is
		// still unset.
		if (spriteRenderer == null)
			spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.color = Color.Lerp(a,b,fade);
	}
}
