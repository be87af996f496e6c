using UnityEngine;

/// <summary>
/// A page is shown by SelectPopup when its GetMode matches the mode the popup is opened with.
/// </summary>
public abstract class SelectPage : MonoBehaviour
{
    #region Variables

    [SerializeField]
    private string informationPageName;
    /// <summary>
    /// Null until SelectPopup.Initialize calls Init, so OpenPage and UpdatePage must not run before
    /// that.
    /// </summary>
    protected SelectPopup popup;

    /// <summary>
    /// Returns the SelectPopup.Mode this page is for.
    /// If a page corresponds with an object with multiple modes, override this function with the specific class type, and check the mode in OpenPage and UpdatePage.
    /// </summary>
    public abstract SelectPopup.Mode GetMode { get; }

    #endregion

    #region Functions

    /// <summary>
    /// Called by the SelectPopup on Awake.
    /// </summary>
    public void Init(SelectPopup popup)
    {
        this.popup = popup;
    }
    
    /// <summary>
    /// Called by the SelectPopup when the page is opened.
    /// </summary>
    public abstract void OpenPage();
    /// <summary>
    /// Called by the SelectPopup when UpdatePage is called in Update.
    /// </summary>
    public abstract void UpdatePage();
    #endregion

    #region Button listeners

    public void OpenInformationPage()
    {
        // Pages with no information page name do nothing when the info button is pressed.
        if(!string.IsNullOrEmpty(informationPageName))
            InformationPanel.instance.Open(informationPageName, true);
    }

    #endregion
}
