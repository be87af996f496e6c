/*
 * Tracks which words the player has unlocked and uses that to gate follower actions. A word moves
 * from validWordsForDiscovery, the pool still to be found, into discoveredWords through
 * SetWordToDiscovered. For non-start words, that call also sets a tutorial flag, logs a history
 * event, posts a bulletin, raises OnWordDiscovered and opens the progression panel. Init, or
 * OnDeserialized when a save lacks the set, must build starters before any discovery runs, because
 * SetWordToDiscovered writes to that list. VetoActions reads the discovered set to veto or
 * deprioritise actions in a follower's task queue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Framework;
using ProtoBuf;
using UnityEngine;

[ProtoContract(AsReferenceDefault = true)]
public class WordDiscovery : MonoBehaviour
{
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null before the component wakes and after it
	/// is destroyed.
	/// </summary>
	public static WordDiscovery instance { get; private set; }

	
	
	/// <summary>
	/// When false, InitDiscoveredWords marks every remaining word discovered at once, silently, as
	/// if all were start words.
	/// </summary>
	[ProtoMember(1)]
	[SerializeField]
	private bool IsWordDiscoveryEnabled;

	
	
	public WordDiscoveryValues wdValues;

	[SerializeField]
	private WordArray cmdTabletWordArray;

	private bool startersSet;

	/// <summary>
	/// Built from startWords. SetWordToDiscovered and SetWordAsStartWord add to it, so it can grow
	/// beyond the serialized startWords.
	/// </summary>
	private List<Word> starters;

	
	public bool IsStartWord(Word word)
	{
		if (!this.startersSet)
		{
			this.SetupStarters();
		}
		return this.starters.Contains(word);
	}

	
	
	/// <summary>
	/// Holds the words not yet discovered. SetWordToDiscovered removes each word as it is found, so
	/// the list is empty once everything is known, which is what IsAllDiscovered checks.
	/// OverwriteList makes a loaded save replace these defaults instead of appending to them.
	/// </summary>
	[ProtoMember(2, OverwriteList = true)]
	public List<Word> validWordsForDiscovery = new List<Word>
	{
		Word.Alliance,
		Word.Antelope,
		Word.Birth,
		Word.Death,
		Word.Desert,
		Word.Food,
		Word.Gems,
		Word.Happy,
		Word.Hungry,
		Word.Jungle,
		Word.Lion,
		Word.Hyena,
		Word.Hippo,
		Word.Metals,
		Word.Old,
		Word.Ostrich,
		Word.Overfed,
		Word.Savannah,
		Word.Unhappy,
		Word.War,
		Word.Young,
		Word.Fish,
		Word.Coast,
		Word.Volcanic
	};

	
	
	[ProtoMember(6)]
	public WordTreeDiscovery WordTreeDiscovery { get; private set; }

	
	
	/// <summary>
	/// Null until Init or deserialization creates it, and both IsWordDiscovered and
	/// SetWordToDiscovered need it in place.
	/// </summary>
	[ProtoMember(3)]
	public HashSet<Word> discoveredWords;

	
	[SerializeField]
	private Word[] startWords = new Word[]
	{
		Word.Savannah,
		Word.Desert,
		Word.Jungle,
		Word.Food,
		Word.Birth,
		Word.Coast
	};

	
	[SerializeField]
	private List<Word> environmentalWords = Memory.New<List<Word>>();

	
	
	/// <summary>
	/// Returns the live list rather than a copy, so any change a caller makes alters the discovery
	/// pool itself.
	/// </summary>
	public List<Word> ValidWords
	{
		get
		{
			return this.validWordsForDiscovery;
		}
	}

	
	
	public ReadOnlyCollection<Word> EnvironmentalWords
	{
		get
		{
			return this.environmentalWords.AsReadOnly();
		}
	}

	
	
	public bool IsAllDiscovered
	{
		get
		{
			return this.validWordsForDiscovery.Count == 0;
		}
	}

	
	public event Action<Word> OnWordDiscovered;

	
	private void Awake()
	{
		WordDiscovery.instance = this;
		this.WordTreeDiscovery = base.GetComponent<WordTreeDiscovery>();
	}

	
	private void OnDestroy()
	{
		WordDiscovery.instance = null;
	}

	
	public void Init()
	{
		this.SetupStarters();
		this.cmdTabletWordArray.Init();
		this.discoveredWords = Memory.New<HashSet<Word>>();
		this.InitDiscoveredWords();
	}

	
	private void SetupStarters()
	{
		this.starters = new List<Word>(this.startWords);
		this.startersSet = true;
	}

	
	/// <summary>
	/// A save without member 3 leaves discoveredWords null, so the set is rebuilt from the start
	/// words and the IsWordDiscoveryEnabled setting, as in Init. The attached tree component is
	/// then told to finish its own load.
	/// </summary>
	[ProtoAfterDeserialization]
	private void OnDeserialized()
	{
		if (this.discoveredWords == null)
		{
			this.discoveredWords = Memory.New<HashSet<Word>>();
			if (!this.startersSet)
			{
				this.SetupStarters();
			}
			this.InitDiscoveredWords();
		}
		if (this.WordTreeDiscovery != null)
		{
			this.WordTreeDiscovery.OnDeserialized();
		}
	}

	
	private void InitDiscoveredWords()
	{
		this.discoveredWords.Clear();
		this.DiscoverStartWords();
		if (!this.IsWordDiscoveryEnabled)
		{
			// Walks backwards because SetWordToDiscovered removes each word from this same list.
			// With 3 words, indices 2, 1 and 0 are taken in turn, whereas a forward loop would
			// skip the item that shifts down after each removal.
			for (int i = this.validWordsForDiscovery.Count - 1; i >= 0; i--)
			{
				this.SetWordToDiscovered(this.validWordsForDiscovery[i], true);
			}
		}
	}

	
	private void DiscoverStartWords()
	{
		// Start words are added to the pool first so that marking them discovered removes them
		// from it like any other word, keeping the pool and the discovered set apart.
		foreach (Word item in this.startWords)
		{
			if (!this.validWordsForDiscovery.Contains(item))
			{
				this.validWordsForDiscovery.Add(item);
			}
		}
		for (int i = 0; i < this.startWords.Length; i++)
		{
			this.SetWordToDiscovered(this.startWords[i], true);
		}
	}

	
	public bool IsWordDiscovered(Word p_word)
	{
		return this.discoveredWords.Contains(p_word);
	}

	
	/// <summary>
	/// Relies on starters already being built. startWords is replaced so that a later Init or load
	/// rebuild includes the new word.
	/// </summary>
	public void SetWordAsStartWord(Word word)
	{
		this.starters.Add(word);
		this.startWords = this.starters.ToArray();
	}

	
	public void SetWordToDiscovered(Word word, bool isStartWord)
	{
		// A repeat discovery returns here, so notifications and the event fire once per word until
		// InitDiscoveredWords clears the set.
		if (this.IsWordDiscovered(word))
		{
			return;
		}
		this.validWordsForDiscovery.Remove(word);
		this.discoveredWords.Add(word);
		if (isStartWord && !this.starters.Contains(word))
		{
			this.starters.Add(word);
		}
		// Only calls with isStartWord false raise the tutorial flag, history entry, bulletin,
		// event and panel. Start words unlock silently.
		if (!isStartWord)
		{
			TutorialFlags.Set(TutorialFlags.Flag.WordDiscovered);
			HistoryManager.AttemptAddHistoryEvent(new HistoryEvents.HistoryEventInt(HistoryEvents.EventType.WordDiscovered, (int)word));
			// The bulletin names the word through a key built from the enum name in upper case,
			// e.g. Word.Lion gives WORDTABLET_WORD_TOOLTIP_LION.
			BulletinBoard.instance.AddMessage(new BulletinMessage(BulletinMessage.MessageCategory.Commandment, 
				KeyString.FromParams(new KeyString[]
				{ 
					KeyString.Key("BULLETIN_MSG_WORDDISCOVERED_TITLE")
				}), 
				KeyString.FromParams(new KeyString[]
				{
					KeyString.Key("BULLETIN_MSG_WORDDISCOVERED_TEXT"),
					KeyString.Key("WORDTABLET_WORD_TOOLTIP_" + word.ToString().ToUpper()),
					KeyString.Text(".")
				}), CommandmentManager.instance.GetWordSprite(word), BulletinBoard.instance.wordSpriteSize, null, GlobalSFXStore.StoreUI.notificationPositive));
		}
		if (!isStartWord && this.OnWordDiscovered != null)
		{
			this.OnWordDiscovered(word);
		}
		if (!isStartWord && InformationPanel.instance)
		{
			InformationPanel.instance.Open("WordProgression", false);
		}
	}

	
	/// <summary>
	/// An undiscovered single word vetoes its whole group of actions. For each of the three animal
	/// groups, the action is vetoed only if no animal in the group is discovered. Otherwise it
	/// stays allowed and each undiscovered animal target gets a priority of -10, so with one of two
	/// animals known, only the unknown one is pushed down.
	/// </summary>
	public void VetoActions(Skynet.TaskQueue actions, Follower follower)
	{
		float negativeTargetPriority = -10f;
		if (!this.IsWordDiscovered(Word.Berries))
		{
			actions.plantBerries.veto = true;
			actions.pickBerries.veto = true;
			actions.destroyBerries.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Farm))
		{
			actions.farm.veto = true;
			actions.buildFarm.veto = true;
		}
		if (!WordHelper.Animals.Any(new Func<Word, bool>(this.IsWordDiscovered)))
		{
			actions.destroyAnimals.veto = true;
		}
		else
		{
			IEnumerableExtension.WhereNot<Word>(WordHelper.Animals, new Func<Word, bool>(this.IsWordDiscovered)).ToList<Word>().ForEach(delegate(Word w)
			{
				actions.destroyAnimals.AddTargetPriority(w, negativeTargetPriority);
			});
		}
		if (!WordHelper.FriendlyAnimals.Any(new Func<Word, bool>(this.IsWordDiscovered)))
		{
			actions.huntFriendly.veto = true;
		}
		else
		{
			IEnumerableExtension.WhereNot<Word>(WordHelper.FriendlyAnimals, new Func<Word, bool>(this.IsWordDiscovered)).ToList<Word>().ForEach(delegate(Word w)
			{
				actions.huntFriendly.AddTargetPriority(w, negativeTargetPriority);
			});
		}
		if (!WordHelper.DangerousAnimals.Any(new Func<Word, bool>(this.IsWordDiscovered)))
		{
			actions.huntDangerous.veto = true;
		}
		else
		{
			IEnumerableExtension.WhereNot<Word>(WordHelper.DangerousAnimals, new Func<Word, bool>(this.IsWordDiscovered)).ToList<Word>().ForEach(delegate(Word w)
			{
				actions.huntDangerous.AddTargetPriority(w, negativeTargetPriority);
			});
		}
		if (!this.IsWordDiscovered(Word.Metals))
		{
			actions.mineMetal.veto = true;
			actions.buildMetalMine.veto = true;
			actions.destroyMetalMine.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Gems))
		{
			actions.mineGem.veto = true;
			actions.buildGemMine.veto = true;
			actions.destroyGemMine.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Gold))
		{
			actions.mineGold.veto = true;
			actions.buildGoldMine.veto = true;
			actions.destroyGoldMine.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Obsidian))
		{
			actions.mineObsidian.veto = true;
			actions.buildObsidianMine.veto = true;
			actions.destroyObsidianMine.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Alliance))
		{
			actions.createAlliance.veto = true;
			actions.destroyAlliance.veto = true;
		}
		if (!this.IsWordDiscovered(Word.War))
		{
			actions.createWar.veto = true;
			actions.destroyWar.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Trade))
		{
			actions.trade.veto = true;
			actions.destroyTrade.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Socialise))
		{
			actions.socialise.veto = true;
		}
		if (!this.IsWordDiscovered(Word.Fish))
		{
			actions.fishAtSea.veto = true;
			actions.destroyFish.veto = true;
		}
	}
}
