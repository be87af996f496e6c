/*
 * A ScriptableObject asset, created from the Values menu, that holds calendar timing numbers: ages
 * per period, and how long and how often, in ages, animal records and predictions run.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Values/Calendar Values", fileName = "CalendarValues", order = 10)]
public class CalendarValues : ScriptableObject
{
	[Header("Time")]
	[Tooltip("Amount of age updates for each period")]
	public int agesPerPeriod = 50;
    [Tooltip("How many ages are recent animal births and deaths recorded?")]
	public int animalsRecentAgeSpan = 80;
    [Tooltip("How often, in ages, are animal predictions performed?")]
	public int animalsPredictAgeInterval = 9;
}
