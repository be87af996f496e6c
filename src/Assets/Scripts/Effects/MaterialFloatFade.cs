/*
 * Fades one float property of a material, falling back to the Renderer's material when none is
 * assigned. Init caches the property ID and the starting value, and OnDisable writes that starting
 * value back.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Fader/Material Float")]
public class MaterialFloatFade : ValueFade
{
	[Tooltip("Will use material on renderer if empty")]
	public Material material;
	public string property;
	private int propertyID;
	private float startValue;

	private void Awake()
	{
		if (material == null) {
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null)
				material = renderer.material;
		}
	}

	private void OnDisable()
	{
		SetValue(startValue);
	}

	protected override void Init()
	{
		propertyID = Shader.PropertyToID(property);
		// Must follow the ID lookup, because GetValue reads through propertyID.
		startValue = GetValue();
	}

	protected override float GetValue()
	{
		return material.GetFloat(propertyID);

	}

	protected override void SetValue(float value)
	{
        material.SetFloat(propertyID, value);
    }
}
