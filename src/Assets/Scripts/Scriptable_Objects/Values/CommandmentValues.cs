/*
 * A ScriptableObject asset that holds tuning values for commandments, associations, blessing and
 * condemning, removal timing and city-to-city conversion, plus the sprites the GUI draws for words
 * and verbs. Other code reads the public fields directly. The three methods are lookups over the
 * inspector-filled collections: two map a word or verb to its sprite through pair lists, and one
 * maps a word to the words it may turn into. Each lookup scans its collection, so a result depends
 * on which entries the asset has been given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Makes the asset creatable from Unity's Create menu under Values/Commandment Values. The order
/// value only sets where the entry sits within that menu.
/// </summary>
[CreateAssetMenu(fileName = "CommandmentValues", menuName = "Values/Commandment Values", order = 2)]
public class CommandmentValues : ScriptableObject {


    [Tooltip("Are existing commandments life force maximum adjusted when cities are created?")]
    public bool lifeForceChangedOnCityCreation;
    [Tooltip("How much local faith is lost when condemning a commandment (only following cities)?")]
    public float condemnCommandmentFaithLoss;


    [Header("Associations")]
    [Tooltip("How often (in Seconds) should we check for associations? (At normal speed)")]
    public MinMaxFloat associationsUpdateTime;
    [Tooltip("How many \"successful\" checks are needed until an association manifest?")]
    public float associationChecksUntilManifestation;
    [Tooltip("How important is city faith when calculating association risk? 0.5 is 50%. Example: With a city faith meter at 40%, the added risk would be 60% base, then with a 50% importance the result would be 30%.")]
    public float associationRiskByFaithImportance;
    [Tooltip("How much will boredom increase with each association update if following original? (0.1 is 10 percent) this percentage is added to association risk.")]
    public MinMaxFloat boredomIncreaseFollowingOriginal;
    [Tooltip("How much will boredom increase with each association update if following association? (0.1 is 10 percent) this percentage is added to association risk.")]
    public MinMaxFloat boredomIncreaseFollowingAssociation;
    [Tooltip("How much association risk is added by the commandment state: Popular")]
    public float associationRiskCmdStatePopular;
    [Tooltip("How much association risk is added by the commandment state: Liked")]
    public float associationRiskCmdStateLiked;
    [Tooltip("How much association risk is added by the commandment state: Neutral")]
    public float associationRiskCmdStateNeutral;
    [Tooltip("How much association risk is added by the commandment state: Disliked")]
    public float associationRiskCmdStateDisliked;
    [Tooltip("How much association risk is added by the commandment state: Unpopular")]
    public float associationRiskCmdStateUnpopular;
    [Tooltip("How long (in Seconds) is the Associations Balloon shown over the city leader, when she is thinking about it")]
    public float associationBalloonThinkShowTime;
    [Tooltip("How long (in Seconds) is the Associations Balloon shown over the city leader, when she is declaring it")]
    public float associationBalloonDeclareShowTime;
    [Tooltip("How much faith is lost by cities who follow an association that the player chooses to remove?")]
    public float faithReductionByAssociationForceRemove;
    [Tooltip("After how long time is an association completely removed after being ordered for removal?")]
    public float associationRemoveDelay;
    [Tooltip("How much local faith is gained when blessing an association (only following cities)?")]
    public float associationBlessFaithGain;
    [Tooltip("How much local faith is lost when condemning an association (only following cities)?")]
    public float associationCondemnFaithLoss;
    [Tooltip("How many ages are associations blessed?")]
    public int associationBlessDuration;
    [Tooltip("How many ages are associations condemned?")]
    public int associationCondemnDuration;

    /// <summary>
    /// Read only by GetAssociablesOfWord. That method stops at the first entry whose word matches,
    /// so any later entry for the same word is never returned.
    /// </summary>
    [Tooltip("When followers create associations, what words turn into what words?")]
    public WordAssociation[] assoaciableWords;

    /// <summary>
    /// Marked Serializable so Unity can store and edit the nested entries inside the asset's array.
    /// </summary>
    [Serializable]
    public class WordAssociation
    {
        /// <summary>
        /// OptionalField comes from .NET serialization and lets a formatter accept data where this
        /// field is absent. None of the methods here read name.
        /// </summary>
        [OptionalField]
        public string name;

        public Word word;
        /// <summary>
        /// GetAssociablesOfWord hands back this array itself, not a copy, because arrays are
        /// reference types. A caller that writes into the result changes the asset's data.
        /// </summary>
        public Word[] associables;
    }

    [Header("City")]
    [Tooltip("How many steps outside the city is included during checking if a city is applicable for things such as metals?")]
    public int cityRadiusForCheck;

    [Tooltip("How many instances are required when checking if a city is applicable for things such as metals?")]
    public int propertyRequiredForCheck;
    [Tooltip("How many instances of buildings are required when checking if a city is applicable for things such as farms?")]
    public int buildingsRequiredForCheck;

    /// <summary>
    /// Both headers are drawn stacked above the first background sprite, so the inspector shows a
    /// GUI section with a Backgrounds subsection.
    /// </summary>
    [Header("GUI")]
    [Header("Backgrounds")]
    public Sprite wordBackgroundSprite;
    public Sprite associationBackgroundSprite;
    public Sprite undiscoveredFillBackgroundSprite;

    [Header("Empty")]
    public Sprite wordEmptySprite;
    public Sprite verbEmptySprite;
    public Sprite verbUndiscoveredSlotSprite;
    public Sprite associationEmptySprite;
    public Sprite wordEmptyLightSprite;
    public Sprite wordUndiscoveredSlotSprite;

    [Header("Shadow")]
    public Sprite wordShadowSprite;
    public Sprite verbShadowSprite;

    [Header("Words")]
    public List<WordSpritePair> wordSprites;

    [Header("Verbs")]
    public List<VerbSpritePair> verbSprites;
    /// <summary>
    /// Value-type pairs, so a lookup that yields a pair works on its own copy and cannot alter the
    /// list.
    /// </summary>
    [Serializable]
    public struct WordSpritePair
    {
        public Word word;
        public Sprite sprite;
    }

    [Serializable]
    public struct VerbSpritePair
    {
        public Verb verb;
        public Sprite sprite;
    }

    /// <summary>
    /// Finds the pair whose word equals the argument and returns its sprite. If no pair matches,
    /// the FromMaybe fallback logs an error and returns null, so callers must expect a null sprite
    /// rather than an exception.
    /// </summary>
    public Sprite WordSprite(Word word)
    {
        // AsEnumerable is needed here because List<T> has its own Find method. That one takes a
        // Predicate and returns a default struct on a miss, which would break the Select and
        // FromMaybe chain that follows.
        return wordSprites.AsEnumerable().Find(pair => pair.word == word)
            .Select(pair => pair.sprite)
            .FromMaybe(() =>
            {
                // The message names the missing value, its runtime type and this asset's type. For
                // example, a word with no pair in wordSprites leads to this log and a null return.
                Debug.LogErrorFormat("No sprite is defined for {0} ({1}) in {2}",
                    word.ToString(),
                    word.GetType().ToString(),
                    this.GetType().ToString());
                return null;
            });
    }

    /// <summary>
    /// Same lookup as WordSprite, but over verbSprites and comparing verbs. A missing verb also
    /// logs an error and yields null.
    /// </summary>
    public Sprite VerbSprite(Verb verb)
    {
        return verbSprites.AsEnumerable().Find(pair => pair.verb == verb)
            .Select(pair => pair.sprite)
            .FromMaybe(() =>
            {
                Debug.LogErrorFormat("No sprite is defined for {0} ({1}) in {2}",
                    verb.ToString(),
                    verb.GetType().ToString(),
                    this.GetType().ToString());
                return null;
            });
    }

    /// <summary>
    /// Returns the associables of the first entry whose word equals the argument. The result is
    /// null when no entry matches or when the array is empty, so callers must check for null before
    /// using it.
    /// </summary>
    public Word[] GetAssociablesOfWord(Word word)
    {
        // This stays null and is only returned when the loop finds no match.
        Word[] words = null;

        foreach (WordAssociation wordAssociation in assoaciableWords)
        {
            if (wordAssociation.word == word)
            {
                return wordAssociation.associables;
            }
        }

        return words;
    }

    [Header("Life Force")]

    [Tooltip("How many times does a commandment need to be associatied for it to be removed as a base?")]
    public int commandmentLifeForceBase = 2;
    [Tooltip("How many times does a commandment need to be associatied for it to be removed extra per city?")]
    public int commandmentLifeForcePerCity = 1;
    [Tooltip("The maximum amount of times a commandment needs to be associatied for it to be removed")]
    public int commandmentLifeForceMax = 8;

    [Header("Bless/Condemn Commandment")]

    [Tooltip("Cost for blessing or condemning a commandment.")]
    public int influenceCost = 5;
    [Tooltip("Max amount of times a bless or condemn can be done a specific commandment.")]
    public int maxBlessAndCondemnsPerCommandment = 3;
    /// <summary>
    /// Measured in ages, like associationBlessDuration and associationCondemnDuration, but it is a
    /// separate value that applies to commandment bless and condemn.
    /// </summary>
    [Tooltip("Time in ages that lifeforce is immune to/damaged by associations.")]
    public int agesDurationBlessCondemn = 80;
    [Tooltip("While a commandment is condemned, how much more lifeforce is drained in addition to the normal amount.")]
    public int condemnedLifeforceExtraDrainAmount = 1;

    [Header("Removal")]

    [Tooltip("What is the delay, in ~seconds, before a commandment begins to be removed (and starts to fade out)?")]
    public float removalDelayDuration = 10f;
    [Tooltip("How many ~seconds of eye-time a commandment needs to be removed.")]
    public float removalDuration = 10f;

    /// <summary>
    /// Because associationsActive is NonSerialized, it is never saved to the asset and is not shown
    /// in the inspector. It therefore starts at 3 each time the asset loads, and any runtime change
    /// is lost on reload.
    /// </summary>
    [Header("Associations")]
    [Tooltip("How many associations can be active at the same time?")]
    [System.NonSerialized]
    public int associationsActive = 3;

    /*CITY CONVERSION VALUES*/
    [Header("Association Conversion")]

    [Tooltip("Minimum faith percentage (value between 0 - 1) required for a city to send priests out to convert other cities")]
    public float sendPriestFaithMinPercent = 0.75f;

    /// <summary>
    /// The constructor sets the range to 90 and 180 as the default for new assets. As the tooltip
    /// says, each timer reset randomizes a value between these bounds.
    /// </summary>
    [Tooltip("Ingame time between attempts of sending a priest to another city (each time the timer is reset, the time is randomized between these two values)")]
    public MinMaxFloat sendPriestTimeRange = new MinMaxFloat(90f, 180f);

    /// <summary>
    /// How much conversion chance bonus is rewarded if strongest disposition between cities is love?
    /// </summary>
    [Tooltip("How much conversion chance bonus is rewarded if strongest disposition between cities is love? (decimal value between 0-1. 0 being 0% and 1 being 100%")]
    public float conversionBonusLove = 0.2f;

    /// <summary>
    /// How much conversion chance bonus is rewarded if strongest disposition between cities is hate?
    /// </summary>
    [Tooltip("How much conversion chance bonus is rewarded if strongest disposition between cities is hate? (decimal value between 0-1. 0 being 0% and 1 being 100%")]
    public float conversionBonusHate = -0.2f;

    /// <summary>
    /// How much conversion chance bonus is rewarded by being allies?
    /// </summary>
    [Tooltip("How much conversion chance bonus is rewarded by being allies? (decimal value between 0-1. 0 being 0% and 1 being 100%")]
    public float conversionBonusAlly = 0.2f;

    /// <summary>
    /// How much conversion chance bonus is rewarded by being engaged in trade?
    /// </summary>
    [Tooltip("How much conversion chance bonus is rewarded by being engaged in trade? (decimal value between 0-1. 0 being 0% and 1 being 100%")]
    public float conversionBonusTrade = 0.1f;

    /// <summary>
    /// How much conversion chance bonus is rewarded by being of the same doctrine type?
    /// </summary>
    [Tooltip("How much conversion chance bonus is rewarded by being of the same doctrine type? (decimal value between 0-1. 0 being 0% and 1 being 100%")]
    public float conversionBonusSameDoctrine = 0.2f;
}
