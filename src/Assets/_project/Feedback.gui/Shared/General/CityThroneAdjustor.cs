/*
 * Moves a throne object to a height picked from a per-tier table and switches between its intact
 * and razed models.
 */
using System;

using UnityEngine;

public class CityThroneAdjustor : MonoBehaviour
{
	#region Vars
	#region Inspector
	[SerializeField] private float[] heights;
	[SerializeField] private GameObject nonRazedModel;
	[SerializeField] private GameObject razedModel;
	#endregion
	#endregion


	#region Public
	public void AdjustThroneHeight(Int32 cityTier)
	{
		// Also reactivates the object if it was hidden. Only the local y changes; x and z are
		// kept.
		gameObject.SetActive(true);
		Vector3 pos = gameObject.transform.localPosition;
		pos.y = heights[cityTier];
		gameObject.transform.localPosition = pos;
	}

	public void ShowRazedModel(bool isRazed)
	{
		nonRazedModel.SetActive(!isRazed);
		razedModel.SetActive(isRazed);
	}
	#endregion
}
