using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how far the loading of a game has come: the step and, within it, the sub step. Logs every step.
/// Hides itself when the loading is done.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	[SerializeField] private Image progressBar;
	[SerializeField] private Text progressText;
	[SerializeField] private Image subProgressBar;
	[SerializeField] private Text subProgressText;

	private static LoadingScreen instance;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public static void SetProgress(float progress, string text)
	{
		Debug.LogFormat("Loading ({0:P0}): {1}", progress, text);

		if (instance)
		{
			instance.gameObject.SetActive(progress < 1f);
			instance.progressBar.fillAmount = progress;
			instance.progressText.text = text;
			instance.subProgressBar.fillAmount = 0f;
			instance.subProgressText.text = string.Empty;
		}
	}

	public static void SetSubProgress(float progress, string text)
	{
		Debug.LogFormat("Loading ({0:P0}):   {1}", progress, text);

		if (instance)
		{
			instance.subProgressBar.fillAmount = progress;
			instance.subProgressText.text = text;
		}
	}
}
