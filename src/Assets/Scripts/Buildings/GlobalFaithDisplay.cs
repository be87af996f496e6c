using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script manages the display of the global faith meter.
/// Gets its data from a GlobalFaith component.
/// </summary>
public class GlobalFaithDisplay : MonoBehaviour
{
    /// <summary>
    /// Fill image whose fillAmount shows global faith as a fraction of maximumFaithUnits.
    /// </summary>
    [SerializeField]
    private Image globalFaithMeter;
    [SerializeField]
    private GlobalFaith globalFaith;

    #region Indicator bars
    [Header("Indicators")]
    [SerializeField]
    private GameObject hateIndicator;
    [SerializeField]
    private GameObject indifferenceIndicator;
    [SerializeField]
    private GameObject loveIndicator;
    #endregion

    #region City list
    [Header("City List")]
    public GameObject cityGraphicsPrefab;
    public RectTransform cityGraphicsParent;
    public float spacing;
    public float margin;
    private float calculatedSpacing;

    /// <summary>
    /// Holds every graphic instantiated for the list, so ClearCityList can destroy them all before
    /// each rebuild.
    /// </summary>
    private List<GameObject> cityGraphics = Memory.New<List<GameObject>>();

    /// <summary>
    /// Starts at 0, so the first meter and list build happens on the first frame where global faith
    /// differs from 0.
    /// </summary>
    private float currentGlobalFaith;
    #endregion

    /// <summary>
    /// Register/unregister all needed events
    /// </summary>
    private void Awake()
    {
        //Set various variables
        calculatedSpacing = (cityGraphicsPrefab.transform as RectTransform).rect.height + spacing;

        //Register cityproduction events
        globalFaith.map.OnCityCreated += OnCityChange;
        globalFaith.map.OnCityRemoved += OnCityChange;
        globalFaith.map.OnCityRaized += OnCityChange;
        globalFaith.map.OnCityUnraized += OnCityChange;
    }

    /// <summary>
    /// Removes the same four handlers added in Awake, so the map does not keep calling into a
    /// destroyed display.
    /// </summary>
    private void OnDestroy()
    {
        //Unregister cityproduction events
        globalFaith.map.OnCityCreated -= OnCityChange;
        globalFaith.map.OnCityRemoved -= OnCityChange;
        globalFaith.map.OnCityRaized -= OnCityChange;
        globalFaith.map.OnCityUnraized -= OnCityChange;
    }

    void Update()
    {
        //Only rebuild the UI when the global faith changes
        if (currentGlobalFaith != globalFaith.GetGlobalFaith())
        {
            // Cached before rebuilding, so the next frame compares against the value now shown.
            currentGlobalFaith = globalFaith.GetGlobalFaith();
            UpdateFaithMeterGraphics();
            RebuildCityListGraphics();
        }
    }

    #region Faith meter
    /// <summary>
    /// The fill is faith divided by maximumFaithUnits, clamped to 0..1. For example, 30 of 120
    /// units gives 0.25, negative faith shows empty and overflow shows full.
    /// </summary>
    private void UpdateFaithMeterGraphics()
    {
        //Set fill
        globalFaithMeter.fillAmount = Mathf.Clamp(globalFaith.GetGlobalFaith() / globalFaith.values.maximumFaithUnits, 0.0f, 1.0f);
        
        UpdateFaithIndicators();
    }

    #region Indicator bars
    /// <summary>
    /// Update indicator lines showing where we are on the global faith meter.
    /// </summary>
    private void UpdateFaithIndicators()
    {
        //If we are higher or equal to the love threshold, turn on love indicator.
        if (globalFaith.GetGlobalFaith() >= globalFaith.values.loveFaithUnitThreshold)
        {
            // Exactly one indicator is active at a time. Love is tested first, so if the love
            // threshold is not above the hate threshold, love wins.
            loveIndicator.SetActive(true);
            indifferenceIndicator.SetActive(false);
            hateIndicator.SetActive(false);
        }
        else if (globalFaith.GetGlobalFaith() >= globalFaith.values.hateFaithUnitThreshold)//If we're higher or equal to the hate threshold, turn on indifference indicator.
        {
            loveIndicator.SetActive(false);
            indifferenceIndicator.SetActive(true);
            hateIndicator.SetActive(false);
        }
        else//Else, just turn on hate indicator.
        {
            loveIndicator.SetActive(false);
            indifferenceIndicator.SetActive(false);
            hateIndicator.SetActive(true);
        }
    }
    #endregion
    #endregion

    #region City list
    /// <summary>
    /// Destroy all current city graphics, and then create new ones.
    /// </summary>
    private void RebuildCityListGraphics()
    {
        ClearCityList();

        //Count valid cities.
        int cityCount = 0;
        // Valid cities are counted in a first pass so the panel height is set before any graphic
        // is placed.
        List<City> cities = globalFaith.map.cities;
        for (int cityIndex = 0; cityIndex < cities.Count; cityIndex++)
        {
            if (CityValidForList(cities[cityIndex]))
            {
                cityCount++;
            }
        }
        // Height is calculatedSpacing per city plus a margin at top and bottom. For example, a
        // 40-high prefab with spacing 10, margin 5 and 3 cities gives 50 * 3 + 10 = 160.
        SetPanelHeightBasedOnCount(cityCount);

        //Build a graphic foreach city.
        int currentCity = 0;
        // currentCity counts only valid cities, so null or razed cities leave no gaps in the list.
        for (int cityIndex = 0; cityIndex < cities.Count; cityIndex++)
        {
            if (CityValidForList(cities[cityIndex]))
            {
                BuildCityGraphicByIndex(cities[cityIndex], currentCity);
                currentCity++;
            }
        }
    }

    /// <summary>
    /// Checks if a given city is a valid one for the city list.
    /// </summary>
    private bool CityValidForList(City p_city)
    {
        //Make sure city is not null, and not razed.
        return p_city && !p_city.isRazed;
    }

    /// <summary>
    /// Sets the height of the panel based on given amount of cities.
    /// </summary>
    private void SetPanelHeightBasedOnCount(int p_count)
    {
        // sizeDelta is a Vector2, so the z of this Vector3 is dropped.
        cityGraphicsParent.sizeDelta = new Vector3(cityGraphicsParent.sizeDelta.x, calculatedSpacing * p_count + margin * 2);
    }

    /// <summary>
    /// Build a city graphic for the city at the given index.
    /// </summary>
    /// <param name="p_city"> The city to build a graphic for</param>
    private void BuildCityGraphicByIndex(City p_city, int p_index)
    {
        // p_index counts only valid cities, so it stays below the count of all cities when called
        // from RebuildCityListGraphics.
        if (p_index < 0 || p_index >= globalFaith.map.cities.Count)
            return;
        //Instantiate graphic.
        GameObject cityGraphic = Instantiate(cityGraphicsPrefab, cityGraphicsParent, false);

        //Calculate where the graphic should go, then move it.
        float offsetFromTop = calculatedSpacing * transform.localScale.y * p_index;
        // Each row moves down by spacing scaled by this object's y scale. For example, spacing 50,
        // scale 1 and index 2 give y = -margin - 100.
        cityGraphic.transform.localPosition = new Vector3(0.0f, -margin - offsetFromTop);

        //Initialize the graphic with the given city.
        cityGraphic.GetComponent<GlobalFaithCityGraphics>().SetCity(p_city);

        //Add graphic to list.
        cityGraphics.Add(cityGraphic);
    }

    /// <summary>
    /// Clear and destroy all GameObjects in the CityGraphics array. 
    /// </summary>
    private void ClearCityList()
    {
        for (int cityGraphicIndex = 0; cityGraphicIndex < cityGraphics.Count; cityGraphicIndex++)
        {
            // Destroy takes effect at the end of the frame; the list is emptied right after so no
            // stale references stay.
            Destroy(cityGraphics[cityGraphicIndex]);
        }

        cityGraphics.Clear();
    }


    /// <summary>
    /// Raiser of cities had an event, so update graphics.
    /// </summary>
    private void OnCityChange(City p_city)
    {
        // Any city event rebuilds the whole list; p_city itself is not used.
        RebuildCityListGraphics();
    }
    #endregion
}
