/*
 * Shows a review prompt only after enough total play time, and only until the player has dismissed
 * it once; the dismissal is stored in player prefs, so it stays hidden in later sessions. Awake
 * wires both buttons. Close reports to analytics and closes the popup. Open reports to analytics,
 * opens the store page, then closes. OnEnable either deactivates the popup at once or builds a
 * pulsing scale animation, which Update applies every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using System;

public class SteamReviewPopup : MonoBehaviour
{
    /// <summary>
    /// Player prefs key for the dismissal flag; once it is true, OnEnable deactivates the popup on
    /// every later enable.
    /// </summary>
    private const string HasBeenClosedKey = "steam/reviewPopupClosed";

    [Space]
    public float hoursPlayedBeforeEnable = 5f;

    [Space]
    public float animationRate = 1f;
    public float animationMagnitude = 1f;

    private readonly string SteamPageURL = "http://store.steampowered.com/app/" + Steam.APP_ID.m_AppId;

    /// <summary>
    /// Assigned in OnEnable and called by Update each frame; when OnEnable skips assigning it, it
    /// has already deactivated the object, so Update does not run.
    /// </summary>
    public Func<Vector3> ScaleAnimation
    {
        get;
        private set;
    }

    public bool HasBeenClosed
    {
        get { return PlayerPrefsExt.GetBool(HasBeenClosedKey, false); }
        set { PlayerPrefsExt.SetBool(HasBeenClosedKey, value); }
    }

    public Button closeButton;
    public Button openURLButton;

    private Vector3 baseScale;

    private void Awake()
    {
        // Captured once so the pulse oscillates around the authored scale instead of building on a
        // scale that has already been animated.
        baseScale = transform.localScale;

        closeButton.onClick.AddListener(AnalyticHelper.ReviewPopupClosed);
        closeButton.onClick.AddListener(Close);

        openURLButton.onClick.AddListener(AnalyticHelper.ReviewPopupClicked);
        openURLButton.onClick.AddListener(OpenURL);
        openURLButton.onClick.AddListener(Close); //close after openURL to make sure it is closed after browser opens
    }

    private void OnEnable()
    {
        // For example, 18000 seconds gives 5 hours, which just meets the default threshold of 5.
        var totalHours = Steam.TotalPlaytimeSeconds / 3600f;
        var shouldEnable = !HasBeenClosed && totalHours >= hoursPlayedBeforeEnable;

        if (!shouldEnable)
        {
            gameObject.SetActive(false);
            return;
        }

        var time = Behaviors.Unscaled.Behavior.Time;
        var originalScale = baseScale;

        // Adds sin(time * rate) * magnitude to every axis; with rate 1 and magnitude 1, the scale
        // swings by up to 1 above and below the base, repeating every 2π seconds of the captured
        // clock.
        ScaleAnimation = () => originalScale + Mathf.Sin(time() * animationRate) * Vector3.one * animationMagnitude;

        AnalyticHelper.ReviewPopupShown();
    }

    private void OnDestroy()
    {
        // Removes exactly the listeners Awake added.
        closeButton.onClick.RemoveListener(AnalyticHelper.ReviewPopupClosed);
        closeButton.onClick.RemoveListener(Close);

        openURLButton.onClick.RemoveListener(AnalyticHelper.ReviewPopupClicked);
        openURLButton.onClick.RemoveListener(OpenURL);
        openURLButton.onClick.RemoveListener(Close);
    }

    private void Update()
    {
        transform.localScale = ScaleAnimation();
    }

    private void Close()
    {
        HasBeenClosed = true;
        gameObject.SetActive(false);
    }

    private void OpenURL()
    {
        // The editor opens the page in the system browser; a built game opens it in the Steam
        // overlay.
        if (Application.isEditor)
        {
            Application.OpenURL(SteamPageURL);
            return;
        }
 
        SteamFriends.ActivateGameOverlayToWebPage(SteamPageURL);
    }
}
