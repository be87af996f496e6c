using System.Collections.Generic;
using UnityEngine;

public static class Collision
{
	/// <summary>
	/// Whether the line segment from a to b passes through the circle. The ends of the part of the segment inside
	/// the circle are added to the points.
	/// </summary>
	public static bool CircleLine(Vector2 a, Vector2 b, Vector2 center, float radius, List<Vector2> points)
	{
		Vector2 direction = b - a;
		Vector2 fromCenter = a - center;

		float qa = direction.sqrMagnitude;
		float qb = 2f * (fromCenter.x * direction.x + fromCenter.y * direction.y);
		float qc = fromCenter.sqrMagnitude - radius * radius;

		if (qa == 0f)
			return false;

		float discriminant = qb * qb - 4f * qa * qc;
		if (discriminant < 0f)
			return false;

		float root = Mathf.Sqrt(discriminant);
		float tEnter = (-qb - root) / (2f * qa);
		float tExit = (-qb + root) / (2f * qa);

		if (tExit < 0f || tEnter > 1f)
			return false;

		points.Add(a + direction * Mathf.Max(tEnter, 0f));
		points.Add(a + direction * Mathf.Min(tExit, 1f));
		return true;
	}
}
