/*
 * Icon button for one history event. Clicks are forwarded to the static OnAnyClicked delegate, and
 * a highlight canvas group shows selection. Losing selection closes the chronicler screen's
 * current event when that event is this button's.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class HistoryEventButton : MonoBehaviour, IDeselectHandler
{
	public Image icon;
	public CanvasGroup baseCanvas;
	public CanvasGroupController highlightCanvas;
	public HistoryEventIcons icons;
	
	public HistoryEvents.HistoryEvent historyEvent;

    /// <summary>
    /// Starts as an empty lambda, so invoking it with no added handlers does not throw.
    /// </summary>
    public static Action<HistoryEventButton> OnAnyClicked = a => { };

	private Button button;
	public Button Button { get { return button ?? GetComponent<Button>(); } }
	
    void Awake()
    {
        Button.onClick.AddListener(OnClick);
		
		// The highlight starts hidden, with no fade.
		EnableSelection(false, true);
    }

    /// <summary>
    /// Fades the highlight over 0.5 seconds, or over 0 seconds when instant.
    /// </summary>
    public void EnableSelection(Boolean enable, Boolean instant)
    {
       if (enable)
            highlightCanvas.Show(instant ? 0f : 0.5f);
        else
            highlightCanvas.Hide(instant ? 0f : 0.5f);
    }

    public void SetAlpha(Single alpha)
    {
		baseCanvas.alpha = alpha;
    }

    void OnClick()
    {
        OnAnyClicked(this);
    }
	
	public void SetToHistoryEvent(HistoryEvents.HistoryEvent historyEvent)
	{
		this.historyEvent = historyEvent;
		icon.sprite = icons.GetSprite(historyEvent.type);
	}
	
	/// <summary>
	/// Changes only the icon; historyEvent keeps its previous value.
	/// </summary>
	public void SetHistoryEventType(HistoryEvents.EventType type)
	{
		this.icon.sprite = icons.GetSprite(type);
	}

	private void UpdateGraphics()
	{
		icon.sprite = TimeMapGUI.GetEventIconByType(historyEvent.type);
	}
	
	#region IDeselectHandler implementation
	
	public void OnDeselect(BaseEventData eventData)
	{
		// make sure it's open before closing
		if (ChroniclerScreen.instance != null 
			&& ChroniclerScreen.instance.currentEvent == historyEvent)
		{
			ChroniclerScreen.instance.CloseCurrentHistoryEvent();
		}
	}
	
	#endregion
}
