/*
 * Drives the time map's scroll offset from the mouse wheel, a scrollbar and direct hotspot
 * requests, and feeds it to the spiral. Hotspot i lies at i times distanceBetweenHotspots. Offsets
 * are clamped to 0..maxOffset, which UpdateHistoryEventList derives from the button count. Input
 * sets a target, and each Update eases currentOffset toward it along targetCurve in unscaled time.
 * When autoscroll fires, it snaps the target to a hotspot and shows that hotspot's event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HistoryEvents;
using Random = UnityEngine.Random;

public class TimeMapController : MonoBehaviour
{
    #region Singleton
    public static TimeMapController instance { get; private set; }
    #endregion

    #region Serailized
    [SerializeField]
    private ChroniclerScreen chroniclerScreen;

    [SerializeField]
    private TimeMapGUI timeMapGUI;

    [SerializeField]
    private SpiralChunks spiralChunks;

    [SerializeField]
    private ScrollbarCustom timeMapScrollbar;

    [SerializeField]
    private float mouseScrollMultiplier = 1f;

    [SerializeField]
    private float autoScrollDelay = 1f;

    [SerializeField]
    private float distanceBetweenHotspots = 10f;

    [SerializeField]
    [Tooltip("The time it takes for the offset to move to the target offset, using the animation curve")]
    private float targetTime = 1f;

    [SerializeField]
    private AnimationCurve targetCurve = new AnimationCurve();
    #endregion

    /// <summary>
    /// The same list object the GUI and the spiral hold; it is only read here.
    /// </summary>
    private List<HistoryEventButton> historyEventButtons;

    private int currentHotspotIndex;
    private float currentOffset;

    /// <summary>
    /// fromOffset is captured whenever a target is set, and targetOffset is kept within
    /// 0..maxOffset.
    /// </summary>
    private float fromOffset;
    private float targetOffset;
    private float maxOffset;

    /// <summary>
    /// Wheel input accumulated until it passes the threshold in HandleScrollInput.
    /// </summary>
    private float mouseDiff;

    private Timer targetTimer = new Timer();
    private Timer autoScrollTimer = new Timer();

    // flags
    private bool autoScrollOn;
    private bool autoScrollDelayOn;
    private bool targetAnimationOn;
    /// <summary>
    /// While this is true, SetOffset leaves the scrollbar value alone, so a scrollbar drag is not
    /// written back to the bar.
    /// </summary>
    private bool movedByScrollbar;

    private int eventCount;

    public void Initialize()
    {
        // Timer delays are copied from the serialized fields only here.
        instance = this;

        targetTimer.delay = targetTime;
        autoScrollTimer.delay = autoScrollDelay;

        ResetTargetTimer();
        ResetAutoScrollTimer();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void OnShow()
    {
        UpdateHistoryEventList(timeMapGUI.historyEventButtons);

        // Starts at the last button. SetTargetOffset turns autoscroll on, so clearing it
        // afterwards keeps the autoscroll step, which can display the hotspot's event in the
        // chronicler, from running.
        currentHotspotIndex = historyEventButtons.Count - 1;

        SetTargetOffset(GetHospotPositionByIndex(currentHotspotIndex));
        autoScrollOn = false;
    }

    public void UpdateHistoryEventList(List<HistoryEventButton> historyEventList)
    {
        historyEventButtons = historyEventList;

        eventCount = historyEventList.Count;
        // For example, 5 buttons at distance 10 give 40. With one button it is 0.
        maxOffset = (historyEventList.Count - 1) * distanceBetweenHotspots;

        timeMapScrollbar.numberOfSteps = eventCount;
    }

    #region Timers
    private void ResetTargetTimer()
    {
        targetTimer.Reset();
    }

    private void ResetAutoScrollTimer()
    {
        autoScrollTimer.Reset();
    }
    #endregion

    #region Scrolling
    public void SetPositionByScrollbar(float percent)
    {
        SetTargetOffset(GetOffsetByPercentage(Mathf.Clamp(percent, 0f, 1f)), true, true, true);
    }

    public void SetPositionByPercentage(float percent)
    {
        SetTargetOffset(GetOffsetByPercentage(Mathf.Clamp(percent, 0f, 1f)));
    }

    public void SetPositionByPercentageInstant(float percent)
    {
        SetOffset(GetOffsetByPercentage(Mathf.Clamp(percent, 0f, 1f)), true);
    }

    private float GetPercentageOfMaxOffset(float value)
    {
        // A zero maxOffset returns 0 instead of dividing by zero. For example, 25 out of 40 gives
        // 0.625.
        return maxOffset == 0f ? 0f : Mathf.Clamp(value / maxOffset, 0f, 1f);
    }

    private float GetOffsetByPercentage(float percent)
    {
        return Mathf.Lerp(0, maxOffset, Mathf.Clamp(percent, 0f, 1f));
    }

    private void SetOffset(float offset, bool turnOffAnimation = false)
    {
        currentOffset = Mathf.Clamp(offset, 0, maxOffset);
        spiralChunks.offset = offset;

        if (!movedByScrollbar)
        {
            // The scrollbar mirrors the offset, except during moves that came from the scrollbar.
            timeMapScrollbar.valueNoCallback = GetPercentageOfMaxOffset(currentOffset);
        }

        if (turnOffAnimation)
        {
            // Collapsing the target onto the current offset and finishing stops any running
            // animation at this offset.
            targetOffset = currentOffset;
            FinishTargetAnimation();
        }
    }

    private void SetTargetOffset(float targetOffset, bool enableAutoScroll = true, bool delayedAutoScroll = true, bool movedByScrollbar = false)
    {
        targetAnimationOn = true;
        // The animation restarts from wherever the offset currently is, so retargeting
        // mid-animation does not jump.
        fromOffset = currentOffset;
        this.movedByScrollbar = movedByScrollbar;
        this.targetOffset = Mathf.Clamp(targetOffset, 0, maxOffset);

        if (enableAutoScroll)
        {
            EnableAutoScroll(delayedAutoScroll);
        }
        else
        {
            autoScrollOn = false;
        }

        ResetTargetTimer();
    }
    #endregion

    private void Update()
    {
        // Order matters: input may set a target, autoscroll may replace it, and then the animation
        // step moves the offset in the same frame.
        HandleScrollInput();
        HandleAutoScroll();
        HandleMoveToTarget();
    }

    private void HandleScrollInput()
    {
        float scrollAmount = Input.GetAxis("Mouse ScrollWheel");
        mouseDiff += scrollAmount;

        if (Mathf.Abs(mouseDiff) > 0.01f)
        {
            // Scrolling from the pending target lets repeated wheel ticks stack. For example,
            // target 20, wheel 0.1 and multiplier 10 give 21.
            float previousOffset = targetAnimationOn ? targetOffset : currentOffset;
            float newOffset = previousOffset + (scrollAmount * mouseScrollMultiplier);

            SetTargetOffset(newOffset);
            mouseDiff = 0;
        }
    }

    private void HandleMoveToTarget()
    {
        if (targetAnimationOn)
        {
            // Unscaled time keeps the animation running when the time scale is 0.
            if (targetTimer.AddTime(Time.unscaledDeltaTime))
            {
                FinishTargetAnimation();
            }
            else
            {
                // The curve's input is the clamped fraction of the timer done, and its output
                // blends fromOffset into targetOffset.
                float curveValue = targetCurve.Evaluate(Mathf.Clamp(targetTimer.GetPercentDone(), 0f, 1f));
                float newOffset = Mathf.Lerp(fromOffset, targetOffset, curveValue);
                SetOffset(newOffset);
            }
        }
    }

    private void HandleAutoScroll()
    {
        if (autoScrollOn)
        {
            // With a delay, the snap waits for autoScrollTimer; without one, it happens this
            // frame.
            if (autoScrollDelayOn)
            {
                if (autoScrollTimer.AddTime(Time.unscaledDeltaTime))
                {
                    StartAutoScroll();
                }
            }
            else
            {
                StartAutoScroll();
            }
        }
    }

    private void StartAutoScroll()
    {
        // Passing false to SetTargetOffset below turns autoscroll off, which ends the cycle after
        // one snap.
        int targetHotspot = FindClosestHotspotIndex(targetOffset);
        currentHotspotIndex = targetHotspot;
        HistoryEvents.HistoryEvent histEvent = historyEventButtons.Count > 0 ? historyEventButtons[currentHotspotIndex].historyEvent : null;
        if (histEvent != null && chroniclerScreen.currentEvent != histEvent)
        {
            chroniclerScreen.DisplayHistoryEvent(histEvent, false);
        }
        SetTargetOffset(GetHospotPositionByIndex(currentHotspotIndex), false);
    }

    private int FindClosestHotspotIndex(float value)
    {
        if (historyEventButtons.Count == 0)
        {
            return 0;
        }

        int nearestHotspot = 0;
        float diff = float.MaxValue;

        for (int i = 0; i < historyEventButtons.Count; i++)
        {
            float hotspotPosition = GetHospotPositionByIndex(i);

            // An exact match on the pending targetOffset wins at once. Otherwise the current
            // hotspot is skipped: with hotspots 0, 10, 20, current index 1 and value 12, the
            // result is index 2 at distance 8.
            if (hotspotPosition == targetOffset)
            {
                return i;
            }
            else if (i != currentHotspotIndex)
            {
                float posDiff = Mathf.Abs(hotspotPosition - value);
                if (posDiff < diff)
                {
                    nearestHotspot = i;
                    diff = posDiff;
                }
            }
        }

        return nearestHotspot;
    }

    public void MoveToHotspotByIndex(int index, bool instant = false)
    {
        currentHotspotIndex = index;
        float hotspotPosition = GetHospotPositionByIndex(currentHotspotIndex);

        if (instant)
        {
            SetOffset(hotspotPosition, true);
        }
        else
        {
            SetTargetOffset(hotspotPosition, false);
        }

        // This is needed for the instant path, where SetOffset leaves autoscroll as it was.
        autoScrollOn = false;
    }

    public void MoveToHotspotByEvent(HistoryEvents.HistoryEvent histEvent, bool instant = false)
    {
        MoveToHotspotByIndex(GetHospotIndexByEvent(histEvent), instant);
    }

    private int GetHospotIndexByEvent(HistoryEvents.HistoryEvent histEvent)
    {
        for (int i = 0; i < historyEventButtons.Count; i++)
        {
            if (historyEventButtons[i].historyEvent == histEvent)
            {
                return i;
            }
        }

        // Events not in the list fall back to index 0.
        return 0;
    }

    private float GetHospotPositionByIndex(int index)
    {
        return index * distanceBetweenHotspots;
    }

    private void EnableAutoScroll(bool withDelay = true)
    {
        if (withDelay)
        {
            // Only the delayed mode restarts the delay countdown.
            autoScrollTimer.Reset();
        }

        autoScrollOn = true;
        autoScrollDelayOn = withDelay;
    }

    private void DisableAutoScroll()
    {
        autoScrollOn = false;
    }

    private void FinishTargetAnimation()
    {
        // Snaps exactly onto the target, since the curve's last value is not guaranteed to be 1.
        SetOffset(targetOffset);
        targetAnimationOn = false;
    }
}
