/*
 * Tunes story generation: longGameMinutes is the play time from which GenerateStory picks the long
 * story, the per-hour defaults divide observed counts in Rate, and defaultEventRate bounds the
 * Default band between Low and High.
 */
using UnityEngine;

[CreateAssetMenu]
public class StoryBuilderSettings : ScriptableObject
{
	public int longGameMinutes = 30;

	[Space]
	public float defaultCommandmentsPerHour = 10;
	public float defaultMonumentsPerHour = 10;
	public float defaultBlessingsPerHour = 10;
	public float defaultCondemnationsPerHour = 10;
	public float defaultWarsPerHour = 10;
	public float defaultAlliancesPerHour = 10;
	public float defaultFollowersRenamedPerHour = 10;
	public float defaultCitiesRenamedPerHour = 10;
	public float defaultAdvicesFollowedPerHour = 10;

	[Space]
	public MinMaxFloat defaultEventRate = new MinMaxFloat(0.5f,2.0f);
}
