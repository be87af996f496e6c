using UnityEngine;

[AddComponentMenu("Camera/Zoom")]
public class ZoomCamera : MonoBehaviour
{
	public float zoomSpeed = 5.0f; // number of units to translate per second

	[Tooltip("Zoom in the direction of this transform")]
	[SerializeField]
	private Transform rotationReference;

	[System.NonSerialized]
	public bool isOn = true;

	private void Awake()
	{
		// Without a reference, the camera zooms along its own facing.
		if(!rotationReference)
		{
			rotationReference = transform;
		}
	}

	private void Update()
	{
		// no zoom if over a UI element that blocks it
		MouseFunctionBlocker blocker = PointerChecker.GetComponentFromPointerOver<MouseFunctionBlocker>(true);
		if(!isOn || blocker != null && blocker.blocksZoom)
		{
			return;
		}

		float zoomValue = cInput.GetAxis ("CameraZoom");
		zoomValue *= Options.ZoomSpeed * Time.fixedDeltaTime;

		// lerp movement towards the look direction of the rotation reference
		Vector3 move = rotationReference.rotation * Vector3.forward * Mathf.Lerp (0f, zoomValue, Time.fixedDeltaTime * zoomSpeed);

		transform.position += move;
	}
}
