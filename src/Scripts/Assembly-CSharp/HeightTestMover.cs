/*
 * Drives an object across the XZ area of bounds at moveSpeed, bouncing off the edges and sitting
 * 0.5 units above whatever the layer mask hits below it.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;

public class HeightTestMover : MonoBehaviour
{

    public Bounds bounds;

    public LayerMask layerMask;

    public float moveSpeed = 10;

    private void Start()
    {
        // Starts at a random XZ point inside bounds at y 0, facing a random yaw.
        transform.position = new Vector3(UnityEngine.Random.Range(bounds.min.x, bounds.max.x), 0,
            UnityEngine.Random.Range(bounds.min.z, bounds.max.z));

        transform.localRotation = UnityEngine.Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.up);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + transform.TransformDirection(Vector3.forward) * 5);
    }

    private void Update()
    {
        Vector3 direction = transform.TransformDirection(Vector3.forward);
        Vector3 position = transform.position;

        // When the object is outside, the breached side is tested x before z. For example, min.x
        // 0, position.x -0.3 and heading (-1,0,0) reflect to (1,0,0) and move 0.3 back to x 0.
        // Being outside only in y leaves the normal at zero, so the heading is unchanged.
        if (!bounds.Contains(position))
        {
            Vector3 min = bounds.min, max = bounds.max, normal = Vector3.zero;

            if (position.x < min.x)
            {
                normal = Vector3.right;
            }
            else if (position.x > max.x)
            {
                normal = Vector3.left;
            }
            else if (position.z < min.z)
            {
                normal = Vector3.forward;
            }
            else if (position.z > max.z)
            {
                normal = Vector3.back;
            }

            direction = Vector3.Reflect(direction, normal);
            transform.localRotation = UnityEngine.Quaternion.LookRotation(direction);
            float distanceOutside = Mathf.Sqrt(bounds.SqrDistance(position));
            position += direction * distanceOutside;
        }

        position += direction * moveSpeed * Time.deltaTime;

        float height = 0;
        RaycastHit hit;
        // Casts straight down from 1000 units above the new position; a miss leaves height 0, so
        // the object sits at y 0.5.
        if (Physics.Raycast(position + Vector3.up * 1000, Vector3.down, out hit, float.PositiveInfinity, layerMask))
        {
            height = hit.point.y;
        }

        position.y = height + 0.5f;
        transform.position = position;
    }
}
