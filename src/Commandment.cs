/*
 * Tracks one game rule built from a condition, verb and target, together with its life force, its
 * bless or condemn state, how each city votes on it and the alternative associations that cities
 * may follow instead. Cities report their judgement through RegisterCityVote and
 * CityUnaffectedCheck, which keep the liked, disliked, unaffected and following sets in step and
 * recompute the vote total. AgeUpdate runs once per age: it ages the associations, adjusts max
 * life force and counts down a blessing or condemnation. Update runs every frame: it moves a
 * marked commandment through its removal delay and fade-out, and it deletes associations whose
 * removal timers have run out. Nearly every change sets the visuals-dirty flag, and cmdManager
 * must be set, either through the constructor or OnDeserialized, before removal or life-force
 * calls run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using EnumExtensions;
using ProtoWrap;
using ProtoBuf;

/// <summary>
/// Reference-tracked for protobuf, so the City sets below and other holders can share one instance.
/// Protobuf fills it through the parameterless constructor, which leaves cmdManager null.
/// </summary>
[Serializable, ProtoContract(AsReferenceDefault = true)]
public class Commandment {
	[ProtoMember(31)]
	public int lifeForce {
		get;
		private set;
	}

	[ProtoMember(32)]
	public int maxLifeForce {
		get;
		private set;
	}

	/// <summary>
	/// Sum of the non-razed, affected entries in cityVotes, rebuilt by
	/// UpdateCityVotesAndCleanVotelist; its sign drives ConsideredLiked and ConsideredDisliked.
	/// </summary>
	[ProtoMember(6)]
	private int totalVotes;
	[ProtoMember(11)]
	public bool needsFocusSet;
	/// <summary>
	/// The removal flags advance in order: markedForRemoval, then removalDelayComplete, then
	/// removeComplete. While reverseRemoval is true, Update stops advancing them.
	/// </summary>
	[ProtoMember(24)]
	private bool markedForRemoval;
	[ProtoMember(25)]
	private bool removalDelayComplete;
	[ProtoMember(26)]
	private bool removeComplete;
	[ProtoMember(27)]
	private bool reverseRemoval;
	/// <summary>
	/// Ages elapsed since the current blessing or condemnation started; ResetBlessCondemn sets it
	/// back to zero.
	/// </summary>
	[ProtoMember(36)]
	private int agesBlessedOrCondemnend;
	/// <summary>
	/// Number of bless or condemn actions spent on this commandment; nothing in this class lowers
	/// it, so the per-commandment cap holds for the commandment's whole lifetime.
	/// </summary>
	[ProtoMember(37)]
	private int blessCondemnActionCounter;
	[ProtoMember(33)]
	public float TimeCreated {
		get;
		private set;
	}

	#region Blessing and Condemning
	[ProtoMember(34)]
	public bool isBlessed {
		get;
		private set;
	}

	[ProtoMember(35)]
	public bool isCondemned {
		get;
		private set;
	}

	public bool HasBlessCondemnActionsLeft {
		get {
			// BlessCommandment and CondemnCommandment do not check this themselves, so callers
			// must check it first.
			return blessCondemnActionCounter < Values.commandment.maxBlessAndCondemnsPerCommandment;
		}
	}

	public int AgesLeftOfBlessCondemn {
		get {
			// For example, with a duration of 3 and 1 age elapsed, this returns 2.
			return Values.commandment.agesDurationBlessCondemn - agesBlessedOrCondemnend;
		}
	}
	#endregion

	[ProtoMember(30)]
	public CommandmentFoundation foundation = Memory.New<CommandmentFoundation>();
	[ProtoMember(28)]
	public List<CommandmentAssociation> associations = Memory.New<List<CommandmentAssociation>>();

	/// <summary>
	/// Last vote per city: +1, -1 or 0, set by RegisterCityVote.
	/// </summary>
	[ProtoMember(7)]
	private ProtoWrap.Dictionary<City, int> cityVotes = Memory.New<ProtoWrap.Dictionary<City, int>>();
	[ProtoMember(9, AsReference = true)]
	public HashSet<City> LikedCities = Memory.New<HashSet<City>>();
	[ProtoMember(10, AsReference = true)]
	public HashSet<City> DislikedCities = Memory.New<HashSet<City>>();
	[ProtoMember(8, AsReference = true)]
	public HashSet<City> UnaffectedCities = Memory.New<HashSet<City>>();
	[ProtoMember(29, AsReference = true)]
	public HashSet<City> FollowingCities = Memory.New<HashSet<City>>();

	[NonSerialized, ProtoMember(15)]
	public CityFaith.CommandmentLikeState cmdLikeState = CityFaith.CommandmentLikeState.Neutral;

	[ProtoMember(18)]
	private Timer removalDelayTimer = new Timer(1f);
	[ProtoMember(19)]
	private Timer fadeoutTimer = new Timer(1f);

	// Not Serialized, just convenient and held for reference.
	private CommandmentManager cmdManager;
	public bool setText;
	/// <summary>
	/// Starts dirty so the first visual refresh always runs.
	/// </summary>
	private bool visualsDirty = true;

	public Commandment() {
		foundation.condition = Word.Unassigned;
		foundation.action = Verb.Unassigned;
		foundation.target = Word.Unassigned;
	}

	public Commandment(Word setCondition, Verb setAction, Word setTarget, CommandmentManager p_cmdManager) {
		foundation.condition = setCondition;
		foundation.action = setAction;
		foundation.target = setTarget;
		cmdManager = p_cmdManager;
	}

	public List<City> AffectedCities {
		// All map cities minus the unaffected set; CondemnCommandment applies its faith loss to
		// this list.
		get { return Map.current.cities.Except(UnaffectedCities).ToList(); }
	}

	// Only to be called from CommandmentManager
	public void Init() {
		// cmdManager is only set by the four-argument constructor, so a commandment built with no
		// arguments gets no life force here.
		TimeCreated = Time.unscaledTime; 
		if (cmdManager) {
			lifeForce = maxLifeForce = cmdManager.GetCurrentMaxLifeForce;
		}
	}

	#region DEATH
	private void StartRemovalFade ( float p_fadeTime ) {
		removeComplete = false;
		fadeoutTimer.delay = p_fadeTime;
		fadeoutTimer.Reset();
	}

	/// <summary>
	/// Calling this again while already marked does nothing. It dereferences cmdManager without a
	/// null check, and it empties every following list and the unaffected set before the countdown
	/// starts.
	/// </summary>
	public void MarkForRemoval ( float p_removalDelay = 10f ) {

		if (markedForRemoval) { return; }

		cmdManager.GetTabletGUI().AddNotificationIfInactive();

		markedForRemoval = true;
		removalDelayComplete = false;
		removalDelayTimer.delay = p_removalDelay;
		removalDelayTimer.Reset();
		RemoveAllCitiesFromAllFollowingLists();
	}
	#endregion /* DEATH */

	public void AgeUpdate() {
		List<City> allCities = Map.current.cities;

		// Check City Unaffect
		bool isUnaffected = this.isUnaffected();
		// Each check also updates UnaffectedCities for that city. Visuals go clean only if the
		// final city is unaffected; if the commandment began the pass fully unaffected and any
		// city now is affected, visuals go dirty and the loop stops early.
		for (int cityCounter = 0; cityCounter < allCities.Count; cityCounter++) {
			City city = allCities[cityCounter];
			if (!city || city.isRazed) {
				continue;
			}

			if (CityUnaffectedCheck(city)) {
				if (cityCounter == allCities.Count - 1) {
					SetVisualsDirty(false);
				}
			} else if (isUnaffected) {
				SetVisualsDirty(true);
				break;
			}
		}

		foreach (CommandmentAssociation association in associations) {
			association.AgeUpdate();
		}

		UpdateMaxLifeForce();

		// A blessing or condemnation lasts agesDurationBlessCondemn calls of this method, then
		// both flags clear together.
		if (isBlessed || isCondemned) {
			agesBlessedOrCondemnend++;
			if (agesBlessedOrCondemnend >= Values.commandment.agesDurationBlessCondemn) {
				ResetBlessCondemn();
			}
		}
	}

	public void Update(bool p_updateEyeTime) {
		if (p_updateEyeTime) {
			if (markedForRemoval && !removeComplete && !reverseRemoval) {
				// The delay only counts down while the tablet GUI is active and enabled, so a
				// player who never opens it never sees the commandment start to fade.
				if (!removalDelayComplete && cmdManager.GetTabletGUI().isActiveAndEnabled) {
					if (removalDelayTimer.AddTime(Time.unscaledDeltaTime)) {
						removalDelayComplete = true;
						StartRemovalFade(Values.commandment.removalDuration);
					}
				}

				// Once the delay expires, the fade timer runs for removalDuration seconds;
				// GetRemovalPercent reports its progress, and removeComplete is set when it
				// finishes.
				if (removalDelayComplete) {
					if (fadeoutTimer.AddTime(Time.unscaledDeltaTime)) {
						removeComplete = true;
					}
				}
			}
		}

		// Runs every frame, whether or not the eye time is updating.
		UpdateAssociationRemoval();
	}

	public float GetRemovalPercent() {
		return fadeoutTimer.GetPercentDone();
	}

	public void OnDeserialized(CommandmentManager cmdManager) {
		this.cmdManager = cmdManager;
	}

	public override string ToString() {
		return foundation.ToString();
	}

	#region Voting related functions
	/// <summary>
	/// Empties both like sets and asks each given city's faith to judge again; those judgements are
	/// expected to come back through RegisterCityVote.
	/// </summary>
	public void CompleteRejudgement(List<City> cities) {
		LikedCities.Clear();
		DislikedCities.Clear();

		for (int i = 0; i < cities.Count; i++) {
			cities[i].cProps.faith.RejudgeCommandment(this);
		}
		OrderRemovalOfNotFollowedAssociations();
	}

	public void RegisterCityVote(City p_city, CityFaith.CommandmentLikeState p_likeState) {
		int value = 0;

		// An unaffected city skips the like sets entirely, so its vote is stored as 0.
		if (!CityUnaffectedCheck(p_city)) {
			// City "votes" on commandment by adding its name to like or dislike lists.
			switch (p_likeState) {
				case CityFaith.CommandmentLikeState.Popular:
				case CityFaith.CommandmentLikeState.Liked:

				// Add city to liked list and make sure it's not in the disliked list
				if (!p_city.isRazed && !LikedCities.Contains(p_city)) {
					LikedCities.Add(p_city);
					DislikedCities.Remove(p_city);
				}

				// A razed city that had been in LikedCities counts -1 once it is removed from that
				// set; otherwise a liked vote counts +1. The disliked branch mirrors this with the
				// signs reversed.
				if (p_city.isRazed) {
					if (LikedCities.Remove(p_city)) {
						value = -1;
					}
				}
				else {
					value = 1;
				}

				break;

				case CityFaith.CommandmentLikeState.Disliked:
				case CityFaith.CommandmentLikeState.Unpopular:

				// Add city to disliked list and make sure it's not in the liked list
				if (!p_city.isRazed && !DislikedCities.Contains(p_city)) {
					DislikedCities.Add(p_city);
					LikedCities.Remove(p_city);
				}

				if (p_city.isRazed) {
					if (DislikedCities.Remove(p_city)) {
						value = 1;
					}
				}
				else {
					value = -1;
				}

				break;

				// A neutral city leaves value at 0, so it drops out of the total.
				case CityFaith.CommandmentLikeState.Neutral:

				// Remove city from both lists if it is there
				if (DislikedCities.Contains(p_city)) { DislikedCities.Remove(p_city); }
				if (LikedCities.Contains(p_city)) { LikedCities.Remove(p_city); }

				break;
			}
		}

		// Each city holds exactly one entry, which is overwritten on every vote.
		if (!cityVotes.ContainsKey(p_city)) {
			cityVotes.Add(p_city, value);
		}
		else {
			cityVotes[p_city] = value;
		}

		SetVisualsDirty(true);
		UpdateCityVotesAndCleanVotelist();
	}
	#endregion

	#region CITIES

	/// <summary>
	/// Brings UnaffectedCities in line with the city's current faith judgement and returns true
	/// when the city is unaffected. Newly unaffected cities are moved to follow the original.
	/// </summary>
	private bool CityUnaffectedCheck(City p_city) {
		if (!p_city.cProps.faith.CityUnaffectedByCommandment(this)) {
			if (UnaffectedCities.Contains(p_city)) {
				UnaffectedCities.Remove(p_city);
			}
			return false;
		}

		if (!UnaffectedCities.Contains(p_city)) {
			AddCityToUnaffectedAndRemoveFromLikeStateLists(p_city);
		}
		OrderRemovalOfNotFollowedAssociations();
		return true;
	}

	#region CITIES - UNAFFECTED

	private void AddCityToUnaffectedAndRemoveFromLikeStateLists(City p_city) {
		UnaffectedCities.Add(p_city);

		// An unaffected city is moved back onto the original foundation, leaving any association
		// it followed, and it is dropped from both like sets.
		if (!CityFollowsOriginal(p_city)) {
			AddCityToFollowingOriginal(p_city, true, true);
		}

		if (DislikedCities.Contains(p_city)) {
			DislikedCities.Remove(p_city);
		}

		if (LikedCities.Contains(p_city)) {
			LikedCities.Remove(p_city);
		}
		OrderRemovalOfNotFollowedAssociations();
	}

	#endregion

	#region CITIES - FOLLOW ORIGINAL

	/// <summary>
	/// Does nothing if the city already follows the original. The balloon is not shown for
	/// unaffected cities.
	/// </summary>
	public void AddCityToFollowingOriginal(City p_city, bool p_removeFromAssociations, bool p_showBalloon) {
		if (!FollowingCities.Contains(p_city)) {
			FollowingCities.Add(p_city);

			// remove city from association list:
			if (p_removeFromAssociations) {
				for (int i = 0; i < associations.Count; i++) {
					if (associations[i].IsFollowedByCity(p_city)) {
						associations[i].RemoveCityFromFollowing(p_city);
					}
				}
				OrderRemovalOfNotFollowedAssociations();
			}

			// calling SetVisualsDirty() to actually place down the city-leader if that city was not already affected by the commandment. This important, because if this city is still in the unaffected-list, placing the leader at this point will fail.
			SetVisualsDirty(true);

			if (p_showBalloon && !UnaffectedCities.Contains(p_city)) {
				p_city.cityLeaderAnimator.ShowAssociationBalloon(foundation, foundation, true);
			}
		}
	}

	/// <summary>
	/// Removing the city may leave an association, or the original, with no followers, so the
	/// cleanup order runs afterwards.
	/// </summary>
	public void RemoveCityFromFollowingOriginal(City p_city) {
		if (FollowingCities.Contains(p_city)) {
			FollowingCities.Remove(p_city);
			SetVisualsDirty(true);
			OrderRemovalOfNotFollowedAssociations();
		}
	}

	/* NOTE: return type could also be HashSet<City> */
	public List<City> GetCitiesWhoFollowOriginalList() {
		return FollowingCities.ToList();
	}

	#endregion
	#endregion

	#region CITY VOTES

	/// <summary>
	/// Finding a missing or razed city removes its entry, restarts the whole count through
	/// recursion and stops the current pass. The total therefore comes from a pass that found
	/// nothing to remove. Unaffected cities stay in the dictionary but add nothing.
	/// </summary>
	public void UpdateCityVotesAndCleanVotelist() {
		totalVotes = 0;

		// remove destroyed cities from voting-dict
		var it = cityVotes.GetEnumerator();
		while (it.MoveNext()) {
			if (!it.Current.Key || it.Current.Key.cProps.ourCity.isRazed) {
				cityVotes.Remove(it.Current.Key);
				UpdateCityVotesAndCleanVotelist();
				break;
			}
			if (!it.Current.Key.cProps.faith.CityIsUnaffectedByCommandment(this))
				totalVotes += it.Current.Value;
		}
		OrderRemovalOfNotFollowedAssociations();
	}

	public int GetTotalVotes() {
		return totalVotes;
	}

	public bool ConsideredLikedByCities() {
		return totalVotes > 0;
	}

	public bool ConsideredDislikedByCities() {
		return totalVotes < 0;
	}

	public int VotingCitiesCount() {
		return cityVotes.Count;
	}

	#endregion

	#region ASSOCIATION

	/// <summary>
	/// Only acts when lifeForceChangedOnCityCreation is set. Example: max 5, manager reports 7, so
	/// the delta is +2, max becomes 7 (clamped to the base and max limits) and life force rises by
	/// 2. If the manager reports 4 instead, max drops to 4 and life force is capped at 4.
	/// </summary>
	public void UpdateMaxLifeForce() {
		if (Values.commandment.lifeForceChangedOnCityCreation) {
			int lifeForceVal = cmdManager.GetCurrentMaxLifeForce - maxLifeForce;
			if (lifeForceVal != 0) {
				SetVisualsDirty(true);
				maxLifeForce = Mathf.Clamp(maxLifeForce + lifeForceVal, Values.commandment.commandmentLifeForceBase, Values.commandment.commandmentLifeForceMax);
				if (lifeForceVal > 0) {
					lifeForce += lifeForceVal;
				}
				else {
					lifeForce = Mathf.Min(lifeForce, maxLifeForce);
				}
			}
		}
	}

	/// <summary>
	/// Refused when the list is full or the foundation already matches the original or any
	/// association. On success the foundation is copied, so the caller's instance is not shared,
	/// and each new association costs this commandment life force.
	/// </summary>
	public CommandmentAssociation AttemptAddAssociation(CommandmentFoundation foundation, City creatingCity) {
		if (CanAddAssociation(foundation)) {
			CommandmentAssociation newAssociation = Memory.New<CommandmentAssociation>();
			newAssociation.foundation = new CommandmentFoundation(foundation.condition, foundation.action, foundation.target);
			newAssociation.commandment = this;

			this.associations.Add(newAssociation);
			ReduceLifeForce();

			SetVisualsDirty(true);

			// Register a new Tablet-notification
			TabletGUI tabletGUI = CommandmentManager.GetInstance().GetTabletGUI();
			if (tabletGUI) {
				tabletGUI.AddNotificationIfInactive();
			}

			// Add event to history manager
			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventAssociation(HistoryEvents.EventType.AssociationManifested, this.foundation, newAssociation.foundation, creatingCity));

			// BulletinBoard message about creation of the association
			BulletinBoard.instance.AddMessage(new BulletinMessage(
				BulletinMessage.MessageCategory.Commandment,
				KeyString.FromParams(KeyString.Key("BULLETIN_MSG_ASSMANIFEST_TITLE")),
				KeyString.FromParams(KeyString.Text(creatingCity.CityName), KeyString.Key("BULLETIN_MSG_ASSMANIFEST_TEXT")),
				BulletinBoard.instance.associationSprite,
				BulletinBoard.instance.cmdJudgementSpriteSize,
				delegate {
					cmdManager.commandmentTabletToggle.isOn = true;
					tabletGUI.HighlightAssociation(newAssociation);
				},
				GlobalSFXStore.StoreUI.notificationNeutral
			));

			// tutorial handle that we successfully created an association.
			if (lifeForce >= 1) {
				TutorialFlags.Set(TutorialFlags.Flag.AssociationOnLivingCmdManifested);
			}
			else {
				TutorialFlags.Clear(TutorialFlags.Flag.AssociationOnLivingCmdManifested);
			}

			return newAssociation;
		}
		return null;
	}

	public void UpdateAssociationRemoval() {
		for (int i = 0; i < associations.Count; i++) {
			CommandmentAssociation association = associations[i];

			if (!association.orderedToBeRemoved) { continue; }

			// Removal timers advance by real frame time; the i-- after RemoveAt keeps the next
			// association from being skipped.
			if (association.removalTimer.AddTime(Time.unscaledDeltaTime)) {
				associations.RemoveAt(i--);
				SetVisualsDirty(true);
			}
		}
		OrderRemovalOfNotFollowedAssociations();
	}

	public void OrderRemovalOfNotFollowedAssociations() {
		// While the tutorial blocks commandment state, associations with no followers are kept.
		if (Options.Tutorial && Tutorial.TutorialManager.CommandmentStateBlocked) return;

		for (int i = 0; i < associations.Count; i++) {
			CommandmentAssociation association = associations[i];
			// Any association with no followers is marked, including one that was just created and
			// has no followers yet.
			if (association.followingCities.Count == 0) {
				association.MarkAsRemoved(Values.commandment.associationRemoveDelay);
				SetVisualsDirty(true);
			}
		}
	}

	/// <summary>
	/// Matches by reference and marks every matching entry with the standard removal delay.
	/// </summary>
	public void OrderRemovalOfAssociation(CommandmentAssociation association) {
		CommandmentValues cmdValues = Values.commandment;

		for (int i = 0; i < associations.Count; i++) {
			if (associations[i] == association) {
				CommandmentAssociation cmdAssociation = associations[i];
				cmdAssociation.MarkAsRemoved(cmdValues.associationRemoveDelay);
				SetVisualsDirty(true);
			}
		}
	}

	/// <summary>
	/// Returns the first association the city follows, or the original foundation if it follows
	/// none.
	/// </summary>
	public CommandmentFoundation GetFoundationByCity(City p_city) {
		for (int i = 0; i < associations.Count; i++) {
			if (associations[i].IsFollowedByCity(p_city)) {
				return associations[i].foundation;
			}
		}
		return foundation;
	}

	public bool IsAssociationListFull {
		// Associations that are marked but whose timers have not run out still count toward the
		// limit.
		get { return associations.Count >= Values.commandment.associationsActive; }
	}

	public bool FoundationExistsInCommandment(CommandmentFoundation p_foundation) {
		bool foundationAlreadyExists = (p_foundation == foundation);
		if (!foundationAlreadyExists) {
			for (int i = 0; i < associations.Count; i++) {
				if (associations[i].foundation == p_foundation) {
					foundationAlreadyExists = true;
				}
			}
		}

		return foundationAlreadyExists;
	}

	public bool CanAddAssociation(CommandmentFoundation p_foundation) {
		bool foundationAlreadyExists = FoundationExistsInCommandment(p_foundation);
		return !(IsAssociationListFull || foundationAlreadyExists);
	}

	/// <summary>
	/// A lower like-state value counts as more liked, and only a strictly lower value replaces the
	/// current pick, so ties keep the earlier association. If the first association is unusable,
	/// the starting point is Unpopular, and a later association must judge below that to be
	/// returned; otherwise the result is null.
	/// </summary>
	public CommandmentAssociation FindMostLikedApplicableAssociationByCity(City p_city) {
		if (associations.Count == 0) return null;

		CommandmentAssociation mostLikedAssociation = associations[0];
		bool foundApplicable = !mostLikedAssociation.orderedToBeRemoved && p_city.IsApplicable(mostLikedAssociation.foundation);

		CityDoctrine cityDoctrine = p_city.cProps.doctrine;
		CityFaith.CommandmentLikeState foundLikeState = (foundApplicable ? cityDoctrine.JudgeCommandmentFoundationReturnLikedState(associations[0].foundation) : CityFaith.CommandmentLikeState.Unpopular);

		for (int i = 1; i < associations.Count; i++) {
			if (associations[i].orderedToBeRemoved || !p_city.IsApplicable(associations[i].foundation)) continue;

			CityFaith.CommandmentLikeState cLikeState = cityDoctrine.JudgeCommandmentFoundationReturnLikedState(associations[i].foundation);
			if (cLikeState < foundLikeState) {
				foundLikeState = cLikeState;
				mostLikedAssociation = associations[i];
				foundApplicable = true;
			}
		}

		return (foundApplicable ? mostLikedAssociation : null);
	}

	public bool HasAssociations {
		get { return associations.Count > 0; }
	}

	public bool HasAnyNonRemovedAssociations {
		get {
			for (int i = 0; i < associations.Count; i++) {
				if (!associations[i].orderedToBeRemoved) {
					return true;
				}
			}
			return false;
		}
	}

	public void RemoveCityCompletelyFromFollowing(City p_city) {
		for (int i = 0; i < associations.Count; i++) {
			CommandmentAssociation cmdAssociation = associations[i];
			if (cmdAssociation.IsFollowedByCity(p_city)) {
				cmdAssociation.RemoveCityFromFollowing(p_city);
			}
		}

		if (FollowingCities.Contains(p_city)) {
			FollowingCities.Remove(p_city);
		}

		SetVisualsDirty(true);
	}

	/// <summary>
	/// Returns null for any index outside the list.
	/// </summary>
	public CommandmentAssociation GetAssociationByIndex(int p_index) {
		if (p_index >= 0 && p_index <= associations.Count - 1) {
			return associations[p_index];
		}
		return null;
	}

	public CommandmentAssociation GetAssociationByCity(City p_city) {
		foreach (var assoc in associations) {
			if (assoc.IsFollowedByCity(p_city)) {
				return assoc;
			}
		}
		return null;
	}
	#endregion

	/// <summary>
	/// Max life force is refreshed first, so the cost is taken from the updated value. Example:
	/// life force 3, condemned with an extra drain of 2, gives max(3 - 3, 0) = 0.
	/// </summary>
	public void ReduceLifeForce() {
		UpdateMaxLifeForce();

		// Blessed commandments have infinit life
		if (isBlessed) { return; }

		if (Options.Tutorial && Tutorial.TutorialManager.CommandmentStateBlocked) return;

		var extraDrain = 0;
		// Condemned commandments lose more life force
		if (isCondemned) { extraDrain = Values.commandment.condemnedLifeforceExtraDrainAmount; }
			
		lifeForce = Mathf.Max(lifeForce - (1 + extraDrain), 0);
		// Hitting exactly 1 sets the about-to-die tutorial flag, and hitting 0 clears it.
		if (lifeForce == 1) TutorialFlags.Set(TutorialFlags.Flag.CommandmentIsAboutToDie);
		else if (lifeForce == 0) TutorialFlags.Clear(TutorialFlags.Flag.CommandmentIsAboutToDie);
		SetVisualsDirty(true);
	}

	#region RESOLVE CONDITION
	private void RemoveAllCitiesFromAllFollowingLists() {
		for (int i = 0; i < associations.Count; i++) {
			associations[i].ClearFollowingCityList();
		}

		FollowingCities.Clear();
		UnaffectedCities.Clear();
		SetVisualsDirty(true);
	}

	private void ResetBlessCondemn() {
		agesBlessedOrCondemnend = 0;
		isBlessed = false;
		isCondemned = false;
		SetVisualsDirty(true);
	}

	public void BlessCommandment() {
		// Spends influence with no balance or cap check here. A new blessing does not reset
		// agesBlessedOrCondemnend.
		GodCurrency.instance.SpendCurrency(Values.commandment.influenceCost);
		blessCondemnActionCounter++;

		isBlessed = true;
		SetVisualsDirty(true);
	}

	public void CondemnCommandment() {
		GodCurrency.instance.SpendCurrency(Values.commandment.influenceCost);
		blessCondemnActionCounter++;

		isCondemned = true;
		// Every currently affected city loses condemnCommandmentFaithLoss faith units once, when
		// the condemnation is applied.
		foreach (var city in AffectedCities) {
			city.cProps.faith.ChangeCurrentFaithUnits(-Values.commandment.condemnCommandmentFaithLoss);
		}
		SetVisualsDirty(true);
	}
	#endregion /* RESOLVE CONDITION */

	public bool IsMarkedForRemoval {
		get {
			return markedForRemoval;
		}
	}

	public bool IsRemovalComplete {
		get {
			return removeComplete;
		}
	}

	public bool IsRemovalDelayComplete {
		get {
			return removalDelayComplete;
		}
	}

	public void SetVisualsDirty(bool p_dirty) {
		visualsDirty = p_dirty;
	}

	public bool IsLifeForceSpent {
		get {
			return lifeForce <= 0;
		}
	}

	public bool IsVisualsDirty {
		get {
			return visualsDirty;
		}
	}

	public bool CityFollowsOriginal(City p_city) {
		// Returns false for a missing city. Otherwise it is true when the city follows no
		// association, because GetFoundationByCity then falls back to the original foundation.
		if (!p_city) { return false; }
		return GetFoundationByCity(p_city) == foundation;
	}

	public bool isUnaffected() {
		// Compares counts only, against every city on the map.
		return this.UnaffectedCities.Count == Map.current.cities.Count;
	}

	#region STATIC FUNCTIONS

	public static bool VerbsContradict(Verb verbOne, Verb verbTwo) {
		return GetContradictionVerb(verbOne) == verbTwo;
	}

	public static Verb GetContradictionVerb(Verb verb) {
		// XOR toggles the DontFlag bit, so a verb and its negated form map to each other, and
		// applying it twice gives back the original verb.
		return verb ^ Verb.DontFlag;
	}

	public static bool VerbIsNegative(Verb verb) {
		return (verb & Verb.DontFlag) == Verb.DontFlag;
	}

	public static bool IsBiomeWord(Word word) {
		return word == Word.Savannah || word == Word.Jungle || word == Word.Desert;
	}

	/// <summary>
	/// Searches the root objects of every loaded scene and includes inactive children, since true
	/// is passed to GetComponentsInChildren.
	/// </summary>
	public static List<T> FindObjectsOfTypeAll<T>() {
		var results = Memory.New<List<T>>();
		for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) {
			var s = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
			if (s.isLoaded) {
				var allGameObjects = s.GetRootGameObjects();
				for (int j = 0; j < allGameObjects.Length; j++) {
					var go = allGameObjects[j];
					results.AddRange(go.GetComponentsInChildren<T>(true));
				}
			}
		}
		return results;
	}
	#endregion
}
