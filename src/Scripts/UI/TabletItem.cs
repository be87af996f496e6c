/*
 * Drives one tablet entry in the commandment list UI and keeps it in step with its Commandment
 * each frame. Update slides the entry toward a goal position set by TabletGUI, greys it out and
 * fades it while the commandment is being removed, and shows or hides the unaffected icon. It also
 * animates the height and alpha of the expansion area, rescales the life meter, and shows the
 * bless or condemn state. Heavier redraws happen only when the commandment's visuals-dirty flag is
 * set, which the currentCommandment setter raises when the commandment changes. Expand reports
 * back to TabletGUI so it can recompute its height and reposition every entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class TabletItem : MonoBehaviour {

    /// <summary>
    /// Multiplier applied on top of Alpha while the tablet is not interactable. For example, Alpha
    /// 1 shows as 0.15 and Alpha 0.75 shows as about 0.11.
    /// </summary>
    public const float UninteractableAlpha = 0.15f;

    [Header("Expansion")]
    public float expandedHeight;
    [SerializeField]
    private RectTransform expansionBackgroundRect;
    [SerializeField]
    private RectTransform expansionMaskRect;
    [SerializeField]
    private Toggle expansionToggle;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private CanvasGroup expandAreaCanvasGroup;
    [SerializeField]
    private GameObject expandObject;

    [SerializeField]
    private float expandFadeTime = 0.5f;
    [SerializeField]
    private float removalCanvasFade = 0.75f;

    [Header("City Icon Lists")]
    [SerializeField]
    private Text FollowingCityCountText;
    public Button followingCitiesPopupButton;

    [Header("Associations")]
    [SerializeField]
    private GameObject associationGraphicPrefab;

    [Header("Removal")]
    private Material regularMaterial;
    [SerializeField]
    private Material greyedOutMaterial;

    [SerializeField]
    private Image lifeMeter;
    [SerializeField]
    private RectTransform lifeMeterRect;
    /// <summary>
    /// Width range that the life meter rect is mapped onto according to the commandment's maximum
    /// life force.
    /// </summary>
    [SerializeField]
    private MinMaxFloat lifeMeterWidthRange;
    private Color lifemeterOriginalColor = Color.white;

    [Header("Other")]
    public CommandmentGUI commandmentGUI;
    [SerializeField]
    private Image unaffectedIcon;

    [Header("Bless & Condemn")]
    [SerializeField]
    private Button blessButton;
    [SerializeField]
    private Button condemnButton;

    [SerializeField]
    private Tooltip blessCondemnTooltip;

    [SerializeField]
    private GameObject blessParent;
    [SerializeField]
    private GameObject condemnParent;

    [SerializeField]
    private Image blessDurationMeter;
    [SerializeField]
    private Image condemnDurationMeter;

    [System.NonSerialized]
    public CityFaith.CommandmentLikeState cmdLikeState = CityFaith.CommandmentLikeState.Neutral;

    [System.NonSerialized]
    public Vector3 goalPos;
    [System.NonSerialized]
    public Vector3 startPos;
    [System.NonSerialized]
    public TabletGUI tabletGUI;
    /// <summary>
    /// Collapsed height, read once in Awake from the RectTransform's sizeDelta before any expansion
    /// changes it.
    /// </summary>
    private float standardHeight;
    /// <summary>
    /// End value of the removal fade lerp in Update.
    /// </summary>
    private float targetFade;

    /// <summary>
    /// While true, UpdatePosition returns at once. An animated SetNewGoalPos clears it.
    /// </summary>
    private bool atGoal = true;

    private Timer repositionTimer = new Timer(0.5f);
    private Timer expandFadeTimer = new Timer(0.5f);

    private bool expanded = false;
    /// <summary>
    /// When set, every SetNewGoalPos snaps to the goal instead of animating.
    /// </summary>
    private bool repositionInstant = false;
    /// <summary>
    /// True while Update is driving the expand or collapse animation. StartExpandFade(true) clears
    /// it.
    /// </summary>
    private bool fadeOn = false;

    /// <summary>
    /// Last life values drawn. UpdateLifeForce compares against them to skip frames where nothing
    /// changed. Both start at 0.
    /// </summary>
    private int lastLifeForce, lastMaxLifeForce = 0;

    /// <summary>
    /// Starts at int.MaxValue, so the first SetVotes with any real count differs from it and runs
    /// the Votes setter.
    /// </summary>
    private int votes = int.MaxValue;
    private Commandment privateCurrentCommandment;

    private Color nonFadedColor = Color.white, fadedColor;

    private List<AssociationGraphic> associationsGraphics;
    /// <summary>
    /// These start as no-op delegates, so Invoke needs no subscriber. Awake fires
    /// OnAssociationAdded once for each spawned graphic.
    /// </summary>
    public System.Action<AssociationGraphic> OnAssociationAdded = delegate (AssociationGraphic a) { };
    public System.Action<AssociationGraphic> OnAssociationRemoved = delegate (AssociationGraphic a) { };

    // TUTORIAL
    [Header("Tutorial")]
    public Transform generalFocus;
    public Transform energyBarFocus;
    public Transform expandToggleFocus;
    public Transform blessFocus;
    public Transform condemnFocus;


    // Properties
    public bool RemovalMarkGraphicsOn { get; private set; }

    /// <summary>
    /// For example, a standardHeight of 80 and an expandedHeight of 120 give 200.
    /// </summary>
    public float ExpandedTotalHeight {
        get { return expandedHeight + standardHeight; }
    }

    public bool IsInteractable { get; private set; }

    public float Alpha { get; private set; }

    public IList<AssociationGraphic> AssociationGraphics {
        get { return associationsGraphics; }
    }

    /// <summary>
    /// Assigning a different commandment marks it visuals-dirty, so the next Update redraws the
    /// standard visuals for it. Reassigning the same one does nothing extra.
    /// </summary>
    public Commandment currentCommandment {
        get { return privateCurrentCommandment; }
        set {
            if (privateCurrentCommandment != value) {
                value.SetVisualsDirty(true);
            }
            privateCurrentCommandment = value;
        }
    }

    /// <summary>
    /// Maps a vote count to a like state and writes it to both this tablet and the commandment, so
    /// a current commandment must be set. The mapping is: -2 or lower is Unpopular, -1 is Disliked,
    /// 0 is Neutral, 1 falls to the last branch as Liked, and 2 or more is Popular.
    /// </summary>
    private int Votes {
        set {
            votes = value;
            if (votes <= -2) {
                currentCommandment.cmdLikeState = this.cmdLikeState = CityFaith.CommandmentLikeState.Unpopular;
            } else if (votes < 0) {
                currentCommandment.cmdLikeState = this.cmdLikeState = CityFaith.CommandmentLikeState.Disliked;
            } else if (votes == 0) {
                currentCommandment.cmdLikeState = this.cmdLikeState = CityFaith.CommandmentLikeState.Neutral;
            } else if (votes >= 2) {
                currentCommandment.cmdLikeState = this.cmdLikeState = CityFaith.CommandmentLikeState.Popular;
            } else {
                currentCommandment.cmdLikeState = this.cmdLikeState = CityFaith.CommandmentLikeState.Liked;
            }
        }
    }

    /// <summary>
    /// Searches the hierarchy on every access and returns the first Image found, which can be one
    /// on this object itself.
    /// </summary>
    public Image BackgroundImage {
        get { return GetComponentInChildren<Image>(); }
    }

    /// <summary>
    /// The order matters here. The list must exist before the graphics are spawned. The collapsed
    /// height and the first child material are captured before any expansion or removal changes
    /// them. ResetExpansion runs last so the entry starts collapsed.
    /// </summary>
    private void Awake() {
        // Init list
        associationsGraphics = Memory.New<List<AssociationGraphic>>();

        // Init timers
        expandFadeTimer.delay = expandFadeTime;
        expandFadeTimer.Reset();

        // Init values
        expandAreaCanvasGroup.alpha = 0f;
        fadedColor = commandmentGUI.conditionBackground.color;
        standardHeight = (transform as RectTransform).sizeDelta.y;
        lifemeterOriginalColor = lifeMeter.color;

        // Create graphics for associations
        InstantianteAssociationGraphics();

        // Get components
        var images = GetComponentsInChildren<Image>();
        // A tablet with no child Image keeps regularMaterial null.
        if (images.Length > 0) {
            regularMaterial = images[0].material;
        }

        // Init some bools and then reset back to initial values
        RemovalMarkGraphicsOn = false;
        // IsInteractable is set before any SetAlpha so the alpha is not scaled by
        // UninteractableAlpha.
        IsInteractable = true;
        Alpha = 1f;

        // Reset expansion variables and GUI
        ResetExpansion();
    }

    /// <summary>
    /// Spawns one graphic per active association slot under expandObject, stacked from the top
    /// down. With a prefab 40 high and 3 slots, incBy is 60, so the graphics sit at y 140, 80 and
    /// 20, and the last one lands on firstOffset. A count of 0 spawns nothing.
    /// </summary>
    private void InstantianteAssociationGraphics() {
        int associationGraphicsCount = Values.commandment.associationsActive;

        // Calc how much to increment anchored pos by
        Vector2 firstOffset = new Vector2(0f, 20f);
        Vector2 incBy = new Vector2(0f, (associationGraphicPrefab.transform as RectTransform).rect.height + firstOffset.y);

        // Calc the inital starting anchored pos
        Vector2 currentAnchored = new Vector2(firstOffset.x, firstOffset.y + incBy.y * (associationGraphicsCount - 1));

        for (int i = 0; i < associationGraphicsCount; i++) {
            // Instantiate copy of graphic
            GameObject spawnedGraphic = Instantiate(associationGraphicPrefab, expandObject.transform, false);

            // Set its anchored position
            (spawnedGraphic.transform as RectTransform).anchoredPosition = currentAnchored;

            // Decrement for the next iteration
            currentAnchored -= incBy;

            // Store a ref
            var component = spawnedGraphic.GetComponent<AssociationGraphic>();
            associationsGraphics.Add(component);
            OnAssociationAdded.Invoke(component);
        }
    }

    /// <summary>
    /// Starts with a full meter and shows the bless or condemn state of whichever commandment is
    /// assigned by now.
    /// </summary>
    private void Start() {
        lifeMeter.fillAmount = 1f;

        UpdateBlessCondemnGraphics(currentCommandment);
    }

    /// <summary>
    /// Sets expanded bool to false, resets heights back to standard, updates toggle GUI (but does not trigger
    /// the toggle event so GameEvents are not triggered), and resets expand fade timer and visuals.
    /// </summary>
    public void ResetExpansion() {
        expanded = false;

        // Zero out the sizes
        expansionBackgroundRect.sizeDelta = new Vector2(expansionBackgroundRect.sizeDelta.x, 0f);
        expansionMaskRect.sizeDelta = new Vector2(expansionMaskRect.sizeDelta.x, 0f);

        // Update toggle GUI (without triggering it since triggering it would start a game event)
        expansionToggle.isOn = false;

        // Reset expansion area
        StartExpandFade(true);
    }

    /// <summary>
    /// Each frame runs in this order: position, removal fade, unaffected icon, expand animation,
    /// life meter, dirty redraw, then bless or condemn tooltip and meters.
    /// </summary>
    private void Update() {

        UpdatePosition();

        #region Removal
        // Greying happens once, when the mark first appears. After the removal delay, alpha lerps
        // from removalCanvasFade toward targetFade by the removal percent; for example, 0.75
        // toward 0 at 40% gives 0.45. On completion the manager is asked to check the removal.
        if (currentCommandment != null && currentCommandment.IsMarkedForRemoval) {
            // Turn on the "grey out" visuals if they aren't on already
            if (!RemovalMarkGraphicsOn) {
                RemovalMarkGraphicsOn = true;
                SetRemovalMarkGraphics(true);

                // Untoggle expansion toggle if needed
                expansionToggle.isOn = false;
            }

            // If the fadeout has processed...
            if (currentCommandment.IsRemovalDelayComplete) {
                // And the fadeout is complete...
                if (currentCommandment.IsRemovalComplete) {
                    SetAlpha(0f);
                    tabletGUI.cmdManager.CheckCommandmentRemoval(currentCommandment);
                }
                // Else keep updating alpha
                else {
                    SetAlpha(Mathf.Lerp(removalCanvasFade, targetFade, Mathf.Clamp(currentCommandment.GetRemovalPercent(), 0f, 1f)));
                }
            }
        } else if (currentCommandment == null) {
            SetAlpha(0f);
        } else if (Alpha != 1f || RemovalMarkGraphicsOn) {
            SetAlpha(1f);
            RemovalMarkGraphicsOn = false;
            SetRemovalMarkGraphics(false);
        }
        #endregion

        if (currentCommandment != null) {
            // Both the commandment's own unaffected flag and the manager's check show the icon
            // with the same tooltip. The text property is used while the tooltip is showing or
            // before the first assignment, otherwise the _text field is set directly.
            if (currentCommandment.isUnaffected()) {
                unaffectedIcon.enabled = true;
                var toolTip = commandmentGUI.GetComponent<Tooltip>();
                if (toolTip.showing || !currentCommandment.setText) {
                    toolTip.text = tabletGUI.GetUnaffectedText(currentCommandment.foundation.condition);
                    currentCommandment.setText = true;
                } else {
                    toolTip._text = tabletGUI.GetUnaffectedText(currentCommandment.foundation.condition);
                }
            } else if (tabletGUI.cmdManager.IsCommandmentUnaffected(currentCommandment)) {
                unaffectedIcon.enabled = true;
                var toolTip = commandmentGUI.GetComponent<Tooltip>();
                if (toolTip.showing || !currentCommandment.setText) {
                    toolTip.text = tabletGUI.GetUnaffectedText(currentCommandment.foundation.condition);
                    currentCommandment.setText = true;
                } else {
                    toolTip._text = tabletGUI.GetUnaffectedText(currentCommandment.foundation.condition);
                }
            } else {
                unaffectedIcon.enabled = false;
            }
        }

        #region Expansion Area Fade
        if (fadeOn) {
            // The progress runs 0 to 1 when expanding and 1 to 0 when collapsing. For example,
            // collapsing with expandedHeight 120 at 25% of the timer gives alpha 0.75 and height
            // 90.
            float percentDone = Mathf.Clamp(expanded ? expandFadeTimer.GetPercentDone() : 1f - expandFadeTimer.GetPercentDone(), 0f, 1f);
            float heightDone = Mathf.Clamp(percentDone * expandedHeight, 0f, expandedHeight);

            // Grow the background image to where it should be
            expandAreaCanvasGroup.alpha = percentDone;
            expansionBackgroundRect.sizeDelta = new Vector2(expansionBackgroundRect.sizeDelta.x, heightDone);
            expansionMaskRect.sizeDelta = new Vector2(expansionMaskRect.sizeDelta.x, heightDone);

            // Check to see if fade has completed
            if (expandFadeTimer.AddTime(Time.unscaledDeltaTime))
                StartExpandFade(true);
        }
        #endregion

        UpdateLifeForce();

        // The flag is cleared before redrawing. Expansion-only visuals refresh here only while
        // expanded, because Expand refreshes them when opening.
        if (currentCommandment.IsVisualsDirty) {
            currentCommandment.SetVisualsDirty(false);
            UpdateStandardVisuals();
            if (expanded) {
                UpdateExpandVisuals();
            }
        }

        // Until the tooltip graphic is linked, the singleton instance is fetched; the text is
        // filled in on later frames.
        if (blessCondemnTooltip.tooltip == null) {
            blessCondemnTooltip.tooltip = TooltipGraphic.GetInstance();
        } else if (currentCommandment.isBlessed || currentCommandment.isCondemned) {
            blessCondemnTooltip.text = string.Format("Ages Left: {0}", currentCommandment.AgesLeftOfBlessCondemn);
        }

        if (currentCommandment.isBlessed) {
            // The fill is ages left divided by the full duration; for example, 3 of 5 ages gives
            // 0.6.
            blessDurationMeter.fillAmount = (float)currentCommandment.AgesLeftOfBlessCondemn / (float)Values.commandment.agesDurationBlessCondemn;
        } else if (currentCommandment.isCondemned) {
            condemnDurationMeter.fillAmount = (float)currentCommandment.AgesLeftOfBlessCondemn / (float)Values.commandment.agesDurationBlessCondemn;
        }
    }

    /// <summary>
    /// Returns early unless life or max life changed. The meter width is recomputed only when the
    /// max changes, mapping max life from base+1 up to the cap. With base 2 and cap 10 the range is
    /// 7, so a max of 6 gives (6-3)/7 ≈ 0.43 of the way from min to max width. A range of 0 uses
    /// the min width.
    /// </summary>
    private void UpdateLifeForce() {
        bool differentMax = currentCommandment.maxLifeForce != lastMaxLifeForce;
        if (currentCommandment.lifeForce == lastLifeForce && !differentMax) {
            return;
        }

        if (differentMax) {
            var commandmentValues = Values.commandment;
            int range = commandmentValues.commandmentLifeForceMax - (commandmentValues.commandmentLifeForceBase + 1);
            float percentFilled = range == 0 ? 0f : (float)(currentCommandment.maxLifeForce - (commandmentValues.commandmentLifeForceBase + 1)) / (float)(range);
            lifeMeterRect.sizeDelta = new Vector2(Mathf.Lerp(lifeMeterWidthRange.min, lifeMeterWidthRange.max, percentFilled), lifeMeterRect.sizeDelta.y);
        }

        // Life will never go above life
        lastLifeForce = currentCommandment.lifeForce;
        lastMaxLifeForce = currentCommandment.maxLifeForce;

        float lifePercent = (float)lastLifeForce / (float)lastMaxLifeForce;
        // The fill is life over max, clamped to 0..1; for example, 3 of 6 gives 0.5.
        lifeMeter.fillAmount = Mathf.Clamp(lifePercent, 0f, 1f);
    }

    private void UpdateStandardVisuals() {
        // Word graphics are delegated to TabletGUI, then the city count and the bless or condemn
        // state are redrawn.
        tabletGUI.UpdateTabletCommandmentGraphics(commandmentGUI, currentCommandment, this);
        UpdateCityCountText();
        UpdateBlessCondemnGraphics(currentCommandment);
    }

    private void UpdateExpandVisuals() {
        UpdateAssociationGraphics();
    }

    private void UpdateCityCountText() {
        // The popup button is hidden entirely when no city is affected, otherwise it shows the
        // count.
        if (currentCommandment.AffectedCities.Count == 0) {
            followingCitiesPopupButton.gameObject.SetActive(false);
            return;
        }

        followingCitiesPopupButton.gameObject.SetActive(true);
        FollowingCityCountText.text = currentCommandment.AffectedCities.Count.ToString();
    }

    private void SetRemovalMarkGraphics(bool removalOn) {
        // Swap materials
        Material toMat = removalOn ? greyedOutMaterial : regularMaterial;

        // Inactive children are included so that parts shown later already carry the matching
        // material.
        var images = GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++) {
            images[i].material = toMat;
        }

        SetAlpha(removalOn ? removalCanvasFade : 1f);
    }

    /// <summary>
    /// If both flags are set, the blessed visual wins because it is checked first.
    /// </summary>
    public void UpdateBlessCondemnGraphics(Commandment commandment) {
        bool BlessCondemned = commandment.isBlessed || commandment.isCondemned;

        if (!BlessCondemned) {
            TurnOffBlessCondemnedVisual();
        } else if (commandment.isBlessed) {
            SetToBlessedVisual();
        } else if (commandment.isCondemned) {
            SetToCondemnedVisual();
        }
    }

    /// <summary>
    /// Picks the Image for the slot type; the Action slot also gets its verb sprite here. A
    /// placement word enables the slot and redraws the standard visuals before the word sprite is
    /// applied.
    /// </summary>
    public void SelectWord(WordSlot.Type type, Word word = Word.Unassigned, Verb verb = Verb.Unassigned, bool placementWord = true) {
        // Check which type of word is being selected
        Image holder = null;
        switch (type) {
            case WordSlot.Type.Condition:
                holder = commandmentGUI.condition;
                break;
            case WordSlot.Type.Target:
                holder = commandmentGUI.target;
                break;
            case WordSlot.Type.Action:
                holder = commandmentGUI.action;

                // Assign verb
                SelectVerbImage(holder, verb);
                break;
        }

        // If this word is a placement word, we may have just placed a word for the first time
        if (placementWord) {
            holder.enabled = true;
            UpdateStandardVisuals();
        }

        // Assign word image
        SelectWordImage(holder, word);
    }

    /// <summary>
    /// An Unassigned word leaves the current sprite alone. Either way, TabletGUI redraws the
    /// commandment graphics.
    /// </summary>
    private void SelectWordImage(Image image, Word word) {
        if (word == Word.Unassigned) {
        } else {
            image.sprite = tabletGUI.cmdManager.GetWordSprite(word);
            image.enabled = true;
        }

        tabletGUI.UpdateTabletCommandmentGraphics(commandmentGUI, currentCommandment, this);
    }

    private void SetWordSlotColorByEmptiness(Image image, bool empty) {
        image.color = empty ? fadedColor : nonFadedColor;
    }

    private void SelectVerbImage(Image image, Verb verb) {
        if (verb == Verb.Unassigned) {
            // An unassigned verb shows the shared empty-verb sprite from Values.
            image.sprite = Values.commandment.verbEmptySprite;
        } else {
            image.sprite = tabletGUI.cmdManager.GetVerbSprite(verb);
        }

        image.enabled = true;
    }

    /// <summary>
    /// Lerps from startPos to goalPos by the timer's progress, then snaps exactly to the goal once
    /// AddTime reports the timer is done.
    /// </summary>
    private void UpdatePosition() {
        if (atGoal) {
            return;
        }

        if (!repositionTimer.AddTime(Time.unscaledDeltaTime)) {
            // Update position
            transform.localPosition = Vector3.Lerp(startPos, goalPos, repositionTimer.GetPercentDone());
        } else {
            atGoal = true;
            transform.localPosition = goalPos;
        }
    }

    public void SetRepositionTime(float time) {
        // Changes the slide duration and restarts the timer.
        repositionTimer.delay = time;
        repositionTimer.Reset();
    }

    public void SetRepositionInstant(bool state = true) {
        repositionInstant = state;
    }

    /// <summary>
    /// A goal equal to the current position is ignored. An instant move, or any move while
    /// repositionInstant is set, snaps immediately; otherwise the start and goal are recorded for
    /// UpdatePosition.
    /// </summary>
    public void SetNewGoalPos(Vector3 goalPos, bool instant = false) {
        if (goalPos == transform.localPosition) {
            return;
        }

        if (instant || repositionInstant) {
            atGoal = true;
            transform.localPosition = goalPos;
        } else {
            atGoal = false;
            this.goalPos = goalPos;
            startPos = transform.localPosition;
        }
    }

    public void SetExpandToggle(bool expand) {
        // Setting isOn fires the toggle's value-changed event.
        expansionToggle.isOn = expand;
    }

    public void Expand(bool expand) {
        Expand(expand, false);
    }

    /// <summary>
    /// Returns at once when already in the requested state, so a toggle listener that calls back
    /// with the same value does no further work. Collapsing clears the AssociationShown tutorial
    /// flag; expanding may set it again through UpdateAssociationGraphics. TabletGUI is told after
    /// the state changes so its layout uses the new height.
    /// </summary>
    public void Expand(bool expand, bool instant) {
        // Do nothing if this tablet is already expanded
        if (expanded == expand) {
            return;
        }

        // Update toggle graphic to match
        SetExpandToggle(expand);

        // Set internal tracking var. Assume they are the same.
        expanded = expand;

        // Update expansion-specific graphics when expanding
        if (expanded) {
            UpdateExpandVisuals();
        } else {
            TutorialFlags.Clear(TutorialFlags.Flag.AssociationShown);
        }

        // Create and start fading the area background and all that
        StartExpandFade(instant);

        // Let TabletGUI know that the Tablets have been changed
        // Inform own bounds have changed
        tabletGUI.UpdateHeight();

        // Do "smooth" reposition of tablets
        tabletGUI.UpdateItemPositions();
    }

    /// <summary>
    /// Fills each spawned slot with the commandment's association at the same index. A null
    /// association hides the slot, and a found one is registered with DynamicTargetFinder.
    /// </summary>
    public void UpdateAssociationGraphics() {
        for (int i = 0; i < associationsGraphics.Count; i++) {
            var association = currentCommandment.GetAssociationByIndex(i);

            // Setting the graphic's association to null just turns it off. We want this.
            associationsGraphics[i].SetToAssociation(association ?? null);
            if (association != null) {
                DynamicTargetFinder.instance.SetAssociation(associationsGraphics[i]);
                TutorialFlags.Set(TutorialFlags.Flag.AssociationShown);
            }
        }
    }

    /// <summary>
    /// Instant mode jumps straight to the end state for the current expanded value. Otherwise it
    /// restarts the timer and lets Update animate.
    /// </summary>
    private void StartExpandFade(bool instant = false) {
        if (instant) {
            fadeOn = false;
            expandAreaCanvasGroup.alpha = expanded ? 1f : 0f;
            expansionBackgroundRect.sizeDelta = new Vector2(expansionBackgroundRect.sizeDelta.x, expanded ? expandedHeight : 0f);
            expansionMaskRect.sizeDelta = new Vector2(expansionMaskRect.sizeDelta.x, expanded ? expandedHeight : 0f);
        } else {
            fadeOn = true;
            expandFadeTimer.delay = expandFadeTime;
            expandFadeTimer.Reset();
        }
    }

    // This is just an inversion of Expand().
    // I dont remember why it was inverted so this is backwards compatability :)
    public void ExpandInverted(bool expand) {
        // Passes the opposite value to Expand.
        Expand(!expand);
    }

    public void SetVotes(int value) {
        // Repeating the same count skips the like-state rewrite.
        if (value != votes) {
            Votes = value;
        }
    }

    public bool IsExpanded {
        get { return expanded; }
    }

    private void SetAssociationByIndexToAssociation(int index, CommandmentAssociation association) {
        // Index out of bounds. Do nothing.
        if (index < 0 || index >= associationsGraphics.Count) {
            return;
        }

        associationsGraphics[index].SetToAssociation(association);
    }

    /// <summary>
    /// Reapplies the stored Alpha so the UninteractableAlpha multiplier follows the new state. Only
    /// active child Selectables are changed, since inactive ones are not returned by the lookup.
    /// </summary>
    public void SetInteractable(bool value) {
        IsInteractable = value;
        SetAlpha(Alpha);

        // Apply interactivity to children UI components too
        Selectable[] uiSelectables = GetComponentsInChildren<Selectable>();
        foreach (Selectable s in uiSelectables) {
            s.interactable = value;
        }
    }

    /// <summary>
    /// Alpha is stored unscaled, so turning interactivity back on restores the full value. For
    /// example, 0.75 while not interactable shows as 0.1125.
    /// </summary>
    public void SetAlpha(float value) {
        Alpha = Mathf.Clamp01(value);
        canvasGroup.alpha = Alpha * (IsInteractable ? 1f : UninteractableAlpha);
    }

    public void Highlight(float duration) {
        commandmentGUI.Highlight(duration);
    }

    private void TurnOffBlessCondemnedVisual() {
        lifeMeter.color = lifemeterOriginalColor;
        blessParent.SetActive(false);
        condemnParent.SetActive(false);

        // Both buttons are shown only when a commandment exists and still has bless or condemn
        // actions left.
        bool state = currentCommandment != null ? currentCommandment.HasBlessCondemnActionsLeft : false;
        blessButton.gameObject.SetActive(state);
        condemnButton.gameObject.SetActive(state);
    }

    /// <summary>
    /// Stops with a notification if the influence cost cannot be covered. The blessing and its
    /// visual apply only while the commandment still has actions left.
    /// </summary>
    public void BlessCommandment() {
        if (!GodCurrency.instance.HasCurrency(Values.commandment.influenceCost)) {
            GodCurrencyNotification.Notify(string.Format("Not enough Influnce! Needed amount: {0}", Values.commandment.influenceCost), true, GetHashCode());
            return;
        }
        if (privateCurrentCommandment.HasBlessCondemnActionsLeft) {
            privateCurrentCommandment.BlessCommandment();
            SetToBlessedVisual();
        }
    }

    /// <summary>
    /// Hides both action buttons and tints the life meter cyan.
    /// </summary>
    private void SetToBlessedVisual() {
        blessParent.SetActive(true);
        blessButton.gameObject.SetActive(false);
        condemnButton.gameObject.SetActive(false);
        lifeMeter.color = Color.cyan;
    }

    /// <summary>
    /// Same checks as BlessCommandment, but condemns instead.
    /// </summary>
    public void CondemnCommandment() {
        if (!GodCurrency.instance.HasCurrency(Values.commandment.influenceCost)) {
            GodCurrencyNotification.Notify(string.Format("Not enough Influnce! Needed amount: {0}", Values.commandment.influenceCost), true, GetHashCode());
            return;
        }
        if (privateCurrentCommandment.HasBlessCondemnActionsLeft) {
            privateCurrentCommandment.CondemnCommandment();
            SetToCondemnedVisual();
        }
    }

    /// <summary>
    /// Hides both action buttons and tints the life meter red.
    /// </summary>
    private void SetToCondemnedVisual() {
        condemnParent.SetActive(true);
        blessButton.gameObject.SetActive(false);
        condemnButton.gameObject.SetActive(false);
        lifeMeter.color = Color.red;
    }
}
