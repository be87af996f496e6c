/*
 * Plane helpers: a raycast giving the hit point as Maybe, and the plane point nearest the world
 * origin.
 */
using UnityEngine;

public static class PlaneExtensions {

    public static Maybe<Vector3> Raycast(this Plane plane, Ray ray) {

        float hitDistance = 0.0f;

        return plane.Raycast(ray, out hitDistance) ? Maybe.Just(ray.GetPoint(hitDistance)) : Maybe.Nothing;
    }

    public static Vector3 GetOrigin(this Plane plane) {

        // Unity planes satisfy dot(normal, p) + distance = 0, which this point meets.
        return -plane.normal * plane.distance;
    }
}
