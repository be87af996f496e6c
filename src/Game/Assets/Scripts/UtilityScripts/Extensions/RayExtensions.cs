/*
 * Ray extensions that cast into the physics scene with unlimited distance, optionally filtered by
 * layer mask and trigger handling. Single casts wrap the nearest hit in Maybe and give Nothing on
 * a miss. RaycastAll returns every hit as an array.
 */
using UnityEngine;

public static class RayExtensions {

    /// <summary>
    /// Uses Physics.Raycast's default layers and trigger handling.
    /// </summary>
    public static Maybe<RaycastHit> Raycast(this Ray ray) {

        RaycastHit hitInfo;

        return Physics.Raycast(ray, out hitInfo) ? Maybe.Just(hitInfo) : Maybe.Nothing; 
    }

    public static Maybe<RaycastHit> Raycast(this Ray ray, LayerMask layerMask) {

        RaycastHit hitInfo;

        // float.MaxValue is passed because maxDistance precedes the layer mask parameter.
        return Physics.Raycast(ray, out hitInfo, float.MaxValue, layerMask) ? Maybe.Just(hitInfo) : Maybe.Nothing; 
    }

    public static Maybe<RaycastHit> Raycast(this Ray ray, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction) {

        RaycastHit hitInfo;

        return Physics.Raycast(ray, out hitInfo, float.MaxValue, layerMask, queryTriggerInteraction) ? Maybe.Just(hitInfo) : Maybe.Nothing; 
    }

    public static RaycastHit[] RaycastAll(this Ray ray) {

        return Physics.RaycastAll(ray, float.MaxValue);
    }

    public static RaycastHit[] RaycastAll(this Ray ray, LayerMask layerMask) {

        return Physics.RaycastAll(ray, float.MaxValue, layerMask);
    }

    public static RaycastHit[] RaycastAll(this Ray ray, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction) {

        return Physics.RaycastAll(ray, float.MaxValue, layerMask, queryTriggerInteraction);
    }
}
