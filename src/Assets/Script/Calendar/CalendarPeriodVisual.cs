/*
 * One calendar period entry. It shows a localized title, a period symbol, a season backdrop, a
 * highlight for the current period, and an icon and warning for each challenged city. Set stores
 * the text keys so a language change can re-read them. City icons are kept in a list that grows or
 * shrinks to match each call.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CalendarPeriodVisual : MonoBehaviour
{
    [SerializeField]
    private Text titleText;

    [Header("Warnings")]
    [SerializeField]
    private Text warningText;

    [SerializeField]
    private Transform cityListParent;

    [SerializeField]
    private GameObject cityIconPrefab;

    [Header("Highlight")]
    [SerializeField]
    private Image backgroundImage;

    [SerializeField]
    private Color standardBackgroundColor;

    [SerializeField]
    private Color activeBackgroundColor;

    [Header("Other")]
    [SerializeField]
    private GameObject[] periodSymbols;

    [SerializeField]
    private GameObject rainParent;

    [SerializeField]
    private GameObject dryParent;

    [SerializeField]
    private GameObject normalParent;

    /// <summary>
    /// Kept so OnChangeLanguage can re-read the texts without another Set call.
    /// </summary>
    string titleTextKey;
    string warningsTextKey;

    /// <summary>
    /// Icon slots reused across Set calls; index i always shows city i.
    /// </summary>
    List<CityIcon> cityIcons = Memory.New<List<CityIcon>>();

    private void Awake()
    {
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    }

    void OnDestroy()
    {
        // Unsubscribes only while the manager still exists, avoiding creating one during teardown.
        if (LanguageManager.HasInstance)
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
    }

    private void DisablePeriodSymbols()
    {
        for (int i = 0; i < periodSymbols.Length; ++i)
        {
            periodSymbols[i].SetActive(false);
        }
    }

    /// <summary>
    /// The index must be within periodSymbols, so there must be at least as many symbols as
    /// periods.
    /// </summary>
    private void ActivatePeriodSymbol(int index)
    {
        periodSymbols[index].SetActive(true);
    }

    /// <summary>
    /// At most one backdrop is active; a season other than these three hides all of them.
    /// </summary>
    private void SetSeason(SeasonType season)
    {
        rainParent.SetActive(season == SeasonType.Rain);
        dryParent.SetActive(season == SeasonType.Dry);
        normalParent.SetActive(season == SeasonType.Temperate);
    }

    public void Set(int periodIndex, SeasonType season, bool isCurrentPeriod, List<City> starvingCities)
    {
        int periodNum = periodIndex + 1;
        // periodIndex 0 gives key CALENDAR_TEXT_PERIOD_1.
        titleTextKey = "CALENDAR_TEXT_PERIOD_" + periodNum; // Don't forget to update the localization file(s) when adding more periods!

        warningsTextKey = "CHALLENGE_STARVATION";

        titleText.text = LocalizationUtility.GetTextValue(titleTextKey);
        // An empty warning marks "no cities", which OnChangeLanguage checks.
        warningText.text = (starvingCities.Count > 0) ? LocalizationUtility.GetTextValue(warningsTextKey) : string.Empty;

        DisablePeriodSymbols();
        ActivatePeriodSymbol(periodIndex);
        SetSeason(season);

        // Toggle highlight!
        backgroundImage.color = isCurrentPeriod ? activeBackgroundColor : standardBackgroundColor;

        for (int i = 0; i < starvingCities.Count; ++i)
        {
            CityIcon icon;
            // Spawns a new icon only when the list runs out of existing ones.
            if (i >= cityIcons.Count)
            {
                icon = PrefabHelper.Spawn<CityIcon>(cityIconPrefab, cityListParent);
                icon.GetComponent<Tooltip>().enabled = false; // We want name on tooltip container
                cityIcons.Add(icon);
            }
            else
            {
                icon = cityIcons[i];
            }

            icon.Initialize(starvingCities[i]);
        }

        // Removes extras from the end: five icons and two cities destroy three.
        while (cityIcons.Count > starvingCities.Count)
        {
            Object.Destroy(cityIcons[cityIcons.Count - 1].gameObject);
            cityIcons.RemoveLast();
        }
    }

    void OnChangeLanguage(LanguageManager p_manager)
    {
        titleText.text = LocalizationUtility.GetTextValue(titleTextKey);
        // Refreshes the warning only if it is showing, so an empty warning stays empty.
        if (!string.IsNullOrEmpty(warningText.text))
            warningText.text = LocalizationUtility.GetTextValue(warningsTextKey);
    }
}
