/*
 * Animates a RectTransform's sizeDelta between its size at initialization and that size scaled per
 * axis by resizePercentage. Resize and RevertResize either snap at once when given zero time or
 * start a timed transition. Update advances that transition each frame, lerping between the two
 * sizes and snapping to the final one when fadeTimer.AddTime returns true. InitCheck initializes
 * lazily, so the public calls work even before Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class RectTransformResizer : MonoBehaviour
{
	[SerializeField]
	Vector2 resizePercentage = Vector2.one;

	public TimeType deltaTimeType = TimeType.Unscaled;
	public AnimationCurve changeCurve = Memory.New<AnimationCurve>();

	Vector2 standardSize, resizedSize;
	RectTransform rectTransform;
	bool initialized;
	bool resized = false;
	bool resizeActive = false;

	Timer fadeTimer = new Timer();
	
	TransitionState fadeState;
	enum TransitionState
	{
		Resize,
		Revert
	}

	public enum TimeType
	{
		Normal,
		Unscaled
	}

	void Awake()
	{
		InitCheck();
	}

	public void Init ()
	{
		rectTransform = GetComponent<RectTransform>();

		// standardSize is captured only once, so later outside changes to sizeDelta are not picked
		// up as the new base size.
		standardSize = rectTransform.sizeDelta;
		SetResizePercentage(resizePercentage);

		initialized = true;
	}

	void InitCheck()
	{
		if(!initialized)
			Init();
	}
	
	public void SetResizePercentage (Vector2 resizePercentage)
	{
		this.resizePercentage = resizePercentage;
		// Example: a standard size of 200x100 with percentage (1.5, 0.5) gives 300x50.
		resizedSize = new Vector2(standardSize.x * resizePercentage.x, standardSize.y * resizePercentage.y);
	}

	void Update ()
	{
		if(resizeActive)
		{
			float lerpPercentage = 0.0f;
			
			if(fadeState == TransitionState.Resize)
				lerpPercentage = Mathf.Clamp(fadeTimer.GetPercentDone(), 0f, 1f);
			else
				lerpPercentage = Mathf.Clamp(1f - fadeTimer.GetPercentDone(), 0f, 1f);
			
			rectTransform.sizeDelta = Vector2.Lerp(standardSize, resizedSize, lerpPercentage);
			
			if(fadeTimer.AddTime(GetAppropriateDeltaTime()))
			{
				resizeActive = false;
				rectTransform.sizeDelta = (fadeState == TransitionState.Resize) ? resizedSize : standardSize;
			}
		}
	}

	public void Resize(Vector2 resizePercentage, float fadeInTime = 0f)
	{
		SetResizePercentage(resizePercentage);
		Resize(fadeInTime);
	}
	
	public void Resize (float fadeInTime = 0f)
	{
		InitCheck();


		resized = true;
		
		// Exactly zero snaps at once and stops any running transition; any other value, negative
		// included, starts a timed one.
		if(fadeInTime == 0f)
		{
			resizeActive = false;
			rectTransform.sizeDelta = resizedSize;
			fadeState = TransitionState.Resize;
		}
		else
		{
			resizeActive = true;			
			fadeState = TransitionState.Resize;
			fadeTimer.delay = fadeInTime;
			fadeTimer.Reset();
		}
	}

	public void RevertResize(float p_fadeOutTime = 0f)
	{
		InitCheck();

		resized = false;			

		if(p_fadeOutTime == 0f)
		{
			resizeActive = false;
			rectTransform.sizeDelta = standardSize;
			fadeState = TransitionState.Revert;
		}
		else
		{
			resizeActive = true;
			fadeState = TransitionState.Revert;
			fadeTimer.delay = p_fadeOutTime;
			fadeTimer.Reset();
		}
	}

	float GetAppropriateDeltaTime()
	{
		return (deltaTimeType == TimeType.Normal) ? Time.deltaTime : Time.unscaledDeltaTime;
	}

	public bool IsResized
	{
		get{return resized;}
	}

	public bool IsTransitionActive
	{
		get {return resizeActive;}
	}
}
