/*
 * Drives the calendar panel: opening, closing, toggling and refreshing its per-period entries.
 * Opening rebuilds the entries, plays a sound, activates the panel and clears the animator's
 * Closing flag. Closing sets Closing, which leaves the GameObject active. Both keep openPanel, the
 * escape-menu item and the CalendarShown tutorial flag in step. While the panel is open, each age
 * update rebuilds the entries so the current-period highlight and challenge warnings stay current.
 */
using System.Collections.Generic;
using Smooth.Pools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controls UI logic for the Calendar, including opening,
/// closing, and updating GUI.
/// </summary>
public class CalendarGUI : GameTimeSystem, IAgeUpdate
{
    #region Public Variables
    public Animator panelAnim;
    public CalendarProgressionSystem calendarPS;
    #endregion

    #region SerializeField Variables
    [Header("References")]
    [SerializeField]
    private EscapeMenuItem escapeItem;

    public SeasonManager seasonManager;
    public ChallengeSystem cSystem;

    [Header("Period Visuals")]
    [SerializeField]
    private Transform periodVisualParent;

    [SerializeField]
    private GameObject periodVisualPrefab;

    [Header("Other")]
    [SerializeField]
    private Scrollbar scrollbar;
    #endregion

    #region Private Variables
    /// <summary>
    /// Created on first build with one entry per period, then reused.
    /// </summary>
    List<CalendarPeriodVisual> visuals;

    /// <summary>
    /// Whether the panel is open or closed.
    /// </summary>
    private bool openPanel = false;

    /// <summary>
    /// Whether the panel is open or closed.
    /// </summary>
    public bool IsOpen { get { return openPanel; } }
    #endregion

    protected override void OnDisable()
    {
        base.OnDisable();
        // Hides the panel object whenever this component is disabled, whatever openPanel holds.
        panelAnim.gameObject.SetActive(false);
    }

    #region Open and Close
    /// <summary>
    /// Loads panel text with relevant values from calendar system and opens panel.
    /// </summary>
    public void OpenPanel()
    {
        // The entries are filled before the panel becomes visible, so stale data never shows.
        BuildPeriodVisuals();

        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.calendarOpen);

        panelAnim.gameObject.SetActive(true);
        // Clears a pending close so the animator can play the open state.
        panelAnim.SetBool("Closing", false);
        openPanel = true;

        // make sure scrollbars are visible
        scrollbar.value = 1;

        escapeItem.SetState(true);

        TutorialFlags.Set(TutorialFlags.Flag.CalendarShown);
        // CalendarEverShown is never cleared here, unlike CalendarShown.
        TutorialFlags.Set(TutorialFlags.Flag.CalendarEverShown);
    }

    /// <summary>
    /// Closes panel.
    /// </summary>
    public void ClosePanel() //close panel
    {
        SFXPlayer.Instance.PlayOneShot(GlobalSFXStore.StoreUI.calendarClose);

        panelAnim.SetBool("Closing", true);
        openPanel = false;

        escapeItem.SetState(false);

        TutorialFlags.Clear(TutorialFlags.Flag.CalendarShown);
    }

    /// <summary>
    /// Opens panel if closed, closes panel if open.
    /// </summary>
    public void TogglePanel()
    {
        if (!openPanel)
        {
            OpenPanel();
        }
        else
        {
            ClosePanel();
        }
    }

    #endregion

    #region Other Methods

    private void BuildPeriodVisuals()
    {
        if (visuals == null)
        {
            visuals = Memory.NewList<CalendarPeriodVisual>(CalendarProgressionSystem.periodsPerCycle);
            for (int i = 0; i < CalendarProgressionSystem.periodsPerCycle; ++i)
            {
                visuals.Add(PrefabHelper.Spawn<CalendarPeriodVisual>(periodVisualPrefab, periodVisualParent));
            }
        }

        for (int i = 0; i < CalendarProgressionSystem.periodsPerCycle; ++i)
        {
            // Periods are 1-indexed and visuals 0-indexed: visuals[0] shows period 1.
            int periodNum = i + 1; // because periods are 1-indexed

            CalendarPeriodVisual visual = visuals[i];
            // The pooled list goes back to the pool right after Set, which only reads it during
            // the call.
            List<City> challenegdCitiesForPeriod = ListPool<City>.Instance.Borrow();
            var challengesByPeriod = cSystem.GetChallengeListByPeriod(periodNum);
            foreach (var challenge in challengesByPeriod)
            {
                challenegdCitiesForPeriod.Add(challenge.GetCity);
            }

            // Highlighted only when this period equals the calendar's current period.
            visual.Set(i, seasonManager.GetSeasonInPeriod(periodNum), periodNum == calendarPS.currentPeriod, challenegdCitiesForPeriod);

            ListPool<City>.Instance.Release(challenegdCitiesForPeriod);
        }
    }

    public void AgeUpdate()
    {
        // Skips the rebuild while closed, because OpenPanel rebuilds anyway.
        if (openPanel)
        {
            BuildPeriodVisuals();
        }
    }

    public void ShowInformationPage()
    {
        InformationPanel.instance.Open("Calendar");
    }
    #endregion
}
