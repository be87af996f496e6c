using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One city on the dispositions tablet: its name and symbol, and how it feels about each other city.
/// </summary>
public class DiplomacyCityGroupUI : MonoBehaviour
{
    [SerializeField]
    Text cityNameText;

    [SerializeField]
    Image citySymbolImage;

    [SerializeField]
    GameObject cityOpinionButtonPrefab;

    [SerializeField]
    Transform cityOpinionButtonParent;

    public void Initialize(City city)
    {
        cityNameText.text = city.CityName;
        citySymbolImage.sprite = city.citySymbolSprite;

        foreach (CityOpinion opinion in city.cityRelations.opinionsOfOthers.Values)
        {
            if (opinion.theirCity.isRazed)
                continue;

            var button = PrefabHelper.Spawn<CityOpinionButton>(cityOpinionButtonPrefab, cityOpinionButtonParent);
            button.SetInitialValues(city, opinion.theirCity, opinion);
        }
    }
}
