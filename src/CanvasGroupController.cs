/*
 * Shows and hides a CanvasGroup either instantly or with a linear alpha fade, timed in scaled or
 * unscaled seconds. Show and Hide set the target state and start fadeTimer; Update moves alpha
 * each frame and, when a fade-out ends, can deactivate the GameObject. Calls made before Awake
 * only record onByDefault, which Awake then applies as an instant Show or Hide.
 */
using UnityEngine;

[RequireComponent(typeof (CanvasGroup))]
public class CanvasGroupController : MonoBehaviour
{
  public CanvasGroupController.TimeType deltaTimeType = CanvasGroupController.TimeType.Unscaled;
  public bool onByDefault = true;
  public bool enableDisableGameObject;
  public bool automaticControlInteraction = true;
  private Timer fadeTimer = new Timer();
  private CanvasGroup canvasGroup;
  private bool shown;
  private bool fadeActive;
  private CanvasGroupController.FadeState fadeState;

  public bool interactable
  {
    get => !(this.canvasGroup != null) ? false : this.canvasGroup.interactable;
    set
    {
      if (!(this.canvasGroup != null))
        return;
      this.canvasGroup.interactable = value;
    }
  }

  public bool blocksRaycasts
  {
    get => !(this.canvasGroup != null) ? false : this.canvasGroup.blocksRaycasts;
    set
    {
      if (!(this.canvasGroup != null))
        return;
      this.canvasGroup.blocksRaycasts = value;
    }
  }

  private void Awake()
  {
    this.canvasGroup = this.GetComponent<CanvasGroup>();
    if (this.onByDefault)
      this.Show();
    else
      this.Hide();
  }

  private void Update()
  {
    if (!this.fadeActive)
      return;
    if (this.canvasGroup)
      this.canvasGroup.alpha = this.fadeState == CanvasGroupController.FadeState.In ? this.fadeTimer.GetPercentDone() : 1f - this.fadeTimer.GetPercentDone();
    if (!this.fadeTimer.AddTime(this.GetAppropriateDeltaTime()))
      return;
    this.fadeActive = false;
    // Snaps alpha to the exact end value, because the fraction above was read before the last time
    // step was added.
    this.canvasGroup.alpha = this.fadeState == CanvasGroupController.FadeState.In ? 1f : 0.0f;
    if (this.fadeState != CanvasGroupController.FadeState.Out)
      return;
    this.EnableDisableCheck();
  }

  public void Show(float p_fadeInTime = 0f)
  {
    if (this.canvasGroup)
    {
      this.shown = true;
      if (this.automaticControlInteraction)
      {
        this.canvasGroup.interactable = true;
        this.canvasGroup.blocksRaycasts = true;
      }
      // A fade time of 0, the default, means an instant change with no timer.
      if (p_fadeInTime == 0.0)
      {
        this.fadeActive = false;
        this.canvasGroup.alpha = 1f;
        this.fadeState = CanvasGroupController.FadeState.In;
      }
      else
      {
        this.fadeActive = true;
        this.canvasGroup.alpha = 0.0f;
        this.fadeState = CanvasGroupController.FadeState.In;
        this.fadeTimer.delay = p_fadeInTime;
        this.fadeTimer.Reset();
      }
      // Showing reactivates the GameObject at once so Update can run the fade; hiding deactivates
      // it only after the fade-out ends.
      this.EnableDisableCheck();
    }
    else
    {
      // Before Awake there is no CanvasGroup yet, so only the intended state is kept, in
      // onByDefault.
      this.fadeActive = true;
      this.fadeState = CanvasGroupController.FadeState.In;
      this.fadeTimer.delay = p_fadeInTime;
      this.fadeTimer.Reset();
      this.onByDefault = true;
    }
  }

  public void Hide(float p_fadeOutTime = 0f)
  {
    if (this.canvasGroup)
    {
      this.shown = false;
      if (this.automaticControlInteraction)
      {
        this.canvasGroup.interactable = false;
        this.canvasGroup.blocksRaycasts = false;
      }
      if (p_fadeOutTime == 0.0)
      {
        this.fadeActive = false;
        this.fadeState = CanvasGroupController.FadeState.Out;
        this.canvasGroup.alpha = 0.0f;
        this.EnableDisableCheck();
      }
      else
      {
        this.fadeActive = true;
        this.canvasGroup.alpha = 1f;
        this.fadeState = CanvasGroupController.FadeState.Out;
        this.fadeTimer.delay = p_fadeOutTime;
        this.fadeTimer.Reset();
      }
    }
    else
    {
      this.fadeActive = true;
      this.fadeState = CanvasGroupController.FadeState.Out;
      this.fadeTimer.delay = p_fadeOutTime;
      this.fadeTimer.Reset();
      this.onByDefault = false;
    }
  }

  private void EnableDisableCheck()
  {
    if (!this.enableDisableGameObject)
      return;
    bool fadingIn = this.fadeState == CanvasGroupController.FadeState.In;
    // The object is active only while the last requested state is shown.
    this.canvasGroup.gameObject.SetActive(fadingIn);
  }

  /// <summary>
  /// Unscaled, the default, keeps fades running when Time.timeScale is 0.
  /// </summary>
  private float GetAppropriateDeltaTime() => this.deltaTimeType != CanvasGroupController.TimeType.Normal ? Time.unscaledDeltaTime : Time.deltaTime;

  public bool IsShown => this.shown;

  public bool IsFadeActive => this.fadeActive;

  private enum FadeState
  {
    In,
    Out,
  }

  public enum TimeType
  {
    Normal,
    Unscaled,
  }
}
