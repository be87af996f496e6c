/*
 * Shows a word sprite with a "?" or "!" in a balloon above a follower, fading it in when it comes
 * into view and out after a display time. ShowWord only requests display; LateUpdate starts the
 * fade-in once the feedback layer reports the balloon visible. Update advances fades in unscaled
 * time and the display timer in game time. A finished fade-in sets a tutorial flag, and hiding
 * clears it. Init must be called first, since it caches the camera, timers and sorting setup.
 */
using UnityEngine;

public class WordBalloon : MonoBehaviour
{
	[Header("References")]
	[SerializeField]
	private CommandmentBalloon cmdBalloon;

	[SerializeField]
	private SpriteRenderer wordRenderer;

	[SerializeField]
	private TextMesh textMesh;

	[Header("Options")]
	[SerializeField]
	private FeedbackLayer feedbackLayer;

	[SerializeField]
	private Vector3 cmdBalloonOffset;

	[SerializeField]
	private System.Collections.Generic.List<SpriteRenderer> renderers = new System.Collections.Generic.List<SpriteRenderer>();

	[SerializeField]
	private float fadeDuration = 1f;

	[SerializeField]
	private float displayTime = 5f;

	private Camera camera;

	private Vector3 localpos;

	private Timer fadeTimer = default(Timer);

	private Timer displayTimer = default(Timer);

	private bool isHiding;

	private bool isShowing;

	private bool isShown;

	private bool shouldBeShown;

	private bool deactivateGoOnHide;

	private float fromAlpha;

	private float toAlpha;

	private MeshRenderer textMeshRenderer;

	private bool FadeIsActive => isHiding || isShowing;

	public void Init()
	{
		camera = Camera.main;
		base.gameObject.SetActive(value: false);
		localpos = base.transform.localPosition;
		fadeTimer.delay = fadeDuration;
		displayTimer.delay = displayTime;
		// The word renderer joins the list so alpha and sorting changes also reach it; the check
		// keeps it from being added twice.
		if (!renderers.Contains(wordRenderer))
		{
			renderers.Add(wordRenderer);
		}
		textMeshRenderer = textMesh.GetComponent<MeshRenderer>();
		textMeshRenderer.sortingLayerID = wordRenderer.sortingLayerID;
		textMeshRenderer.sortingLayerName = wordRenderer.sortingLayerName;
		SetAlpha(0f);
	}

	public void ShowWord(Word word, bool complete = false)
	{
		base.gameObject.SetActive(value: true);
		wordRenderer.sprite = CommandmentManager.instance.GetWordSprite(word);
		shouldBeShown = true;
		deactivateGoOnHide = false;
		// Clearing deactivateGoOnHide means a hide after the display time fades the balloon out
		// but leaves the object active.
		textMesh.text = ((!complete) ? "?" : "!");
	}

	private void Show()
	{
		isShown = true;
		isShowing = true;
		isHiding = false;
		fadeTimer.Reset();
		// Starting from the current alpha lets a fade reverse midway without a jump.
		fromAlpha = wordRenderer.color.a;
		toAlpha = 1f;
	}

	public void HideWord()
	{
		// With nothing shown or fading, the object is switched off at once; otherwise it fades out
		// and is deactivated when the fade ends.
		if (!isShown && !FadeIsActive)
		{
			base.gameObject.SetActive(value: false);
			return;
		}
		shouldBeShown = false;
		deactivateGoOnHide = true;
		Hide();
	}

	private void Hide()
	{
		TutorialFlags.Clear(TutorialFlags.Flag.WordDiscoveryProgressed);
		isShown = false;
		isShowing = false;
		isHiding = true;
		fadeTimer.Reset();
		fromAlpha = wordRenderer.color.a;
		toAlpha = 0f;
	}

	private void SetAlpha(float alpha)
	{
		Color color = new Color(1f, 1f, 1f, alpha);
		foreach (SpriteRenderer renderer in renderers)
		{
			renderer.color = color;
		}
		Color textColor = textMesh.color;
		Color fadedTextColor = new Color(textColor.r, textColor.g, textColor.b, alpha);
		textMesh.color = fadedTextColor;
	}

	private void Update()
	{
		if (FadeIsActive)
		{
			if (fadeTimer.AddTime(Time.unscaledDeltaTime))
			{
				if (isHiding)
				{
					isHiding = false;
					SetAlpha(0f);
					if (deactivateGoOnHide)
					{
						base.gameObject.SetActive(value: false);
					}
					TutorialFlags.Clear(TutorialFlags.Flag.WordDiscoveryProgressed);
				}
				else
				{
					SetAlpha(1f);
					isShowing = false;
					// The display time counts again from the moment the word is fully opaque.
					displayTimer.Reset();
					TutorialFlags.Set(TutorialFlags.Flag.WordDiscoveryProgressed);
					DynamicTargetFinder.instance.SetDiscoveryProgressed(GetComponentInParent<Follower>().tutorialFocus.gameObject);
				}
			}
			else
			{
				SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, fadeTimer.GetPercentDone()));
			}
		}
		if (shouldBeShown && displayTimer.AddTime(GameTime.deltaTime))
		{
			shouldBeShown = false;
			if (isShown)
			{
				Hide();
			}
		}
	}

	private void LateUpdate()
	{
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		bool isVisible = feedbackLayer.IsVisible(camera, base.transform);
		if (isVisible && shouldBeShown && !isShown)
		{
			Show();
		}
		if (isVisible || FadeIsActive)
		{
			Vector3 toCamera = camera.transform.position - base.transform.position;
			float sqrMagnitude = toCamera.sqrMagnitude;
			// Farther balloons get lower sorting orders so nearer ones draw on top. At 5 units
			// away the squared distance is 25, giving order −2500, with each renderer one higher
			// and the text above them all.
			int sortingOrder = Mathf.FloorToInt(sqrMagnitude * 100f) * -1;
			for (int i = 0; i < renderers.Count; i++)
			{
				SpriteRenderer spriteRenderer = renderers[i];
				spriteRenderer.sortingOrder = sortingOrder + i;
			}
			textMeshRenderer.sortingOrder = sortingOrder + renderers.Count;
			// While the command balloon is active, this one sits at an offset along the axes of
			// that balloon's text; otherwise it returns to its original local position.
			if (cmdBalloon.gameObject.activeSelf)
			{
				Transform textTransform = cmdBalloon.GetTextTransform();
				base.transform.position = textTransform.position + textTransform.right * cmdBalloonOffset.x + textTransform.up * cmdBalloonOffset.y + textTransform.forward * cmdBalloonOffset.z;
			}
			else
			{
				base.transform.localPosition = localpos;
			}
			// Copying the camera's rotation keeps the balloon facing the screen.
			base.transform.rotation = camera.transform.rotation;
		}
		else if (isShown)
		{
			// Leaving view while shown fades the balloon out without deactivating it.
			// shouldBeShown stays set, so it fades back in once visible again, until the display
			// timer clears it.
			Hide();
		}
	}
}
