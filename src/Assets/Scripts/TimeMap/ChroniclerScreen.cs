using UnityEngine;
using UnityEngine.UI;
using HistoryEvents;

/// <summary>
/// The chronicler's screen in the underworld: the time map of the recorded history, and the chronicler
/// telling the history event the player looks at.
/// </summary>
public class ChroniclerScreen : MonoBehaviour
{
    #region Singleton
    public static ChroniclerScreen instance { get; private set; }
    #endregion

    #region Serialized
    [SerializeField]
    private TimeMapGUI timeMapGUI;

    [SerializeField]
    private TimeMapController timeMapController;

    [SerializeField]
    private ChroniclerAnimator chronicler;

    [SerializeField]
    private CanvasGroupController speechBubble;

    [SerializeField]
    private Text speechText;

    [SerializeField]
    private float fadeTime = 0.5f;
    #endregion

    public HistoryEvent currentEvent { get; private set; }

    private bool showPending;

    private void Awake()
    {
        instance = this;

        timeMapController.Initialize();
        timeMapGUI.Initialize();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void OnEnable()
    {
        // The time map is shown once its buttons are populated (TimeMapGUI.OnEnable), so on the next update.
        showPending = true;
    }

    private void Update()
    {
        if (showPending)
        {
            showPending = false;
            timeMapController.OnShow();
        }
    }

    /// <summary>
    /// The chronicler tells the history event.
    /// </summary>
    /// <param name="moveTimeMap">True to move the time map to the event (it was selected); false to select it (the time map stopped on it).</param>
    public void DisplayHistoryEvent(HistoryEvent historyEvent, bool moveTimeMap)
    {
        currentEvent = historyEvent;

        speechText.text = historyEvent.text;
        speechBubble.Show(fadeTime);
        chronicler.Talk();

        if (moveTimeMap)
        {
            timeMapController.MoveToHotspotByEvent(historyEvent);
        }
        else
        {
            timeMapGUI.ShowHistoryEvent(historyEvent);
        }
    }

    public void CloseCurrentHistoryEvent()
    {
        currentEvent = null;

        speechBubble.Hide(fadeTime);
        chronicler.Idle();

        timeMapGUI.SelectedButton = Maybe.Nothing;
    }
}
