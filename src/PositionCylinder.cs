/*
 * Keeps the object inside a vertical cylinder around center each LateUpdate, unless isOn is false.
 * The optional rayForY step first pulls positions below the floor or above the roof back along
 * their movement line. The clamp then limits horizontal distance to radius and height to within
 * height of center.y.
 */
using UnityEngine;

public class PositionCylinder : MonoBehaviour
{
    [SerializeField]
    private bool rayForY;
    [SerializeField]
    private float radius;
    public float height;
    public Vector3 center;

    private Plane floor;
    private Plane roof;

    private Vector3 lastPosition;

    [System.NonSerialized]
    public bool isOn = true;

    void Start()
    {
        lastPosition = transform.position;

        UpdatePlanes();
    }

    void UpdatePlanes()
    {
        // With a plane's distance term, the floor lies at y = center.y - height and the roof at y
        // = center.y + height.
        floor = new Plane(Vector3.up, -center.y + height);
        roof = new Plane(Vector3.down, center.y + height);
    }

    void ClampPosition(ref Vector3 position)
    {
        // Using the position's own y measures only horizontal distance from the axis.
        Vector3 clampedCenter = new Vector3(center.x, position.y, center.z);

        Vector3 diff = position - clampedCenter;
        float mag = diff.magnitude;

        diff /= mag;

        // For example, with radius 5, a point 8 units out is moved along the same direction to 5
        // units out.
        if (mag > radius)
        {
            position = clampedCenter + diff * radius;
        }

        position.y = Mathf.Clamp(position.y, center.y - height, center.y + height);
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

        if (!floor.GetSide(position))
        {
            Vector3 direction = (lastPosition - position).normalized;
            var ray = new Ray(position, direction);
            float distance;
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
        // The ray-corrected position is stored before clamping, so the next movement direction is
        // measured from it.
        lastPosition = position;
    }

    void LateUpdate()
    {
        if (!isOn) return;

        if (rayForY) UpdateRay();

        UpdateClamp();
    }
}
