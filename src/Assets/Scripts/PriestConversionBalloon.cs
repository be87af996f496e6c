using UnityEngine;

public class PriestConversionBalloon : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private float fadeTime = 0.5f;
    [SerializeField]
    private Transform targetTransform;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private CommandmentGUI cmdGUI;
    [SerializeField]
    private FeedbackLayer feedbackLayer;
    [SerializeField]
    private string tutorialPageName = "SpeechBalloonsPriest";

    private Camera camera;

    /// <summary>
    /// The delay is overwritten with fadeTime on every StartFade.
    /// </summary>
    private Timer fadeTimer = new Timer(1.0f);
    private bool fadeActive = false;
    private bool fadeIn = false;
    private bool showing = false;

    private CommandmentAssociation association;

    #endregion

    #region Functions

    #region MonoBehaviour
    private void Awake()
    {
        camera = Camera.main;
        canvasGroup.alpha = 0.0f;
    }
    #endregion

    /// <summary>
    /// Fade speechbubble depending on the parameter.
    /// </summary>
    /// <param name="p_in">If true, fades in bubble. Hides bubble else.</param>
    public void StartFade(bool p_in)
    {
        // A repeat request in the same direction is ignored. fadeIn starts false, so
        // StartFade(false) before any fade-in does nothing.
        if (p_in == fadeIn)
            return;

        fadeActive = true;
        fadeIn = p_in;
        // Also set for a fade-out, so SetFadePercentage keeps writing alpha until it reaches 0.
        showing = true;
        fadeTimer.delay = fadeTime;
        fadeTimer.Reset();

        // The tutorial page is opened on every fade, in or out.
        InformationPanel.instance.Open(tutorialPageName, false);
    }

    /// <summary>
    /// Initializes the bubble by doing various things, for example sets the commandment word sprites.
    /// </summary>
    /// <param name="p_association">The association to use for setting word sprites.</param>
    public void Initialize(CommandmentAssociation p_association)
    {
        association = p_association;
        SetWordSprites();
    }

    /// <summary>
    /// Set the sprites on all the words for the commandment.
    /// </summary>
    private void SetWordSprites()
    {
        TabletGUI tabletGUI = CommandmentManager.GetInstance().GetTabletGUI();
        tabletGUI.SetCmdGUIByAssociation(cmdGUI, association);
    }

    private void Update()
    {
        if (fadeActive)
        {
            // Unscaled time keeps the fade running while the game time scale is 0.
            if (fadeTimer.AddTime(Time.unscaledDeltaTime))
            {
                fadeActive = false;
                // Snaps to the exact end value, since the last partial step may stop short of it.
                SetFadePercentage(fadeIn ? 1.0f : 0.0f);
                return;
            }

            SetFadePercentage((Mathf.Clamp((fadeIn ? fadeTimer.GetPercentDone() : 1.0f - fadeTimer.GetPercentDone()), 0.0f, 1.0f)));
        }
    }

    private void LateUpdate()
    {
        if (!showing)
            return;

        if (!fadeActive)
        {
            // Once no fade runs, alpha only shows or hides the bubble by visibility on the
            // feedback layer.
            canvasGroup.alpha = feedbackLayer.IsVisible(camera, targetTransform) ? 1.0f : 0.0f;
        }
        // Faces the bubble toward the main camera each frame.
        targetTransform.rotation = camera.transform.rotation;
    }

    /// <summary>
    /// Set the percentage of fading. If percentage is 0 the bubble won't render.
    /// </summary>
    /// <param name="p_amount">At what percentage the bubble should be.</param>
    private void SetFadePercentage(float p_amount)
    {
        if (!showing)
        {
            return;
        }

        canvasGroup.alpha = p_amount;

        // At 0 the bubble stops showing, so LateUpdate no longer touches alpha or rotation.
        if (p_amount == 0)
        {
            showing = false;
        }
    }
    #endregion
    #region Properties
    /// <summary>
    /// Is the speech bubble currently shown
    /// </summary>
    public bool isShown
    {
        get
        {
            return showing;
        }
    }
    #endregion
}
