using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the screen to black over a canvas group covering it, then calls back (usually to switch scene).
/// </summary>
public class ScreenFade : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public float fadeTime = 1.0f;

	public void StartFadeOut(Action onFaded)
	{
		StopAllCoroutines();
		StartCoroutine(FadeOut(onFaded));
	}

	private IEnumerator FadeOut(Action onFaded)
	{
		canvasGroup.gameObject.SetActive(true);
		canvasGroup.blocksRaycasts = true;

		var from = canvasGroup.alpha;
		for (var time = 0f; time < fadeTime; time += Time.unscaledDeltaTime)
		{
			canvasGroup.alpha = Mathf.Lerp(from, 1f, time / fadeTime);
			yield return null;
		}
		canvasGroup.alpha = 1f;

		if (onFaded != null)
			onFaded();
	}
}
