/*
 * Shows one or more speech balloons over a character. Each balloon carries a commandment's verb
 * and word, or an own-will look when no commandment applies. Callers run Init once with the
 * CommandmentManager, then Show or SetCommandments. SetInstanceCount spawns or destroys child
 * instances, and SetSprites fills each one. Each LateUpdate, while the feedback layer reports it
 * visible, the balloon faces the camera, sorts its renderers by squared distance and fades in;
 * otherwise it fades out. Fades run as one coroutine at a time through CrossFadeAlpha, and their
 * completion callbacks set or clear tutorial flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Top-level logic for words above people giving commandments.
/// </summary>
[AddComponentMenu("Feedback/Commandment Balloon")]
public partial class CommandmentBalloon : MonoBehaviour
{
    /// <summary>
    /// Spawned once per balloon and must carry a CommandmentBalloonInstance component.
    /// </summary>
    [SerializeField] private GameObject prefab;
    [SerializeField] private FeedbackLayer feedbackLayer;
    /// <summary>
    /// Fades always run on unscaled time, because FadeIn and FadeOut pass ignoreTimeScale as true.
    /// </summary>
    [SerializeField] private float fadeDuration;

    /// <summary>
    /// Applied to both the title text and the free-will text, so they sort together with the
    /// sprites.
    /// </summary>
    private const string sortingLayerName = "Balloon";
    #region variables

    #region backgrounds
    [Header("Backgrounds")]
    [SerializeField] private Sprite doBackground;
    [SerializeField] private Sprite dontBackground;
    [SerializeField] private Sprite ownWillBackground;
    #endregion

    #region additional
    [Header("Additional")]
    [SerializeField] private TextMesh title;
    #endregion

    /// <summary>
    /// Kept across SetCommandments calls and merged in until Hide clears it. It is stored by
    /// reference, so later edits by the caller show up on the next rebuild.
    /// </summary>
    private List<CommandmentFoundation> untilHide;

    private Camera camera;
    /// <summary>
    /// Handle of the running fade, so a new fade can stop it first.
    /// </summary>
    private Coroutine fadeRoutine;
    /// <summary>
    /// True only while FadeRunner runs; LateUpdate checks it so it does not restart a fade every
    /// frame.
    /// </summary>
    private bool isFading;
    private CommandmentManager cmdManager;
    #endregion

    #region public properties
    public int balloonCount
    {
        get
        {
            return instances.Count;
        }
    }

    /// <summary>
    /// Captured in Awake from the title's local position, then added to the last instance's
    /// position.
    /// </summary>
    public Vector3 TitleOffset { get; private set; }

    /// <summary>
    /// Decides which tutorial flag the fade callbacks set or clear.
    /// </summary>
    private bool IsAffectedByCmd { get { return allFoundations.Count > 0; } }
    #endregion

    #region FollowerLeader
    /// <summary>
    /// The fields below are used only when isCityLeader is set; they move the balloon with camera
    /// height.
    /// </summary>
    [SerializeField] private bool isCityLeader;
    [SerializeField] private float offsetTowardsCamera;
    [SerializeField] private Vector3 localpos;
    private Vector3 setPos;
    [SerializeField] private float leaderMaxLocalHeight;
    [SerializeField] private float leaderMinLocalHeight;
    private float maxCameraHeight;  
    private float minCameraHeight;
    private Transform cameraTransform;
    #endregion

    #region public methods
    /// <summary>
    /// Must run before any SetSprites call with a foundation, because cmdManager supplies the verb
    /// and word sprites.
    /// </summary>
    public void Init(CommandmentManager cmdManager)
    {
        this.cmdManager = cmdManager;

        if (isCityLeader)
        {
            localpos = transform.localPosition;
            CameraController cc = Camera.main.GetComponent<CameraController>();
            cameraTransform = cc.transform;
            // These starting height limits are replaced in LateUpdate once a PositionCylinder is
            // found.
            maxCameraHeight = cc.maxFocusPointDistance; 
            minCameraHeight = cc.minGroundDistance;
        }

        if (title)
        {
            textRenderer = title.GetComponent<MeshRenderer>();
            textRenderer.sortingLayerID = SortingLayer.NameToID(sortingLayerName);
            textRenderer.sortingLayerName = sortingLayerName;
        }
    }

    public void Show(CommandmentFoundation foundation)
    {
        SetCommandment(foundation);

        ShowPost();
    }

    public void Show(List<CommandmentFoundation> foundations)
    {
        SetCommandments(foundations);

        ShowPost();
    }

    /// <summary>
    /// Only stores the list and rebuilds. It does not activate or fade in the balloon by itself.
    /// </summary>
    public void ShowUntilHide(List<CommandmentFoundation> foundations)
    {
        untilHide = foundations;

        SetCommandments(null);
    }

    private void ShowPost()
    {
        // A newly activated balloon starts at alpha 0 so it does not pop in; it fades in only if
        // it is visible right now.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            SetAlpha(0.0f);

            if (feedbackLayer.IsVisible(camera, transform))
            {
                FadeIn();
            }
        }
        else if (isFading)
        {
            FadeIn();
        }
    }

    public void Hide()
    {
        // Cleared first, so a later SetCommandments no longer merges the old list. The object is
        // deactivated only when the fade-out completes.
        untilHide = null;
        if (gameObject.activeSelf)
        {
            FadeOut(() => { gameObject.SetActive(false); });
        }
    }

    public void SetCommandments(List<CommandmentFoundation> cmds)
    {
        combinations.Clear();
        allFoundations.Clear();

        if (cmds != null)
        {
            var count = cmds.Count;
            for (int i = 0; i < count; i++)
            {
                var cmd = cmds[i];
                // Duplicates are keyed by the bitwise OR of the action and target values, and the
                // first one wins: action 4 with target 1 gives key 5, and any later foundation
                // with the same key is skipped.
                var combined = (int)cmd.action | (int)cmd.target;

                if (combinations.Add(combined))
                {
                    allFoundations.Add(cmd);
                }
            }
        }

        if (untilHide != null)
        {
            var count = untilHide.Count;
            for (int i = 0; i < count; i++)
            {
                var cmd = untilHide[i];
                var combined = (int)cmd.action | (int)cmd.target;

                if (combinations.Add(combined))
                {
                    allFoundations.Add(cmd);
                }
            }
        }

        int combinationCount = allFoundations.Count;
        if (combinationCount > 0)
        {
            SetInstanceCount(combinationCount);

            for (int i = 0; i < combinationCount; i++)
            {
                CommandmentFoundation cmd = allFoundations[i];
                SetSprites(i, cmd);
            }
        }
        else
        {
            // With nothing to show, a single own-will balloon is used.
            SetInstanceCount(1);
            SetSprites(0, null);
        }
    }

    /// <summary>
    /// Bypasses deduplication and untilHide, always showing exactly one balloon.
    /// </summary>
    public void SetCommandment(CommandmentFoundation foundation)
    {
        SetInstanceCount(1);
        SetSprites(0, foundation);
    }

    public void SetTitleText(string text)
    {
        if (title != null)
            title.text = text.ToUpper();
    }
    #endregion

    #region private methods
    private void SetSprites(int instanceIndex, CommandmentFoundation foundation)
    {
        var instance = instances[instanceIndex];
        var bg = instance.background;
        var verb = instance.verb;
        var word = instance.word;
        var wordBg = instance.wordBackground;
        var freeWill = instance.freeWillRenderer;

        // A null foundation means own will: verb and word are cleared, the free-will text is shown
        // at full material alpha, and an info page is opened.
        var isNotFree = foundation != null;
        freeWill.enabled = !isNotFree;
        if (isNotFree == false) // own will
        {
            InformationPanel.instance.Open(Values.follower.pageSpeechBalloonOwnWill, false);
            bg.sprite = ownWillBackground;
            verb.sprite = null;
            word.sprite = null;
            wordBg.sprite = null;

            freeWill.sortingLayerID = SortingLayer.NameToID(sortingLayerName);
            freeWill.sortingLayerName = sortingLayerName;
            var col = instance.freeWillText.color;
			freeWill.material.color = new Color(col.r, col.g, col.b, 1f);
        }
        else
        {
            wordBg.sprite = Values.commandment.wordBackgroundSprite;
            // "Don't" is detected by testing the DontFlag bit of the action, and the info page
            // opens only for "do" commandments.
            bool isDont = (foundation.action & Verb.DontFlag) == Verb.DontFlag;
            bg.sprite = isDont ? dontBackground : doBackground;

            if (!isDont)
            {
                InformationPanel.instance.Open(Values.follower.pageSpeechBalloonDo, false);
            }

            verb.sprite = cmdManager.GetVerbSprite(foundation.action);
            word.sprite = cmdManager.GetWordSprite(foundation.target);
		}
    }

    private void SetInstanceCount(int count)
    {
        // Grows by spawning at the end and shrinks by destroying from the end, so kept instances
        // keep their index and grid position. Every shown caller passes a count of at least 1, so
        // Last() in UpdateTitlePosition always has an instance. That method also needs title to be
        // assigned.
        int delta = count - instances.Count;
        while (delta > 0)
        {
            delta--;
            var instance = PrefabHelper.Spawn<CommandmentBalloonInstance>(prefab, transform);
            var index = instances.Count;
            instance.transform.localPosition = GetPosition(index);
            instance.transform.localScale = new Vector3(scale, scale, 1);
            instance.background.transform.localScale = GetScale(index);
            instances.Add(instance);
        }
        while (delta < 0)
        {
            delta++;
            var index = instances.Count - 1;
            Destroy(instances[index].gameObject);
            instances.RemoveAt(index);
        }
        UpdateTitlePosition();
    }

    private void UpdateTitlePosition()
    {
        title.transform.localPosition = instances.Last().transform.localPosition + TitleOffset;
    }

    public Transform GetTextTransform()
    {
        return title.transform;
    }

    /// <summary>
    /// Gets the position in the 3 x 2 balloon grid.
    /// </summary>
    private Vector3 GetPosition(int index)
    {
        // index / 2f is a float division. With scale 1, indexes 0 to 3 land at (0, 0), (-3.13,
        // 1.08), (0, 2.16) and (-3.13, 3.24).
        return new Vector3(((index & 1) == 0 ? 0 : -3.13F) * scale, (index / 2f) * 2.16F * scale, 0);
    }

    /// <summary>
    /// Gets the scale for the balloon, since 2 out of 4 sprites are flipped over the y-axis for display purposes.
    /// </summary>
    private Vector3 GetScale(int index)
    {
        // The mirror is applied only to the background sprite.
        return new Vector3((index & 1) == 0 ? 1 : -1, 1, 1);
    }

    private void SetAlpha(float alpha)
    {
        // Sprites are tinted white with the given alpha, which resets any other tint. The texts
        // keep their own RGB values.
        var col = new Color(1, 1, 1, alpha);

        var instanceCount = instances.Count;
        for (int i = 0; i < instanceCount; i++)
        {
            var instance = instances[i];
            instance.background.color = col;
            instance.verb.color = col;
            instance.word.color = col;
            instance.wordBackground.color = col;
            instance.freeWillText.color = new Color(instance.freeWillText.color.r, instance.freeWillText.color.g, instance.freeWillText.color.b, alpha);
        }

        if (title != null)
        {
            title.color = new Color(title.color.r, title.color.g, title.color.b, alpha);
        }
    }

    private void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale, OnFadeDone onFadeDone)
    {
        // Stopping the old coroutine also drops its callback, so a fade-in that interrupts Hide
        // keeps the object active.
        if (fadeRoutine != null)
        {
            StopCoroutine(fadeRoutine);
            isFading = false;
        }

        // The current alpha is read from the first instance's background, or 0 when there are
        // none.
        var curAlpha = instances.Count > 0 ? instances[0].background.color.a : 0;
        if (!Mathf.Approximately(curAlpha, alpha))
        {
            fadeRoutine = StartCoroutine(FadeRunner(curAlpha, alpha, duration, ignoreTimeScale, onFadeDone));
        }
        else if (onFadeDone != null)
        {
            // Already at the target, so no coroutine starts, isFading stays false and the callback
            // runs at once. While the balloon is visible at full alpha, this reruns FadeIn's
            // callback every frame.
            onFadeDone();
        }
    }

    private IEnumerator FadeRunner(float fromAlpha, float toAlpha, float duration, bool ignoreTimeScale, OnFadeDone onFadeDone)
    {
        isFading = true;
        float time = 0;
        while (time < duration)
        {
            // Yields before the first step, so the change begins on the next frame. Mathf.Lerp
            // clamps t, so the last step lands exactly on toAlpha. A duration of 0 or less skips
            // the loop and leaves alpha unchanged.
            yield return null;
            time += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, time / duration));
        }
        if (onFadeDone != null)
        {
            onFadeDone();
        }
        isFading = false;
    }
    #endregion

    #region unity methods
    private void Awake()
    {
        camera = Camera.main;
        // Starts hidden; ShowPost activates the object, and LateUpdate only runs while it is
        // active.
        gameObject.SetActive(false);

        if (title != null)
        {
            TitleOffset = title.transform.localPosition;
        }
    }

    private void LateUpdate()
    {
        if (feedbackLayer.IsVisible(camera, transform))
        {
            var delta = camera.transform.position - transform.position;

            var sqMag = delta.sqrMagnitude;

            // Compute and set ordering based on squared distance 
            // to allow for more precision.
            var ordering = Mathf.FloorToInt(sqMag * 100) * -1;
            var instanceCount = instances.Count;
            for (int i = 0; i < instanceCount; i++)
            {
                var instance = instances[i];
                instance.background.sortingOrder = ordering;
                instance.wordBackground.sortingOrder = ordering + 1;
                instance.verb.sortingOrder = ordering + 2;
                instance.word.sortingOrder = ordering + 3;
                instance.freeWillRenderer.sortingOrder = ordering + 4;
            }

            if (textRenderer)
            {
                textRenderer.sortingOrder = ordering + 5;
            }

            // Copies the camera rotation so the balloon faces the camera.
            transform.rotation = camera.transform.rotation;

            if (isCityLeader)
            {
                // Normalizes the camera height between its limits: with limits 10 and 50 and the
                // camera at 30, the ratio is 0.5.
                float heightRatio = (cameraTransform.position.y - minCameraHeight) / (maxCameraHeight - minCameraHeight);
                localpos.y = (leaderMinLocalHeight) + (leaderMaxLocalHeight - leaderMinLocalHeight) * heightRatio * delta.normalized.y;
                setPos = localpos + delta.normalized * offsetTowardsCamera;
                // The final y stays within the leader height range whatever the ratio and the
                // camera offset give.
                setPos.y = Mathf.Clamp(setPos.y, leaderMinLocalHeight, leaderMaxLocalHeight);
                transform.localPosition = setPos;

                if (isCityLeader)
                {
                    // Removes the camera offset again, so the next frame starts from the base
                    // position rather than adding the offset twice.
                    localpos = setPos - delta.normalized * offsetTowardsCamera;
                    // When the main camera has a PositionCylinder among its parents, the height
                    // limits come from its center and height from then on.
                    PositionCylinder pc = Camera.main.GetComponentInParent<PositionCylinder>();
                    if (pc != null)
                    {
                        cameraTransform = pc.transform;
                        maxCameraHeight = pc.center.y + pc.height;
                        minCameraHeight = pc.center.y - pc.height;
                    }
                }
            }

            if (!isFading)
            {
                FadeIn();
            }
        }
        else if (!isFading)
        {
            FadeOut();
        }
    }
    #endregion

    delegate void OnFadeDone();

    private void FadeIn(OnFadeDone onFadeDone = null)
    {
        CrossFadeAlpha(1.0f, fadeDuration, true, () =>
                       {
                           // Tutorial focus is set only when the balloon belongs to a Follower.
                           var follower = GetComponentInParent<Follower>();
                           if (follower)
                           {
                               if (IsAffectedByCmd)
                               {
                                   TutorialFlags.Set(TutorialFlags.Flag.FollowsCommandment);
                                   DynamicTargetFinder.instance.SetFollowsCommandment(follower.tutorialFocus.gameObject);
                               }
                               else
                               {
                                   TutorialFlags.Set(TutorialFlags.Flag.FreeWillShown);
                                   DynamicTargetFinder.instance.SetFreeWill(follower.tutorialFocus.gameObject);
                               }
                           }

                           if (onFadeDone != null)
                           {
                               onFadeDone();
                           }
                       });
    }

    private void FadeOut(OnFadeDone onFadeDone = null)
    {
        CrossFadeAlpha(0.0f, fadeDuration, true, () =>
                       {
                           // Clears whichever flag matches the current foundations, so
                           // SetCommandments before a fade-out changes which flag is cleared.
                           TutorialFlags.Clear(IsAffectedByCmd ? TutorialFlags.Flag.FollowsCommandment : TutorialFlags.Flag.FreeWillShown);

                           if (onFadeDone != null)
                           {
                               onFadeDone();
                           }
                       });
    }
}
