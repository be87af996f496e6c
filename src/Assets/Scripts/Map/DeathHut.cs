/*
 * Marks a dead follower's hut tile for a set number of time steps. Each AddTime call counts down,
 * and at zero the hut returns its tile to the city's domain, clears the related tutorial flag and
 * destroys itself.
 */
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class DeathHut : MonoBehaviour
{
	[System.NonSerialized]
	[ProtoMember(4)]
	public CauseOfDeath causeOfDeath;
	[ProtoMember(5)]
	int duration;
	[ProtoMember(6, AsReference = true)]
	public Tile tile { get; private set; }
	[ProtoMember(7, AsReference = true)]
	City city;

	/// <summary>
	/// Saves the hut's position by reading and writing the transform's local position.
	/// </summary>
	[ProtoMember(1)]
	Vector3 objectPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public DeathHut() { }

	public static DeathHut Create(SerializationContext context)
	{
		SaveDataContext dataContext = (SaveDataContext)context.Context;
		return PrefabHelper.Spawn<DeathHut>(dataContext.map.deathHutPrefab, dataContext.map.deathHutFolder);
	}

	public void Initialize(City setCity, Tile setTile, CauseOfDeath setCauseOfDeath, int setDuration)
	{
		city = setCity;
		tile = setTile;
		causeOfDeath = setCauseOfDeath;
		duration = setDuration;
	}

	/// <summary>
	/// Return true if done
	/// </summary>
	public bool AddTime()
	{
		// Decrements first, so a duration of 3 reports done on the third call, and a duration of 0
		// or less never reaches zero here.
		if(--duration == 0)
		{
			// The tile goes back to the city's domain only while that city still exists and has a
			// domain.
			if(city && city.followerDomain != null)
			{
				city.followerDomain.ReturnFreeHutTile(tile);
			}
			if (causeOfDeath == CauseOfDeath.Cannibalized)
			{
				TutorialFlags.Clear(TutorialFlags.Flag.FollowerCannibalized);
			}
			if (causeOfDeath == CauseOfDeath.KilledByLion || causeOfDeath == CauseOfDeath.KilledByHyena || causeOfDeath == CauseOfDeath.KilledByHippo)
			{
				TutorialFlags.Clear(TutorialFlags.Flag.FollowerDiedByAnimal);
			}
			Destroy(base.gameObject);
			return true;
		}
		return false;
	}
}
