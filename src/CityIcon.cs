using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A city's symbol, with the city's name on its tooltip.
/// </summary>
public class CityIcon : MonoBehaviour
{
    public Image citySymbol;

    private City _targetCity;
    public City targetCity
    {
        get { return _targetCity; }
        set
        {
            _targetCity = value;
            citySymbol.sprite = value.citySymbolSprite;
        }
    }

    public void Initialize(City city)
    {
        targetCity = city;
        GetComponent<Tooltip>()._text = city.CityName;
    }
}
