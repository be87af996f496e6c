/*
 * Builds a fake play session from inspector values and prints the story that StoryBuilder produces
 * for it, so that story output can be checked in the editor without playing. When generateStory is
 * ticked, OnValidate turns each per-hour default in settings into an event count for the chosen
 * play time and fills a StatisticsData with those counts and the hand-set fields. The resulting
 * story goes to textUI, or to Log when no Text is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class StoryBuilderTester : MonoBehaviour
{
    public StoryBuilderSettings settings;
    public StoryBuilderData data;
    [Space]
    public Text textUI;
    [Space]
    public bool generateStory;
    [Space]
    public int minutesPlayed = 30;
    [Header("Headline")]
    public Tile.Type startLocation = Tile.Type.Desert;
    [Header("Event 1")]
    public float faithMedian = 1;
    public float commandmentRate = 1;
    public float monumentRate = 1;
    [Header("Event 2")]
    public float blessingRate = 1;
    public float condemnationRate = 1;
    public float allianceRate = 1;
    public float warRate = 1;
    public float followerRenamedRate = 1;
    public float cityRenamedRate = 1;
    public float adviceFollowedRate = 1;
    [Header("Cause Of Death")]
    public CauseOfDeath lastCauseOfDeath = CauseOfDeath.OldAge;
    public string lastCityName = "Ghost Town";
    public string lastFollowerName = "John";



    /// <summary>
    /// Unity calls this when an inspector value changes, so generateStory works as a one-shot
    /// button. Resetting it first means each tick makes exactly one story.
    /// </summary>
    private void OnValidate()
    {
        if (generateStory)
        {
            generateStory = false;

            var playTime = TimeSpan.FromMinutes(minutesPlayed);

            // For example, 4 commandments per hour at rate 1.5 over 30 minutes gives 4 * 1.5 * 0.5
            // = 3.
            Func<float, float, int> f = (r, n) => Mathf.RoundToInt(r * n * (float)playTime.TotalHours);  // "r" gives max count for 1 Hr. "n" is the relative rate 

            StatisticsData s = new StatisticsData
            {
                minutesPlayed = minutesPlayed,
                startLocation = startLocation,
                faithMedian = faithMedian,
                commandmentCount = f(settings.defaultCommandmentsPerHour, commandmentRate),
                monumentCount = f(settings.defaultMonumentsPerHour, monumentRate),
                blessingCount = f(settings.defaultBlessingsPerHour, blessingRate),
                condemnationCount = f(settings.defaultCondemnationsPerHour, condemnationRate),
                allianceCount = f(settings.defaultAlliancesPerHour, allianceRate),
                warCount = f(settings.defaultWarsPerHour, warRate),
                followerRenamedCount = f(settings.defaultFollowersRenamedPerHour, followerRenamedRate),
                cityRenamedCount = f(settings.defaultCitiesRenamedPerHour, cityRenamedRate),
                adviceFollowedCount = f(settings.defaultAdvicesFollowedPerHour, adviceFollowedRate),
                lastFollowerName = lastFollowerName,
                lastCityName = lastCityName,
                lastCauseOfDeath = lastCauseOfDeath
            };             

            // settings and data must both be assigned, because settings is read above and both are
            // passed here.
            string result = StoryBuilder.GenerateStory(settings, data, s);
            result += "\n";

            if (textUI == null)
                result.Log();
            else
                textUI.text = result;
        }
    }
}
