/*
 * Decides whether a target is close enough to the camera and in front of it for screen feedback,
 * using maxDistance.
 */
using UnityEngine;

[CreateAssetMenu]
public class FeedbackLayers : ScriptableObject 
{
	public FeedbackLayer[] layers = new FeedbackLayer[0];
}

public class FeedbackLayer : ScriptableObject 
{
	public float maxDistance;

	public bool IsVisible (Camera camera, Transform target) {
		Vector3 cameraPosition = camera.transform.position;
		Vector3 targetPosition = target.position;

		Vector3 delta = cameraPosition - targetPosition;
		// delta points from the target to the camera, so a positive dot with the camera's forward
		// means the target is behind. Squared lengths avoid a square root.
		if (delta.sqrMagnitude > maxDistance * maxDistance || Vector3.Dot(camera.transform.TransformDirection(Vector3.forward), delta) > 0f) {
			return false;
		}

		return true;
	}

	public bool IsVisible (Camera camera, Vector3 target) {
		Vector3 cameraPosition = camera.transform.position;
		Vector3 targetPosition = target;

		Vector3 delta = cameraPosition - targetPosition;
		if (delta.sqrMagnitude > maxDistance * maxDistance || Vector3.Dot(camera.transform.TransformDirection(Vector3.forward), delta) > 0f) {
			return false;
		}
		
		return true;
	}
}
