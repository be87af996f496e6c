/*
 * Helpers that start coroutines on a MonoBehaviour for paced list iteration through
 * ListExtension.IterateOverTime, a delayed callback, or a callback after another routine. Each
 * returns the Coroutine from StartCoroutine so callers can stop it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MonoBehaviourExtensions {

    public static Coroutine StartIterationCoroutine<T>(this MonoBehaviour monoBehaviour, List<T> list, 
        TimeSpan timeSpan, Action<T> action) {

        return monoBehaviour.StartCoroutine(list.IterateOverTime(timeSpan, action));
    }

    public static Coroutine StartIterationCoroutine<T>(this MonoBehaviour monoBehaviour, List<T> list,
        TimeSpan timeSpan, Func<TimeSpan, T, IEnumerator> action) {

            return monoBehaviour.StartCoroutine(list.IterateOverTime(monoBehaviour, timeSpan, action));
    }

	public static Coroutine DelayAction(this MonoBehaviour source, float seconds, Action action) {

		return source.StartCoroutine(DelayActionRoutine(seconds, action));
	}

	public static Coroutine StartCoroutine(this MonoBehaviour source, IEnumerator routine, Action onCompleted) {

		return source.StartCoroutine(OnCompletedRoutine(routine, onCompleted));
	}

	static IEnumerator DelayActionRoutine(float seconds, Action action) {

		// WaitForSeconds uses scaled time, so a lower Time.timeScale delays the action further.
		yield return new WaitForSeconds(seconds);

		action();
	}

	static IEnumerator OnCompletedRoutine(IEnumerator routine, Action onCompleted) {

		// Runs the routine as a nested coroutine; onCompleted fires only if it ends normally, not
		// if the host coroutine is stopped first.
		yield return routine;

		onCompleted();
	}
}
