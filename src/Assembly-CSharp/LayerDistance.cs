/*
 * After other updates, lifts the object to stay at least distance above any masked surface below.
 */
using UnityEngine;

public class LayerDistance : MonoBehaviour
{
	[SerializeField]
	LayerMask	layerMask;
	[SerializeField]
	float		distance;

	void LateUpdate()
	{
		Ray ray = new Ray(transform.position, Vector3.down);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) && hit.distance < distance)
		{
			transform.position = hit.point + Vector3.up * distance;
		}
	}
}
