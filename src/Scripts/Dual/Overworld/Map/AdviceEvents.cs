/*
 * Builds a new list of advice each time GetUpdatedAdvicesList is called: first the season advice,
 * then one check per city in the map's order. What has already been told is remembered in
 * toldSeasonChangePeriod and cityFoodStates, so repeated calls report only changes. The city list
 * comes from the AdvisorManager on the same object, found in Awake, so GetUpdatedAdvicesList must
 * not run before Awake.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Advice on what changed since the advisors were last visited: a season about to begin or end,
/// a city running short of food or starving, or getting out of it.
/// </summary>
[RequireComponent(typeof(AdvisorManager))]
public class AdviceEvents : MonoBehaviour
{
    public class Advice
    {
        public string advice;

        public Advice(string advice)
        {
            this.advice = advice;
        }
    }

    enum FoodState
    {
        Fine,
        Shortage,
        Starvation
    }

    [SerializeField]
    [Tooltip("A starving city is told as starving (rather than short of food) when its followers die within this many periods")]
    int starvationPeriods = 1;

    AdvisorManager advisorManager;

    Dictionary<City, FoodState> cityFoodStates = new Dictionary<City, FoodState>();
    /// <summary>
    /// Starts at -1 so that no season change counts as told before the first one is reported.
    /// </summary>
    int toldSeasonChangePeriod = -1;

    void Awake()
    {
        advisorManager = GetComponent<AdvisorManager>();
    }

    public List<Advice> GetUpdatedAdvicesList()
    {
        List<Advice> advices = new List<Advice>();

        AddSeasonAdvice(advices);

        List<City> cities = advisorManager.map.cities;
        for (int i = 0; i < cities.Count; i++)
        {
            AddCityAdvice(advices, cities[i]);
        }

        return advices;
    }

    void AddSeasonAdvice(List<Advice> advices)
    {
        CalendarProgressionSystem calendar = CalendarProgressionSystem.instance;
        SeasonManager seasons = SeasonManager.instance;

        // Wraps to the next period of the cycle. With 4 periods per cycle, period 3 gives 4 and
        // period 4 gives 1.
        int nextPeriod = calendar.currentPeriod % CalendarProgressionSystem.periodsPerCycle + 1;
        // A period number counted across cycles, so the same change is not told twice. With 4
        // periods per cycle, cycle 2 and period 3 give 2 * 4 + 3 + 1 = 12.
        int nextPeriodTotal = calendar.currentCycle * CalendarProgressionSystem.periodsPerCycle + calendar.currentPeriod + 1;

        SeasonType current = seasons.CurrentSeasonType;
        SeasonType next = seasons.GetSeasonInPeriod(nextPeriod);
        // Nothing is added when the season stays the same. Nothing is added either when this
        // change was already told, for example on a second visit within the same period.
        if (next == current || nextPeriodTotal == toldSeasonChangePeriod)
        {
            return;
        }

        toldSeasonChangePeriod = nextPeriodTotal;

        // Both the end of the current season and the start of the next are told. A season that is
        // neither Dry nor Rain adds nothing for its side.
        if (current == SeasonType.Dry)
            advices.Add(new Advice(AdviceParser.GetPredictionDrySeasonEnding()));
        else if (current == SeasonType.Rain)
            advices.Add(new Advice(AdviceParser.GetPredictionRainSeasonEnding()));

        if (next == SeasonType.Dry)
            advices.Add(new Advice(AdviceParser.GetPredictionDrySeasonStarting()));
        else if (next == SeasonType.Rain)
            advices.Add(new Advice(AdviceParser.GetPredictionRainSeasonStarting()));
    }

    void AddCityAdvice(List<Advice> advices, City city)
    {
        FoodState state = FoodState.Fine;
        CityPredictions predictions = city.cProps.predictionAverages;
        // Razed cities, and cities not dying of starvation, count as Fine.
        if (!city.isRazed && predictions.GetAreDyingOfChallenge(Challenge.ChallengeType.Starvation))
        {
            // With starvationPeriods at 1, a city whose followers die in 1 period is Starvation,
            // while one that has 3 periods left is Shortage.
            state = predictions.GetPeriodsUntilChallengeHappens(Challenge.ChallengeType.Starvation) <= starvationPeriods
                ? FoodState.Starvation
                : FoodState.Shortage;
        }

        FoodState told;
        if (!cityFoodStates.TryGetValue(city, out told))
        {
            told = FoodState.Fine;
        }
        // The new state is stored before the comparison, so it is remembered even when nothing is
        // told. A city seen for the first time is compared with Fine.
        cityFoodStates[city] = state;

        if (state == told)
        {
            return;
        }

        // Starvation is told when coming from any other state, but Shortage only when coming from
        // Fine, so going from Starvation to Shortage adds nothing. Going back to Fine tells the
        // relief that matches what was told before.
        if (state == FoodState.Starvation)
            advices.Add(new Advice(AdviceParser.GetPredictionStarvation(city)));
        else if (state == FoodState.Shortage && told == FoodState.Fine)
            advices.Add(new Advice(AdviceParser.GetPredictionFoodShortage(city)));
        else if (state == FoodState.Fine && told == FoodState.Starvation)
            advices.Add(new Advice(AdviceParser.GetPredictionNoStarvation(city)));
        else if (state == FoodState.Fine && told == FoodState.Shortage)
            advices.Add(new Advice(AdviceParser.GetPredictionNoFoodShortage(city)));
    }
}
