using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using Smooth.Pools;
using Smooth.Collections;
using System.Linq;

[ProtoContract(AsReferenceDefault = true)]
public class CommandmentAssociation
{
	#region Events

	/// <summary>
	/// Initialised with empty handlers so both events can be raised without a null check.
	/// </summary>
	public static event Action<CommandmentAssociation> OnAnyAssociationBlessed = (a) => { };
	public static event Action<CommandmentAssociation> OnAnyAssociationCondemned = (a) => { };

	#endregion

	#region Fields

	/// <summary>
	/// The commandment this association belongs to.
	/// </summary>
	[ProtoMember(3, AsReference = true)]
	public Commandment commandment = null;

	/// <summary>
	/// Serialised by reference (AsReferenceDefault), so a foundation shared with other objects
	/// stays shared after loading.
	/// </summary>
	[ProtoMember(1)]
	public CommandmentFoundation foundation = Memory.New<CommandmentFoundation>();

	[NonSerialized]
	[ProtoMember(2)]
	public List<City> followingCities = Memory.New<List<City>>();
	/// <summary>
	/// The 5 second delay is replaced whenever MarkAsRemoved runs.
	/// </summary>
	public Timer removalTimer = new Timer(5f);

	#endregion

	#region Properties

	/// <summary>
	/// Has this association been ordered to be removed from its commandment?
	/// </summary>
	[ProtoMember(4)]
	public bool orderedToBeRemoved { get; private set; }

	[ProtoMember(5)]
	public bool IsBlessed { get; private set; }
	[ProtoMember(6)]
	public bool IsCondemned { get; private set; }
	/// <summary>
	/// Counted in AgeUpdate calls, not seconds: each call lowers it by one.
	/// </summary>
	[ProtoMember(7)]
	public int BlessCondemnDuration { get; private set; }

	/// <summary>
	/// Once set it stays set, so an association can be blessed or condemned at most once in its
	/// lifetime.
	/// </summary>
	[ProtoMember(8)]
	public bool HasEverBeenBlessedOrCondemned { get; private set; }

	public bool IsBlessedOrCondemned
	{
		get { return IsBlessed || IsCondemned; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Ends an active blessing or condemnation when its duration runs out. An ended blessing only
	/// clears the flag, but an ended condemnation also orders the association's removal from its
	/// commandment.
	/// </summary>
	public void AgeUpdate()
	{
		if(IsBlessedOrCondemned)
		{
			BlessCondemnDuration--;
			if(BlessCondemnDuration <= 0)
			{
				if(IsBlessed)
				{
					IsBlessed = false;
				}
				else if(IsCondemned)
				{
					IsCondemned = false;
					commandment.OrderRemovalOfAssociation(this);
				}
			}
		}
	}

	/// <summary>
	/// Adds a city to the list of cities following this association.
	/// Also removes the city from the list of following cities 
	/// of the commandment this association belongs to, if existing.
	/// </summary>
	/// <param name="p_city"></param>
	/// <param name="p_showDeclareBalloon"></param>
	public void AddCityToFollowingAndRemoveFromOriginal(City p_city, bool p_showDeclareBalloon)
	{
		// Duplicates are ignored, and a city already following does not trigger the balloon again.
		if(!IsFollowedByCity(p_city))
		{
			this.followingCities.Add(p_city);
			// Drops null and razed entries that may have piled up since the last change.
			CollectionUtility.ClearNullsAndRaizedFromCityList(this.followingCities);
			commandment.RemoveCityFromFollowingOriginal(p_city);
			commandment.SetVisualsDirty(true);

			if(p_showDeclareBalloon)
			{
				p_city.cityLeaderAnimator.ShowAssociationBalloon(this.commandment.foundation, this.foundation, true);
			}
		}
	}

	public void RemoveCityFromFollowing(City p_city)
	{
		if(IsFollowedByCity(p_city))
		{
			followingCities.Remove(p_city);
			CollectionUtility.ClearNullsAndRaizedFromCityList(followingCities);
		}
	}

	/// <summary>
	/// Clears the list of following cities for this association.
	/// </summary>
	public void ClearFollowingCityList()
	{
		followingCities.Clear();
	}

	public bool IsFollowedByCity(City p_city)
	{
		// Null, or anything City's bool conversion treats as false, never counts as following.
		return p_city ?
				this.followingCities.Contains(p_city) :
				false;
	}

	/// <summary>
	/// Sums the like-state risk, a faith term and boredom, then clamps to [0, 1]. Example: faith 25
	/// of a max of 100 with importance 0.4 adds 0.3. Together with a state risk of 0.1 and a
	/// boredom of 0.3, that gives 0.7.
	/// </summary>
	public static float CalculateAssociationRisk(CityFaith.CommandmentLikeState p_likedState, float p_cityFaith, float p_boredom)
	{
		float risk = 0;
		var values = Values.commandment;

		/*
		risk of upset for this association 
		influences an actual association or condemnation revolt
		*/
		float stateRisk = 0;
		// A state not listed here adds no state risk.
		switch(p_likedState)
		{
		case CityFaith.CommandmentLikeState.Unpopular:
			stateRisk = values.associationRiskCmdStateUnpopular;
			break;
		case CityFaith.CommandmentLikeState.Disliked:
			stateRisk = values.associationRiskCmdStateDisliked;
			break;
		case CityFaith.CommandmentLikeState.Neutral:
			stateRisk = values.associationRiskCmdStateNeutral;
			break;
		case CityFaith.CommandmentLikeState.Liked:
			stateRisk = values.associationRiskCmdStateLiked;
			break;
		case CityFaith.CommandmentLikeState.Popular:
			stateRisk = values.associationRiskCmdStatePopular;
			break;
		}
		risk += stateRisk;

		float faithRisk = (1 - (p_cityFaith / GlobalFaith.maxCityFaith)) * values.associationRiskByFaithImportance;
		risk += faithRisk;

		risk += p_boredom;

		// Clamp
		risk = Mathf.Clamp(risk, 0f, 1f);

		return risk;
	}

	/// <summary>
	/// Retrieves a list of associable words to a given word
	/// that only contains words that the player has already discovered.
	/// </summary>
	/// <param name="word"></param>
	/// <param name="result"></param>
	public static void GetAssociableWords(Word word, List<Word> result)
	{
		// Appends and never clears, so earlier entries in result are filtered by discovery as
		// well.
		result.AddRange(Values.commandment.GetAssociablesOfWord(word));

		// Filter to only discovered
		for(int i = result.Count - 1; i >= 0; i--)
		{
			if(!WordDiscovery.instance.IsWordDiscovered(result[i]))
			{
				result.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Mode 0, or a base the city cannot apply, keeps the base target and re-picks the condition.
	/// Mode 1 picks an associated target and keeps the condition. Mode 2 re-picks both. The result
	/// is a new pooled object.
	/// </summary>
	public static CommandmentFoundation ConstructRandomAssociatedFoundation(City p_city, CommandmentFoundation p_base)
	{
		// 0 = random, 1 = preserve target, 2 = associate both
		int mode = UnityEngine.Random.Range(0, 3);

		// When the city doesn't know one of the base words, we have to recreate the assocition randomly
		var completeRandom = !p_city.IsApplicable(p_base);
		bool targetRandom = completeRandom || mode == 0;
		bool targetAssociation = mode == 1;
		bool conditionRandom = !targetRandom && !targetAssociation;

		var freshAssociation = Memory.New<CommandmentFoundation>();
		var doctrineManager = DoctrineManager.GetInstance();

		// Handle target
		if(targetAssociation || conditionRandom)
		{
			// Retrieve all associable words to the target of the commandment
			var associables = ListPool<Word>.Instance.Borrow();
			CommandmentAssociation.GetAssociableWords(p_base.target, associables);

			// Filter out commandments that are not applicable to the base commandment's verb
			var commandMgr = CommandmentManager.GetInstance();
			for(int i = associables.Count - 1; i >= 0; i--)
			{
				if(!commandMgr.IsCommandmentValid(p_base.action, associables[i]))
				{
					associables.RemoveAt(i);
				}
			}

			freshAssociation.action = p_base.action;
			// Set before judging so each candidate target is judged with the base verb and
			// condition.
			freshAssociation.condition = p_base.condition;

			// Filter to only those that work well with CommandmentFoundation
			// We can't use CommandmentAssocition.followingCities because we don't care
			// if anyone follows this 'preview'.
			for(int i = 0; i < associables.Count; ++i)
			{
				freshAssociation.target = associables[i];
				// Needs focus must be refreshed before each judgement, because it depends on the
				// current target.
				doctrineManager.SetNeedsFocusOfCommandmentFoundation(freshAssociation);
				var likedState = p_city.cProps.doctrine.JudgeCommandmentFoundationReturnLikedState(freshAssociation);

				if(likedState == CityFaith.CommandmentLikeState.Disliked || likedState == CityFaith.CommandmentLikeState.Unpopular)
				{
					// Disliked, don't associate
					associables.RemoveAt(i--);
				}
			}

			// Associate to a random word of this list or no association, if there aren't any
			if(associables.Count == 0)
			{
				// Nothing to associate with, relapse to random
				targetRandom = true;

				// Falling back to the base target sets targetRandom, which forces the condition to
				// be re-picked so the result still differs.
				freshAssociation.target = p_base.target;
			}
			else
				freshAssociation.target = associables.Random().ValueOr(Word.Unassigned);

			// Pooled lists must go back once they are no longer used.
			ListPool<Word>.Instance.Release(associables);
		}
		else
		{
			// Preserve target
			freshAssociation.target = p_base.target;
		}

		// Set verb
		freshAssociation.action = p_base.action;

		// Handle condition (copy-paste from above, because life is unfair)
		if(targetRandom || conditionRandom)
		{
			// Retrieve all associables to the condition of the commandment
			var associables = ListPool<Word>.Instance.Borrow();
			CommandmentAssociation.GetAssociableWords(p_base.condition, associables);

			// Filter to only words applicable to the city
			for(int i = 0; i < associables.Count; ++i)
			{
				if(!p_city.IsApplicable(associables[i]))
				{
					associables.RemoveAt(i--);
				}
			}

			// Return prominent biome if there aren't any elements left
			if(associables.Count == 0)
			{
				// Guarantees at least one candidate, so ValueOr never needs its fallback here.
				associables.Add(p_city.GetProminentBiome());
			}

			// Associate to a random word of this list
			freshAssociation.condition = associables.Random().ValueOr(Word.Unassigned);

			ListPool<Word>.Instance.Release(associables);
		}
		else
		{
			// Preserve condition
			freshAssociation.condition = p_base.condition;
		}

		// Update needs focus of the new association, which changes every time
		// until we reach a steady state
		doctrineManager.SetNeedsFocusOfCommandmentFoundation(freshAssociation);

		return freshAssociation;
	}

	/// <summary>
	/// Retrieves a list of associable words to a given array of words
	/// that only contains words that the player has already discovered.
	/// </summary>
	/// <param name="words"></param>
	/// <param name="result"></param>
	public static void GetAssociableWords(Word[] words, List<Word> result)
	{
		// Every call filters the whole of result again, and words shared by several inputs appear
		// more than once.
		for(int i = 0; i < words.Length; i++)
		{
			GetAssociableWords(words[i], result);
		}
	}

	public override string ToString()
	{
		return this.foundation.ToString();
	}

	/// <summary>
	/// Adds all cities following this association to the original commandment.
	/// Cities that already follow the commandment aren't affected by this method.
	/// Clears the following city list afterwards.
	/// </summary>
	public void MoveFollowingCitiesToOriginal()
	{
		// AddCityToFollowingOriginal must not change followingCities while this loop runs, or the
		// enumeration throws.
		foreach(var city in followingCities)
		{
			this.commandment.AddCityToFollowingOriginal(city, true, true);
		}
		followingCities.Clear();
	}

	#region Get/Set
	public void MarkAsRemoved(float p_removeTime)
	{
		// Repeated orders are ignored, so the timer is not restarted.
		if(orderedToBeRemoved)
		{
			return;
		}

		this.removalTimer.delay = p_removeTime;
		this.removalTimer.Reset();
		this.orderedToBeRemoved = true;

		CommandmentManager.GetInstance().GetTabletGUI().AddNotificationIfInactive();
	}

	public float GetRemovalPercentage
	{
		get { return this.removalTimer.GetPercentDone(); }
	}

	#endregion

	public bool isUnaffected()
	{
		return followingCities.Count <= 0;
	}

	public bool Bless()
	{
		if(this.IsBlessedOrCondemned)
		{
			Debug.LogWarningFormat("Tried to bless an already blessed or condemned association (blessed: {0}, condemned: {1})", this.IsBlessed, this.IsCondemned);
			return false;
		}
		// Checked after the active test so an association still running gets the more specific
		// warning.
		if(this.HasEverBeenBlessedOrCondemned)
		{
			Debug.LogWarningFormat("Tried to bless an association that once was blessed or condemned. Aborting.", this.IsBlessed, this.IsCondemned);
			return false;
		}
		if(!GodCurrency.instance.HasCurrency(Values.influenceValues.blessingCost))
		{
			GodCurrencyNotification.Notify(string.Format("Not enough Influnce! Needed amount: {0}", Values.influenceValues.blessingCost), true, GetHashCode());
			return false;
		}
		// Currency is spent only after every check has passed, so a refused blessing costs
		// nothing.
		GodCurrency.instance.SpendCurrency(Values.influenceValues.blessingCost);
		this.BlessCondemnDuration = Values.commandment.associationBlessDuration;
		this.IsBlessed = this.HasEverBeenBlessedOrCondemned = true;

		// Only cities following at this moment gain faith and may spawn a priest; later followers
		// do not.
		foreach(var city in followingCities)
		{
			city.cProps.faith.ChangeCurrentFaithUnits(Values.commandment.associationBlessFaithGain);
			city.cProps.associations.AttemptSpawnPriest(this);
		}

		// Raised after the state is set, so handlers see IsBlessed as true.
		OnAnyAssociationBlessed(this);

		// Analytics
		AnalyticHelper.Bless(this);

		return true;
	}

	public bool Condemn()
	{
		if(this.IsBlessedOrCondemned)
		{
			Debug.LogWarningFormat("Tried to condemn an already blessed or condemned association (blessed: {0}, condemned: {1})", this.IsBlessed, this.IsCondemned);
			return false;
		}
		if(this.HasEverBeenBlessedOrCondemned)
		{
			Debug.LogWarningFormat("Tried to condemn an association that once was blessed or condemned. Aborting.", this.IsBlessed, this.IsCondemned);
			return false;
		}
		if(!GodCurrency.instance.HasCurrency(Values.CondemnationInfluenceCost))
		{
			GodCurrencyNotification.Notify(string.Format("Not enough Influnce! Needed amount: {0}", Values.CondemnationInfluenceCost), true, GetHashCode());
			return false;
		}
		GodCurrency.instance.SpendCurrency(Values.CondemnationInfluenceCost);
		this.IsCondemned = this.HasEverBeenBlessedOrCondemned = true;
		this.BlessCondemnDuration = Values.commandment.associationCondemnDuration;

		foreach(var city in followingCities)
		{
			// The loss is subtracted, so the configured value is a positive amount.
			city.cProps.faith.ChangeCurrentFaithUnits(-Values.commandment.associationCondemnFaithLoss);
		}

		OnAnyAssociationCondemned(this);

		// Analytics
		AnalyticHelper.Condemn(this);

		return true;
	}

	#endregion
}
