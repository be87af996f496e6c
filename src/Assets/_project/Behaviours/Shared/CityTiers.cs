/*
 * Picks which child object of a city to show from the most followers the city has ever had, and
 * mirrors that choice in the throne height and the size of a highlight projector. The peak
 * follower count is the only serialized state; after protobuf deserialization it is replayed
 * through SetCount to restore the tier. Each frame, Update raises the peak when needed, otherwise
 * re-applies the current tier, or the entry one below it while the city is razed.
 */
using System;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// Enables different objects based on city tier.
/// Used for city models (witch huts, steeples, ...). Works like GameObjectArray, but handles
/// tier improvements automatically.
/// </summary>
[AddComponentMenu("Feedback/CityTiers")]
[RequireComponent(typeof(City))]
[ProtoContract]
public class CityTiers : GameObjectArray
{
	#region Vars
	#region Inspector
	[SerializeField] private Int32[] minFollowerCount;
	[SerializeField] private float[] highlightSizeByTier;
	[SerializeField] private CityThroneAdjustor throneAdjustor;
	[SerializeField] private Projector highlightProjector;
	#endregion

	private City city;
	private int currentTier;
	[ProtoMember(1)] private Int32 topCount;
	#endregion


	#region unity methods
	private void Awake()
	{
		city = GetComponent<City>();
	}

	[ProtoAfterDeserialization]
	private void OnDeserialized()
	{
		SetCount(topCount);
	}

	private void Update()
	{
		Int32 followerCount = city.followers.Count;
		if (followerCount > topCount)
		{
			topCount = followerCount;
			SetCount(followerCount);
		}
		else if (city.isRazed)
		{
			SetIndex(Math.Max(currentTier - 1, 0));
		}
		else
		{
			SetIndex(currentTier);
		}

		throneAdjustor.ShowRazedModel(city.isRazed);
	}
	#endregion

	#region Public and overriden
	private void SetCount(Int32 count)
	{
		// Walks down from the last threshold two at a time, so with six thresholds only entries 5,
		// 3 and 1 are tested. The first threshold the count reaches wins, and the throne gets step
		// i / 2 (entry 5 gives step 2). Below every tested threshold, nothing changes.
		for (int i = minFollowerCount.Length - 1; i >= 0; i -= 2)
		{
			if (count >= minFollowerCount[i])
			{
				SetIndex(i);
				currentTier = i;
				throneAdjustor.AdjustThroneHeight(i / 2);
				break;
			}
		}
	}

	public override bool SetIndex(Int32 index)
	{
		// highlightSizeByTier needs an entry for every index passed in, including the razed index
		// one below the current tier.
		highlightProjector.orthographicSize = highlightSizeByTier[index];
		return base.SetIndex(index);
	}
	public int CurrentTier { get { return currentTier; } }
	/// <summary>
	/// Counts threshold entries, not the i / 2 throne steps.
	/// </summary>
	public Int32 MaxTier { get { return minFollowerCount.Length; } }
	#endregion
}
