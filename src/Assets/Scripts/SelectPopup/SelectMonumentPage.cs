using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class SelectMonumentPage : SelectPage
{
    #region Variables

    [SerializeField]
    private Sprite headerSprite;
    [SerializeField]
    private Text cityBuilderText;
    [SerializeField]
    private Image citySymbolImage;
    [SerializeField]
    private Text tierText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private BuildProjectMeters buildProjectMeters;

    private CityMonument monument;

    //------------------------------------------

    public override SelectPopup.Mode GetMode
    {
        get
        {
            return SelectPopup.Mode.Monument;
        }
    }

    #endregion

    #region Functions

    /// <summary>
    /// Called by the SelectPopup when the page is opened.
    /// </summary>
    public override void OpenPage()
    {
        // Only opened in Monument mode. The cast yields null for any other object type, and this
        // line would then throw.
        monument = (popup.CurrentObject as MonumentObject).CityMonument;
        DynamicTargetFinder.instance.SetSelectedMonument(monument.gameObject);

        // Set header.
        popup.SetHeader(headerSprite, KeyString.FromParams(KeyString.Key("POPUP_SELECTABLE_MONUMENT_TITLE")));

        // Set city builder text and flag.
        cityBuilderText.text = LocalizationUtility.GetTextValue("POPUP_SELECTABLE_MONUMENT_BUILDERCITY") + monument.city.CityName + ".";
        // Called once on open; the header and builder text are not refreshed in UpdatePage.
        citySymbolImage.sprite = monument.city.citySymbolSprite;

        //Only update the meters if the monument hasn't been fully built
        if (monument.MonumentObject.IsFullyBuilt)
        {
            buildProjectMeters.Clear();
        }
        else
        {
            buildProjectMeters.UpdateToBuildingProject(monument.buildingProject);
        }


        // Set on open and cleared in OnDisable, which runs when the popup hides this page or
        // closes.
        TutorialFlags.Set(TutorialFlags.Flag.MonumentSelected);
    }

    private void OnDisable()
    {
        OnClosePage();
    }

    private void OnClosePage()
    {
        TutorialFlags.Clear(TutorialFlags.Flag.MonumentSelected);
    }


    /// <summary>
    /// Called by the SelectPopup when UpdatePage is called in Update.
    /// </summary>
    public override void UpdatePage()
    {
        //If the city of the monument is razed, deselect the monument and close the popup
        if (monument.city.isRazed)
        {
            // Closing deselects the monument; the return skips reading a razed city's monument
            // this frame.
            popup.Close();
            return;
        }

        bool isMonumentFullyBuilt = monument.MonumentObject.IsFullyBuilt;

        //Set text and build meters dependent on the monuments type
        if (monument.MonumentObject.IsFullyBuilt)
        {
            tierText.text = LocalizationUtility.GetTextValue("POPUP_CITYMONUMENT_MONUMENT_FULLYBUILT_TITLE");
            descriptionText.text = LocalizationUtility.GetTextValue("POPUP_CITYMONUMENT_MONUMENT_FULLYBUILT") + monument.city.CityName + ".";
        }
        else
        {
            // CurrentTier counts from 0 and is shown from 1, so tier 0 reads as tier 1.
            tierText.text = LocalizationUtility.GetTextValue("POPUP_CITYMONUMENT_MONUMENT_TIER") + (monument.MonumentObject.CurrentTier + 1).ToString() + ".";
            descriptionText.text = LocalizationUtility.GetTextValue("POPUP_CITYMONUMENT_MONUMENT_RESOURCES");            
        }

        //Only update the meters if the monument hasn't been fully built
        if (!isMonumentFullyBuilt)
        {
            // Meters are refreshed every frame while building, and cleared once it is fully built.
            buildProjectMeters.UpdateToBuildingProject(monument.buildingProject);
        }
        else
        {
            buildProjectMeters.Clear();
        }
    }

    #endregion

    #region Button Listeners

    public void SelectCity()
    {
        monument.city.SelectCity();
    }

    #endregion
}
