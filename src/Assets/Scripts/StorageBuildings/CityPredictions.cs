/*
 * Predicts when a city will die of starvation or of old age. AddToFoodGained and AddToFoodLost
 * fill time-stamped food histories. Two timers, advanced by game time, periodically run a
 * starvation check and an old-age check. The starvation check compares food gained to food lost
 * and uses followers' hunger and food. The old-age check weighs followers' children, fertility and
 * age. The results are stored in protobuf members and read through GetAreDyingOfChallenge and
 * GetPeriodsUntilChallengeHappens.
 */
using System.Collections.Generic;
using UnityEngine;
using Smooth.Pools;
using ProtoBuf;
using System.Linq;

[ProtoContract]
public class CityPredictions : MonoBehaviour
{
    [SerializeField] City city;
    [SerializeField] PredictionValues predictionValues;

    /// <summary>
    /// Keyed by the Time.time of each addition; several additions in one frame share a key and are
    /// summed.
    /// </summary>
    [ProtoMember(1)]
    ProtoWrap.Dictionary<float, float> foodGainsByTime = Memory.New<ProtoWrap.Dictionary<float, float>>();
    [ProtoMember(2)]
    ProtoWrap.Dictionary<float, float> foodLossesByTime = Memory.New<ProtoWrap.Dictionary<float, float>>();
    /// <summary>
    /// Food gained divided by food lost, plus the configured offset; 100 before the offset when
    /// nothing was lost.
    /// </summary>
    [ProtoMember(4)]
    float averageFoodVsLost = 0f;

    [ProtoMember(7)]
    Timer starveCalculationTimer = new Timer(30f);
    [ProtoMember(8)]
    Timer deathByAgeCalculationTimer = new Timer(30f);

    [ProtoMember(9)]
    int agesUntilDeathByStarving = 0;
    [ProtoMember(10)]
    int periodsUntilDeathByStarving = 0;
    [ProtoMember(6)]
    bool areStarving = false;

    [ProtoMember(12)]
    int agesUntilDeathByAge = 0;
    [ProtoMember(13)]
    bool dyingOfAge;
    [ProtoMember(11)]
    int periodsUntilDeathByOldAge = -1;

    /// <summary>
    /// Set lazily, the first time a starvation check finds the city has followers.
    /// </summary>
    [IgnoreSaveValidator]
    float averageHungerPerAgeUpdate;
    [IgnoreSaveValidator]
    bool variablesForCalcSet;

    void Awake()
    {
        // Needs predictionValues assigned; the cooldowns from that asset become the delays of both
        // timers.
        starveCalculationTimer.delay = predictionValues.starvationCheckCooldown;
        starveCalculationTimer.Reset();

        deathByAgeCalculationTimer.delay = predictionValues.deathByageCheckCooldown;
        deathByAgeCalculationTimer.Reset();
    }

    void SetVariablesForFoodCalculation()
    {
        if (city && city.followers.Count > 0)
        {
            averageHungerPerAgeUpdate = Values.follower.hungerPerTurn.Lerp(0.5f); //We take an average hunger per update, because it makes it easier for the calculations to result stabler results

            variablesForCalcSet = true;
        }
    }

    public void AddToFoodGained(float p_amount)
    {
        // Keys use Time.time, the same clock that history pruning compares against, not the
        // GameTime used by the timers.
        float currentTime = Time.time;
        if (!foodGainsByTime.ContainsKey(currentTime))
        {
            foodGainsByTime.Add(currentTime, p_amount);
        }
        else
        {
            foodGainsByTime[currentTime] += p_amount;
        }
    }

    public void AddToFoodLost(float p_amount)
    {
        float currentTime = Time.time;
        if (!foodLossesByTime.ContainsKey(currentTime))
        {
            foodLossesByTime.Add(currentTime, p_amount);
        }
        else
        {
            foodLossesByTime[currentTime] += p_amount;
        }
    }

    void Update()
    {
        // Each check runs on an Update where its timer's AddTime, given game time, returns true.
        if(starveCalculationTimer.AddTime(GameTime.deltaTime))
        {
            CalculateStarvationPrediction();
        }

        if (deathByAgeCalculationTimer.AddTime(GameTime.deltaTime))
        {
            CalculateDeathByOldAgePrediction();
        }
    }
    
    public void CalculateStarvationPrediction()
    {
        // A razed city drops its history and resets every result to zero or false, then skips the
        // calculation.
        if(city && city.isRazed)
        {
            foodGainsByTime.Clear();
            foodLossesByTime.Clear();
            averageFoodVsLost = 0;
            agesUntilDeathByStarving = 0;
            periodsUntilDeathByStarving = 0;
            areStarving = false;
            return;
        }

        if(!variablesForCalcSet)
        {
            SetVariablesForFoodCalculation();
        }
        
        if(city.followers.Count == 0 || city.isRazed)
        {
            averageFoodVsLost = 0;
            agesUntilDeathByStarving = 0;
            periodsUntilDeathByStarving = 0;
            areStarving = false;
        }
     
        // Stale keys are collected first and removed after the loop, so the dictionary is not
        // changed while it is enumerated.
        List<float> keysToRemove = ListPool<float>.Instance.Borrow();
        float foodGained = 0;
        float currentTime = Time.time;

        foreach (KeyValuePair<float, float> pair in foodGainsByTime)
        {
            // The entry's age in seconds. With a timespan of 400, an entry made at 100 is dropped
            // at time 550 because its age of 450 exceeds 400.
            float key = currentTime - pair.Key;

            if (key > predictionValues.foodHistoryTimespan)
            {
                keysToRemove.Add(pair.Key);
            }
            else
            {
                foodGained += pair.Value;
            }
        }

        for (int i = 0; i < keysToRemove.Count; i++)
        {
            foodGainsByTime.Remove(keysToRemove[i]);
        }

        float foodLost = 0;
        keysToRemove.Clear();

        foreach (KeyValuePair<float, float> pair in foodLossesByTime)
        {
            float key = currentTime - pair.Key;

            if (key > predictionValues.foodHistoryTimespan)
            {
                keysToRemove.Add(pair.Key);
            }
            else
            {
                foodLost += pair.Value;
            }
        }

        for (int i = 0; i < keysToRemove.Count; i++)
        {
            foodLossesByTime.Remove(keysToRemove[i]);
        }

        ListPool<float>.Instance.Release(keysToRemove);

        // For example, 300 gained over 200 lost gives 1.5, which means no starvation without an
        // offset.
        averageFoodVsLost = foodLost > 0 ? foodGained / foodLost : 100;
        averageFoodVsLost += predictionValues.foodGainedVsLostRatioOffset;

        if(averageFoodVsLost < 1)
        {
            areStarving = true;

            List<Follower> cityFollowers = city.followers;
            // The follower who can last longest sets the city's starvation time.
            float highestAgesUntilStarvation = 0;

            for (int i = 0; i < cityFollowers.Count; i++)
            {
                Follower fol = cityFollowers[i];
                float agesUntilStarvation = GetFollowerAgesUntilStarvation(fol);

                if(agesUntilStarvation > highestAgesUntilStarvation)
                {
                    highestAgesUntilStarvation = agesUntilStarvation;
                }
            }

            // For example, 7.2 ages with a modifier of 1.5 gives 10.8, rounded up to 11. If
            // agesPerPeriod were 4, integer division would then give 2 periods.
            agesUntilDeathByStarving = Mathf.CeilToInt(highestAgesUntilStarvation * predictionValues.starveTimeModifier);
            periodsUntilDeathByStarving = agesUntilDeathByStarving / CalendarProgressionSystem.agesPerPeriod;
        }
        else
        {
            areStarving = false;
            agesUntilDeathByStarving = -1;
            periodsUntilDeathByStarving = -1;
        }
    }

    void CalculateDeathByOldAgePrediction()
    {
        // Followers still moving in make the prediction unreliable, so both results become -1
        // instead.
        bool canCalculateDeathByAge = city.MovingInFollowers.Count() == 0;

        if(canCalculateDeathByAge)
        {
            // Starts at int.MaxValue so any follower's value replaces it; this holds the soonest
            // age at which a new adult can appear.
            int ageUntilReproducing = int.MaxValue;
            int ageUntilDeathByOldAge = 0;

            foreach (Follower fol in city.followers)
            {
                if (fol.children.Count > 0)
                {
                    foreach (ChildData child in fol.children)
                    {
                        // The ages left until this child reaches ageToMoveOut, clamped at zero.
                        // The break only leaves the child loop, because nothing is sooner than
                        // zero.
                        int ageUntilReproducingThisFol = Mathf.Max(0, Values.follower.ageToMoveOut - child.myAge);

                        if (ageUntilReproducingThisFol < ageUntilReproducing)
                        {
                            ageUntilReproducing = ageUntilReproducingThisFol;

                            if (ageUntilReproducingThisFol == 0)
                                break;
                        }
                    }
                }
                else
                {
                    bool reproducePossible = true;

                    if (fol.lastTasks != null)
                    {
                        List<Skynet.PotentialTask> tasks = fol.lastTasks.GetSortedList(false);

                        for (int j = 0; j < tasks.Count; j++)
                        {
                            Skynet.PotentialTask thisTask = tasks[j];

                            // A vetoed Reproduce among the follower's last tasks rules out a
                            // future child for this follower.
                            if(thisTask.task == Skynet.Task.Reproduce && thisTask.veto)
                            {
                                reproducePossible = false;
                                break;
                            }
                        }
                    }

                    if (reproducePossible)
                    {
                        // For example, fertilityPop 10, fertility 7 and a change of 0.5 give
                        // ceil(1.5) = 2. With ageToMoveOut 18, the new adult appears in 20 ages.
                        int agesUntilBabyMakeable = Mathf.CeilToInt((Values.follower.fertilityPop - fol.fertility) * Values.follower.fertilityChangePerTurn);
                        int ageUntilOldBaby = agesUntilBabyMakeable + Values.follower.ageToMoveOut;

                        if (ageUntilOldBaby < ageUntilReproducing)
                        {
                            ageUntilReproducing = ageUntilOldBaby;
                        }
                    }
                }

                // A new adult is immediately possible, so the city cannot die of age; the loop can
                // stop early because zero makes the comparison below false.
                if (ageUntilReproducing == 0)
                    break;

                // The largest remaining lifespan, meaning when the last follower dies, is kept.
                // Because the maximum starts at 0, negative values are ignored.
                int untilDeathByOldAge = Values.follower.standardMaxAge - fol.age;

                if (untilDeathByOldAge > ageUntilDeathByOldAge)
                {
                    ageUntilDeathByOldAge = untilDeathByOldAge;
                }
            }
            
            // The city dies of age if its last follower dies before the first new adult appears.
            // With no followers, int.MaxValue > 0 makes this true with 0 ages left.
            dyingOfAge = ageUntilReproducing > ageUntilDeathByOldAge;
            agesUntilDeathByAge = dyingOfAge ? ageUntilDeathByOldAge : -1;
            periodsUntilDeathByOldAge = dyingOfAge ? agesUntilDeathByAge / CalendarProgressionSystem.agesPerPeriod : -1;
        }
        else
        {
            dyingOfAge = false;
            agesUntilDeathByAge = periodsUntilDeathByOldAge = -1;
        }
    }

    float GetHungerQuenchedFromFood(float food, bool extendStorageWithGains)
    {
        // Converts food into hunger points. For example, 6 food at 2 food per hunger gives 3, and
        // scaling by a ratio of 0.5 then gives 1.5.
        float hungerQuenchedByOneFood = food / Values.follower.foodPerHunger;

        if(extendStorageWithGains) //"Adjusted" food amount for hunger quenching based on how much food we are getting vs loosing. Less food lost means better.
        {
            hungerQuenchedByOneFood *= averageFoodVsLost > 0 ? averageFoodVsLost : 1f;
        }
        
        return hungerQuenchedByOneFood;
    }

    float GetFollowerAgesUntilStarvation(Follower follower)
    {
        // The hunger room left below hungerMax plus what the follower's food can quench, divided
        // by average hunger per update. For example, (60 + 20) / 10 gives 8 ages.
        float hungerIncrease = Mathf.Clamp(Values.follower.hungerMax - follower.hunger, 0, Values.follower.hungerMax);
        float hungerQuenchedByOneFood = GetHungerQuenchedFromFood(follower.food, true);

        return (hungerIncrease + hungerQuenchedByOneFood) / averageHungerPerAgeUpdate;
    }

    /// <summary>
    /// Ratio of food gained / food lost. 
    /// 2:1 ratio means we are gaining 2 foods for each 1 lost.
    /// Higher ratio means less starvation chance.
    /// </summary>
    public float GetFoodGainedVsLostRatio
    {
        get
        {
            return averageFoodVsLost;
        }
    }

    public bool GetAreDyingOfChallenge(Challenge.ChallengeType type)
    {
        bool dyingOfSpecificChallenge = false;

        // Challenge types other than these two report false.
        switch (type)
        {
            case Challenge.ChallengeType.Starvation:
                dyingOfSpecificChallenge = areStarving;
                break;
            case Challenge.ChallengeType.OldAge:
                dyingOfSpecificChallenge = dyingOfAge;
                break;
        }

        return dyingOfSpecificChallenge;
    }

    public int GetPeriodsUntilChallengeHappens(Challenge.ChallengeType type)
    {
        int periods = -1;

        // Other types, and any case without a prediction, give -1.
        switch (type)
        {
            case Challenge.ChallengeType.Starvation:
                periods = periodsUntilDeathByStarving;
                break;
            case Challenge.ChallengeType.OldAge:
                periods = periodsUntilDeathByOldAge;
                break;
        }

        return periods;
    }
}
