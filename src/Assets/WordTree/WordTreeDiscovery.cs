/*
 * Decides when words become discovered in a world by polling one predicate per still-undiscovered
 * word. When the world finishes loading, Init builds the data and conditions, grants a start word
 * from the animal habitat nearest the first city, fills the predicate table and subscribes to
 * global game events. Each time unit, the predicates that return true are handed to WordDiscovery.
 * Its OnWordDiscovered callback drops those words and raises the tier once the discovered count
 * reaches the next threshold. The global events are re-raised through the instance's Action
 * fields; OnDeserialized rebuilds the table for a loaded game, and OnDestroy undoes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using Skynet;
using Action = System.Action;
using System.Linq;
using Logs;
using ProtoBuf;
using QuestTree;
using Smooth.Pools;

/// <summary>
/// protobuf-net saves only the ProtoMember fields; references to this object are kept as references
/// across the save.
/// </summary>
[ProtoContract(AsReferenceDefault = true)][RequireComponent(typeof(WordDiscovery))][DisallowMultipleComponent]
public class WordTreeDiscovery : GameTimeSystem, ITimeUnitUpdate, ICycleUpdate {

	/// <summary>
	/// Instance copies of static game events; DisposeHandlers clears them all on destroy.
	/// </summary>
	public Action OnCycleChange;
	public Action<Follower> OnFollowerDied;
	public Action<Follower> OnFollowerGrownUp;
	public Action<City> OnCityCreated;
	public Action<Task> OnFollowerActionPerformed;
	public Action OnWarEnded;
	public Action OnAllianceFormed;
	public Action<Follower, Animal> OnFollowerHuntSucceeded;
	public Action<ExpertiseType> OnExpertiseLevelGained;
	
	[ProtoMember(1)]
	public WordTreeData data;
	[ProtoMember(2)]
	private int currentTier;
	/// <summary>
	/// Neither field is saved: both are rebuilt by Init or OnDeserialized.
	/// </summary>
	private WordTreeConditions conditions;
	private Dictionary<Word, Func<bool>> undiscoveredWords = new Dictionary<Word, Func<bool>>();
	
	
	
	public WordTreeData Data { get { return data; } }
	public int Tier { get { return currentTier; } }
	
	void Start() {
		// Init unsubscribes itself, so it runs once per world load.
		Map.current.OnWorldFinishedLoading += Init;
	}
	
	
	public void Init() {
				
		if(data == null) {
			data = new WordTreeData();
		}
		 
		if(conditions == null) {
			conditions = new WordTreeConditions();
			conditions.Init(this);
		}

		// The start word is granted before AddHandlersToWorldEvents, so OnWordDiscovered is not
		// yet subscribed and does not handle it.
		AddConditionalStartWords();
		foreach(Word word in Enum.GetValues(typeof(Word))) {
			// Dictionary.Add throws on a duplicate key, so this fill must happen only once per
			// instance.
			if(WordDiscovery.instance.validWordsForDiscovery.Contains(word)) undiscoveredWords.Add(word, GetPredicateForWord(word));
		}
		
		AddHandlersToWorldEvents();
		Map.current.OnWorldFinishedLoading -= Init;

		// Raises the tier by at most one step. For example, if currentTier is 0 and wordsNeeded[1]
		// is 3, three discovered words move it to 1.
		if(WordDiscovery.instance.discoveredWords.Count >= Values.wordTree.wordsNeeded[currentTier + 1]) {
			++currentTier;
		}
	}
	
	/// <summary>
	/// Loaded games take this path: no start word and no tier check. Removing Init stops a later
	/// world-load event from filling the table a second time.
	/// </summary>
	public void OnDeserialized() {
		
		if(data == null) {
			data = new WordTreeData();
		}
		 
		if(conditions == null) {
			conditions = new WordTreeConditions();
			conditions.Init(this);
		}
		
		foreach(Word word in Enum.GetValues(typeof(Word))) {
			if(WordDiscovery.instance.validWordsForDiscovery.Contains(word)) undiscoveredWords.Add(word, GetPredicateForWord(word));
		}
		
		AddHandlersToWorldEvents();
		Map.current.OnWorldFinishedLoading -= Init;
		
	}
	
	
	/// <summary>
	/// The events are static, so without these removals they would keep calling into this destroyed
	/// component. The singletons are null-checked because they may already be gone.
	/// </summary>
	void OnDestroy() {
		DisposeHandlers();
		Follower.OnAnyFollowerKilled -= OnFollowerKilled;
		Follower.OnAnyFollowerBorn -= OnFollowerBorn;
		if(FollowerActionTracker.instance != null) {
			FollowerActionTracker.instance.OnFollowerActionPerformed -= OnFollowerAction;
		}
		Follower.OnAnyHuntSucceeded -= OnFollowerHunt;
		City.OnAnyCityBuilt -= OnAnyCityCreated;
		War.OnWarEnded -= OnWarHasEnded;
		CityRelations.OnAllianceCreated -= OnAllianceCreated;
		Expertise.OnExpertiseLevelGained -= OnExpLevelGained;
		if(WordDiscovery.instance != null) WordDiscovery.instance.OnWordDiscovered -= OnWordDiscovered;
		
		WordTreeConditions.CleanUp();
		conditions = null;
	}

	void AddHandlersToWorldEvents() {
		Follower.OnAnyFollowerKilled += OnFollowerKilled;
		Follower.OnAnyFollowerBorn += OnFollowerBorn;
		// Unlike OnDestroy, this assumes FollowerActionTracker.instance exists.
		FollowerActionTracker.instance.OnFollowerActionPerformed += OnFollowerAction;
		Follower.OnAnyHuntSucceeded += OnFollowerHunt;
		City.OnAnyCityBuilt += OnAnyCityCreated;
		War.OnWarEnded += OnWarHasEnded;
		CityRelations.OnAllianceCreated += OnAllianceCreated;
		Expertise.OnExpertiseLevelGained += OnExpLevelGained;
		WordDiscovery.instance.OnWordDiscovered += OnWordDiscovered;
	}
	
	public void TimeUnitUpdate() {
		CheckValidForDiscovery();
	}

	public void CycleUpdate() {
		OnCycleChange.SafeInvoke();
	}
	
	/// <summary>
	/// Collects first, then marks. Marking can lead to OnWordDiscovered removing entries, and
	/// removing from the dictionary while enumerating it would throw. The pooled list is returned
	/// afterwards.
	/// </summary>
	private void CheckValidForDiscovery() {
		List<Word> newUnlockedWords = ListPool<Word>.Instance.Borrow();
		foreach(var undiscoveredWord in undiscoveredWords) {
			if(undiscoveredWord.Value()) newUnlockedWords.Add(undiscoveredWord.Key);
		}
		foreach(var w in newUnlockedWords) {
			WordDiscovery.instance.SetWordToDiscovered(w, false);
		}
		ListPool<Word>.Instance.Release(newUnlockedWords);
	}
	
	private void OnWordDiscovered(Word word) {
		if(undiscoveredWords.ContainsKey(word)){
			undiscoveredWords[word] = null;
			undiscoveredWords.Remove(word);
			// The length check keeps currentTier + 1 a valid index. With four thresholds, the tier
			// stops at 3.
			if(currentTier < Values.wordTree.wordsNeeded.Length-1 && WordDiscovery.instance.discoveredWords.Count >= Values.wordTree.wordsNeeded[currentTier + 1]) {
				++currentTier;
			}
		}
	}

	private Func<bool> GetPredicateForWord(Word word) {
		switch(word) {
		case Word.Alliance:
			return WordTreeConditions.Alliance();
		case Word.Antelope:
			return WordTreeConditions.Antelope();
		case Word.Coast:
			return WordTreeConditions.Coast();
		case Word.Death:
			return WordTreeConditions.Death();
		case Word.Farm:
			return WordTreeConditions.Farm();
		case Word.Fish:
			return WordTreeConditions.Fish();
		case Word.Gems:
			return WordTreeConditions.Gems();
		case Word.Gold:
			return WordTreeConditions.Gold();
		case Word.Happy:
			return WordTreeConditions.Happy();
		case Word.Hippo:
			return WordTreeConditions.Hippo();
		case Word.Hungry:
			return WordTreeConditions.Hungry();
		case Word.Hyena:
			return WordTreeConditions.Hyena();
		case Word.Lion:
			return WordTreeConditions.Lion();
		case Word.MiddleAged:
			return WordTreeConditions.MiddleAged();
		case Word.Obsidian:
			return WordTreeConditions.Obsidian();
		case Word.Ocean:
			return WordTreeConditions.Ocean();
		case Word.Old:
			return WordTreeConditions.Old();
		case Word.Ostrich:
			return WordTreeConditions.Ostrich();
		case Word.Overfed:
			return WordTreeConditions.Overfed();
		case Word.Socialise:
			return WordTreeConditions.Socialise();
		case Word.Trade:
			return WordTreeConditions.Trade();
		case Word.Unhappy:
			return WordTreeConditions.Unhappy();
		case Word.Volcanic:
			return WordTreeConditions.Volcanic();
		case Word.War:
			return WordTreeConditions.War();
		case Word.Young:
			return WordTreeConditions.Young();
		}
		
		// A word with no case gets a predicate that is always false, so polling never discovers
		// it.
		return () => false;
	}

	private void AddConditionalStartWords() {
		// Requires at least one city.
		var firstCity = Map.current.cities[0];
		AddFirstAnimalStartWord(firstCity);
	}
	
	private void AddFirstAnimalStartWord(City city) {
		var habitats = ListPool<Habitat>.Instance.Borrow();
		habitats.AddRange(Map.current.antelopeHabitats);
		habitats.AddRange(Map.current.ostrichHabitats);
		
		float distance = float.MaxValue;
		Habitat startHabitat = null;
		
		foreach(Habitat habitat in habitats) {
			if(habitat.island == city.island) {
				int newDist = TileHelpers.Distance(habitat.centerTile, city.centerTile);
				// The strict < keeps the first habitat found on ties, and antelope habitats are
				// listed first.
				if(newDist < distance) {
					distance = newDist;
					startHabitat = habitat;
				}
					
			}
		}
		
		WordDiscovery.instance.SetWordToDiscovered(startHabitat.AnimalValues.identityWord, true);
		WordDiscovery.instance.SetWordAsStartWord(startHabitat.AnimalValues.identityWord);

		ListPool<Habitat>.Instance.Release(habitats);
	}

	private void DisposeHandlers() {
		OnCycleChange = null;
		OnFollowerDied = null;
		OnFollowerGrownUp = null;
		OnFollowerActionPerformed = null;
		OnFollowerHuntSucceeded = null;
		OnWarEnded = null;
		OnAllianceFormed = null;
		OnCityCreated = null;
		OnExpertiseLevelGained = null;
	}
	
	/// <summary>
	/// Each cache is null-checked because it may not have been created yet.
	/// </summary>
	private void RemoveFollowerFromCaches(Follower follower) {
		if(data.happyFollowersCache != null) data.happyFollowersCache.Remove(follower);
		if(data.unhappyFollowersCache != null) data.unhappyFollowersCache.Remove(follower);
		if(data.overfedFollowersCache != null) data.overfedFollowersCache.Remove(follower);
		if(data.hungryFollowersCache != null) data.hungryFollowersCache.Remove(follower);
		if(data.middleAgedFollowerCache != null) data.middleAgedFollowerCache.Remove(follower);
	}

	private void OnFollowerKilled(Follower follower, CauseOfDeath causeOfDeath) {
		// The caches are cleaned before listeners are told, so listeners never see the dead
		// follower in them.
		RemoveFollowerFromCaches(follower);
		OnFollowerDied.SafeInvoke(follower);
	}

	private void OnFollowerBorn(Follower follower) {
		OnFollowerGrownUp.SafeInvoke(follower);
	}

	private void OnAnyCityCreated(City city) {
		OnCityCreated.SafeInvoke(city);
	}

	private void OnFollowerAction(Task task) {
		OnFollowerActionPerformed.SafeInvoke(task);
	}

	/// <summary>
	/// The cities in the alliance are not passed on; listeners only learn that an alliance formed.
	/// </summary>
	private void OnAllianceCreated(City city1, City city2) {
		OnAllianceFormed.SafeInvoke();
	}
	
	private void OnWarHasEnded(War.Instance instance) {
		OnWarEnded.SafeInvoke();
	}

	private void OnFollowerHunt(Follower follower, Animal animal) {
		OnFollowerHuntSucceeded.SafeInvoke(follower, animal);
	}

	private void OnExpLevelGained(ExpertiseType expertiseType) {
		OnExpertiseLevelGained.SafeInvoke(expertiseType);
	}
}
