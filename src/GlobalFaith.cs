/*
 * Keeps the map-wide faith state: a signed bonus added on top of the average faith of unrazed
 * cities, and a presence level measured from how often commandments are placed. Each new
 * commandment records the gap since the last one, recomputes the average gap, may change presence
 * and pays a presence reward to the unrazed cities. Each TimeUnitUpdate counts time, moves a
 * negative bonus back toward zero and periodically applies the no-presence penalty. instance and
 * maxCityFaith are set in Awake, so other code needs Awake to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class GlobalFaith : GameTimeSystem, ITimeUnitUpdate
{
	public static GlobalFaith instance { get; private set; }
	public static float maxCityFaith {get; private set; }
	
	[ProtoMember(1)]
	private float currentFaithBonus = 0;
	[NonSerialized] // Notice that its transient!
	[ProtoMember(3)]
	public PresenceState currentPresence = PresenceState.None;
	[ProtoMember(4)]
	private int timeUnitsSinceLastCommandment = 0;
	
	[ProtoMember(5, IsPacked = true)]
	private List<int> commandmentTimeMemory = Memory.New<List<int>>();
	[ProtoMember(6)]
	private int averageTimeBetweenCommandments = 0;
	
	public Map map;
	public GlobalFaithValues values;
	
	private bool cmdEventAdded;
	
	void Awake()
	{
		maxCityFaith = values.maximumFaithUnits;
		instance = this; 
	}
	
	void Start(){}
	void OnDestroy()
	{
		if(cmdEventAdded){
			map.cmdManager.OnNewCommandment -= NewCommandment;
		}
		instance = null;
	}
	
	//-----------------INITIALIZATIONS-----------------//	
	public void Initialize(Map p_map)
	{
		map = p_map;
		currentPresence = PresenceState.Neutral;
		if(!cmdEventAdded){
			map.cmdManager.OnNewCommandment += NewCommandment;
			cmdEventAdded = true;
		}
	}
	
	public void OnDeserialized(Map map)
	{
		this.map = map;
		
		if(!cmdEventAdded){
			map.cmdManager.OnNewCommandment += NewCommandment;
			cmdEventAdded = true;
		}
	}
	
	//-------------PRESENCE CALC--------------
	public void NewCommandment(Commandment p_commandment)
	{
		// The gap is recorded before the counter is reset, so the average includes the interval
		// that just ended.
		CalculateNewAverageTime();
		CheckForNewPresenceState();
		CheckAwardPresenceBonusToCities();
		
		timeUnitsSinceLastCommandment = 0;
	}
	
	private void CalculateNewAverageTime()
	{
		if(commandmentTimeMemory.Count >= values.commandmentMemoryAmount){
			commandmentTimeMemory.RemoveAt(0);
		}
		
		commandmentTimeMemory.Add(timeUnitsSinceLastCommandment);
		
		averageTimeBetweenCommandments = 0;
		for(int i = 0; i < commandmentTimeMemory.Count; i++){
			averageTimeBetweenCommandments += commandmentTimeMemory[i];	
		}
		// Integer average: with memory 2 and gaps 30 and 51, (30 + 51) / 2 = 40, which is
		// Continuous at the default threshold of 40.
		averageTimeBetweenCommandments /= commandmentTimeMemory.Count;
	}
	
	private void CheckForNewPresenceState()
	{
		// Checked shortest first: averages up to 40 by default are Continuous, up to 120 Small,
		// below 260 Neutral, and anything else None.
		if(averageTimeBetweenCommandments <= values.continuousPresenceTimeUnit){
			if(currentPresence != PresenceState.Continous){
				SetPresence(PresenceState.Continous);
			}
		}else if(averageTimeBetweenCommandments <= values.smallPresenceTimeUnits){
			if(currentPresence != PresenceState.Small){
				SetPresence(PresenceState.Small);
			}
		}else if(averageTimeBetweenCommandments < values.noPresenceTimeUnits){
			if(currentPresence != PresenceState.Neutral){
				SetPresence(PresenceState.Neutral);
			}
		}else if(currentPresence != PresenceState.None){
			SetPresence(PresenceState.None);
		}
	}
	
	private void CheckAwardPresenceBonusToCities()
	{
		// Paid on every commandment while presence is Continuous or Small, not only when presence
		// changes; Neutral and None pay nothing here.
		if(currentPresence == PresenceState.Continous){
			AwardFaithToAllCitites(GetBonusChangeByPresence(PresenceState.Continous));
		}else if(currentPresence == PresenceState.Small){
			AwardFaithToAllCitites(GetBonusChangeByPresence(PresenceState.Small));	
		}
	}
	
	public void AwardFaithToAllCitites(float p_amount)
	{
		for(int i = 0; i < map.cities.Count; i++){
			if(!map.cities[i].isRazed)
				map.cities[i].cProps.faith.ChangeCurrentFaithUnits(p_amount);
		}
	}
	
	//--------------FAITH PUBLIC GETTERS-------------
	public float GetGlobalFaith()
	{
		float faith = 0;
		int numberOfCities = 0;
		
		for(int i = 0; i < map.cities.Count; i++){
			if(!map.cities[i].isRazed){
				numberOfCities++;
				faith += map.cities[i].cProps.faith.GetCurrentFaithUnits();
			}
		}
		
		// The bonus is added after averaging, so a bonus of -10 lowers the global value by 10
		// whatever the city count.
		float averageFaith = faith / numberOfCities;
		return averageFaith + currentFaithBonus;
	}
	
	public GlobalFaithFeeling GetGlobalFaithFeeling()
	{
		float globalFaith = GetGlobalFaith();
		
		if (globalFaith >= values.loveFaithUnitThreshold)
		{
			return GlobalFaithFeeling.Love;
		}
		else if (globalFaith <= values.hateFaithUnitThreshold)
		{
			return GlobalFaithFeeling.Hate;
		}
		else {
			return GlobalFaithFeeling.Indifference;
		}
	}


	public float GetBonusFaith()
	{
		return currentFaithBonus;
	}
	
	public void ChangeBonusFaith(float p_change)
	{
		// Clamped to the global range, -100 to 100 by default.
		currentFaithBonus = Mathf.Clamp(currentFaithBonus + p_change, values.minimumFaithUnits, values.maximumFaithUnits);
	}
	
	//-------------FAITH RECOVERY-------------
	public void TimeUnitUpdate()
	{
		timeUnitsSinceLastCommandment++;
		
		if(currentFaithBonus < 0){
			// Runs only while the bonus is negative and cannot push it past zero: -5 with recovery
			// 2 becomes -3, and -1 becomes 0.
			currentFaithBonus = Mathf.Clamp(currentFaithBonus + values.faithRecovery, values.minimumFaithUnits, 0);
		} 
		
		CheckForNoPresence();
	}
	
	//--------------SPECIAL CASES---------------
	public void ChangeGlobalFaith(float p_percentage)
	{
		for(int i = 0; i < map.cities.Count; i++){
			if(!map.cities[i].isRazed){
				CityFaith faithScript = map.cities[i].cProps.faith;
				// The percentage is of each city's current faith: -15 turns 80 into 68, and then
				// the city's own clamp applies.
				faithScript.ChangeCurrentFaithUnits(faithScript.GetCurrentFaithUnits() * (p_percentage / 100));
			}
		}
	}
	
	//--------------PRESENCE LOGIC--------------
	private void CheckForNoPresence()
	{
		// Fires at 260, 520 and so on time units without a commandment (default period), setting
		// None and adding noPresenceReward, -10 by default, to each unrazed city each time.
		if(timeUnitsSinceLastCommandment != 0 && (timeUnitsSinceLastCommandment % values.noPresenceTimeUnits) == 0){
			SetPresence(PresenceState.None);
			AwardFaithToAllCitites(GetBonusChangeByPresence(PresenceState.None));
		}
	}
	
	private void  SetPresence(PresenceState p_newPresence)
	{
		if(currentPresence == p_newPresence) {
			return;
		}
		
		currentPresence = p_newPresence;
	}
	
	private float GetBonusChangeByPresence(PresenceState p_newPresence)
	{		
		float bonusAmount = 0;
		
		switch(p_newPresence){
		case PresenceState.None:
			bonusAmount = values.noPresenceReward;
			break;
		case PresenceState.Small:
			bonusAmount = values.smallPresenceReward;
			break;
		case PresenceState.Continous:
			bonusAmount = values.continuousPresenceReward;
			break;
		default:
			break;
		}
		return bonusAmount;
	}

	/// <summary>
	/// Shared buffer: each call clears and refills it, so a returned list is overwritten by the
	/// next call to either method.
	/// </summary>
	List<City> tempCityList = Memory.New<List<City>>();
	public List<City> GetCititesWhoLikeCommandment(Commandment p_commandment)
	{
		tempCityList.Clear();
		for(int i = 0; i < map.cities.Count; i++){
			var city = map.cities[i];
			// Every city, razed or not, is asked first, which may judge the commandment and change
			// that city's faith before the razed check excludes it.
			var likeState = city.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(p_commandment);
			var cityFeelsLikeState = likeState == CityFaith.CommandmentLikeState.Liked || likeState == CityFaith.CommandmentLikeState.Popular;
			if(!city.isRazed && cityFeelsLikeState){
				tempCityList.Add(city);
			}
		}
		return tempCityList;
	}
	
	public List<City> GetCititesWhoDislikeCommandment(Commandment p_commandment)
	{
		tempCityList.Clear();
		for(int i = 0; i < map.cities.Count; i++){
			var city = map.cities[i];
			var likeState = city.cProps.faith.GetCommandmentLikedStateAndJudgeItIfNew(p_commandment);
			var cityFeelsLikeState = likeState == CityFaith.CommandmentLikeState.Disliked || likeState == CityFaith.CommandmentLikeState.Unpopular;
			if(!city.isRazed && cityFeelsLikeState){
				tempCityList.Add(city);
			}
		}
		return tempCityList;
	}
	
	public static Sprite GetSpriteByFeeling(GlobalFaithFeeling feeling)
	{
		return instance.values.FeelingSprite(feeling);
	}

	public enum PresenceState
	{
		None,
		Neutral,
		Small,
		Continous
	}
}
