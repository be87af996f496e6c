/*
 * Designer tuning for advisors, created as an asset from the Values menu: chair count, replacement
 * interval in cycles, advice interval in minutes, topic lists per doctrine, and thresholds for
 * season and food-storage advice.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "AdvisorValues", menuName = "Values/Advisor Values", order = 13)]
public class AdvisorValues : ScriptableObject
{
    [Header("Time")]
    [Tooltip("How long (in Cycles (0.5 for half cycle) before new advisors are selected?")]
    public float replacementTime;
    
    [Header("Advisors")]
    [Tooltip("The amount of maximum advisors")]
    public int advisorAmount;

    [Header("Advice Values")]
    [Tooltip("The time before a new advice is given (in Minutes on normal speed)")]
    public float AdviceTime;

    [Header("The Doctrines, with their corresponding advice topics")]
    [Tooltip("Each doctrine has a list of topics, which will be used to give advice on")]
    public List<AdviceHolder.DoctrineTopicHolder> DoctrineTopics;

    [Header("Season Advices")]
    [Tooltip("Ages before a season starts when an advice is triggered.")]
    public int agesTriggerSeasonAdvice = 10;

    [Header("City Advices")]
    [Tooltip("Food amounts in a city below this value will trigger a 'LowFoodStorage' advice.")]
    public int maxFoodStorageAmount = 100;
    [Tooltip("Amount of food to consider a city to no longer have a shortage.")]
    public int minFoodStorageAmount = 300;
}
