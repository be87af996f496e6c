/*
 * Keeps the object inside an axis-aligned box each LateUpdate, after other scripts have moved it.
 * With rayForY on, a position that crosses the floor or roof is first pulled back along the line
 * toward its previous position.
 */
using UnityEngine;

public class PositionBounds : MonoBehaviour
{
    public bool rayForY;
    public Bounds bounds;

    Plane floor;
    Plane roof;

    Vector3 lastPosition;

    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireCube(bounds.center, bounds.size);
    }

    void Start()
    {
        lastPosition = transform.position;

        // The planes are built only here, so later edits to bounds change the clamping but not the
        // floor and roof planes.
        UpdatePlanes();
    }

    void UpdatePlanes()
    {
        floor = new Plane(Vector3.up, bounds.min);
        roof = new Plane(Vector3.down, bounds.max);
    }

    void ClampPosition(ref Vector3 position)
    {
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;

        position.x = Mathf.Clamp(position.x, min.x, max.x);
        position.y = Mathf.Clamp(position.y, min.y, max.y);
        position.z = Mathf.Clamp(position.z, min.z, max.z);
    }

    void UpdateClamp()
    {
        Vector3 position = transform.position;
        ClampPosition(ref position);
        transform.position = position;
    }

    void UpdateRay()
    {
        Vector3 position = transform.position;

        // GetSide is false below the floor, since the floor's normal points up; the roof's normal
        // points down, so it is false above the roof.
        if (!floor.GetSide(position))
        {
            Vector3 direction = (lastPosition - position).normalized;
            var ray = new Ray(position, direction);
            float distance;
            // The ray runs back toward the last position, so the object lands where its movement
            // crossed the plane.
            floor.Raycast(ray, out distance);
            position = ray.GetPoint(distance);
        }
        else if (!roof.GetSide(position))
        {
            Vector3 direction = (lastPosition - position).normalized;
            var ray = new Ray(position, direction);
            float distance;
            roof.Raycast(ray, out distance);
            position = ray.GetPoint(distance);
        }
        transform.position = position;
        lastPosition = transform.position;
    }

    void LateUpdate()
    {
        if (rayForY) UpdateRay();

        // The box clamp always runs last and catches any remaining overshoot on x and z.
        UpdateClamp();
    }
}
