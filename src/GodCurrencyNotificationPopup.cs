/*
 * Short-lived floating message that fades in on Start and drifts by floatSpeed units per unscaled
 * second. It starts fading out after displayTime and destroys its own GameObject once the canvas
 * group controller reports it neither shown nor mid-fade. GodCurrencyNotification spawns it and
 * sets its text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GodCurrencyNotificationPopup : MonoBehaviour
{
	[SerializeField] private CanvasGroupController canvasGroupControl;
	[SerializeField] private Text text;

	[SerializeField] private float displayTime = 2f;
	[SerializeField] private float fadeInTime = 0.5f;
	[SerializeField] private float fadeOutTime = 0.5f;
	
	[SerializeField] private Vector3 floatSpeed = new Vector3(0f, 1f);
	
	Boolean displaying = false;
	Timer displayTimer = new Timer();
	
	void Start()
	{
		// text update
		displaying = true;
		displayTimer.Reset();
		displayTimer.delay = displayTime;
		canvasGroupControl.Show(fadeInTime);
	}
	
	void Update()
	{
		// displaying update
		transform.localPosition += floatSpeed * Time.unscaledDeltaTime;
		if (displaying)
		{
			if (displayTimer.AddTime(Time.unscaledDeltaTime))
			{
				displaying = false;
				canvasGroupControl.Hide(fadeOutTime);
			}
		}
		
		// fadeInOut update
		if (!canvasGroupControl.IsShown && !canvasGroupControl.IsFadeActive)
		{
			Destroy(gameObject);
		}
	}

	public void SetText(String text)
	{
		this.text.text = text;
	}
}
