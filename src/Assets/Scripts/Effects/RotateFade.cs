/*
 * Rotates the transform between Euler angles a (fade 0) and b (fade 1) by lerping cached
 * quaternions. OnTrigger alternates direction through toggle, which Init seeds from the current
 * fade and each fade start flips.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Fader/Rotate")]
public class RotateFade : ValueFade
{
	public Vector3 a;
	public Vector3 b;

	[RangeAttribute(0, 1)]
	public float fade;

	private Quaternion aq;
	private Quaternion bq;
	private bool toggle;

	protected override void Init()
	{
		UpdateQuaternions();
		// With fade 1, toggle starts true, so the first OnTrigger call chooses StartFadeOut.
		toggle = fade > 0.5f;
	}

	protected override float GetValue()
	{
		return (fade);
	}

	protected override void SetValue(float value)
	{
		fade = value;
		UpdateRotation();
	}

	protected override void OnBeginFade(float goal)
	{
		toggle = !toggle;
	}

	private void UpdateQuaternions()
	{
		// The angles are converted only from Init, so changing a or b later does not change the
		// rotation.
		aq = Quaternion.Euler(a);
		bq = Quaternion.Euler(b);
	}

	private void UpdateRotation()
	{
		transform.rotation = Quaternion.Lerp(aq, bq, fade);
	}

	private void OnTrigger()
	{
		if (toggle)
			StartFadeOut();
		else
			StartFadeIn();
	}
}
