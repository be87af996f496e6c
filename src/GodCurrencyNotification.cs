/*
 * Shows a timed on-screen message through one static instance and, for calls that ask for repeat
 * checking, also spawns a floating popup at the mouse once the same source has notified twice.
 * Notify is the static entry point: it replaces the text and restarts the display timer, and
 * Update hides the panel when that timer expires. Repeat tracking lives in static fields, so every
 * instance shares it and it keeps its state after the instance is destroyed. Update clears the
 * tracked source once its cooldown has elapsed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GodCurrencyNotification : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; while it is null, Notify only logs a warning.
	/// </summary>
	private static GodCurrencyNotification instance = null;
	
	[SerializeField] private CanvasGroupController canvasGroupControl;
	[SerializeField] private Text text;
	
	[SerializeField] private float displayTime = 2f;
	[SerializeField] private float fadeInTime = 0.5f;
	[SerializeField] private float fadeOutTime = 0.5f;
	bool displaying = false;
	Timer displayTimer = new Timer();
	
	[Header("Mouse Notification")]
	[SerializeField] private float repeatCooldown = 20f;
	[SerializeField] private RectTransform popupParent;
	[SerializeField] private GodCurrencyNotificationPopup mouseNotifyPrefab;
	[SerializeField] private Vector2 mouseOffset;
	/// <summary>
	/// Zero means no source is tracked, and RepeatCooldown runs its timer only while this is
	/// non-zero.
	/// </summary>
	private static Int32 lastSourceObjectHash = 0;
	private const Int32 repeatsUntilPopup = 2;
	private static Int32 repeatCount = 0;
	private static Single currentRepeatCooldown = 0f;
	
    void Awake()
	{
		instance = this;	
	}
	
	void OnDestroy()
	{
		instance = null;
	}
	
	void Update()
	{
		// displaying update
		if (displaying)
		{
			if (displayTimer.AddTime(Time.unscaledDeltaTime))
			{
				displaying = false;
				canvasGroupControl.Hide(fadeOutTime);
			}
		}
		
		// repeat cooldown update
		RepeatCooldown();
	}
	
	/// <summary>
	/// Counts unscaled time from the first call of the tracked source, and repeat calls from that
	/// source do not restart it. After repeatCooldown seconds (20 by default) the source is
	/// forgotten, so its next call starts the count over.
	/// </summary>
	void RepeatCooldown()
	{
		if (lastSourceObjectHash != 0)
		{
			currentRepeatCooldown += Time.unscaledDeltaTime;
			if (currentRepeatCooldown > repeatCooldown)
			{
				lastSourceObjectHash = 0;
			}
		}
	}
	
	void NotifyPrivate(String text)
	{
		// text update
		displaying = true;
		// Each call restarts the full displayTime, so back-to-back notifications keep the panel up
		// with the newest text, and an already shown panel is not faded in again.
		displayTimer.Reset();
		displayTimer.delay = displayTime;
		if (!canvasGroupControl.IsShown)
		{
			canvasGroupControl.Show(fadeInTime);
		}
		
		this.text.text = text;
	}
	
	public static void Notify(String text, Boolean checkRepeat = false, Int32 sourceObjectHash = 0)
	{
		if (instance)
		{
			instance.NotifyPrivate(text);
			
			if (checkRepeat)
			{
				if (sourceObjectHash != lastSourceObjectHash)
				{
					lastSourceObjectHash = sourceObjectHash;
					repeatCount = 0;
					currentRepeatCooldown = 0f;
				}
				// The count is capped at repeatsUntilPopup (2). From source H, the first call sets
				// the count to 1 with no popup, the second sets it to 2 and spawns one, and every
				// later call within the cooldown stays at 2 and spawns another.
				if (repeatCount < repeatsUntilPopup)
					repeatCount++;
				
				if (repeatCount >= repeatsUntilPopup)
				{
					GodCurrencyNotificationPopup notifyPopup = PrefabHelper.Spawn<GodCurrencyNotificationPopup>(instance.mouseNotifyPrefab.gameObject, instance.popupParent);
					notifyPopup.transform.localScale = Vector3.one;
					notifyPopup.transform.position = Input.mousePosition + new Vector3(instance.mouseOffset.x, instance.mouseOffset.y);
					notifyPopup.SetText(text);
				}
			}
		}
		else
		{
			Debug.LogWarning("Cannot use god currency notification, static instance not set.");
		}
	}
}
