/*
 * Links a Canvas's scale factor to its RectTransform's local scale, so one UI scale value can
 * resize every CanvasScale. Start caches the components and current scale, then applies
 * Options.UIScale. UpdateScaleToAll pushes a value to every instance through a static cache, which
 * any destroyed instance clears.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class CanvasScale : MonoBehaviour
{
	enum ScalingDirection
	{
		Negative = -1,
		Positive  = 1
	}


	private Canvas canvas;
	private RectTransform rectTransform;
	private Vector3 scaleVector;
	private float scaleFactor;

	[Tooltip("Which direction the canvas should scale in")]
	[SerializeField]
	private ScalingDirection scalingDirection = ScalingDirection.Positive;

	private static CanvasScale[] cachedCanvasScalers;


	private void Start()
	{
		canvas = GetComponent<Canvas>();
		rectTransform = GetComponent<RectTransform>();
		scaleVector = rectTransform.localScale;
		scaleFactor = scaleVector.x;
		UpdateScale(Options.UIScale);
	}

	public void UpdateScale(float scaleValue)
	{
		// The change from the canvas's current factor, signed by direction, is added to the
		// running scale; e.g. factor 1, scale 1, Negative, value 1.5 gives offset -0.5 and local
		// scale 0.5.
		float oldOffset = (scaleValue - canvas.scaleFactor) * (int) scalingDirection;
		canvas.scaleFactor = scaleValue;
		scaleFactor += oldOffset;

		scaleVector.Set(scaleFactor, scaleFactor, scaleFactor);
		rectTransform.localScale = scaleVector;
	}

	void OnDestroy()
	{
		cachedCanvasScalers = null;
	}

	public static void UpdateScaleToAll(float scaleValue)
	{
		// The cache fills on first use and refills after any OnDestroy empties it, so new
		// instances join on the next call.
		if(cachedCanvasScalers == null || cachedCanvasScalers.Length == 0)
		{
			cachedCanvasScalers = GameObject.FindObjectsOfType<CanvasScale>();
		}

		for(int i = 0; i < cachedCanvasScalers.Length; i++)
		{
			cachedCanvasScalers[i].UpdateScale(scaleValue);
		}
	}

	public void UpdateScaleToAllWrapper(float scaleValue)
	{
		UpdateScaleToAll(scaleValue);
	}
}
