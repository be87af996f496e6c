/*
 * Shows one city's opinion of another: both city symbols, a relation icon and a coloured feeling
 * word. SetInitialValues binds the CityOpinion and draws it. Update redraws only when the feeling,
 * the alliance flag or reachability changes, and the entry destroys itself once either city is
 * razed. The two click handlers select our city or their city.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class CityOpinionButton : MonoBehaviour
{
  public Image ourCitySprite;
  public TargetCityButton ourTargetCityButton;
  public Image theirCitySprite;
  public TargetCityButton theirTargetCityButton;
  public Image relationSprite;
  public Text feelingText;
  [Space]
  public Sprite warSprite;
  public Sprite allianceSprite;
  public Sprite likeFaceSprite;
  public Sprite dislikeFaceSprite;
  public Sprite indifferentFaceSprite;
  public Color hateColor;
  public Color dislikeColor;
  public Color indifferentColor;
  public Color likeColor;
  public Color loveColor;
  private CityOpinion cityOpinionShown;
  private bool areAllies;
  private CityFeelings feeling = CityFeelings.Indifference;
  /// <summary>
  /// Forces one redraw when a pair becomes reachable again, because the out-of-reach view replaced
  /// the sprite and text.
  /// </summary>
  private bool wasOutOfReach;

  public void SetInitialValues(City ourCity, City theirCity, CityOpinion cityOpinion)
  {
    this.ourTargetCityButton.citySymbol = this.ourCitySprite;
    this.ourTargetCityButton.SetTargetCity(ourCity);
    this.theirTargetCityButton.citySymbol = this.theirCitySprite;
    this.theirTargetCityButton.SetTargetCity(theirCity);
    this.cityOpinionShown = cityOpinion;
    this.SetDispositionSprite();
  }

  private void Update()
  {
    // The out-of-reach view is written every frame while the cities cannot reach each other.
    if (this.IsOutOfReach())
    {
      this.SetAsOutOfReach();
      this.wasOutOfReach = true;
    }
    else
    {
      CityFeelings currentFeeling = this.cityOpinionShown.GetCurrentFeeling();
      bool allianceActive = this.cityOpinionShown.allianceActive;
      // Nothing is redrawn while the feeling and the alliance flag match the last values drawn.
      if (!this.wasOutOfReach && this.feeling == currentFeeling && allianceActive == this.areAllies)
        return;
      this.SetDispositionSprite();
      this.feeling = currentFeeling;
      this.areAllies = allianceActive;
      this.wasOutOfReach = false;
    }
  }

  private void SetDispositionSprite()
  {
    // Destroy takes effect at the end of the frame, so the rest of this method still runs for
    // razed cities.
    if (this.cityOpinionShown.theirCity.isRazed || this.cityOpinionShown.ourCity.isRazed)
      Object.Destroy(this.gameObject);
    if (this.IsOutOfReach())
    {
      this.SetAsOutOfReach();
    }
    else
    {
      // War outranks alliance; with neither, the sprite is cleared so that the feeling switch
      // below can put a face there.
      if (this.cityOpinionShown.atWar)
        this.relationSprite.sprite = this.warSprite;
      else if (this.cityOpinionShown.allianceActive)
        this.relationSprite.sprite = this.allianceSprite;
      else
        this.relationSprite.sprite = null;
      string text = string.Empty;
      Color color = Color.white;
      // Hate shares the dislike face and Love shares the like face; they differ only in word and
      // colour. Example: not at war, allied, feeling Hate gives the alliance icon with HATE in
      // hateColor.
      switch (this.cityOpinionShown.GetCurrentFeeling())
      {
        case CityFeelings.Dislike:
          text = "DISLIKE";
          color = this.dislikeColor;
          if (this.relationSprite.sprite == null)
          {
            this.relationSprite.sprite = this.dislikeFaceSprite;
            break;
          }
          break;
        case CityFeelings.Hate:
          text = "HATE";
          color = this.hateColor;
          if (this.relationSprite.sprite == null)
          {
            this.relationSprite.sprite = this.dislikeFaceSprite;
            break;
          }
          break;
        case CityFeelings.Indifference:
          text = "INDIFFERENT";
          color = this.indifferentColor;
          if (this.relationSprite.sprite == null)
          {
            this.relationSprite.sprite = this.indifferentFaceSprite;
            break;
          }
          break;
        case CityFeelings.Like:
          text = "LIKE";
          color = this.likeColor;
          if (this.relationSprite.sprite == null)
          {
            this.relationSprite.sprite = this.likeFaceSprite;
            break;
          }
          break;
        case CityFeelings.Love:
          text = "LOVE";
          color = this.loveColor;
          if (this.relationSprite.sprite == null)
          {
            this.relationSprite.sprite = this.likeFaceSprite;
            break;
          }
          break;
      }
      this.feelingText.text = text;
      this.feelingText.color = color;
    }
  }

  public void CityButtonClickA()
  {
    if (this.cityOpinionShown == null)
      return;
    this.cityOpinionShown.ourCity.SelectCity();
  }

  public void CityButtonClickB()
  {
    if (this.cityOpinionShown == null)
      return;
    this.cityOpinionShown.theirCity.SelectCity();
  }

  private void SetAsOutOfReach()
  {
    string text = "OUT OF REACH";
    Color indifferentColor = this.indifferentColor;
    this.relationSprite.sprite = this.indifferentFaceSprite;
    this.feelingText.text = text;
    this.feelingText.color = indifferentColor;
  }

  private bool IsOutOfReach()
  {
    City ourCity = this.cityOpinionShown.ourCity;
    City theirCity = this.cityOpinionShown.theirCity;
    // Cities on different islands are out of reach unless both have a harbor; cities on the same
    // island are always reachable.
    return ourCity.island != theirCity.island && (!ourCity.HasHarbor || !theirCity.HasHarbor);
  }
}
