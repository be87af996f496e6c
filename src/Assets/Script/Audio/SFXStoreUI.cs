/*
 * Defines an asset, creatable from the editor's create menu, that only holds references to
 * user-interface sound clips. The clips are grouped under inspector headers by screen or feature,
 * such as calendar, renaming or word tablet. Other code reads the public fields to choose a clip,
 * and any field left unassigned in the asset stays null.
 */
using UnityEngine;

/// <summary>
/// Universal SFXStore defining non-audiostate related sound affects.
/// </summary>
[CreateAssetMenu]
public class SFXStoreUI : ScriptableObject
{
    /// <summary>
    /// This header and the one below both sit above clickLight, so the inspector draws them stacked
    /// before that first field.
    /// </summary>
    [Header("-- UI SFX --")]

    [Header("General")]
    public AudioClip clickLight;    
    public AudioClip clickMedium;

    [Header("Advisor")]
    public AudioClip ancestorAvailable;

    [Header("Bulletin Board (Notifications)")]
    public AudioClip notificationNegative;
    public AudioClip notificationNeutral;
    public AudioClip notificationPositive;

    [Header("Calendar")]
    public AudioClip calendarOpen;
    public AudioClip calendarClose;

    [Header("City")]
    public AudioClip selectCity;
    public AudioClip pressCityOverlayButton;

    [Header("Commandment Tablet")]
    public AudioClip commandmentTabletClose;
    public AudioClip commandmentTabletOpen;
    public AudioClip commandmentSorting;

    [Header("Main Menu")]
    public AudioClip mainMenuButtonClick;
    public AudioClip mainMenuHover;

    [Header("Renaming")]
    public AudioClip renameSelected;
    public AudioClip renameOK;
    public AudioClip renameError;

    [Header("Tutorial")]
    public AudioClip tutorialPageTurn;
    public AudioClip tutorialCompleted;

    [Header("Underworld")]
    public AudioClip underworldCharacterChange;
    public AudioClip underworldClose;
    public AudioClip underworldOpen;
    public AudioClip underworldSpiralScroll;

    /// <summary>
    /// Placing a substantive and placing a verb have separate clips, so each word kind can sound
    /// different.
    /// </summary>
    [Header("Word Tablet")]
    public AudioClip wordtabletChangeTab;
    public AudioClip wordtabletClose;
    public AudioClip wordtabletOpen;
    public AudioClip wordtabletPlaceSubstantive;
    public AudioClip wordtabletPlaceVerb;
    public AudioClip wordtabletProclaim;
    public AudioClip wordtabletRemoveWord;
}
