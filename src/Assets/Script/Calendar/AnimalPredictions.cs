/*
 * On a fixed interval of age updates, checks every AnimalType for decline and writes the result to
 * the debug log. For each type it sums the recent birth/death stats of that type's occupied
 * habitats on the map. Nothing else is changed.
 */
using System.Collections.ObjectModel;
using UnityEngine;

public class AnimalPredictions : GameTimeSystem, IAgeUpdate
{
    [SerializeField]
    private Map map;

    private int ageCounter;

    public void AgeUpdate()
    {
        // The counter is pre-incremented, so with an interval of 4 the prediction runs on the 4th,
        // 8th and later calls.
        bool doPrediction = ++ageCounter % Values.calendar.animalsPredictAgeInterval == 0;
        if(doPrediction)
        {
            int count = (int)AnimalType.Count;
            for (int i = 0; i < count; i++)
            {
                AnimalType type = (AnimalType)i;
                PredictExtinctionOfAnimalType(type);
            }
        }
    }

    private void PredictExtinctionOfAnimalType(AnimalType type)
    {
        ReadOnlyCollection<Habitat> habitatsByType = map.GetHabitatsByAnimalType(type);

        float avgBirthDeathRatio = 0;
        int diffBirthDeath = 0;
        int totalInhabitants = 0;
        int habitatsWithInhabitants = 0;

        foreach (Habitat h in habitatsByType)
        {
            if (h.inhabitants.Count > 0)
            {
                habitatsWithInhabitants++;
                totalInhabitants += h.inhabitants.Count;
                float birthDeathRatio;
                int diff;
                h.CalculateAndGetRecentBirthDeathStats(out birthDeathRatio, out diff);
                avgBirthDeathRatio += birthDeathRatio;
                diffBirthDeath += diff;
            }
        }

        // The ratio is averaged over occupied habitats only; with none it is 0.
        if (habitatsWithInhabitants > 0)
            avgBirthDeathRatio /= habitatsWithInhabitants;
        else
            avgBirthDeathRatio = 0;

        // A negative sum means more deaths than births; zero or more counts as stable.
        bool isExtinction = diffBirthDeath < 0;
        if (isExtinction)
        {
            int absKillCount = Mathf.Abs(diffBirthDeath);
            // Integer division: 50 inhabitants and a difference of -20 give 2. If the span were 10
            // and agesPerPeriod 4, that gives 20 ages and 5 periods. More deaths than inhabitants
            // gives 0.
            int birthChance = totalInhabitants / absKillCount;
            int ageSpan = birthChance * Values.calendar.animalsRecentAgeSpan;
            int periodsLeft = ageSpan / CalendarProgressionSystem.agesPerPeriod;

            Debug.LogFormat("{0} extinction! birth-death raio {1}, killed per span {2}, ages left of life {3}, periods left {4}", type, avgBirthDeathRatio, absKillCount, ageSpan, periodsLeft);
        }
        else
        {
            Debug.LogFormat("{0} extinction! birth-death raio {1}, diff {2}. they are fine", type, avgBirthDeathRatio, diffBirthDeath);
        }
    }
}
