/*
 * Does the same fade for a TextMesh: the stored 0–1 fade value blends color a toward color b and
 * is written to the mesh color on every SetValue.
 */
using UnityEngine;

[AddComponentMenu("Fader/Text Color")]
[RequireComponent(typeof(TextMesh))]
public class TextColorFade : ValueFade
{	
	public Color a;
	public Color b;
	[Range(0,1)]
	public float fade = 0;
	
	TextMesh textMesh;
	
	protected override void Init()
	{
		textMesh = GetComponent<TextMesh>();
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
		if (textMesh == null)
			textMesh = GetComponent<TextMesh>();
		textMesh.color = Color.Lerp(a,b,fade);
	}

}
