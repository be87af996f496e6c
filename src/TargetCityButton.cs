/*
 * Shows a city's symbol and, when clicked, selects that city and snaps to it. SetTargetCity must
 * run before the first click, since the click handler uses the stored city.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class TargetCityButton : MonoBehaviour
{
  public Image citySymbol;
  private City targetCity;
  private Button button;

  public Button Button
  {
    get
    {
      if (this.button == null)
        this.button = this.GetComponent<Button>();
      return this.button;
    }
  }

  private void Awake() => this.Button.onClick.AddListener(new UnityEngine.Events.UnityAction(this.SelectTargetCity));

  public City GetTargetCity() => this.targetCity;

  public void SetTargetCity(City city)
  {
    this.targetCity = city;
    this.citySymbol.sprite = city.citySymbolSprite;
  }

  private void SelectTargetCity() => this.targetCity.SelectAndSnapTo();
}
