using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script controls the popup that displays info about the SimpleFollower.
/// </summary>
public class SimpleFollowerPopup : MonoBehaviour
{
    [Header("Identity")]
    [SerializeField]
    private Text NameText;
    [SerializeField]
    private Text CityNameText;
    [SerializeField]
    private CityIcon CityIcon;

    [Header("Doing")]
    [SerializeField]
    private Text ActionText;
    
    [System.NonSerialized]
    public SimpleFollower selectedSimpleFollower;

    private FollowerFeedback SimpleFollowerFeedback;

    [Header("Snap Button")]
    [SerializeField]
    private CameraTransform cameraRig;
    [SerializeField]
    private float distanceFromSnapTarget;
    [SerializeField]
    private float angleUpwardFromSnapTarget;

    [Header("References")]
    [SerializeField]
    private RightWindows rightWindows;

    [SerializeField]
    private string cityNameOfKey = "FOLLOWERPOPUP_TEXT_NAME_OF";

    /// <summary>
    /// Open the popup, and tell it about the simple follower we're using.
    /// Update the text of the popup  according to the simple follower's data.
    /// </summary>
    public void OpenPopup(SimpleFollower simpleFollower)
    {
        //Activate popup game object
        if (!gameObject.activeInHierarchy)
        {
            // Only on the first open. Switching followers while it is open does not call
            // OnRightWindowOpened again.
            gameObject.SetActive(true);
            rightWindows.OnRightWindowOpened();
        }

        //Save the given simple follower
        selectedSimpleFollower = simpleFollower;

        //Update popup text
        NameText.text = LocalizationUtility.GetTextValue(selectedSimpleFollower.getNameKey);
        // The follower's city name is appended straight after the localized prefix text.
        CityNameText.text = LocalizationUtility.GetTextValue(cityNameOfKey) + selectedSimpleFollower.GetCity().CityName;
        ActionText.text = LocalizationUtility.GetTextValue(selectedSimpleFollower.getActionKey);
        // The city is read again here rather than cached, so it matches the follower at open time.
        CityIcon.Initialize(selectedSimpleFollower.GetCity());
    }

    /// <summary>
    /// Close the popup, reset data.
    /// Called by  the close button.
    /// </summary>
    public void ClosePopup()
    {
        //Prevent errors that occur if the follower got deleted, in which case the corresponding follower would've called this anyways.
        if (selectedSimpleFollower)
        {
            // The implicit bool check is false for a destroyed follower, so its highlights and
            // flag are only reset while it still exists.
            selectedSimpleFollower.HighlightFollower(Follower.HighlightedBy.FollowerSelection, false);
            selectedSimpleFollower.GetCity().HighlightCity(City.HighlightedBy.OneShotPopup, false);
            selectedSimpleFollower.isActiveSimpleFollower = false;
        }

        // Guards against calling SetActive on a popup that has already been destroyed.
        if (gameObject)
        {
            gameObject.SetActive(false);
        }
    }

    #region Button listeners
    /// <summary>
    /// Snap to this simple follower.
    /// </summary>
    public void SnapTo()
    {
        // UnityEngine.Object overloads !=, so a destroyed follower also counts as null here.
        if (selectedSimpleFollower != null)
        {
            selectedSimpleFollower.SnapTo();
        }
    }
    #endregion
}
