/*
 * Singleton popup that shows the SelectPage matching a Mode for one selected SelectableObject.
 * Initialize registers the instance and gives every page a back reference. Open activates the
 * pages whose mode matches and calls OpenPage on them. Update then calls UpdatePage each frame
 * until Close hides the popup and deselects the object. The header text is rebuilt from stored key
 * strings whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class SelectPopup : Initializable
{
    #region Variables

    #region Inspector

    [Header("Header")]
    [SerializeField]
    private Image headerImage;
    [SerializeField]
    private Text headerText;

    [Header("Pages")]
    [SerializeField]
    private SelectPage[] pages;
    [Header("References")]
    [SerializeField]
    private RightWindows rightWindows;

    #endregion

    /// <summary>
    /// Key strings are stored, not the finished text, so UpdateHeaderText can translate them again
    /// after a language switch.
    /// </summary>
    private KeyString[] headerKeyStrings;
    private Mode currentMode = Mode.Unassigned;
    private SelectPage currentPage;
    private SelectableObject currentObject;
    /// <summary>
    /// Makes Initialize do its work only once. DeInitialize clears the instance but leaves this
    /// flag true.
    /// </summary>
    private bool initialized = false;

    public enum Mode
    {
        Unassigned,
        Monument,
        ExpertiseBuilding
    }

    #region Properties

    // Singleton pattern
    public static SelectPopup instance { get; private set; }

    public bool isOpen { get; private set; }

    public SelectableObject CurrentObject
    {
        get
        {
            return currentObject;
        }
    }

    #endregion

    #endregion

    #region Functions

    #region Monobehavior

    public override void Initialize()
    {
        if (!initialized)
        {
            instance = this;
            initialized = true;

            foreach (SelectPage page in pages)
            {
                // Pages need this reference before OpenPage, since they read CurrentObject and
                // call SetHeader or Close through it.
                page.Init(this);
            }
        }
    }

    public override void DeInitialize()
    {
        instance = null;
    }

    private void OnEnable()
    {
        LanguageManager.Instance.OnChangeLanguage += OnLanguageChange;
    }

    private void OnDisable()
    {
        // Unsubscribes only when a LanguageManager exists, so disabling does not reach for
        // Instance when there is none.
        if (LanguageManager.HasInstance)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnLanguageChange;
        }
    }
#endregion

    /// <summary>
    /// Sets a new header sprite and title
    /// </summary>
    public void SetHeader(Sprite symbolSprite, KeyString[] keyStrings)
    {
        headerImage.sprite = symbolSprite;
        headerKeyStrings = keyStrings;

        UpdateHeaderText();
    }

    /// <summary>
    /// Open popup
    /// </summary>
    public void Open(SelectableObject obj, Mode mode)
    {
        // Active this
        gameObject.SetActive(true);

        isOpen = true;

        //Set various variables
        currentMode = mode;
        // Set before the page loop because OpenPage implementations read CurrentObject.
        currentObject = obj;

        //Go through all the pages, activate ones with the correct mode, and call on them to refresh their state.
        foreach (SelectPage page in pages)
        {
            // If several pages share the mode, all are activated and opened, but only the last one
            // becomes currentPage and is updated each frame.
            bool show = page.GetMode == currentMode;

            page.gameObject.SetActive(show);

            if (show)
            {
                page.OpenPage();

                currentPage = page;
            }
        }

        rightWindows.OnRightWindowOpened();
    }

    /// <summary>
    /// Close popup
    /// </summary>
    public void Close()
    {
        // Does nothing when already closed, so repeated calls never deselect twice.
        if (isOpen)
        {
            // Deactivate this
            gameObject.SetActive(false);

            isOpen = false;
            currentMode = Mode.Unassigned;
            currentPage = null;

            // Deselect selected object if any
            if (currentObject != null)
            {
                currentObject.Deselect();
                currentObject = null;
            }
        }
    }

    void Update()
    {
        // UpdatePage may call Close itself, which ends the updates from the next frame on.
        if (isOpen && currentPage != null)
        {
            // Update popup to refresh the values
            currentPage.UpdatePage();
        }
    }

    private void OnLanguageChange(LanguageManager manager)
    {
        UpdateHeaderText();
    }

    private void UpdateHeaderText()
    {
        headerText.text = KeyString.ToString(headerKeyStrings);
    }

    #region Button listeners

    public void ShowCurrentPageInfo()
    {
        foreach (SelectPage page in pages)
        {
            // Opens the information page of every page that is currently active.
            if (page.gameObject.activeSelf)
                page.OpenInformationPage();
        }
    }

    #endregion

    #endregion
}
