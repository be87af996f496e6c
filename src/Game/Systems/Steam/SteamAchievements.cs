/*
 * Unlocks Steam achievements when game events fire and their conditions hold. Start enumerates
 * Achievements, and each entry subscribes a self-removing listener unless Steam reports the
 * achievement as already unlocked or unknown. Start also hooks game events whose handlers raise
 * this class's private events: cumulative influence spent, counts of faithful cities, and whether
 * every tracked word has been used in a commandment. Influence spent is kept in a Steam stat, and
 * word use is kept in PlayerPrefs, so both carry over between sessions. A listener detaches after
 * a successful unlock and stays attached otherwise, so a failed unlock is tried again on the next
 * event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Steamworks;
using Tutorial;

public class SteamAchievements : MonoBehaviour
{
    /// <summary>
    /// These private events are raised only by this class's own handlers and exist so that
    /// achievements can listen to them.
    /// </summary>
    event System.Action<int> OnFaithRemoved;
    event System.Action On5FaithfulCities;
    event System.Action On8FaithfulCities;
    event System.Action OnAllWordsUsed;

    [SerializeField]
    TutorialManager tutorialManager;

    /// <summary>
    /// Each entry removes one achievement listener when called; Clean calls them all.
    /// </summary>
    Disposer[] disposers;


    /// <summary>
    /// The iterator is lazy: each Achievement call queries Steam and subscribes only while the
    /// sequence is being enumerated, which happens in ToArray in Start.
    /// </summary>
    IEnumerable<Maybe<Disposer>> Achievements()
    {
        // Checked on every city creation, this passes once the map's city list holds at least two
        // entries.
        yield return Achievement<City>("Expansion",
            addListener: a => Map.current.OnCityCreated += a,
            removeListener: a => Map.current.OnCityCreated -= a,
            predicate: _ => Map.current.cities.Count >= 2);
        // With no predicate, the first war that ends unlocks this achievement.
        yield return Achievement<War.Instance>("Warmonger",
            addListener: a => War.OnWarEnded += a,
            removeListener: a => War.OnWarEnded -= a);
        yield return Achievement<City, City>("Peacemaker",
            addListener: a => CityRelations.OnAllianceCreated += a,
            removeListener: a => CityRelations.OnAllianceCreated -= a);
        // Passes when any city has any expertise at full level, whichever expertise gained a
        // level.
        yield return Achievement<ExpertiseType>("Determined",
            addListener: a => Expertise.OnExpertiseLevelGained += a,
            removeListener: a => Expertise.OnExpertiseLevelGained -= a,
            predicate: _ => Map.current.cities.SelectMany(c => c.cProps.expertise.GetExpertises()).Any(e => e.IsFullLevel));
        yield return Achievement<Word>("Omniscient",
            addListener: a => WordDiscovery.instance.OnWordDiscovered += a,
            removeListener: a => WordDiscovery.instance.OnWordDiscovered -= a,
            predicate: _ => WordDiscovery.instance.IsAllDiscovered);
        yield return Achievement("Big Vocabulary",
            addListener: a => OnAllWordsUsed += a,
            removeListener: a => OnAllWordsUsed -= a);
        // Spirit, Demigod and The Creator share one event whose argument is the cumulative
        // Influence Spent stat, so a single call with 120 passes both the 50 and the 100
        // thresholds.
        yield return Achievement<int>("Spirit",
            addListener: a => OnFaithRemoved += a,
            removeListener: a => OnFaithRemoved -= a,
            predicate: x => x >= 50);
        yield return Achievement<int>("Demigod",
            addListener: a => OnFaithRemoved += a,
            removeListener: a => OnFaithRemoved -= a,
            predicate: x => x >= 100);
        yield return Achievement<int>("The Creator",
            addListener: a => OnFaithRemoved += a,
            removeListener: a => OnFaithRemoved -= a,
            predicate: x => x >= 1000);
        yield return Achievement("Devout",
            addListener: a => On5FaithfulCities += a,
            removeListener: a => On5FaithfulCities -= a);
        yield return Achievement("Reverent",
            addListener: a => On8FaithfulCities += a,
            removeListener: a =>On8FaithfulCities -= a);
        // Passes only once the tutorial manager has no possible chains left.
        yield return Achievement<TutorialChain>("I Know What I am Doing!",
            addListener: a => tutorialManager.OnAnyChainCompleted += a,
            removeListener: a => tutorialManager.OnAnyChainCompleted -= a,
            predicate: _ => tutorialManager.PossibleChains.Count == 0);
    }

    void Start()
    {
        // Detaches listeners from any earlier build before subscribing again, so they are not
        // added twice.
        Clean();
        // The resulting array holds only disposers for achievements that were actually subscribed.
        disposers = Achievements().FilterMaybe().ToArray();
        // The generic CheckFaithfulCityCount overloads let one- and two-argument events share the
        // same count.
        CityFaith.OnAnyCityFaithUnitsChanged += CheckFaithfulCityCount;
        City.OnCityFollowerListChanged += CheckFaithfulCityCount;
        Map.current.OnCityCreated += CheckFaithfulCityCount;
        GodCurrency.instance.OnInfluenceChanged += OnInfluenceChanged;
        CommandmentManager.instance.OnNewCommandment += OnNewCommandment;
    }

    void OnDestroy()
    {
        CityFaith.OnAnyCityFaithUnitsChanged -= CheckFaithfulCityCount;
        City.OnCityFollowerListChanged -= CheckFaithfulCityCount;
        // Map.current and the singletons are checked for null before unsubscribing during
        // teardown.
        if (Map.current != null)
        {
            Map.current.OnCityCreated -= CheckFaithfulCityCount;
        }
        if (GodCurrency.instance != null)
        {
            GodCurrency.instance.OnInfluenceChanged -= OnInfluenceChanged;
        }
        if (CommandmentManager.instance != null)
        {
            CommandmentManager.instance.OnNewCommandment -= OnNewCommandment;
        }
    }

    void Clean()
    {
        if (disposers != null)
        {
            foreach (var disposer in disposers)
            {
                disposer();
            }
            disposers = null;
        }
    }

    /// <summary>
    /// Only a fall in influence counts as spending. With previous 30, current 20 and a stored stat
    /// of 45, the result is 55, which is written back and passed to OnFaithRemoved.
    /// </summary>
    void OnInfluenceChanged(int previous, int current)
    {
        if (previous > current)
        {
            var stat = 0;
            if (SteamUserStats.GetStat("Influence Spent", ref stat))
            {
                var diff = previous - current;
                var result = stat + previous - current;
                // The tier event fires only when the stat write succeeds; the result of StoreStats
                // does not gate it.
                if (SteamUserStats.SetStat("Influence Spent", result))
                {
                    SteamUserStats.StoreStats();
                    OnFaithRemoved.SafeInvoke(result);
                }
            }
        }
    }

    void OnNewCommandment(Commandment commandment)
    {
        // Both words of the commandment are flagged in PlayerPrefs, so progress toward Big
        // Vocabulary builds up across games.
        SetWordToUsed(commandment.foundation.condition);
        SetWordToUsed(commandment.foundation.target);

        if (AllWordsUsed)
        {
            OnAllWordsUsed.SafeInvoke();
        }
    }

    void CheckFaithfulCityCount<T1>(T1 a) => CheckFaithfulCityCount();

    void CheckFaithfulCityCount<T1, T2>(T1 a, T2 _) => CheckFaithfulCityCount();

    /// <summary>
    /// Counts cities that are not razed and whose feeling is Faithful. Eight or more raises only
    /// the eight-city event, and five to seven raises only the five-city event, so a count of 9
    /// never raises the five-city event. This runs on every faith, follower-list or city change, so
    /// the events repeat until their listeners detach.
    /// </summary>
    void CheckFaithfulCityCount()
    {
        var numFaithful = Map.current.cities.Where(city =>
            !city.isRazed && Values.FeelingFromCity(city) == FaithFeeling.Faithful).Count();

        if (numFaithful >= 8)
        {
            On8FaithfulCities.SafeInvoke();
        }
        else if (numFaithful >= 5)
        {
            On5FaithfulCities.SafeInvoke();
        }
    }

    /// <summary>
    /// Returns true only when the achievement could be read, was not yet unlocked, and both
    /// SetAchievement and StoreStats succeed. An already-unlocked achievement returns false.
    /// </summary>
    bool UnlockAchievement(string name)
    {
        var contains = false;
        var achievementResult = SteamUserStats.GetAchievement(name, out contains);
        if (achievementResult && !contains)
        {
            if (contains) return true;
            var achievementUnlockResult = SteamUserStats.SetAchievement(name);
            var statsStoreResult = SteamUserStats.StoreStats();
            return achievementUnlockResult && statsStoreResult;
        }
        return false;
    }

    delegate void Disposer();
    /// <summary>
    /// The overloads without a predicate unlock on the first event.
    /// </summary>
    Maybe<Disposer> Achievement(string name, System.Action<System.Action> addListener,
                                             System.Action<System.Action> removeListener)
    {
        return Achievement(name, addListener, removeListener, () => true);
    }

    Maybe<Disposer> Achievement(string name, System.Action<System.Action> addListener,
                                             System.Action<System.Action> removeListener,
                                             System.Func<bool> predicate)
    {
        var contains = false;
        var achievementResult = SteamUserStats.GetAchievement(name, out contains);
        // An unknown name logs a warning and an already-unlocked achievement is skipped; neither
        // gets a listener or a disposer.
        if (!achievementResult)
        {
            Debug.LogWarningFormat("Warning: the name {0} may not be a defined Steam achievement in the Steam page", name);
            return Maybe.Nothing;
        }
        else if (contains)
        {
            return Maybe.Nothing;
        }

        // The variable is declared first so the lambda can refer to itself and remove its own
        // subscription.
        System.Action listener = null;
        listener = () =>
        {
            if (predicate())
            {
                var success = UnlockAchievement(name);
                if (success)
                {
                    // Removal happens only after a successful unlock; a failure leaves the
                    // listener attached so the next event tries again.
                    removeListener(listener);
                }
            }
        };
        addListener(listener);

        // The disposer removes the same delegate instance, and removing a handler that is already
        // gone from a C# event does nothing.
        return Maybe.Just<Disposer>(() =>
        {
            removeListener(listener);
        });
    }

    Maybe<Disposer> Achievement<T>(string name, System.Action<System.Action<T>> addListener,
                                                 System.Action<System.Action<T>> removeListener)
    {
        return Achievement<T>(name, addListener, removeListener, _ => true);
    }

    /// <summary>
    /// Same flow as the parameterless version, with the event's argument passed to the predicate.
    /// </summary>
    Maybe<Disposer> Achievement<T>(string name, System.Action<System.Action<T>> addListener,
                                                 System.Action<System.Action<T>> removeListener,
                                                 System.Func<T, bool> predicate)
    {
        var contains = false;
        var achievementResult = SteamUserStats.GetAchievement(name, out contains);
        if (!achievementResult)
        {
            Debug.LogWarningFormat("Warning: the name {0} may not be a defined Steam achievement in the Steam page", name);
            return Maybe.Nothing;
        }
        else if (contains)
        {
            return Maybe.Nothing;
        }

        System.Action<T> listener = null;
        listener = x =>
        {
            if (predicate(x))
            {
                var success = UnlockAchievement(name);
                if (success)
                {
                    removeListener(listener);
                }
            }
        };
        addListener(listener);

        return Maybe.Just<Disposer>(() =>
        {
            removeListener(listener);
        });
    }

    Maybe<Disposer> Achievement<T1, T2>(string name, System.Action<System.Action<T1, T2>> addListener,
                                                     System.Action<System.Action<T1, T2>> removeListener)
    {
        return Achievement<T1, T2>(name, addListener, removeListener, (_, __) => true);
    }

    /// <summary>
    /// Same flow again for two-argument events, with both arguments passed to the predicate.
    /// </summary>
    Maybe<Disposer> Achievement<T1, T2>(string name, System.Action<System.Action<T1, T2>> addListener,
                                                     System.Action<System.Action<T1, T2>> removeListener,
                                                     System.Func<T1, T2, bool> predicate)
    {
        var contains = false;
        var achievementResult = SteamUserStats.GetAchievement(name, out contains);
        if (!achievementResult)
        {
            Debug.LogWarningFormat("Warning: the name {0} may not be a defined Steam achievement in the Steam page", name);
            return Maybe.Nothing;
        }
        else if (contains)
        {
            return Maybe.Nothing;
        }

        System.Action<T1, T2> listener = null;
        listener = (x, y) =>
        {
            if (predicate(x, y))
            {
                var success = UnlockAchievement(name);
                if (success)
                {
                    removeListener(listener);
                }
            }
        };
        addListener(listener);

        return Maybe.Just<Disposer>(() =>
        {
            removeListener(listener);
        });
    }

    /// <summary>
    /// One PlayerPrefs key per word name, where 1 means used and 0 means unused.
    /// </summary>
    static void SetWordToUsed(Word word)
    {
        PlayerPrefs.SetInt(PlayerPrefsKeyFormat(word.ToString()), 1);
    }

    static void SetWordToUnused(Word word)
    {
        PlayerPrefs.SetInt(PlayerPrefsKeyFormat(word.ToString()), 0);
    }

    /// <summary>
    /// Writes 0 only for the words IsWordValid accepts; other words are left untouched.
    /// </summary>
    static void SetAllWordsToUnused()
    {
        foreach (var word in EnumHelper.Values<Word>().Where(IsWordValid))
        {
            SetWordToUnused(word);
        }
    }

    /// <summary>
    /// A word outside the valid set never counts as used, whatever is stored under its key.
    /// </summary>
    static bool IsWordUsed(Word word) =>
        IsWordValid(word) && PlayerPrefs.GetInt(PlayerPrefsKeyFormat(word.ToString())) == 1;

    /// <summary>
    /// This whitelist of 31 words is the only set that counts toward Big Vocabulary.
    /// </summary>
    static bool IsWordValid(Word word)
    {
        return word == Word.Desert
            || word == Word.Metals
            || word == Word.Overfed
            || word == Word.Hungry
            || word == Word.Happy
            || word == Word.Unhappy
            || word == Word.Young
            || word == Word.Old
            || word == Word.Birth
            || word == Word.Death
            || word == Word.Antelope
            || word == Word.Lion
            || word == Word.Savannah
            || word == Word.Ostrich
            || word == Word.Jungle
            || word == Word.Hyena
            || word == Word.Gems
            || word == Word.War
            || word == Word.Alliance
            || word == Word.Farm
            || word == Word.Trade
            || word == Word.Socialise
            || word == Word.Fish
            || word == Word.Ocean
            || word == Word.Gold
            || word == Word.Obsidian
            || word == Word.Coast
            || word == Word.Volcanic
            || word == Word.Hippo
            || word == Word.MiddleAged
            || word == Word.Berries;
    }

    /// <summary>
    /// True only when every one of the 31 valid words reads 1; a key that was never set reads 0, so
    /// that word blocks the result.
    /// </summary>
    static bool AllWordsUsed => EnumHelper.Values<Word>().Where(IsWordValid).All(IsWordUsed);

    /// <summary>
    /// Enum ToString gives the member name, so Word.Gold maps to the key "gameplay/usedWords/Gold".
    /// </summary>
    static string PlayerPrefsKeyFormat(string key) =>
        string.Format("gameplay/usedWords/{0}", key);
}
