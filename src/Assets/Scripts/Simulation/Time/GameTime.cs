using System;
using System.Collections.Generic;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The clock of the game. Runs at the game speed (timeScale) and drives the GameTimeSystems:
/// ITimeUpdate every frame, also while paused; ITimeUnitUpdate every time unit; IAgeUpdate every age;
/// IPeriodUpdate every period; ICycleUpdate every cycle; IMilleniumUpdate every millenium.
/// Time runs from Init (new game) or OnDeserialized (loaded game) on.
/// </summary>
[ProtoContract]
public class GameTime : MonoBehaviour
{
	private static GameTime instance;

	[Tooltip("Seconds of game time in a time unit")]
	public float secondsPerTimeUnit = 0.5f;

	[Tooltip("Time units in an age")]
	public int timeUnitsPerAge = 4;

	[Tooltip("Ages in a millenium")]
	public int agesPerMillenium = 1000;

	/// <summary>
	/// Ages in a period, as set in the calendar values.
	/// </summary>
	public int agesPerPeriod { get { return Values.calendar.agesPerPeriod; } }

	[NonSerialized]
	[ProtoMember(1)]
	private float totalTime;

	[NonSerialized]
	[ProtoMember(2)]
	private float _unscaledTotalTime;

	[NonSerialized]
	[ProtoMember(3)]
	private float timeUnitTime;

	[NonSerialized]
	[ProtoMember(4)]
	private int totalTimeUnits;

	[NonSerialized]
	[ProtoMember(5)]
	private int _totalAges;

	[NonSerialized]
	[ProtoMember(6)]
	private int _totalPeriods;

	[NonSerialized]
	[ProtoMember(7)]
	private int totalCycles;

	private bool running;

	private readonly List<GameTimeSystem> systems = new List<GameTimeSystem>();
	private readonly HashSet<GameTimeSystem> registered = new HashSet<GameTimeSystem>();
	private readonly List<GameTimeSystem> dispatching = new List<GameTimeSystem>();

	/// <summary>
	/// Seconds of game time that passed this frame.
	/// </summary>
	public static float deltaTime { get { return Time.deltaTime; } }

	/// <summary>
	/// Seconds of game time since the game started.
	/// </summary>
	public static float GetTotalTime
	{
		get
		{
			var gameTime = GetInstance();
			return gameTime ? gameTime.totalTime : 0f;
		}
	}

	/// <summary>
	/// Real seconds played since the game started.
	/// </summary>
	public float unscaledTotalTime { get { return _unscaledTotalTime; } }

	public int totalAges { get { return _totalAges; } }

	public int totalPeriods { get { return _totalPeriods; } }

	/// <summary>
	/// How fast game time runs: 0 is paused, 1 is normal speed.
	/// </summary>
	public float timeScale
	{
		get { return Time.timeScale; }
		set { Time.timeScale = value; }
	}

	public static GameTime GetInstance()
	{
		if (!instance)
		{
			instance = FindObjectOfType<GameTime>();
		}

		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Starts the time of a new game.
	/// </summary>
	public void Init()
	{
		totalTime = 0f;
		_unscaledTotalTime = 0f;
		timeUnitTime = 0f;
		totalTimeUnits = 0;
		_totalAges = 0;
		_totalPeriods = 0;
		totalCycles = 0;
		running = true;
	}

	/// <summary>
	/// Starts the time of a loaded game.
	/// </summary>
	public void OnDeserialized()
	{
		running = true;
	}

	public void AddSystem(GameTimeSystem system)
	{
		if (registered.Add(system))
		{
			systems.Add(system);
		}
	}

	public void RemoveSystem(GameTimeSystem system)
	{
		if (registered.Remove(system))
		{
			systems.Remove(system);
		}
	}

	void Update()
	{
		if (!running)
			return;

		_unscaledTotalTime += Time.unscaledDeltaTime;
		totalTime += Time.deltaTime;

		Dispatch<ITimeUpdate>(timeUpdate);

		timeUnitTime += Time.deltaTime;
		while (timeUnitTime >= secondsPerTimeUnit)
		{
			timeUnitTime -= secondsPerTimeUnit;
			TimeUnitPassed();
		}
	}

	private void TimeUnitPassed()
	{
		totalTimeUnits++;
		Dispatch<ITimeUnitUpdate>(timeUnitUpdate);

		if (totalTimeUnits % timeUnitsPerAge != 0)
			return;

		_totalAges++;
		Dispatch<IAgeUpdate>(ageUpdate);

		if (_totalAges % agesPerPeriod == 0)
		{
			_totalPeriods++;
			Dispatch<IPeriodUpdate>(periodUpdate);

			if (_totalPeriods % CalendarProgressionSystem.periodsPerCycle == 0)
			{
				totalCycles++;
				Dispatch<ICycleUpdate>(cycleUpdate);
			}
		}

		if (_totalAges % agesPerMillenium == 0)
		{
			Dispatch<IMilleniumUpdate>(milleniumUpdate);
		}
	}

	static readonly Action<ITimeUpdate> timeUpdate = s => s.TimeUpdate();
	static readonly Action<ITimeUnitUpdate> timeUnitUpdate = s => s.TimeUnitUpdate();
	static readonly Action<IAgeUpdate> ageUpdate = s => s.AgeUpdate();
	static readonly Action<IPeriodUpdate> periodUpdate = s => s.PeriodUpdate();
	static readonly Action<ICycleUpdate> cycleUpdate = s => s.CycleUpdate();
	static readonly Action<IMilleniumUpdate> milleniumUpdate = s => s.MilleniumUpdate();

	/// <summary>
	/// Calls the update on every system of that kind that is still registered when its turn comes.
	/// Systems may add or remove systems meanwhile.
	/// </summary>
	private void Dispatch<T>(Action<T> update) where T : class
	{
		dispatching.Clear();
		dispatching.AddRange(systems);

		for (int i = 0; i < dispatching.Count; i++)
		{
			var system = dispatching[i];
			var updatable = system as T;
			if (updatable == null || !registered.Contains(system))
				continue;

			update(updatable);
		}

		dispatching.Clear();
	}
}
