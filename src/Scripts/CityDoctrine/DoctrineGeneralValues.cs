/*
 * Holds designer-tuned numbers for doctrine behaviour in an asset created from the Values menu.
 * The numbers cover the distance bands used to judge commandments, the timings and need counts for
 * gaining or changing a doctrine, and the distances and increments that govern how cities
 * influence their neighbours. The class only holds values, and nothing inside it reads them.
 */
using UnityEngine;
using ProtoBuf;

[CreateAssetMenu(fileName = "DoctrineGeneralValues", menuName = "Values/Doctrine General Values", order = 5)]
public class DoctrineGeneralValues : ScriptableObject
{
	#region Commandment Distance Tresholds
	/// <summary>
	/// The defaults rise 0.2, 0.4, 0.5, 0.6, so each threshold sits above the one before it and the
	/// bands run in order from popular to unpopular.
	/// </summary>
	[Header("Commandment Distance Tresholds")]
	[Tooltip("A higher number = further from doctrine. A commandment with a value betwee 0 and 'Like Treshold' is judged as Popular.")]
	public float likeThreshold = 0.2f;
	[Tooltip("A higher number = further from doctrine.")]
	public float neutralThreshold = 0.4f;
	[Tooltip("A higher number = further from doctrine.")]
	public float dislikeThreshold = 0.5f;
	[Tooltip("A higher number = further from doctrine.")]
	public float unpopularThreshold = 0.6f;
	[Tooltip("Ages between checking if the doctrine should change")]
	public int doctrineChangeCooldown = 120;
	[Tooltip("Ages before a doctrine can be changed after acquiring a new doctrine. When the immunity timer is done a change doctrine check is performed")]
	public int immunityTime = 460;
	/// <summary>
	/// There are six needs, so the default of 4 means at least two thirds of them must differ.
	/// </summary>
	[Tooltip("Amount of city needs that has to be different in order for a city to try and change into a new doctrine (there are 6 city needs)")]
	public int needsDiffToChangeDoctrine = 4;
    [Tooltip("Amount of city needs that has to match in order to recieve the first doctrine (including the Important Need) (there are 6 city needs)")]
    public int needsMatchForFirstDoctrine = 4;
    [Tooltip("Amount of followers a city needs to have in order to recieve the first doctrine")]
    public int numberOfFollowersFirstDoctrine = 3;
	#endregion

	#region Doctrine influence
	[Header("Doctrine Influence")]
    [Tooltip("Esteem must be higher than this percentage (value between 0-1) to influence neighboring cities doctrine")]
    public float highEsteemThreshold = .5f;
	/// <summary>
	/// The default of 5, against longCityDistance of 9, leaves a band from 5 to 9 that earns
	/// mediumDistanceInfluence. Short has to stay below long for that band to exist.
	/// </summary>
	[Tooltip("The distance between two cities that is considered short. Uses unity's position distance calculation.")]
	public float shortCityDistance = 5f;
	[Tooltip("The distance between two cities that is considered long. Uses unity's position distance calculation.")]
	public float longCityDistance = 9f;
	[Tooltip("The influence score increment of cities within short distance. This increases each time the influence increase timer is complete. The total influence amount is added to conversion score of priests performing conversion ritual.")]
	public int shortDistanceInfluence = 2;
	[Tooltip("The influence score increment of cities further than short distance and closer than long distance. This increases each time the influence increase timer is complete. The total influence amount is added to conversion score of priests performing conversion ritual.")]
	public int mediumDistanceInfluence = 1;
	[Tooltip("Ingame time between increment of influence toward neighoring cities")]
	public float influenceIncreaseTime = 400f;
    /// <summary>
    /// With the defaults, a short-distance city gains 2 per 400 time and passes 3 after two
    /// increments. A medium-distance city gains 1 per increment and reaches 3 only after three
    /// increments, at 1200 time.
    /// </summary>
    [Tooltip("In diplomacy, if one city has this influence score toward another city, it becomes easier to form an alliance between them.")]
    public int influenceAllyLimit = 3;
	#endregion
}
