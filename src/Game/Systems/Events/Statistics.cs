/*
 * Keeps running gameplay tallies in a serialisable StatisticsData record. Awake subscribes
 * handlers to a manager event and to static events on monuments, associations, followers and
 * cities, and each handler either bumps a counter or records the latest name, cause or start tile.
 * Update adds game time every frame, and CycleUpdate counts cycles. OnDestroy removes exactly the
 * same handlers and clears the cached instance, so each subscription added in Awake needs a
 * matching removal there.
 */
using System;
using ProtoBuf;
using UnityEngine;

[ProtoContract]
public class Statistics : GameTimeSystem, ICycleUpdate
{
	/// <summary>
	/// Filled lazily by GetInstance through a tag lookup and cleared in OnDestroy, so a later
	/// lookup finds whichever component replaces this one.
	/// </summary>
	private static Statistics instance;

	[NonSerialized, Space, ProtoMember(1)] public int followerBirths;
	[NonSerialized, ProtoMember(2, IsPacked = true, OverwriteList = true)] public int[] deaths;
	[NonSerialized, ProtoMember(3)] public int cribBirths;
	[SerializeField, ProtoMember(4)] private StatisticsData data;

	[Space]
	public Map map;
	public CommandmentManager commandmentManager;

	public const string TAG = "Statistics";

	public StatisticsData Data => data;


	public static Statistics GetInstance()
	{
		// Unity's overloaded bool check is false for a destroyed object too, so a stale reference
		// also triggers a fresh lookup.
		if (!instance)
		{
			instance = Tag.GetComponent<Statistics>(TAG);
		}

		return instance;
	}

	void Awake()
	{
		var causesOfDeath = System.Enum.GetValues(typeof(CauseOfDeath));
		// The array gets one slot fewer than the enum has values, so an enum of five causes yields
		// four counters.
		var numCausesOfDeath = causesOfDeath.Length - 1;
		deaths = Memory.NewArray<int>(numCausesOfDeath);


		// Static events keep a reference to this component until the handler is removed, which is
		// why OnDestroy mirrors this list.
		commandmentManager.OnNewCommandment += OnNewCommandment;

		CityMonument.OnAnyMonumentCreated += OnAnyMonumentCreated;

		CommandmentAssociation.OnAnyAssociationBlessed += OnAnyAssociationBlessed;
		CommandmentAssociation.OnAnyAssociationCondemned += OnAnyAssociationCondemned;

		Follower.OnAnyFollowerBorn += OnAnyFollowerBorn;
		Follower.OnAnyFollowerKilled += OnAnyFollowerKilled;
		Follower.OnAnyFollowerRenamed += OnAnyFollowerRenamed;

		City.OnAnyCityBuilt += OnAnyCityBuilt;
		City.OnAnyCityRuined += OnAnyCityRuined;
		City.OnAnyCityRenamed += OnAnyCityRenamed;
	}

	void Update()
	{
		// Adds a sixtieth of the frame's GameTime delta, so a delta in seconds accrues as minutes;
		// it follows GameTime rather than Unity's Time.
		data.minutesPlayed += GameTime.deltaTime / 60f;
	}


	void OnDestroy()
	{
		commandmentManager.OnNewCommandment -= OnNewCommandment;

		CityMonument.OnAnyMonumentCreated -= OnAnyMonumentCreated;

		CommandmentAssociation.OnAnyAssociationBlessed -= OnAnyAssociationBlessed;
		CommandmentAssociation.OnAnyAssociationCondemned -= OnAnyAssociationCondemned;

		Follower.OnAnyFollowerBorn -= OnAnyFollowerBorn;
		Follower.OnAnyFollowerKilled -= OnAnyFollowerKilled;
		Follower.OnAnyFollowerRenamed -= OnAnyFollowerRenamed;

		City.OnAnyCityBuilt -= OnAnyCityBuilt;
		City.OnAnyCityRuined -= OnAnyCityRuined;
		City.OnAnyCityRenamed -= OnAnyCityRenamed;

		instance = null;
	}


	/// <summary>
	/// These generic handlers ignore their argument and only count how many times their event
	/// fires.
	/// </summary>
	void OnNewCommandment<T>(T a) => data.commandmentCount++;

	void OnAnyMonumentCreated<T>(T a) => data.monumentCount++;

	void OnAnyAssociationBlessed<T>(T a) => data.blessingCount++;
	void OnAnyAssociationCondemned<T>(T a) => data.condemnationCount++;

	void OnAnyFollowerRenamed<T>(T a) => data.followerRenamedCount++;

	void OnAnyCityRenamed<T>(T a) => data.cityRenamedCount++;

	/// <summary>
	/// Only overwrites the last cause and name; neither the deaths array nor any counter changes
	/// here.
	/// </summary>
	void OnAnyFollowerKilled(Follower follower, CauseOfDeath cause)
	{
		data.lastCauseOfDeath = cause;
		data.lastFollowerName = follower.CurrentName;
	}

	void OnAnyCityBuilt(City city)
	{
		data.totalCityCount++;
		// The guard makes startLocation hold the centre tile type of the first city built, and
		// later cities leave it alone.
		if (!isFirstCityBuilt)
		{
			data.startLocation = city.centerTile.type;
			isFirstCityBuilt = true;
		}
	}

	void OnAnyCityRuined(City city)
	{
		data.lastCityName = city.CityName;
	}

	void OnAnyFollowerBorn(Follower _)
	{
		data.totalFollowerCount++;
	}



	/// <summary>
	/// Saved as protobuf member 5, so the first-city guard survives a save and load and
	/// startLocation is not overwritten after loading.
	/// </summary>
	[NonSerialized, ProtoMember(5)] bool isFirstCityBuilt;


	/// <summary>
	/// Each call adds one cycle to the saved count.
	/// </summary>
	public void CycleUpdate()
	{
		data.cycleCount++;
	}
}
