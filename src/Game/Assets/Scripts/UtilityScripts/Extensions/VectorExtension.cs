using UnityEngine;

public static class VectorExtension
{
	/// <summary>
	/// The point on the ground plane: y is 0.
	/// </summary>
	public static Vector3 ToFlat(this Vector3 vector)
	{
		return new Vector3(vector.x, 0f, vector.z);
	}

	/// <summary>
	/// The ground plane coordinates (x, z) as a Vector2.
	/// </summary>
	public static Vector2 ToFlatV2(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.z);
	}

	/// <summary>
	/// Ground plane coordinates back to a point: (x, 0, y).
	/// </summary>
	public static Vector3 ToFlatV3(this Vector2 vector)
	{
		return new Vector3(vector.x, 0f, vector.y);
	}

	/// <summary>
	/// Moves at most maxDistanceDelta towards the target, and tells whether the target was reached.
	/// </summary>
	public static Vector3 MoveTowards(this Vector3 current, Vector3 target, float maxDistanceDelta, out bool reached)
	{
		Vector3 toTarget = target - current;
		float distance = toTarget.magnitude;
		reached = distance <= maxDistanceDelta;
		return reached ? target : current + toTarget * (maxDistanceDelta / distance);
	}
}
