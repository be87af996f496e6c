/*
 * Detail popup for one follower. OpenPopup checks the follower, builds need keys once, rewrites
 * identity text only when the follower changes, takes mood sprites from the home city's
 * FollowerFeedback, refreshes and notifies the right-side windows. ClosePopup clears the
 * follower's selection highlights and active flag and hides the object. While the object is
 * active, Update recomputes every indicator from the follower each frame, so OpenPopup must run
 * first to set selectedFollower and followerFeedback. Name-field events handle renaming and its
 * sounds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FollowerPopup : MonoBehaviour
{
    #region inspector
    [Header("Identity")]
    [SerializeField]
    private FilteredInputField nameField;
    [SerializeField]
    private Text CityNameText;
    [SerializeField]
    private CityIcon CityIcon;


    [Header("Happiness")]
    [SerializeField]
    private Image HappinessImage;

    [Header("WorkTime")]
    [SerializeField]
    private Image workTimeFill;
    [SerializeField]
    private Image workTimeArrows;
    [SerializeField]
    private Sprite workTimeRestingArrowSprite;
    [SerializeField]
    private Sprite workTimeWorkingArrowSprite;
    [SerializeField]
    private Color fullWorktimeColor;
    [SerializeField]
    private Color noWorktimeColor;
    [SerializeField]
    private float percentForNoWorkTimeColor;

    [Header("Hunger")]
    [SerializeField]
    private Image[] FoodStorageSymbols;
    [SerializeField]
    private Image[] FoodEatenSymbols;
    [SerializeField]
    private Image HungerBar;
    /// <summary>
    /// Entries 1 and 2 mark the bar's ends and entry 0 is the marker moved to the hungerLevel
    /// threshold, so at least three are needed.
    /// </summary>
    [SerializeField]
    private Image[] HungerSymbols;

    [Header("Fertility")]
    [SerializeField]
    private Image[] FertilitySymbols;

    [Header("Doing")]
    [SerializeField]
    private Text ActionText;
    [SerializeField]
    private Text ActionReasonText;

    [SerializeField]
    private string doingFirsPartKey;
    [SerializeField]
    private string actionStringStartKey;
    [SerializeField]
    private string reasonStringStartKey;
    [SerializeField]
    private string cityNameOfKey = "FOLLOWERPOPUP_TEXT_NAME_OF";

    [Header("Age")]
    [SerializeField]
    private Image ageFill;

    [Header("Follower Needs")]

    [SerializeField]
    private LocalizedTextMultiKey needsMultiKey;

    [Header("Other")]
    [SerializeField]
    private Color NormalColor;
    [SerializeField]
    private Color GrayedColor;
    /// <summary>
    /// Kept after ClosePopup, so reopening the same follower skips the identity refresh in
    /// OpenPopup.
    /// </summary>
    [NonSerialized]
    public Follower selectedFollower;
    /// <summary>
    /// Taken from the follower's home city on each open; SetHappinessImage reads its sprites and
    /// keys, so it is set before UpdateGraphics.
    /// </summary>
    private FollowerFeedback followerFeedback;

    [Header("Snap Button")]
    [SerializeField]
    private CameraTransform cameraRig;
    [SerializeField]
    private float distanceFromSnapTarget;
    [SerializeField]
    private float angleUpwardFromSnapTarget;


    [Header("References")]
    [SerializeField]
    private RightWindows rightWindows;
    #endregion

    #region updating graphic Indicators
    private string[] needKeys;
    /// <summary>
    /// Need keys are built on the first OpenPopup rather than in Start.
    /// </summary>
    private bool initialized = false;

    private void Init()
    {
        initialized = true;

        InitNeedKeys();
    }

    private void Start()
    {
        // These handlers are removed in OnDestroy, so the field stops calling into this popup once
        // it is destroyed.
        nameField.OnTextSubmitted += SetFollowerName;
        nameField.OnSubmittingError += OnSetFollowerNameError;
        nameField.OnTypingStarted += SetFollowerNameStarted;

        foreach (Image i in FoodEatenSymbols)
        {
            i.enabled = false;
        }
    }

    private void OnDestroy()
    {
        nameField.OnTextSubmitted -= SetFollowerName;
        nameField.OnSubmittingError -= OnSetFollowerNameError;
        nameField.OnTypingStarted -= SetFollowerNameStarted;
    }

    private void Update()
    {
        // Runs every frame while the popup is active, so all indicators follow the follower live.
        UpdateGraphics();
    }

    public void UpdateGraphics()
    {
        SetHappinessImage();
        SetHungerImages();
        SetFertilityImages();
        SetWorkTime();
        SetAge();
        SetExpectationNeeds();
        UpdateActionText();
    }

    /// <summary>
    /// Updates the action text.
    /// </summary>
    private void UpdateActionText()
    {
        string textPart1 = LocalizationUtility.GetTextValue(GetCurrentActionKey());
        string textPart2 = LocalizationUtility.GetTextValue(GetCurrentActionReasonKey());

        // Both halves are localized from keys built from the agent's current order and its reason,
        // then joined with no separator.
        ActionText.text = textPart1 + textPart2;
    }

    /// <summary>
    /// Inits the need keys.
    /// </summary>
    private void InitNeedKeys()
    {
        // One key for each Need value from 0 to 5, made from the prefix plus the enum name in
        // upper case.
        needKeys = Memory.NewArray<string>(6);

        for (int i = 0; i < needKeys.Length; i++)
        {
            needKeys[i] = "POPUP_CITYNEEDS_TEXT_" + ((Need)i).ToString().ToUpper();
        }
    }

    /// <summary>
    /// Returns the need key by need.
    /// </summary>
    /// <param name="need">Need.</param>
    private string GetNeedKeyByNeed(Need need)
    {
        // Needs outside the table map to an empty key.
        if (needKeys.Length == 0 || (int)need >= needKeys.Length)
        {
            return string.Empty;
        }

        return needKeys[(int)need];
    }

    /// <summary>
    /// Opens the popup for the given follower
    /// </summary>
    /// <param name="follower">The selected follower.</param>
    public void OpenPopup(Follower follower)
    {
        // A missing, dead or inactive follower closes the popup instead of opening it.
        if (follower == null || follower.CheckDeath() || follower.isActiveFollower == false)
        {
            ClosePopup();
        }
        else {
            if (!initialized)
            {
                Init();
            }

            gameObject.SetActive(true);
            // Identity text is rewritten only on a change of follower, so a repeat open does not
            // reset the name field.
            if (follower != selectedFollower)
            {
                this.selectedFollower = follower;
                nameField.DefaultText = Maybe.Just<string>(selectedFollower.GetFollowerNameWithIndex().ToUpper());
                nameField.Text = selectedFollower.CurrentName.ToUpper();
                CityNameText.text =
                    LocalizationUtility.GetTextValue(cityNameOfKey)
                    + follower.GetBirthCityName().ToUpper();
            }
            // The city icon, feedback source and graphics refresh on every open.
            this.CityIcon.Initialize(selectedFollower.homeCity);

            followerFeedback = follower.homeCity.feedbackControls.huts;
            UpdateGraphics();
            TutorialFlags.Set(TutorialFlags.Flag.FollowerPopupShown);
            this.rightWindows.OnRightWindowOpened();
        }
    }

    /// <summary>
    /// Safely closes popup.
    /// </summary>
    public void ClosePopup()
    {
        // Unity's bool check skips null or destroyed followers. Clearing isActiveFollower means a
        // later OpenPopup for this follower closes again until it is set active.
        if (selectedFollower)
        {
            selectedFollower.HighlightFollower(Follower.HighlightedBy.FollowerSelection, false);
            if (selectedFollower.homeHut)
            {
                selectedFollower.homeHut.HighlightHut(Hut.HighlightedBy.FollowerSelection, false);
            }
            selectedFollower.isActiveFollower = false;
        }

        gameObject.SetActive(false);
        TutorialFlags.Clear(TutorialFlags.Flag.FollowerPopupShown);
    }

    private void SetHappinessImage()
    {
        FollowerValues values = Values.follower;
        // Uses the same thresholds, sprites and keys as the overlay's mood icon, so both views
        // agree.
        if (selectedFollower.happiness >= values.happyHappiness)
        {
            HappinessImage.sprite = followerFeedback.moodHappyIcon;
            HappinessImage.gameObject.transform.GetComponent<LocalizedTooltip>().SetKey(followerFeedback.moodHappyTooltipKey);
        }
        else if (selectedFollower.happiness <= values.unhappyHappiness)
        {
            HappinessImage.sprite = followerFeedback.moodUnhappyIcon;
            HappinessImage.gameObject.transform.GetComponent<LocalizedTooltip>().SetKey(followerFeedback.moodUnhappyTooltipKey);
        }
        else
        {
            HappinessImage.sprite = followerFeedback.moodNeutralIcon;
            HappinessImage.gameObject.transform.GetComponent<LocalizedTooltip>().SetKey(followerFeedback.moodNeutralTooltipKey);
        }
    }

    private void SetWorkTime() 
    {
        // Example: MaxStamina 100 at efficiency 0.8 gives 80, so 20 stamina fills 0.25; with
        // percentForNoWorkTimeColor 0.3 that shows the no-work colour.
        float max = selectedFollower.MaxStamina * Values.follower.FollowerStaminaEfficiency(selectedFollower);
        float percentage = selectedFollower.CurrentStamina / max;

        workTimeFill.fillAmount = percentage;
        if (percentage <= percentForNoWorkTimeColor)
        {
            workTimeFill.color = noWorktimeColor;
        }
        else
        {
            workTimeFill.color = fullWorktimeColor;
        }

        string action = selectedFollower.agent.GetCurrentActionString();
        // Exact match on the action name; every other action shows the working arrows.
        if (action == "Rest")
        {
            workTimeArrows.sprite = workTimeRestingArrowSprite;
        }
        else
        {
            workTimeArrows.sprite = workTimeWorkingArrowSprite;
        }
    }

    private void SetAge()
    {
        float agePerc = (float)(selectedFollower.age) / (float)(selectedFollower.maxAge);
        // Clamped so a follower past maxAge still shows a full bar.
        ageFill.fillAmount = Mathf.Clamp(agePerc, 0.0f, 1.0f);
    }

    private void SetHungerImages()
    {
        FollowerValues values = Values.follower;
        float storedFood = selectedFollower.food / Follower.MaxFood;

        // Example: 5 symbols with food at 0.6 of MaxFood gives 3, so symbols 0 to 2 show.
        int amountOfStoredFood = Mathf.RoundToInt((float)FoodStorageSymbols.Length * storedFood);

        for (int i = 0; i < FoodStorageSymbols.Length; i++)
        {
            FoodStorageSymbols[i].enabled = i < amountOfStoredFood;
        }

        float fullHungerPerc = selectedFollower.hunger / values.hungerMax;
        // Inverted so the bar shrinks as hunger rises: hunger 25 of hungerMax 100 fills 0.75.
        HungerBar.fillAmount = 1.0f - fullHungerPerc;

        // With end symbols at x -100 and 100 the width is 200; hungerLevel 40 of 100 then gives
        // 200 × 0.6 = 120, and adding the left end's -100 puts the marker at 20, matching the
        // inverted fill.
        float entireBarWidth = Mathf.Abs(HungerSymbols[1].rectTransform.anchoredPosition.x) + HungerSymbols[2].rectTransform.anchoredPosition.x;

        float independentPerc = (selectedFollower.hungerLevel / values.hungerMax);
        float impepedentBarWidth = entireBarWidth * (1.0f - independentPerc);

        float xPos = impepedentBarWidth + HungerSymbols[1].rectTransform.anchoredPosition.x;
        HungerSymbols[0].rectTransform.anchoredPosition = new Vector2(xPos, 0.0f);
    }

    private void SetFertilityImages()
    {
        FollowerValues values = Values.follower;
        float fertilityRaising = selectedFollower.fertility / values.fertilityPop;

        // Index of the last existing child, -1 when there are none; symbols up to it are drawn
        // normal, later ones grayed.
        int amountOfChildren = selectedFollower.children.Count - 1;
        for (int i = 0; i < FertilitySymbols.Length; i++)
        {
            Image imageBackground = FertilitySymbols[i].transform.GetChild(0).GetComponent<Image>();
            Image imageFilling = FertilitySymbols[i].transform.GetChild(1).GetComponent<Image>();
            imageBackground.fillAmount = 0.0f;

            //Coloring
            if (i <= amountOfChildren)
            {
                FertilitySymbols[i].color = NormalColor;
                imageFilling.color = NormalColor;
            }
            else
            {
                FertilitySymbols[i].color = GrayedColor;
                imageFilling.color = GrayedColor;
            }

            //Fertility raising
            if (i == amountOfChildren + 1)
            {
                imageBackground.fillAmount = fertilityRaising;
            }
        }
    }
    #endregion

    private string GetCurrentActionKey()
    {
        // The key is the prefix key followed by the agent's order name.
        string currentActionKey = actionStringStartKey;
        string actionString = selectedFollower.agent.GetCurrentOrderString();
        // all action lang keys are upper cases for some reason
        currentActionKey += actionString.ToUpper();
        return currentActionKey;
    }

    private string GetCurrentActionReasonKey()
    {
        string currentActionReasonKey = reasonStringStartKey;
        string actionReasonString = selectedFollower.agent.GetCurrentOrderReasonString();
        currentActionReasonKey += actionReasonString.ToUpper();
        return currentActionReasonKey;
    }

    #region buttons
    public void SnapTo()
    {
        if (selectedFollower != null)
        {
            selectedFollower.SnapTo();
        }
    }

    public void SetExpectationNeeds()
    {
        if (!selectedFollower) { return;  }
        // Each returned need fills the multi-key slot with the same index, so localizedKeys must
        // have room for every need returned.
        Need[] needs = selectedFollower.needs.GetHighestTwoNeeds();
        for (int i = 0; i < needs.Length; i++)
        {
            needsMultiKey.localizedKeys[i] = GetNeedKeyByNeed(needs[i]);
        }
        needsMultiKey.UpdateText();
    }

    public void ShowInformationPage()
    {
        InformationPanel.instance.Open("FollowerPopup", true);
    }
    #endregion

    #region rename follower SFX
    private void SetFollowerNameStarted()
    {
        AudioClip audioSelected = GlobalSFXStore.StoreUI.renameSelected;
        // Each sound is optional; a missing clip plays nothing.
        if (audioSelected != null) { SFXPlayer.Instance.PlayOneShot(audioSelected, 1f); }
    }

    private void SetFollowerName(string name)
    {
        // Applies the submitted name, then plays the confirm sound if one is set.
        selectedFollower.CurrentName = name;
        AudioClip clip = GlobalSFXStore.StoreUI.renameOK;
        if (clip != null) { SFXPlayer.Instance.PlayOneShot(clip, 1f); }
    }

    private void OnSetFollowerNameError(string name)
    {
        AudioClip clip = GlobalSFXStore.StoreUI.renameError;
        if (clip != null) { SFXPlayer.Instance.PlayOneShot(clip, 1f); }
    }
    #endregion
}
