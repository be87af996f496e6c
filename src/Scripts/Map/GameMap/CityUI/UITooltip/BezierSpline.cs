using UnityEngine;

/// <summary>
/// A Bézier curve through its control points (the first and last are its ends).
/// </summary>
public class BezierSpline
{
    public Vector3[] positions;

    public BezierSpline(Vector3[] positions)
    {
        this.positions = positions;
    }

    /// <summary>
    /// The point at t (0 = start, 1 = end), by de Casteljau's construction.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        t = Mathf.Clamp01(t);
        var points = (Vector3[])positions.Clone();
        for (int n = points.Length - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
            {
                points[i] = Vector3.Lerp(points[i], points[i + 1], t);
            }
        }
        return points[0];
    }
}
