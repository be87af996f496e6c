using UnityEngine;

public static class MathfExt
{
	/// <summary>
	/// Loops the value into 0 .. length - 1, also for negative values.
	/// </summary>
	public static int Repeat(int value, int length)
	{
		int result = value % length;
		return result < 0 ? result + length : result;
	}

	/// <summary>
	/// The point a + u (b - a) + v (c - a); inside the triangle abc when u, v >= 0 and u + v <= 1.
	/// </summary>
	public static Vector3 PointInTriangle(Vector3 a, Vector3 b, Vector3 c, float u, float v)
	{
		return a + u * (b - a) + v * (c - a);
	}
}
