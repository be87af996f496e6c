/*
 * Moves one float, read and written through the subclass's GetValue and SetValue, toward max or
 * min at speed units per second, using scaled or unscaled time. Start runs Init, clamps the value
 * into min..max, then may schedule a fade after onStartDelay. Starting a fade stops any running
 * one, so only one fade runs at a time.
 */
using System;
using UnityEngine;
using System.Collections;

public abstract class ValueFade : MonoBehaviour
{
	public float speed;
	public bool ignoreTimeScale;
	
	[Range(0,1)]
	public float min;
	[Range(0,1)]
	public float max = 1;
	
	Coroutine fadeRoutine;

	public StartAction onStart;
	public float onStartDelay;
	
	float value
	{
		get
		{
			return GetValue();
		}
		set
		{
			SetValue(value);
		}
	}
	
	void OnValidate()
	{
		speed = Mathf.Max(0, speed);
		onStartDelay = Mathf.Max(0, onStartDelay);
	}
	
	void Start()
	{
		Init ();
		
		value = Mathf.Clamp(value, min, max);
		
		switch(onStart)
		{
		case StartAction.FadeIn:
			Invoke("StartFadeIn", onStartDelay);
			break;
		case StartAction.FadeOut:
			Invoke("StartFadeOut", onStartDelay);
			break;
		}
	}

	void OnDestroy()
	{
		Cleanup();
	}
	
	public void SnapFadeIn()
	{
		OnBeginFade(max);
		value = max;
		OnEndFade(max);
	}
	
	public void SnapFadeOut()
	{
		OnBeginFade(min);
		value = min;
		OnEndFade(min);
	}
	
	public void StartFadeIn()
	{
		StartFadeIn(null);
	}
	
	public void StartFadeIn(System.Action onDone)
	{
		StartFade(max, onDone);
	}

	public void StartFadeOut()
	{	
		StartFadeOut(null);
	}
	
	public void StartFadeOut(System.Action onDone)
	{
		StartFade(min, onDone);
	}
	
	/// <summary>
	/// A stopped fade never reaches OnEndFade or its onDone callback.
	/// </summary>
	void StartFade(float goal, System.Action onDone)
	{
		if (fadeRoutine != null)
		{
			StopCoroutine(fadeRoutine);
		}
		
		fadeRoutine = StartCoroutine(Fade(goal, onDone));
	}

	IEnumerator Fade(float goal, System.Action onDone)
	{
		OnBeginFade(goal);
		// The first step waits one frame after OnBeginFade.
		yield return null;
		
		while(!Mathf.Approximately(value, goal))
		{
			// With speed 2 and a delta of 0.1, each frame moves 0.2, so going from 0 to 1 takes
			// five frames.
			value = Mathf.MoveTowards(value, goal, (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime ) * speed);
			yield return null;
		}
		value = goal;
		OnEndFade(goal);
		// This is cleared before onDone runs, so a callback that starts a new fade does not stop
		// itself.
		fadeRoutine = null;

		if (onDone != null)
			{onDone();}
	}
	
	protected virtual void Init(){}
	protected virtual void Cleanup(){}
	protected virtual void OnBeginFade(float goal){}
	protected virtual void OnEndFade(float goal){}
	protected abstract float GetValue();
	protected abstract void SetValue(float value);

	public enum StartAction
	{
		Nothing,
		FadeIn,
		FadeOut,
	}
}
