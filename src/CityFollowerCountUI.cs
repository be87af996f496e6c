/*
 * Binds a city to a target-city button and shows that city's name, which UpdateText refreshes on
 * demand.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CityFollowerCountUI : MonoBehaviour
{
  public Text cityName;
  public TargetCityButton cityButton;

  public Func<int, string> CountFormat { get; set; } = n => n.ToString();

  public City City
  {
    get => this.cityButton.GetTargetCity();
    set
    {
      this.cityButton.SetTargetCity(value);
      this.cityName.text = this.City.CityName;
    }
  }

  public void UpdateText() => this.cityName.text = this.City.CityName;
}
