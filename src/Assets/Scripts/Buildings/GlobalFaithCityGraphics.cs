using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A city's line in the global faith display's city list: symbol, name and the city's faith meter.
/// </summary>
public class GlobalFaithCityGraphics : MonoBehaviour
{
    [SerializeField]
    private Image citySymbol;
    [SerializeField]
    private Text cityName;
    [SerializeField]
    private Image faithMeter;

    /// <summary>
    /// Show the given city.
    /// </summary>
    public void SetCity(City p_city)
    {
        citySymbol.sprite = p_city.citySymbolSprite;
        cityName.text = p_city.CityName;
        faithMeter.fillAmount = Mathf.Clamp(p_city.cProps.faith.GetCurrentFaithUnits() / GlobalFaith.maxCityFaith, 0.0f, 1.0f);
    }
}
