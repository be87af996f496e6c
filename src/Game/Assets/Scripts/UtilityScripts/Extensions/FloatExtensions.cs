/*
 * Extension methods on float that forward power, absolute value and clamping to Mathf, plus
 * one-sided clamps that bound only the low or only the high end.
 */
using UnityEngine;

public static class FloatExtensions {

    public static float Pow(this float source, int n) {
        return Mathf.Pow(source, n);
    }

    public static float Abs(this float source) {
        return Mathf.Abs(source);
    }

    public static float Clamp(this float source, float min, float max) {
        return Mathf.Clamp(source, min, max);
    }

    public static float Clamp01(this float source) {
        return Mathf.Clamp01(source);
    }

    /// <summary>
    /// Raises only values below min: 3 with min 5 gives 5, while 7 stays 7.
    /// </summary>
    public static float ClampMin(this float source, float min) {
        return (source < min ? min : source);
    }

    public static float ClampMax(this float source, float max) {
        return (source > max ? max : source);
    }
}
