using UnityEngine;

/// <summary>
/// Moves the main camera over the world with the Camera* inputs. The camera looks at a focus point on the ground:
/// it pans over the ground (keys, dragging the ground), zooms toward the focus point (wheel, up/down keys)
/// and rotates around it (keys, orbital drag) or in place (stationary drag).
/// </summary>
[AddComponentMenu("Camera/Controller")]
public class CameraController : MonoBehaviour
{
	public static CameraController instance { get; private set; }

	[Tooltip("Speed of the camera over the ground with the keys, in units a second")]
	public float wasdSpeed = 40f;

	[Tooltip("Height the camera stays within")]
	public MinMaxFloat heightRange = new MinMaxFloat(3f, 150f);

	[Tooltip("Farthest the camera may be from the point it looks at")]
	public float maxFocusPointDistance = 150f;

	[Tooltip("Closest the camera may come to the ground")]
	public float minGroundDistance = 5f;

	[Tooltip("Speed of zooming with the keys, in units a second")]
	[SerializeField] private float zoomSpeed = 60f;

	[Tooltip("Part of the distance to the focus point one step of the wheel zooms")]
	[SerializeField] private float wheelZoomSpeed = 1f;

	[Tooltip("Speed of rotating with the keys, in degrees a second")]
	[SerializeField] private float rotateSpeed = 90f;

	[Tooltip("Degrees the camera rotates for a unit of mouse movement")]
	[SerializeField] private float dragRotateSpeed = 2f;

	[Tooltip("Angle the camera looks down at within")]
	[SerializeField] private MinMaxFloat pitchRange = new MinMaxFloat(20f, 85f);

	[Tooltip("Height of the ground the focus point lies on")]
	[SerializeField] private float groundHeight;

	private Vector3 dragPoint;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Update()
	{
		float deltaTime = Time.unscaledDeltaTime;

		float yaw, pitch, distance;
		Vector3 focus = GetFocusPoint(out yaw, out pitch, out distance);
		Vector3 focusBefore = focus;
		float yawBefore = yaw, pitchBefore = pitch, distanceBefore = distance;

		// Pan
		var flatRotation = Quaternion.Euler(0f, yaw, 0f);
		var move = Vector3.zero;
		if (cInput.GetKey("CameraForward")) move += Vector3.forward;
		if (cInput.GetKey("CameraBackward")) move += Vector3.back;
		if (cInput.GetKey("CameraRight")) move += Vector3.right;
		if (cInput.GetKey("CameraLeft")) move += Vector3.left;
		focus += flatRotation * move * wasdSpeed * deltaTime;

		if (cInput.GetKeyDown("CameraDrag"))
		{
			dragPoint = GetGroundPointUnderMouse();
		}
		else if (cInput.GetKey("CameraDrag"))
		{
			var groundPoint = GetGroundPointUnderMouse();
			focus += dragPoint - groundPoint;
		}

		// Zoom
		if (cInput.GetKey("CameraUp")) distance += zoomSpeed * deltaTime;
		if (cInput.GetKey("CameraDown")) distance -= zoomSpeed * deltaTime;
		distance -= cInput.GetAxis("CameraZoom") * wheelZoomSpeed * distance;
		distance = Mathf.Clamp(distance, minGroundDistance, maxFocusPointDistance);

		// Rotate
		if (cInput.GetKey("CameraRotateRight")) yaw -= rotateSpeed * deltaTime;
		if (cInput.GetKey("CameraRotateLeft")) yaw += rotateSpeed * deltaTime;

		bool orbital = cInput.GetKey("CameraRotateOrbital");
		bool stationary = cInput.GetKey("CameraRotateStationary");
		if (orbital || stationary)
		{
			yaw += cInput.GetAxis("CameraRotateDragX") * dragRotateSpeed;
			pitch = pitchRange.Clamp(pitch - cInput.GetAxis("CameraRotateDragY") * dragRotateSpeed);
		}

		if (focus == focusBefore && yaw == yawBefore && pitch == pitchBefore && distance == distanceBefore)
		{
			return;
		}

		if (stationary && !orbital)
		{
			// Turns in place: the camera keeps its position and looks at another point
			transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
			return;
		}

		Look(focus, yaw, pitch, distance);
	}

	/// <summary>Moves the camera to look at the point from where it looks now</summary>
	public void TeleportTo(Vector3 point)
	{
		float yaw, pitch, distance;
		GetFocusPoint(out yaw, out pitch, out distance);
		Look(new Vector3(point.x, groundHeight, point.z), yaw, pitch, distance);
	}

	/// <summary>Puts the camera at the position, looking the way it looks now</summary>
	public void SetPosition(Vector3 position)
	{
		position.y = Mathf.Clamp(position.y, Mathf.Max(heightRange.min, groundHeight + minGroundDistance), heightRange.max);
		transform.position = position;
	}

	private void Look(Vector3 focus, float yaw, float pitch, float distance)
	{
		var rotation = Quaternion.Euler(pitch, yaw, 0f);
		transform.rotation = rotation;
		SetPosition(focus - rotation * Vector3.forward * distance);
	}

	/// <summary>The point on the ground the camera looks at, and the camera's angles and distance to it</summary>
	private Vector3 GetFocusPoint(out float yaw, out float pitch, out float distance)
	{
		var angles = transform.eulerAngles;
		yaw = angles.y;
		pitch = pitchRange.Clamp(angles.x > 180f ? angles.x - 360f : angles.x);

		var forward = Quaternion.Euler(pitch, yaw, 0f) * Vector3.forward;
		distance = Mathf.Clamp((transform.position.y - groundHeight) / -forward.y, minGroundDistance, maxFocusPointDistance);
		return transform.position + forward * distance;
	}

	private Vector3 GetGroundPointUnderMouse()
	{
		var ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
		var ground = new Plane(Vector3.up, new Vector3(0f, groundHeight, 0f));
		float enter;
		if (!ground.Raycast(ray, out enter))
		{
			var point = ray.GetPoint(maxFocusPointDistance);
			point.y = groundHeight;
			return point;
		}
		return ray.GetPoint(enter);
	}
}
