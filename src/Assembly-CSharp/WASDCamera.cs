using UnityEngine;

[AddComponentMenu("Camera/WASD")]
public class WASDCamera : MonoBehaviour
{
	public float speed = 10.0f; // number of units to translate per second
	public float turnSpeed = 20.0f; // number of degrees to rotate on the vertical axis per second

	[System.NonSerialized]
	public bool isOn = true;

	private void Update()
	{
		if(!isOn)
		{
			return;
		}

		Vector3 translation = Vector3.zero;
		float turn = 0;
		// Opposite keys cancel each other out.
		if(cInput.GetKey("CameraRight"))
		{
			translation.x += 1;
		}
		if(cInput.GetKey("CameraLeft"))
		{
			translation.x -= 1;
		}
		if(cInput.GetKey("CameraForward"))
		{
			translation.z += 1;
		}
		if(cInput.GetKey("CameraBackward"))
		{
			translation.z -= 1;
		}
		if(cInput.GetKey("CameraUp"))
		{
			translation.y += 1;
		}
		if(cInput.GetKey("CameraDown"))
		{
			translation.y -= 1;
		}
		if (cInput.GetKey("CameraRotateRight"))
		{
			turn++;
		}
		if(cInput.GetKey("CameraRotateLeft"))
		{
			turn--;
		}

		// this inputs a vector that we then translate to the parent's (or the universal) axis
		transform.rotation = Quaternion.AngleAxis(turn * turnSpeed * Time.unscaledDeltaTime, Vector3.up) * transform.rotation;
		// Moves relative to the camera's new facing, normalized so diagonals aren't faster.
		// Unscaled time keeps it working at a zero time scale.
		transform.position += transform.rotation * translation.normalized * speed * Time.unscaledDeltaTime;
	}
}
