/*
 * Builds chronicle entries for game events and keeps them in a list on a scene-wide manager. Each
 * HistoryEvent subclass constructor stores its protobuf payload, calls InitializeMessage, appends
 * title and text parts, then calls FinalizeMessage. Parts are either localization keys
 * (KeyString.Key) or literal text (KeyString.Text), and their order follows a randomVariation held
 * by the base class. Keys come from HistoryManager.GetKeyTitle and GetKeyText. The variation
 * overload of GetKeyText appends a part index that lives on the manager and grows by one per call,
 * so each call in a constructor names the next numbered part. That overload needs the manager
 * instance to exist.
 */
using System.Collections.Generic;
using System.Text;
using CityBuild;
using HistoryEvents;
using ProtoBuf;
using Smooth.Collections;
using Smooth.Pools;
using Smooth.Slinq;
using UnityEngine;
using Random = UnityEngine.Random;
using WorldCreation;

namespace HistoryEvents{
	/// <summary>
	/// AsReferenceDefault makes protobuf-net serialize instances of this type as references, so an
	/// event shared by several owners is restored as one object.
	/// </summary>
	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventInt : HistoryEvent{

		/// <summary>
		/// Raw enum value whose meaning depends on the event type: a HistoryFollowerAction,
		/// CauseOfDeath, DoctrineType or Word.
		/// </summary>
		[ProtoMember(1)]
		public int number;

		/// <summary>
		/// Parameterless constructor for deserialization; it builds no message parts.
		/// </summary>
		public HistoryEventInt(){

		}

		/// <summary>
		/// Only the four types handled in the switch get parts; any other type gets empty lists
		/// before FinalizeMessage.
		/// </summary>
		public HistoryEventInt(EventType type, int number): base(type){
			this.number = number;
			InitializeMessage();

			switch(type){
				case EventType.FollowerActivity:
					HistoryFollowerAction action = (HistoryFollowerAction)number; // Suggested value for number = int of enum.
					string actionUpper = action.ToString().ToUpper();

					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					// For FollowerActivity with variation 1, part index 1 and Farming, the key is
					// GetKeyText's "HISTORY_EVENT_FOLLOWERACTIVITY_TEXT_V1_1" plus "_FARMING". A
					// randomVariation outside 1 to 3 adds no text part.
					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + HistoryManager.underscore + actionUpper));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + HistoryManager.underscore + actionUpper));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + HistoryManager.underscore + actionUpper));
							break;
					}
				break;

				case EventType.FollowerDeath:
					// A CauseOfDeath name gives the suffix, so each supported cause needs its own
					// key per variation.
					CauseOfDeath cause = (CauseOfDeath)number;
					string causeUpper = cause.ToString().ToUpper();

					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + HistoryManager.underscore + causeUpper));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + HistoryManager.underscore + causeUpper));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + HistoryManager.underscore + causeUpper));
							break;
					}

				break;

				case EventType.DoctrineDominance:
					DoctrineType doctrineType = (DoctrineType)number;
					// The doctrine name is looked up under its own GENERAL_DOCTRINE_ prefix,
					// separate from the event text key.
					string doctrineUpper = HistoryManager.generalDoctrineKey + doctrineType.ToString().ToUpper();

					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					// Variation 2 puts the doctrine part before the event text; variations 1 and 3
					// put it after.
					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(doctrineUpper));
							break;
						case 2:
							textStrings.Add(KeyString.Key(doctrineUpper));
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(doctrineUpper));
							break;
					}
				break;

				case EventType.WordDiscovered:
					Word word = (Word)number;
					string wordUpper = word.ToString().ToUpper();

					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(HistoryManager.wordDiscoveredKey + wordUpper));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(HistoryManager.wordDiscoveredKey + wordUpper));
							// This second call takes the next part index, so variation 2 uses two
							// numbered text keys around the word.
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(HistoryManager.wordDiscoveredKey + wordUpper));
							break;
					}
				break;
			}

			FinalizeMessage();
		}
	}

	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventCommandment : HistoryEvent{

		[ProtoMember(1)]
		public CommandmentFoundation cmd;

		public HistoryEventCommandment(){

		}

		public HistoryEventCommandment(EventType type, Commandment cmd): base(type){
			this.cmd = cmd.foundation;
			InitializeMessage();

			switch(type){
				case EventType.CommandmentProclaimed:
					// Liked, owned and following counts are read when the event is built, so the
					// text keeps the numbers of that moment.
					int likedCommandmentCities = cmd.LikedCities.Count; // This is the amount of cities that currently have this command and like it.
					int playerOwnedCities = Map.current.GetUnrazedCityCount();
					int followingCommandmentCities = cmd.FollowingCities.Count; // This is the amount of cities that currently have this command.

					// Picks the key suffix from a count: 1 gives "_SINGULAR"; 0, 2 and every other
					// value give "_PLURAL".
					System.Func<int, string> getSingularOrPlural = n => n == 1 ? "_SINGULAR" : "_PLURAL";

					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					// Variation 1 interleaves three numbered keys with two literal counts. With a
					// part index that starts at 1 the keys end in _1, _2 and _3, and the liked and
					// owned city counts sit between them.
					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(likedCommandmentCities.ToString()));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(playerOwnedCities.ToString()));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(likedCommandmentCities.ToString()));
							// With one liked city this key ends in "_2_SINGULAR"; with three it
							// ends in "_2_PLURAL".
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + getSingularOrPlural(likedCommandmentCities)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							// Variation 3 reports cities that follow the commandment, not those
							// that like it.
							textStrings.Add(KeyString.Text(followingCommandmentCities.ToString()));
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation) + getSingularOrPlural(followingCommandmentCities)));
							break;
					}
				break;

				// Forgotten commandments add one numbered text key and no counts.
				case EventType.CommandmentForgotten:
					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
				break;
			}

			FinalizeMessage();
		}
	}

	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventFaith : HistoryEvent{

		[ProtoMember(1)]
		public float faith;

		[ProtoMember(2)]
		public int enumNumber;

		public HistoryEventFaith(){

		}

		/// <summary>
		/// Only NewCycleFaith builds parts; the feeling enum selects a key under faithFeelingKey.
		/// </summary>
		public HistoryEventFaith(EventType type, float faith, int enumNumber): base(type){
			this.faith = faith;
			this.enumNumber = enumNumber;
			InitializeMessage();

			switch(type){
				case EventType.NewCycleFaith:
					GlobalFaithFeeling feeling = (GlobalFaithFeeling)enumNumber;
					string keyUpper = HistoryManager.faithFeelingKey + feeling.ToString().ToUpper();

					titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

					switch(randomVariation){
						case 1:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							// cycle is inherited from HistoryEvent and is added as literal text,
							// not as a key.
							textStrings.Add(KeyString.Text(cycle.ToString()));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(keyUpper));
							break;
						// Variations 2 and 3 use the same part order: feeling, cycle, then a
						// closing key.
						case 2:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(keyUpper));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(cycle.ToString()));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
						case 3:
							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Key(keyUpper));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							textStrings.Add(KeyString.Text(cycle.ToString()));

							textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
							break;
					}
				break;
			}

			FinalizeMessage();
		}
	}

	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventAssociation : HistoryEvent{

		[ProtoMember(1)]
		public CommandmentFoundation fromCmdFoundation;

		[ProtoMember(2)]
		public CommandmentFoundation toCmdFoundation;

		public HistoryEventAssociation(){

		}

		public HistoryEventAssociation(EventType type, CommandmentFoundation fromCmdFoundation, CommandmentFoundation toCmdFoundation, City manifestingCity): base(type){
			this.fromCmdFoundation = fromCmdFoundation;
			this.toCmdFoundation = toCmdFoundation;
			InitializeMessage();

			// Any other type leaves the title and text lists empty.
			if(type == EventType.AssociationManifested){
                titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

				switch(randomVariation){
					case 1:
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						break;
					case 2:
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						break;
					case 3:
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						break;
				}
			}

			FinalizeMessage();
		}
	}

	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventWar : HistoryEvent{
		/// <summary>
		/// The war event has no protobuf members of its own; only the inherited state is saved.
		/// </summary>
		public HistoryEventWar(){

		}

		public HistoryEventWar(War.Instance warInstance): base(EventType.War){
			InitializeMessage();

			// attackerWin decides which of the two cities is named as the winner.
			City cityThatWon = warInstance.attackerWin ? warInstance.attackCity : warInstance.defendCity;
			ReasonForWar reason = warInstance.warReason;
			string reasonUpper = reason.ToString().ToUpper();

			// Hate reasons take one of three suffixes, since Random.Range with ints excludes the
			// upper bound: Range(1, 4) yields 1, 2 or 3, giving HATE1 to HATE3.
			if(reason == ReasonForWar.Hate){
				reasonUpper += UnityEngine.Random.Range(1, 4).ToString();
			}

			titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

			switch(randomVariation){
				case 1:
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(warInstance.attackCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(warInstance.defendCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					textStrings.Add(KeyString.Key(HistoryManager.warReasonKey + reasonUpper));
					// Literal sentence break between the reason and the winner's clause.
					textStrings.Add(KeyString.Text(". "));
					AddCityName(cityThatWon, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
				case 2:
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(warInstance.attackCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(warInstance.defendCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					textStrings.Add(KeyString.Key(HistoryManager.warReasonKey + reasonUpper));
					textStrings.Add(KeyString.Text(". "));
					AddCityName(cityThatWon, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
				case 3:
					// Variation 3 starts with the attacking city's name instead of a text key, so
					// it uses one fewer numbered key.
					AddCityName(warInstance.attackCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					AddCityName(warInstance.defendCity, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					textStrings.Add(KeyString.Key(HistoryManager.warReasonKey + reasonUpper));
					textStrings.Add(KeyString.Text(". "));
					AddCityName(cityThatWon, false);
					textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
					break;
			}

			// Pillage counts only decide whether an extra line is added; the numbers themselves
			// are not shown.
			bool farmsPillaged = warInstance.pillagedFarms > 0;
			bool minesPillaged = warInstance.pillagedMines > 0;

			// Let's just add one message of mines or farms pillaged.
			if(farmsPillaged && minesPillaged){
				// Range(0, 2) returns 0 or 1, so each kind of pillage line has an even chance when
				// both apply.
				int randomFarmOrMine = Random.Range(0, 2);

				if(randomFarmOrMine == 0){
					farmsPillaged = false;
				} else {
					minesPillaged = false;
				}
			}

			// At most one extra pillage key is appended after the main text.
			if(farmsPillaged){
				textStrings.Add(KeyString.Key(HistoryManager.warExtraFarmsPillagedKey));
			} else if(minesPillaged){
				textStrings.Add(KeyString.Key(HistoryManager.warExtraMinesPillagedKey));
			}

			FinalizeMessage();
		}
	}

	[ProtoContract(AsReferenceDefault = true)]
	public class HistoryEventCommandmentConverted : HistoryEvent{
		/// <summary>
		/// Protobuf tags here start at 3; they must stay unchanged for saved data to load.
		/// </summary>
		[ProtoMember(3)]
		public CommandmentFoundation fromFoundation;

		[ProtoMember(4)]
		public CommandmentFoundation toFoundation;

		[ProtoMember(5)]
		public CommandmentFoundation originalCommandment;

		public HistoryEventCommandmentConverted(){

		}

		public HistoryEventCommandmentConverted(	EventType type, City convertingCity, City convertedCity,
													CommandmentFoundation fromFoundation, CommandmentFoundation toFoundation,
													CommandmentFoundation originalCommandment): base(type){

			this.fromFoundation = fromFoundation;
			this.toFoundation = toFoundation;
			this.originalCommandment = originalCommandment;

			InitializeMessage();

			// Only CommandmentConverted adds parts; the two cities are used for text and are not
			// stored.
			if(type == EventType.CommandmentConverted){
				titleStrings.Add(KeyString.Key(HistoryManager.GetKeyTitle(type)));

				switch(randomVariation){
					case 1:
						AddCityName(convertingCity, false);
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						AddCityName(convertedCity, false);
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						break;
					case 2:
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						AddCityName(convertingCity, false);
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						AddCityName(convertedCity, false);
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						break;
					// Variation 3 names the converted city first and ends with the converting
					// city, with no closing key.
					case 3:
						AddCityName(convertedCity, false);
						textStrings.Add(KeyString.Key(HistoryManager.GetKeyText(type, randomVariation)));
						AddCityName(convertingCity, false);
						break;
				}
			}

			FinalizeMessage();
		}
	}
}

/// <summary>
/// Scene-wide owner of the event list and the follower trackers. It also provides the static
/// helpers that build localization keys for the event classes.
/// </summary>
[ProtoContract(AsReferenceDefault = true)]
public class HistoryManager : MonoBehaviour {



	#region StaticStuff


	/// <summary>
	/// Set in Awake and cleared in OnDestroy; static calls check it or depend on it being set.
	/// </summary>
	private static HistoryManager instance = null;

	#region KeysForParsing

	/// <summary>
	/// Key fragments joined by GetKeyTitle and GetKeyText and by the event constructors.
	/// </summary>
	public const string historyEventKey = "HISTORY_EVENT_";
	public const string textVersionKey = "_TEXT_V";
	public const string textKey = "_TEXT";
	public const string titleKey = "_TITLE";
	public const string underscore = "_";
	public const string commandmentKey = "GENERAL_COMMANDMENT";
	public const string cityKey = "GENERAL_CITY";
	public const string generalDoctrineKey = "GENERAL_DOCTRINE_";
	public const string faithFeelingKey = "HISTORY_EVENT_NEWCYCLEFAITH_FEELING_";
	public const string warReasonKey = "HISTORY_EVENT_WAR_REASON_";
	public const string warExtraFarmsPillagedKey = "HISTORY_EVENT_WAR_EXTRA_FARMSPILLAGED";
	public const string warExtraMinesPillagedKey = "HISTORY_EVENT_WAR_EXTRA_MINESPILLAGED";
	public const string wordDiscoveredKey = "WORDTABLET_WORD_TOOLTIP_";
	public const string cityRenamedKey = "CITYRENAMED";

	#endregion

	#endregion

	#region InstanceVariables

	/// <summary>
	/// The three trackers must be assigned before Awake, which writes the shared ChroniclerValues
	/// into each.
	/// </summary>
	[ProtoMember(1)]
	public FollowerActionTracker followerActionTracker;

	[ProtoMember(2)]
	public FollowerDeathTracker followerDeathTracker;

	[ProtoMember(3)]
	public DoctrineDominanceTracker doctrineDominanceTracker;

	/// <summary>
	/// Editor-configured list that decides which death causes are recorded.
	/// </summary>
	[Header("Event Support")]
	[SerializeField]
	private List<CauseOfDeath> supportedDeathTypes = Memory.New<List<CauseOfDeath>>();

	/// <summary>
	/// Saved under protobuf tag 4; events are appended in the order they are recorded.
	/// </summary>
	[ProtoMember(4)]
	public List<HistoryEvent> historyEvents = Memory.New<List<HistoryEvent>>();

	public ChroniclerValues values;

	public TabletGUI tabletGui;

	#endregion
	#region MonobehaviourDefaultMethods

	/// <summary>
	/// Numbered part counter used by GetKeyText with a variation. A reset sets it to 0, and
	/// pre-increment makes the next part 1.
	/// </summary>
	private int currentTempTextPartIndex = 1;

	#endregion

	#region InstanceMethods

	public static HistoryManager GetInstance(){
		return instance;
	}

	/// <summary>
	/// Trackers get the values before the instance is published, so code that reaches the trackers
	/// through the instance finds them configured.
	/// </summary>
	private void Awake(){

		followerActionTracker.values = values;
		followerDeathTracker.values = values;
		doctrineDominanceTracker.values = values;

		instance = this;
	}

	/// <summary>
	/// Each non-null event gets its own OnDestroy before the static reference is cleared.
	/// </summary>
	private void OnDestroy(){
		for(int i = 0; i< historyEvents.Count; i++){
			if(historyEvents[i] != null){
				historyEvents[i].OnDestroy();
			}
		}

		instance = null;
	}

	/// <summary>
	/// Only a missing manager is checked; the event itself is added as given, including null.
	/// </summary>
	public static void AttemptAddHistoryEvent(HistoryEvent historyEvent){
		if(instance != null){
			instance.historyEvents.Add(historyEvent);
		}else{
			Debug.LogWarning("Manager instance is null OR History event not valid.");
		}
	}

	/// <summary>
	/// Reports false when no manager exists, so callers skip recording.
	/// </summary>
	public static bool IsFollowerActionSupported(Skynet.Task action){
		if(instance  != null){
			return instance.IsFollowerActionSupportedPrivate(action);
		}

		return false;
	}

	private bool IsFollowerActionSupportedPrivate(Skynet.Task action){
		// An action counts as supported when it maps to anything other than NoAction.
		return HistoryManager.ConvertActionFromPotentialToHistory(action) != HistoryEvents.HistoryFollowerAction.NoAction;
	}

	public static bool IsFollowerDeathSupported(CauseOfDeath cause){
		if(instance != null){
			return instance.IsFollowerDeathSupportedPrivate(cause);
		}

		return false;
	}

	private bool IsFollowerDeathSupportedPrivate(CauseOfDeath action){
		// Membership test against the editor list; duplicates in the list have no effect.
		return supportedDeathTypes.Contains(action);
	}

	#endregion

	#region StaticMethods

	/// <summary>
	/// For EventType.War this returns "HISTORY_EVENT_WAR_TITLE". The pooled builder is released
	/// only after ToString has copied its contents.
	/// </summary>
	public static string GetKeyTitle(EventType type){
		StringBuilder builder = Smooth.Pools.StringBuilderPool.Instance.Borrow();

		builder.Append(historyEventKey);

		builder.Append(type.ToString().ToUpper());
		builder.Append(titleKey);

        string val = builder.ToString();

		Smooth.Pools.StringBuilderPool.Instance.Release(builder);

		return val;
	}

	/// <summary>
	/// For War, variation 2, with a counter at 0, this returns "HISTORY_EVENT_WAR_TEXT_V2_1" and
	/// leaves the counter at 1. The next call gives "_V2_2".
	/// </summary>
	public static string GetKeyText(EventType type, int variation){
		StringBuilder builder = Smooth.Pools.StringBuilderPool.Instance.Borrow();

		builder.Append(historyEventKey);

		builder.Append(type.ToString().ToUpper());
		builder.Append(textVersionKey);
		builder.Append(variation.ToString());
		builder.Append(underscore);
		builder.Append(instance.IncreaseAndReturnTemporaryTextPartIndex().ToString());

		string val = builder.ToString();

		Smooth.Pools.StringBuilderPool.Instance.Release(builder);

		return val;
	}

	/// <summary>
	/// This overload uses no part index and does not move the counter, e.g.
	/// "HISTORY_EVENT_WAR_TEXT".
	/// </summary>
	public static string GetKeyText(EventType type){
		StringBuilder builder = Smooth.Pools.StringBuilderPool.Instance.Borrow();

		builder.Append(historyEventKey);
		builder.Append(type.ToString().ToUpper());
		builder.Append(textKey);

		string val = builder.ToString();

		Smooth.Pools.StringBuilderPool.Instance.Release(builder);

		return val;
	}

	/// <summary>
	/// Pre-increment returns the new value: a counter at 1 yields 2.
	/// </summary>
	private int IncreaseAndReturnTemporaryTextPartIndex(){
		return ++currentTempTextPartIndex;
	}

	/// <summary>
	/// After this the next numbered part is 1.
	/// </summary>
	public static void ResetTemporaryTextPartIndex(){
		instance.currentTempTextPartIndex = 0;
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so 3 gives 1, 2 or 3. An input of 0 gives
	/// Range(1, 1), which returns 1.
	/// </summary>
	public static int GetRandomVariationNumber(int variations){
		return Random.Range(1, variations + 1);
	}

	/// <summary>
	/// Building and working a farm or mine map to the same activity. Any task not listed maps to
	/// NoAction, which IsFollowerActionSupported treats as unsupported.
	/// </summary>
	public static HistoryEvents.HistoryFollowerAction ConvertActionFromPotentialToHistory(Skynet.Task task){
		switch(task){
			case Skynet.Task.Farm:
			case Skynet.Task.BuildFarm:
				return HistoryEvents.HistoryFollowerAction.Farming;
			case Skynet.Task.MineMetal:
			case Skynet.Task.BuildMetalMine:
			case Skynet.Task.MineGem:
			case Skynet.Task.BuildGemMine:
			case Skynet.Task.MineGold:
			case Skynet.Task.BuildGoldMine:
			case Skynet.Task.MineObsidian:
			case Skynet.Task.BuildObsidianMine:
				return HistoryEvents.HistoryFollowerAction.Mining;
            case Skynet.Task.HuntFriendly:
            case Skynet.Task.HuntDangerous:
				return HistoryEvents.HistoryFollowerAction.Hunting;
			case Skynet.Task.Distribute:
				return HistoryEvents.HistoryFollowerAction.Distributing;
		}

		return HistoryEvents.HistoryFollowerAction.NoAction;
	}

	/// <summary>
	/// Matches by reference. It returns 0 both for the first event and when nothing matches or no
	/// manager exists.
	/// </summary>
	public static int GetHistoryEventIndexByEvent(HistoryEvents.HistoryEvent historyEvent){
		// Unity's bool conversion on the instance is false for null and also for a destroyed
		// object.
		if(instance){
			List<HistoryEvents.HistoryEvent> events = instance.historyEvents;

			for(int i = 0; i < events.Count; i ++){
				if(events[i] == historyEvent){
					return i;
				}
			}
		}

		return 0;
	}

	#endregion
}
