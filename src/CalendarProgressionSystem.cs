/*
 * Counts game time in ages, grouped into eight numbered periods per cycle. Each AgeUpdate advances
 * the period and cycle counters and rolls over into the next period or a new cycle. It then fills
 * the year meters with the fraction of the cycle that is done. A period change runs the history
 * tracker checks and passes the new period to the advisor manager; a cycle change also logs a
 * faith history event, checks doctrine dominance and notifies the season manager. Initialize sets
 * up a new game, while OnDeserialized rebuilds the static TotalAges from the saved cycle and age
 * index.
 */
using UnityEngine;
using UnityEngine.UI;
using ProtoBuf;
using SmartLocalization;

/// <summary>
/// Keeps track of all time units, such as cyclecount and age.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class CalendarProgressionSystem : GameTimeSystem, IAgeUpdate
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
	/// is destroyed.
	/// </summary>
	public static CalendarProgressionSystem instance { get; private set; }


    /// <summary>
    /// Amount of ages per period (1-8) in a cycle as specified in Game Values.
    /// </summary>
    public static int agesPerPeriod { get { return Values.calendar.agesPerPeriod; } }

    /// <summary>
    /// Amount of ages per cycle.
    /// </summary>
    public static int agesPerCycle { get { return periodsPerCycle * agesPerPeriod; } }

    /// <summary>
    /// Amount of periods per cycle.
    /// </summary>
    public static readonly int periodsPerCycle = 8;



	[SerializeField] private Image calendarYearMeter;
    [SerializeField] private Image calendarYearMeterDiscoPanel;
    [SerializeField] private Text[] periodTexts;
	[SerializeField] private Text[] cycleTexts;
	[SerializeField]
	private CalendarGUI calendarGUI;
	[SerializeField]
	private AdvisorManager advisorManager;
    [SerializeField]
    private HistoryManager historyManager;
    [SerializeField]
    private SeasonManager seasonManager;

    public string periodKey = "INSERT_KEY_HERE";
    public string cycleKey = "INSERT_KEY_HERE";
	

	[ProtoMember(3)] private int _currentPeriod = 1;
	public int currentPeriod { get { return _currentPeriod; } private set { _currentPeriod = value; } }

    [ProtoMember(4)] private int _currentCycle = 1;
	public int currentCycle { get { return _currentCycle; } private set { _currentCycle = value; } }

    [ProtoMember(5)] private float cyclePercentDone;
	[ProtoMember(6)] private int periodAgeIndex;
	[ProtoMember(7)] private int cycleAgeIndex;

    public int AgeUpdatesThisCycle { get; private set; } //includes current age in updates
    public int CycleAgeIndex { get { return cycleAgeIndex; } }


    /// <summary>
    /// Total ages since the game has started.
    /// </summary>
    public static int TotalAges { get; private set; }

    /// <summary>
    /// Returns the first age of the specified period.
    /// </summary>
    /// <param name="period"></param>
    /// <returns></returns>
    public static int GetAgeAtPeriodStart(int period) { return agesPerPeriod * (period - 1); }

    /// <summary>
    /// Returns the last age of the specified period.
    /// </summary>
    /// <param name="period"></param>
    /// <returns></returns>
    public static int GetAgeAtPeriodEnd(int period) { return agesPerPeriod * period - 1; }

    /// <summary>
    /// Periods are 1-based, so valid numbers run from 1 to 8 inclusive, and 0 or 9 is rejected.
    /// </summary>
    public static bool PeriodNumberIsValid(int number)
    {
        return (number >= 1 && number <= CalendarProgressionSystem.periodsPerCycle);
    }

    private void Awake()
    {
        instance = this;

        // Add language listener
        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    }

    private void OnDestroy()
    {
        // Remove language listener
        if (LanguageManager.HasInstance)
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;

        instance = null;
    }


	/// <summary>
	/// Resets to the first age of cycle 1, period 1, for a fresh game, and writes those numbers
	/// into the UI texts.
	/// </summary>
	public void Initialize()
	{
        periodAgeIndex = 0;
        cycleAgeIndex = 0;
		currentPeriod = 1;
		currentCycle = 1;
        TotalAges = 0;
        SetPeriodTextIndex(1);
        SetCycleTextIndex(1);
    }

    public void OnDeserialized()
    {
        // TotalAges is static and carries no ProtoMember, so it is recomputed here: with 50 ages
        // per period (400 per cycle), cycle 3 at cycle age index 120 gives 2 * 400 + 120 = 920.
        TotalAges = (_currentCycle - 1) * agesPerCycle + cycleAgeIndex;
        SetPeriodTextIndex(_currentPeriod);
        SetCycleTextIndex(_currentCycle);
    }

    public void AgeUpdate()
    {
        UpdateCycleTime();
        TotalAges += 1;
	}



	private void UpdateCycleTime()
	{
        // The index wraps modulo agesPerPeriod; with 50, an index of 49 becomes 50 % 50 = 0, which
        // marks the start of a new period.
        periodAgeIndex = (periodAgeIndex += 1) % agesPerPeriod;
        cycleAgeIndex += 1;
        if (periodAgeIndex == 0)
        {
            if (currentPeriod < periodsPerCycle) StartNextPeriod();
            else StartNewCycle();
        }

        // Ages elapsed in this cycle: in period 3 at period age index 10 with 50 ages per period,
        // this is 10 + 2 * 50 = 110, and 110 / 400 = 0.275 fills both meters.
        AgeUpdatesThisCycle = periodAgeIndex + (currentPeriod - 1) * agesPerPeriod;
        cyclePercentDone = Mathf.Clamp((float)AgeUpdatesThisCycle / agesPerCycle, 0, 1);
		this.calendarYearMeterDiscoPanel.fillAmount = this.calendarYearMeter.fillAmount = cyclePercentDone;
	}

	private void StartNextPeriod()
	{
        // History checks run before the increment, so they see the period that is ending.
        this.HistoryChecksByPeriod();
        _currentPeriod++;
		this.advisorManager.PeriodUpdate(_currentPeriod);
        SetPeriodTextIndex(_currentPeriod);
    }

    private void HistoryChecksByPeriod()
    { 
        // When reached from StartNewCycle, the period is 0 and the cycle has already been
        // incremented, so this guard doesn't return; 0 modulo any interval is 0, so both trackers
        // are checked at each cycle start. Both intervals must be nonzero, because modulo by zero
        // throws.
        if (this.currentCycle <= 1 && this.currentPeriod == 0) return;

        if(this.currentPeriod % this.historyManager.values.followerActivityCheckPeriodInterval == 0)
        {
            this.historyManager.followerActionTracker.CheckMostPerformed();
        }

        if (this.currentPeriod % this.historyManager.values.followerDeathCheckPeriodInterval == 0)
        {
            this.historyManager.followerDeathTracker.CheckMostPerformed();
        }
    }

    private void SetPeriodTextIndex(int periodIndex)
    {
        string periodVal = periodIndex.ToString();
        foreach (Text pText in this.periodTexts)
        {
            pText.text = periodVal;
        }
    }

    private void StartNewCycle()
    {
        if (currentCycle > 0)
        {
            // The faith event and the dominance check use the state of the cycle that is ending,
            // before the cycle counter is incremented.
            float globalFaith = GlobalFaith.instance.GetGlobalFaith();
            HistoryEvents.HistoryEventFaith historyEventFaith = new HistoryEvents.HistoryEventFaith(HistoryEvents.EventType.NewCycleFaith, globalFaith, (int)GlobalFaith.instance.GetGlobalFaithFeeling());
            HistoryManager.AttemptAddHistoryEvent(historyEventFaith);
            historyManager.doctrineDominanceTracker.CheckDominance();
        }

        _currentCycle++;
		cycleAgeIndex = 0;
		SetCycleTextIndex(_currentCycle);
		seasonManager.OnNewCycle();
        // Setting the period to 0 lets StartNextPeriod raise it to 1, so the advisor manager and
        // the period texts receive period 1 the same way as any later period.
        this._currentPeriod = 0;
        StartNextPeriod();
    }

    private void SetCycleTextIndex(int cycleIndex)
    {
        string cycleVal = cycleIndex.ToString();
        foreach (Text cText in this.cycleTexts)
        {
            cText.text = cycleVal;
        }
    }

    /// <summary>
    /// The texts hold only plain numbers, and they are rewritten after a language change.
    /// </summary>
    private void OnChangeLanguage(LanguageManager p_manager)
    {
        SetCycleTextIndex(_currentCycle);
        SetPeriodTextIndex(_currentPeriod);
    }

    public float GetCurrentCyclePercentTime { get { return this.cyclePercentDone; } }

    public int GetCurrentCycle { get { return this._currentCycle; } }
}
