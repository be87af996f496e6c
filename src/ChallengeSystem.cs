/*
 * Keeps, for each period 1 to 8 of the current cycle, the list of challenges predicted to hit
 * cities in that period. Update polls the calendar, and on a new cycle it drops challenges of
 * razed cities, checks completions, clears every list and refills the lists from fresh
 * predictions. Within a cycle, one timer adds, moves or removes challenges as each city's
 * predictions change. A second timer marks challenges completed once their city no longer faces
 * them. The serialization hooks strip challenges of destroyed cities on save and restore all eight
 * period lists on load.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class ChallengeSystem : MonoBehaviour {
    [SerializeField]
    private CalendarProgressionSystem CalendarPS;
    [SerializeField]
    private ChallengeValues challengeValues;
    [SerializeField]
    private CalendarGUI calendarGUI;
    /// <summary>
    /// The last calendar cycle this system has handled. It starts at 0 while the calendar starts at
    /// 1, so the first Update of a new game runs StartOfNewCycle.
    /// </summary>
    [ProtoMember(1)]
    private int currentCycle;
    [ProtoMember(2)]
    private bool firstChallengeCheckDone;
    /// <summary>
    /// The constructor delays of 150 are replaced by the inspector values in Initialize.
    /// </summary>
    [ProtoMember(3)]
    private Timer newChallengeTimer = new Timer(150);
    [ProtoMember(4)]
    private Timer completedChallengeTimer = new Timer(150);
    /// <summary>
    /// The delay before the first check for new challenges; once that check fires, the timer
    /// switches to ChallengeValues.newChallengeCheckCooldown.
    /// </summary>
    public float timeBeforeFirstChallengeCheck = 20;
    public float completedChallengeCheckCooldown = 20;
    /// <summary>
    /// Keys are period numbers 1 to 8, and each value is the list of challenges expected in that
    /// period.
    /// </summary>
    [ProtoMember(5)]
    private ProtoWrap.Dictionary<int, List<Challenge>> challenges = Memory.New<ProtoWrap.Dictionary<int, List<Challenge>>>();

    private void Awake()
    {
        // Copies the asset threshold into the static field read by
        // ChallengeStarving.CityIsEligibleForChallenge.
        ChallengeStarving.foodGainedVsLostRatioTreshold = this.challengeValues.foodGainedVsLostRatioTreshold;
    }

    [ProtoBeforeSerialization]
    private void BeforeSerialization()
    {
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var currentChallenges = enumerator.Current.Value;
            // The i-- after RemoveAt steps back, so the element shifted into the freed slot is
            // also examined.
            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];
                if (challenge.GetCity == null)
                    currentChallenges.RemoveAt(i--); //prevent corruption due to destroyed cities being serialized
            }
        }

    }

    [ProtoAfterDeserialization]
    private void OnDeserialized()
    {
        // A save without challenges leaves the dictionary null, so it is recreated before the
        // slots are checked.
        if (this.challenges == null)
            this.challenges = Memory.New<ProtoWrap.Dictionary<int, List<Challenge>>>();


        // Makes sure every period 1 to 8 has a non-null list, because AddChallengeToPeriod drops
        // challenges for periods missing from the dictionary.
        for (int i = 0; i < CalendarProgressionSystem.periodsPerCycle; i++)
        {
            if (!this.challenges.ContainsKey(i + 1))
            {
                this.challenges.Add(i + 1, Memory.New<List<Challenge>>());
            }
            else
            {
                if (this.challenges[i + 1] == null)
                    this.challenges[i + 1] = Memory.New<List<Challenge>>();

            }
        }
    }
	
	/// <summary>
	/// Sets both timer delays from the inspector values and creates the period slots only when the
	/// dictionary is empty, so loaded challenges are left untouched.
	/// </summary>
	public void Initialize()
    {
        this.newChallengeTimer.delay = this.timeBeforeFirstChallengeCheck;
        this.newChallengeTimer.Reset();

        BuildChallengeList();

        this.completedChallengeTimer.delay = this.completedChallengeCheckCooldown;
        this.completedChallengeTimer.Reset();
	}

    private void BuildChallengeList()
    {
        if (this.challenges.Count == 0)
        {
            for (int i = 0; i < CalendarProgressionSystem.periodsPerCycle; i++)
            {
                this.challenges.Add(i + 1, Memory.New<List<Challenge>>());
            }
        }
    }

    private void Update()
    {
        if (this.currentCycle != this.CalendarPS.GetCurrentCycle)
            this.StartOfNewCycle();

        if (this.newChallengeTimer.AddTime(GameTime.deltaTime))
        {
            // Only the first firing uses timeBeforeFirstChallengeCheck; later firings use the
            // cooldown from ChallengeValues.
            if (!this.firstChallengeCheckDone)
            {
                this.firstChallengeCheckDone = true;
                this.newChallengeTimer.delay = this.challengeValues.newChallengeCheckCooldown;
                this.newChallengeTimer.Reset();
            }
            // Razed cities are handled first, so the pass for new challenges, which skips those
            // cities, works on lists already cleared of their pending challenges.
            this.PerformRaizedCitiesCheck();
            this.PerformNewChallengeCheck();
            
        }

        if (this.completedChallengeTimer.AddTime(GameTime.deltaTime))
        {
            this.PerformCompletedChallengeCheck();
        }

    }

    /// <summary>
    /// The old cycle's challenges get a last pass for razed cities and completion, then every list
    /// is cleared and refilled from current predictions, and both timers are reset.
    /// </summary>
    private void StartOfNewCycle()
    {
        this.currentCycle = this.CalendarPS.GetCurrentCycle;
        this.PerformRaizedCitiesCheck();
        this.PerformCompletedChallengeCheck();
        this.RemoveAllChallenges();
        this.PerformNewChallengeCheck();
        this.newChallengeTimer.Reset();
        this.completedChallengeTimer.Reset();
    }

    private void PerformNewChallengeCheck()
    {
        List<City> cities = Map.current.cities;

        for (int i = 0; i < cities.Count; i++)
        {
            City city = cities[i];

            //Do not add challenges for destroyed cities, they will never offer any benefit!!
            if (!city || city.isRazed)
                continue;

            // Each living city is checked separately for each of the two challenge types.
            ChallengeCheckOfType(city, Challenge.ChallengeType.Starvation);
            ChallengeCheckOfType(city, Challenge.ChallengeType.OldAge);
        }
    }

    private void ChallengeCheckOfType(City city, Challenge.ChallengeType type)
    {
        // Finds the first challenge of this type and city in any period, whether completed or not.
        Challenge challenge = this.GetChallengeByChallengeTypeAndCity(type, city);
        bool challengeExists = challenge != null;
        bool cityIsEligable = false;

        //... Challenge type check:
        switch (type)
        {
            case Challenge.ChallengeType.Starvation:
                cityIsEligable = ChallengeStarving.CityIsEligibleForChallenge(city);
                break;
            case Challenge.ChallengeType.OldAge:
                cityIsEligable = ChallengeOldAge.CityIsEligibleForChallenge(city);
                break;
        }

        //Update existing challenge, eg. it has taken more or fewer periods to arrive than prediction at challenge creation time 
        if (challengeExists)
        {
            if (cityIsEligable)
            {
                // Passing true skips completed challenges, so if the only match is completed this
                // returns -1; MoveChallengeBetweenPeriods then rejects -1, and the removal finds
                // no period -1, so nothing changes.
                int periodOfChallenge = this.GetPeriodByChallengeTypeAndCity(type, city, true);
                // The target period is the current period plus the predicted wait, so in period 3
                // with 2 periods to go it is 5.
                int newPeriod = CalendarProgressionSystem.instance.currentPeriod + city.cProps.predictionAverages.GetPeriodsUntilChallengeHappens(type); 
                if (periodOfChallenge != newPeriod)
                {
                    bool movedSuccessfully = false;
                    // A target past period 8, such as 3 + 6 = 9, can't be placed in this cycle, so
                    // the challenge is removed from its period instead.
                    if (CalendarProgressionSystem.PeriodNumberIsValid(newPeriod))
                    {
                        movedSuccessfully = this.MoveChallengeBetweenPeriods(challenge, periodOfChallenge, newPeriod); 
                    }

                    if(!movedSuccessfully)
                        this.RemoveChallengeByCityAndTypeFromPeriod(challenge.GetChallengeType, city, periodOfChallenge);
                }
            }
            else
            {
                // When the city no longer qualifies, all its challenges of this type in every
                // period are removed, unless the values asset keeps them.
                if(!this.challengeValues.keepCompletedChallenges)
                    if(!this.challengeValues.keepCompletedChallenges)
                        this.RemoveAllChallengesByCityAndType(city, type, 1, false);
            }
        }
        //Create new challenge, that does currently not exist:
        else if (cityIsEligable)
        {
            int cPeriod = CalendarProgressionSystem.instance.currentPeriod + city.cProps.predictionAverages.GetPeriodsUntilChallengeHappens(type);
            // A new challenge is created only when the predicted period falls within the current
            // cycle; in period 6, a prediction of 3 periods gives 9, and nothing is added.
            if (CalendarProgressionSystem.PeriodNumberIsValid(cPeriod))
            {
                // This method is called only with Starvation or OldAge, so the null branch isn't
                // reached from PerformNewChallengeCheck.
                Challenge newChallenge = type == Challenge.ChallengeType.Starvation ? Memory.New<ChallengeStarving>() as Challenge :
                    type == Challenge.ChallengeType.OldAge ? Memory.New<ChallengeOldAge>() as Challenge :
                    null;
                newChallenge.Initialize(city);
                this.AddChallengeToPeriod(newChallenge, cPeriod);
            }
        }
    }

    private void PerformRaizedCitiesCheck()
    {
        List<City> cities = Map.current.cities;

        for (int i = 0; i < cities.Count; i++)
        {
            // Only challenges that aren't completed, from the current period onward, are removed
            // for razed cities; earlier periods and completed challenges stay.
            City city = cities[i];

            //Remove challenges of destroyed cities
            if (city && city.isRazed)
                RemoveAllChallengesByCity(city, CalendarPS.currentPeriod, true);

        }
    }
    private void PerformCompletedChallengeCheck()
    {
        // Periods already past in this cycle are skipped, and completed challenges aren't checked
        // again.
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            //Do not check challenges from past periods
            if (CalendarPS.currentPeriod > enumerator.Current.Key)
                continue;

            List<Challenge> currentChallenges = enumerator.Current.Value;

            if (currentChallenges == null)
                continue;

            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (!challenge.GetCompelted)
                {
                    challenge.CheckCompletion();
                }
            }
        }
    }

    //================ Public hooks =================================


    private void RemoveChallengeByCityAndTypeFromPeriod(Challenge.ChallengeType type, City city, int period)
    {
        // An unknown period such as -1 gives null, and the method returns without change;
        // otherwise only the first match is removed.
        List<Challenge> currentChallenges = this.challenges.ContainsKey(period) ? this.challenges[period] : null;

        if (currentChallenges == null)
            return;

        for (int i = 0; i < currentChallenges.Count; i++)
        {
            Challenge challenge = currentChallenges[i];
            if (challenge.GetChallengeType == type && challenge.GetCity == city)
            {
                currentChallenges.Remove(challenge);
                break;
            }
        }
    }
    private void AddChallengeToPeriod(Challenge challenge, int period)
    {
        // A period without a slot drops the challenge without notice; OnDeserialized and
        // BuildChallengeList create all eight slots.
        if (this.challenges.ContainsKey(period))
        {
            this.challenges[period].Add(challenge);
        }
    }

    /// <summary>
    /// Returns the dictionary's own list, not a copy, so a caller's changes alter the stored
    /// challenges; periods without a slot give null.
    /// </summary>
    public List<Challenge> GetChallengeListByPeriod(int period)
    {
        if (this.challenges.ContainsKey(period))
        {
            return this.challenges[period];
        }

        return null;
    }

    public void RemoveAllChallenges()
    {
        // Only the lists are cleared and the dictionary keys stay, so the enumeration sees no
        // change to the dictionary and the eight slots remain for later additions.
        var keys = this.challenges.GetEnumerator();
        while(keys.MoveNext())
        {
            this.RemoveChallengesForPeriod(keys.Current.Key);
        }
    }

    public void RemoveChallengesForPeriod(int period)
    {
        if (this.challenges.ContainsKey(period))
        {
            this.challenges[period].Clear();
        }
    }

    /// <summary>
    /// Returns the key of the first match in dictionary enumeration order, or -1 when nothing
    /// matches.
    /// </summary>
    public int GetPeriodByChallengeTypeAndCity(Challenge.ChallengeType type, City city, bool onlyIfNotCompleted = false)
    {
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            List<Challenge> currentChallenges = enumerator.Current.Value;

            if (currentChallenges == null)
                continue;

            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetChallengeType == type && challenge.GetCity == city)
                {
                    return enumerator.Current.Key;
                }
            }
        }

        return -1;
    }

    public Challenge GetChallengeByChallengeTypeAndCity(Challenge.ChallengeType type, City city, bool onlyIfNotCompleted = false)
    {
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            List<Challenge> currentChallenges = enumerator.Current.Value;

            if (currentChallenges == null)
                continue;

            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetChallengeType == type && challenge.GetCity == city)
                {
                    return challenge;
                }
            }
        }

        return null;
    }

    public bool GetIfChallengeTypeAndCityExistsInPeriod(Challenge.ChallengeType type, City city, int period, bool onlyIfNotCompleted = false)
    {
        List<Challenge> currentChallenges = this.GetChallengeListByPeriod(period);
        if (currentChallenges != null && currentChallenges.Count > 0)
        {
            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetChallengeType == type && challenge.GetCity == city)
                {
                    return true;
                }
            }
        }

        return false;
    }
    public bool GetIfChallengeTypeExistsInPeriod(Challenge.ChallengeType type, int period, bool onlyIfNotCompleted = false)
    {
        List<Challenge> currentChallenges = this.GetChallengeListByPeriod(period);
        if (currentChallenges != null && currentChallenges.Count > 0)
        {
            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetChallengeType == type)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false for a missing or empty period, so true means the period holds at least one
    /// challenge and all of them are completed.
    /// </summary>
    public bool GetIfAllChallengesAreCompleteInInPeriod(int period)
    {
        List<Challenge> currentChallenges = this.GetChallengeListByPeriod(period);
        if (currentChallenges != null && currentChallenges.Count > 0)
        {
            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if(!challenge.GetCompelted)
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Unlike RemoveAllChallengesByCityAndType, this scans every period with no lower bound.
    /// </summary>
    public void RemoveAllChallengesByChallengeTypeAndCity(Challenge.ChallengeType type, City city, bool onlyIfNotCompleted = false)
    {
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            List<Challenge> currentChallenges = enumerator.Current.Value;

            if (currentChallenges == null)
                continue;

            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetChallengeType == type && challenge.GetCity == city)
                {
                    currentChallenges.RemoveAt(i--);
                }
            }
        }
    }

    /// <summary>
    /// Periods below lowestPeriod are kept, and with onlyIfNotCompleted, completed challenges also
    /// stay.
    /// </summary>
    public void RemoveAllChallengesByCity(City city, int lowestPeriod = 1, bool onlyIfNotCompleted = false)
    {
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Key < lowestPeriod)
                continue;

            List<Challenge> currentChallenges = enumerator.Current.Value;

            if (currentChallenges == null)
                continue;

            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetCity == city)
                {
                    currentChallenges.RemoveAt(i--);
                }
            }
        }
    }

    public void RemoveAllChallengesByCityAndType(City city, Challenge.ChallengeType type, int lowestPeriod = 1, bool onlyIfNotCompleted = false)
    {
        var enumerator = this.challenges.GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (enumerator.Current.Key < lowestPeriod)
                continue;

            List<Challenge> currentChallenges = enumerator.Current.Value;

            if (currentChallenges == null)
                continue;

            for (int i = 0; i < currentChallenges.Count; i++)
            {
                Challenge challenge = currentChallenges[i];

                if (onlyIfNotCompleted && challenge.GetCompelted)
                    continue;

                if (challenge.GetChallengeType == type && challenge.GetCity == city)
                {
                    currentChallenges.RemoveAt(i--);
                }
            }
        }
    }

    private void PrintAllChallenges()
    {
    }

    /// <summary>
    /// Both periods must lie in 1 to 8, differ from each other and have non-null lists; any failure
    /// returns false, so the caller removes the challenge instead.
    /// </summary>
    private bool MoveChallengeBetweenPeriods(Challenge challenge, int fromPeriod, int toPeriod)
    {
        bool fP = fromPeriod >= 1 && fromPeriod <= CalendarProgressionSystem.periodsPerCycle;
        bool tP = toPeriod >= 1 && toPeriod <= CalendarProgressionSystem.periodsPerCycle;
        if (!fP || !tP)
            return false;
        if(fromPeriod == toPeriod)
        {
            Debug.LogError("Move challenge: equal periods, from: " + fromPeriod + " to: " + toPeriod);
            return false;
        }


        if(!this.challenges.ContainsKey(fromPeriod) || !this.challenges.ContainsKey(toPeriod))
        {
            Debug.LogError("Move challenge: challenge dictionary does not contain fromPeriod or toPeriod");
            return false;
        }


        List<Challenge> fromChallenges = this.challenges[fromPeriod];
        List<Challenge> toChallenges = this.challenges[toPeriod];

        if(fromChallenges == null || toChallenges == null)
        {
            Debug.LogError("Move challenge: one or both lists are null");
            return false;
        }

        // The result of Remove isn't checked, so the challenge is added to the target list even if
        // the source list didn't hold it.
        fromChallenges.Remove(challenge);
        toChallenges.Add(challenge);


        return true;
    }
}
