using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enables some gameobjects depending on a 0 - 1 percentage.
/// Used for selected city representation.
/// </summary>
public class CityWorldFeedbackTierObject : MonoBehaviour
{
	public enum Type
	{
		Faith,
		Other
	}

	[NonSerialized] public City city;
	#region variables

	#region inspector
	[SerializeField] private List<GameObject> tierObjects;

	[SerializeField] private Type feedbackType = Type.Other;
	#endregion

	private Int32 current = -1;
	#endregion


	#region public methods
	public void SetTier(float percent)
	{
		Int32 newLevel = 0;

		// If tier is faith, then we manually check if the faith is Love or Hate and set the models.
		if (city != null && feedbackType == Type.Faith && tierObjects.Count > 0)
		{
			newLevel = city.cProps.faith.IsFaithAtOrAboveLove ? tierObjects.Count - 1 : city.cProps.faith.IsFaithBelowHate ? 0 : (Int32)(tierObjects.Count * 0.5f);
		}
		else
		{
			// For any other type of tier, we get a percentage based value of the tierObjects count.
			newLevel = Mathf.Clamp((Int32)Mathf.Lerp(0, tierObjects.Count, percent), 0, tierObjects.Count - 1);
		}

		if (newLevel != current)
		{
			// Activate only the gameobject at the new tier index.
			for (int i = 0; i < tierObjects.Count; i++)
			{
				tierObjects[i].SetActive(i == newLevel);
			}
			current = newLevel;
		}
	}
	#endregion
}
