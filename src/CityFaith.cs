/*
 * Tracks one city's faith units and its verdict on each commandment it knows about. Commandments
 * arrive through CommandmentManager's OnNewCommandment event after TurnOn, or on demand; each is
 * judged by the city's doctrine, its faith effect is applied, its vote is registered, and the
 * verdict is stored as a CommandmentFaith so it can later be reverted, rejudged or averaged. Faith
 * changes go through ChangeCurrentFaithUnits, which clamps and posts a bulletin message when faith
 * drops out of the above-threshold band, and the CurrentFaithUnits setter broadcasts each real
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class CityFaith : MonoBehaviour
{
	/// <summary>
	/// Starts as an empty lambda so it can be invoked with no subscribers.
	/// </summary>
	public static Action<City, float> OnAnyCityFaithUnitsChanged = (City, i) => {};
	
	[ProtoContract]
	public class CommandmentFaith
	{
		[ProtoMember(1)]
		public Commandment commandment;
		[ProtoMember(2)]
		public float faithEffect;
		[ProtoMember(3)]
		public CommandmentLikeState likedState = CommandmentLikeState.Neutral;
	}

// Inspector properties //
	public InfluenceValues influence;
	[ProtoMember(2)]
	private float currentFaithUnits;
	public float CurrentFaithUnits {
		get { return currentFaithUnits; }
		// Fires the static event only on a real change and reads cProps.ourCity, so cProps must be
		// set first; protobuf fills the backing field directly, so loading raises no event.
		private set {
			if(value != currentFaithUnits){
				currentFaithUnits = value;
				OnAnyCityFaithUnitsChanged(cProps.ourCity, value);
			}
		}
	} 

	public bool BelievesInPlayer {
		get {
			// Uses >=, so faith exactly at the threshold (40 by default) still counts as belief,
			// while isAboveDislikeFaith needs strictly above.
			return CurrentFaithUnits >= Values.cityFaith.hateFaithUnitThreshold;
		}
	}

	[NonSerialized]
	public CityProperties cProps;
	[ProtoMember(3)]
	private List<CommandmentFaith> commandmentList = Memory.New<List<CommandmentFaith>>();
	[ProtoMember(4)]
	private List<Commandment> unaffectedCommandments = Memory.New<List<Commandment>>();
	public bool dirtyDisplay;
	[ProtoMember(5)]
	private bool isAboveDislikeFaith = false;

	/// <summary>
	/// Prevents subscribing to OnNewCommandment twice or unsubscribing when not subscribed.
	/// </summary>
	private bool cmdEventActive;

	void OnDestroy()
	{
		// The manager may already be gone during teardown, so its Unity truthiness is checked
		// first.
		if (cmdEventActive && CommandmentManager.instance)
		{	
			CommandmentManager.instance.OnNewCommandment -= NewCommandmentAdded;
			cmdEventActive = false;
		}
	}
	
	//-----------------INITIALIZATIONS-----------------//	
	public void Initialize(CityProperties p_cityProperties)
	{
		cProps = p_cityProperties;
		
		// The city may already be in Map.current.cities, so it is excluded; with no other city,
		// the first-city start (100 by default) applies instead of 80.
		var existingCities = Map.current.cities.Where(city => city != cProps.ourCity);
		bool firstCityInMap = existingCities.Count() == 0; 

		CurrentFaithUnits = firstCityInMap ? Values.cityFaith.startingFaithUnitsFirstCity : Values.cityFaith.startingFaithUnits;
		TurnOn();
	}
	
	public void OnDeserialized(CityProperties p_cityProperties)
	{
		// Faith and verdicts come from saved data, so only the reference and the subscription are
		// restored.
		cProps = p_cityProperties;
		TurnOn();
	}

	public void TurnOn()
	{
		if(!cmdEventActive){
			CommandmentManager.instance.OnNewCommandment += NewCommandmentAdded;
			cmdEventActive = true;
		}
	}
	
	public void TurnOff()
	{
		if(cmdEventActive){
			CommandmentManager.instance.OnNewCommandment -= NewCommandmentAdded;
			cmdEventActive = false;
		}
	}
	
	//-------------STATE LIKE JUDGEMENT AND OTHER FUNCTIONS--------------
	
	public void OnRazeCity()
	{
		// Registers the stored verdict again for each commandment not marked for removal; faith
		// itself is not changed.
		for(int i = 0; i < commandmentList.Count; i++){
			if(!commandmentList[i].commandment.IsMarkedForRemoval){
				commandmentList[i].commandment.RegisterCityVote(cProps.ourCity, commandmentList[i].likedState);
			}
		}
	}

	public void RejudgeAllCommandments()
	{
		if(commandmentList.Count > 0){
			// Copied first because RejudgeCommandment removes and re-adds entries in
			// commandmentList.
			var commandmentsToRejudge = commandmentList.Select(c => c.commandment).ToList();
			for(int i = 0; i < commandmentsToRejudge.Count; i++){
				RejudgeCommandment(commandmentsToRejudge[i]);
			}
		}
	}

	private void NewCommandmentAdded(Commandment p_commandment)
	{
		JudgeAndAddNewCommandment(p_commandment);
		p_commandment.AddCityToFollowingOriginal(cProps.ourCity, false, false);
	}
	
	public void JudgeAndAddNewCommandment(Commandment p_commandment)
	{
		CommandmentListNullcheckCleanup();
		
		// Null, already judged or marked-for-removal commandments are ignored, so a commandment
		// affects faith once while its entry stays in the list.
		if(p_commandment == null || CommandmentExistsInList(p_commandment) || p_commandment.IsMarkedForRemoval){
			return;
		}
		CommandmentFaith aNewCommandmentFaith = Memory.New<CommandmentFaith>();
		aNewCommandmentFaith.commandment = p_commandment;
		aNewCommandmentFaith.likedState = cProps.doctrine.JudgeCommandmentFoundationReturnLikedState(p_commandment.foundation);
		aNewCommandmentFaith.faithEffect = Values.FaithFromLikeState(aNewCommandmentFaith.likedState);
		
		PerformUnaffectedCheckOnCommandment(p_commandment);
		p_commandment.RegisterCityVote(cProps.ourCity, aNewCommandmentFaith.likedState);
		
		ChangeCurrentFaithUnits(aNewCommandmentFaith.faithEffect);
		
		commandmentList.Add(aNewCommandmentFaith);
		dirtyDisplay = true;
	}

	/// <summary>
	/// Returns true only when list membership changed, and then marks the display dirty.
	/// </summary>
	public bool PerformUnaffectedCheckOnCommandment(Commandment p_commandment)
	{
		bool change = false;
		CollectionUtility.ClearNullsFromList(unaffectedCommandments);
		
		if(CityUnaffectedByCommandment(p_commandment)){
			if(p_commandment != null && !unaffectedCommandments.Contains(p_commandment)){
				change = true;
				unaffectedCommandments.Add(p_commandment);
			}
		}else if(unaffectedCommandments.Contains(p_commandment)){
			change = true;
			unaffectedCommandments.Remove(p_commandment);
		}
		
		if(change){
			dirtyDisplay = true;
		}
		return change;
	}

	public bool CityUnaffectedByCommandment(Commandment p_commandment)
	{
		// True when no follower of the city meets the commandment's condition; a city with no
		// followers is unaffected.
		var cityFollowers = cProps.ourCity.followers;
		
		for (int i = 0; i < cityFollowers.Count; i++)
		{
			var follower = cityFollowers[i];

			if (follower.IsApplicable(p_commandment.foundation.condition))
			{
				return false;
			}
		}

		return true;
}
	
	/// <summary>
	/// Reads the list kept by PerformUnaffectedCheckOnCommandment rather than recomputing.
	/// </summary>
	public bool CityIsUnaffectedByCommandment(Commandment p_commandment)
	{
		return unaffectedCommandments.Contains(p_commandment);
	}
	
	public void RejudgeCommandment(Commandment p_commandment)
	{
		// Reverting first makes the net change new effect minus old: going from an effect of 10 to
		// -10 moves faith by -20, within the clamp. A commandment marked for removal is only
		// reverted, since the re-add is refused.
		RemoveCommandment(p_commandment, true);
		JudgeAndAddNewCommandment(p_commandment);
	}
	
	public void ChangeCurrentFaithUnits(float p_change)
	{
		bool lastTime = isAboveDislikeFaith;	
		// Clamped to 0 and maximumFaithUnits; e.g. 95 + 20 with max 100 gives 100, so reverting
		// that +20 later lands at 80, not 95.
		CurrentFaithUnits = Mathf.Clamp(CurrentFaithUnits + p_change, 0, Values.cityFaith.maximumFaithUnits);
		// Strictly above, unlike BelievesInPlayer: with threshold 40, going from 45 to 40 counts
		// as a drop and posts the low-faith message.
		isAboveDislikeFaith = CurrentFaithUnits > Values.cityFaith.hateFaithUnitThreshold;
		
		// Only the transition from above to not-above notifies; staying low sends nothing more.
		if(lastTime && !isAboveDislikeFaith)
		{	
			var ourTown = cProps.ourCity;
			BulletinBoard.instance.AddMessage(new BulletinMessage(
				BulletinMessage.MessageCategory.City, 
				KeyString.FromParams(KeyString.Key("BULLETIN_MSG_LOWFAITH_TITLE")),
				KeyString.FromParams(KeyString.Text(ourTown.CityName), KeyString.Key("BULLETIN_MSG_LOWFAITH_TEXT")),
				ourTown.citySymbolSprite,
				BulletinBoard.instance.citySymbolSpriteSize,
				ourTown.SelectAndSnapTo,
				GlobalSFXStore.StoreUI.notificationNegative
			));
		}
	}
	
	/// <summary>
	/// Judging a new commandment here applies its faith effect as a side effect; a commandment that
	/// judging refuses yields Neutral.
	/// </summary>
	public CommandmentLikeState GetCommandmentLikedStateAndJudgeItIfNew(Commandment p_commandment)
	{
		if(p_commandment == null){
			return CommandmentLikeState.Neutral;
		}
		if(!CommandmentExistsInList(p_commandment)){
			JudgeAndAddNewCommandment(p_commandment);
		}
		var commandmentFaith = GetCommandmentFaith(p_commandment);
		return commandmentFaith != null ? commandmentFaith.likedState : CommandmentLikeState.Neutral;
	}
	
	/// <summary>
	/// Sums scores rather than averaging them: Popular and Unpopular count ±2, Liked and Disliked
	/// ±1, so Liked plus Popular gives 3, which maps to Popular, and Liked plus Disliked gives 0,
	/// which is Neutral. An empty list is Neutral.
	/// </summary>
	public CommandmentLikeState GetAverageCommandmentLikedState()
	{
		CommandmentListNullcheckCleanup();
	
		CommandmentLikeState averageLikedState = CommandmentLikeState.Neutral;
		
		if(commandmentList.Count > 0){
			int value = 0;
			for(int i = 0; i < commandmentList.Count; i++){
				switch(commandmentList[i].likedState){
					case CommandmentLikeState.Unpopular:
						value -= 2;
						break;
					case CommandmentLikeState.Disliked:
						value--;
						break;
					case CommandmentLikeState.Liked:
						value++;
						break;
					case CommandmentLikeState.Popular:
						value += 2;
						break;
					default:
						break;
				}
			}
			
			if(value <= -2){
				averageLikedState = CommandmentLikeState.Unpopular;
			}else if(value == -1){
				averageLikedState = CommandmentLikeState.Disliked;
			}else if(value == 1){
				averageLikedState = CommandmentLikeState.Liked;
			}else if(value >= 2){
				averageLikedState = CommandmentLikeState.Popular;
			}
		}
		return averageLikedState;
	}
	
	public void CommandmentListNullcheckCleanup()
	{
		if(commandmentList.Count > 0){
			for(int i = 0; i < commandmentList.Count; i++){
				// An entry goes when its commandment is null or no longer in the city's own
				// manager; i-- keeps the index on the element that shifts into the freed slot.
				if(commandmentList[i].commandment == null || !cProps.ourCity.cmdManager.commandments.Contains(commandmentList[i].commandment)){
					commandmentList.Remove(commandmentList[i--]);
				}
			}
		}
	}
	
	//---------COMMANDMENT FUNCTIONS---------
	
	public void RemoveCommandment(Commandment p_commandment, bool p_revertFaithEffect)
	{
		if(p_commandment == null){
			return;
		}
		
		if(commandmentList.Count > 0){
			for(int i = 0; i < commandmentList.Count; i++){
				// Null entries are dropped while searching too, and with p_revertFaithEffect their
				// stored effect is subtracted as well.
				if(commandmentList[i].commandment == null || commandmentList[i].commandment == p_commandment){
					if(p_revertFaithEffect){
						ChangeCurrentFaithUnits(-commandmentList[i].faithEffect);
					}
					commandmentList.Remove(commandmentList[i--]);
				}
			}
		}
	}
	
	private bool CommandmentExistsInList(Commandment p_commandment)
	{
		for(int i = 0; i < commandmentList.Count; i++){
			if(commandmentList[i].commandment == p_commandment){
				return true;
			}
		}
		return false;
	}
	
	private CommandmentFaith GetCommandmentFaith(Commandment p_commandment)
	{
		for(int i = 0; i < commandmentList.Count; i++){
			if(commandmentList[i].commandment == p_commandment){
				return commandmentList[i];
			}
		}
		return null;
	}
	
	//For debug
	public List<CommandmentFaith> GetCommandmentFaithList()
	{
		return commandmentList;
	}

	public void ResetFaith()
	{
		// Uses the ordinary starting value even for the first city.
		CurrentFaithUnits = Values.cityFaith.startingFaithUnits;
		ClearCommandmentList();
	}
	
	private void ClearCommandmentList()
	{
		commandmentList.Clear();
	}

	//Additional editor info
	public float GetCurrentFaithUnits() { return CurrentFaithUnits; }
	public static string GetLikedStateAsString(CommandmentLikeState p_state)
	{
		switch(p_state){
		case CommandmentLikeState.Unpopular:
			return "unpopular";
		case CommandmentLikeState.Disliked:
			return "disliked";
		case CommandmentLikeState.Neutral:
			return "neutral";
		case CommandmentLikeState.Liked:
			return "liked";
		case CommandmentLikeState.Popular:
			return "popular";
		default:
			break;
		}
		// Values outside the enum give an empty string.
		return string.Empty;
	}

	/// <summary>
	/// Declared best to worst, so the underlying values run from Popular = 0 to Unpopular = 4.
	/// </summary>
	public enum CommandmentLikeState
	{
		Popular,
		Liked,
		Neutral,
		Disliked,
		Unpopular
	}
	
	public bool IsFaithAtOrAboveLove
	{
		get { return GetCurrentFaithUnits() >= Values.cityFaith.loveFaithUnitThreshold; }
	}

	public bool IsFaithBelowHate
	{
		// Exact complement of BelievesInPlayer.
		get { return GetCurrentFaithUnits() < Values.cityFaith.hateFaithUnitThreshold; }
	}
	
	public static bool LikedStateBetterThanNeutral (CommandmentLikeState state)
	{
		return state == CommandmentLikeState.Liked || state == CommandmentLikeState.Popular;
	}
	
	public static bool LikedStateWorseThanNeutral (CommandmentLikeState state)
	{
		return state == CommandmentLikeState.Disliked || state == CommandmentLikeState.Unpopular;
	}
}
