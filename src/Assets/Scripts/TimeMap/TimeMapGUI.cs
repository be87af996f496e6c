/*
 * Builds and filters the list of history-event buttons the spiral displays, and tracks which one
 * is selected. After Initialize, while the component is enabled, it listens to button clicks and
 * filter toggles. Each filter change rebuilds the buttons through PopulateHistorySpiral, reusing
 * existing objects by position and handing the list by reference to TimeMapController and
 * SpiralChunks. Selection goes through the SelectedButton setter, which updates button highlights,
 * the overview panel and the chronicler, and raises OnSelectedButtonChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HistoryEvents;

internal class EventIconTypeAttribute : PropertyAttribute
{
}

public class TimeMapGUI : MonoBehaviour
{
    #region Serialized
    public HistoryEventOverview eventOverview;
    [SerializeField]
    private SpiralChunks spiralChunks;

    [Header("History Events")]
    [SerializeField]
    private Transform eventSurface;
    [SerializeField]
    private GameObject historyEventPrefab;

    [Header("History Event Icons")]
    public HistoryEventIcons eventIcons;
    public Toggle filterAllToggle;
    public List<HistoryEventTypeToggler> filterToggles;
    #endregion

    #region Additional
    [NonSerialized]
    public List<HistoryEventButton> historyEventButtons;
    private List<HistoryEvents.EventType> allowedEventTypes;

    private HistoryManager histManager;
    #endregion

    #region Singleton
    public static TimeMapGUI instance { get; private set; }
    #endregion

    #region SelectedButton
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event Action<Maybe<HistoryEventButton>> OnSelectedButtonChanged = _ => { };

    private Maybe<HistoryEventButton> selectedButton = Maybe.Nothing;
    public Maybe<HistoryEventButton> SelectedButton
    {
        get
        {
            return selectedButton;
        }
        set
        {
            var newButton = value;
            var oldButton = selectedButton;

            // Assigning the current value does nothing, so no handlers run.
            if (newButton != oldButton)
            {
                oldButton.Do(b => b.EnableSelection(false, false));
                newButton.Do(b => b.EnableSelection(true, false));
                selectedButton = newButton;
                // An empty selection closes the chronicler's current event; a button fills the
                // overview and displays its event.
                selectedButton.Do(() => ChroniclerScreen.instance.CloseCurrentHistoryEvent(),
                                  b =>
                                  {
                                      eventOverview.SetHistoryEvent(b.historyEvent);
                                      ChroniclerScreen.instance.DisplayHistoryEvent(b.historyEvent, true);
                                  });
                eventOverview.Show(newButton.HasValue, 0.5f);
                OnSelectedButtonChanged.Invoke(selectedButton);
            }
        }
    }
    #endregion

    private bool isInitialized;

    private void OnEnable()
    {
        // Skipped until Initialize has run, since the lists and the manager used here are set
        // there.
        if (isInitialized)
        {
            SelectedButton = Maybe.Nothing;
            HistoryEventButton.OnAnyClicked += OnAnyHistoryEventButtonClicked;
            filterAllToggle.isOn = true;
            filterToggles.ForEach(t =>
            {
                t.IsOn = true;
                t.OnValueChanged.AddListener(OnAnyFilterToggleChanged);
            });
            // Recomputes allowedEventTypes from the toggles, which are now all on, and rebuilds
            // the buttons.
            OnAnyFilterToggleChanged(true);

            eventOverview.ShowInstant(false);
            eventOverview.RemoveHistoryEvent(true);
            PopulateHistorySpiral();
        }
    }
    private void OnDisable()
    {
        if (isInitialized)
        {
            HistoryEventButton.OnAnyClicked -= OnAnyHistoryEventButtonClicked;
            filterToggles.ForEach(t => t.OnValueChanged.RemoveListener(OnAnyFilterToggleChanged));
        }
    }
    private void OnDestroy()
    {
        instance = null;
    }

    private void OnAnyHistoryEventButtonClicked(HistoryEventButton button)
    {
        // Clicking the selected button clears the selection; any other button becomes selected.
        SelectedButton = Maybe.Just(button) == SelectedButton? Maybe.Nothing : Maybe.Just(button);
    }

    private void OnAnyFilterToggleChanged(bool _)
    {
        // The union of the event types behind every enabled toggle's sprite, with duplicates
        // removed.
        SetEventFilter(filterToggles.Where(t => t.Toggle.isOn)
                                    .SelectMany(t => eventIcons.SpriteEventTypes(t.Sprite))
                                    .Distinct()
                                    .ToList());
    }

    public void Initialize()
    {
        instance = this;
        histManager = HistoryManager.GetInstance();
        historyEventButtons = new List<HistoryEventButton>();
        // All event types are allowed until a filter is applied.
        allowedEventTypes = EnumHelper.Values<HistoryEvents.EventType>().ToList();
        isInitialized = true;
    }

    public void PopulateHistorySpiral()
    {
        int eventCount = histManager.historyEvents.Count;
        // No buttons yet means this is the first build, which triggers the instant jump at the
        // end.
        bool firstRun = historyEventButtons.Count == 0;
        HistoryEvent selectedEvent = null;
        // Remembered so the selection can return to the same event after rebuilding.
        SelectedButton.Do(b => { selectedEvent = b.historyEvent; });

        int j = 0;        
        for (int i = 0; i < eventCount; i++)
        {
            // Walks the manager's events back to front, so button 0 shows the manager's last
            // event.
            HistoryEvent histEvent = histManager.historyEvents[eventCount - 1 - i];

            if (allowedEventTypes.Contains(histEvent.type))
            {
                HistoryEventButton historyEventButton = null;

                // Buttons are reused by their position among allowed events, and new ones are
                // spawned only when the list is short.
                if (j < historyEventButtons.Count)
                {
                    historyEventButton = historyEventButtons[j];
                }
                else
                {                    
                    historyEventButton = PrefabHelper.Spawn<HistoryEventButton>(historyEventPrefab, eventSurface);                    
                    historyEventButton.name = "History Event " + i;
                    historyEventButton.transform.localScale = Vector3.one;
                    historyEventButtons.Add(historyEventButton);
                }

                historyEventButton.SetToHistoryEvent(histEvent);
                j++;
            }
        }

        // Surplus buttons from an earlier, larger set are destroyed from the end.
        while (historyEventButtons.Count > j)
        {
            var lastIndex = (historyEventButtons.Count - 1);
            Destroy(historyEventButtons[lastIndex].gameObject);
            historyEventButtons.RemoveAt(lastIndex);
        }

        // Both receivers keep this list object, so later rebuilds that edit it in place are seen
        // by them as well.
        TimeMapController.instance.UpdateHistoryEventList(historyEventButtons);
        spiralChunks.SetOverlayButtons(historyEventButtons);

        // If the previously selected event was filtered out, no button matches and the selection
        // is cleared.
        SelectedButton = historyEventButtons.AsEnumerable().Find(b => b.historyEvent == selectedEvent);

        if (firstRun && historyEventButtons.Count > 0)
        {
            // Jumps without animation to the last button, which shows the manager's earliest
            // allowed event.
            TimeMapController.instance.MoveToHotspotByIndex(historyEventButtons.Count - 1, true);
        }
    }

    public void SetEventFilter(List<HistoryEvents.EventType> allowedTypes)
    {
        allowedEventTypes = allowedTypes;
        PopulateHistorySpiral();
    }

    public void ShowHistoryEvent(HistoryEvents.HistoryEvent historyEvent)
    {
        historyEventButtons.AsEnumerable()
                           .Find(b => b.historyEvent == historyEvent)
                           .Do(b =>
                           {
                               SelectedButton = Maybe.Just(b);
                               eventOverview.SetHistoryEvent(historyEvent);
                           });
    }

    public static Sprite GetEventIconByType(HistoryEvents.EventType type)
    {
        // Reads from the singleton, so Initialize must have run first.
        return instance.eventIcons.GetSprite(type);
    }
}
