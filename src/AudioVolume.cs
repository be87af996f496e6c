using UnityEngine;

public static class AudioVolume {
    public const float MIN = -80f;
    public const float MAX = 0f;
    
    /// <summary>
    /// Converts normalized volume to logarithmic volume.
    /// Normalized volume 0 = -80 dB .. 1 = 0 dB
    /// </summary>
    public static float NormalizedToReal(float normalizedVolume) {
        // Ease-out curve v(2 - v): 0.5 maps to 0.75, which Lerp turns into -20 dB; 1 gives 0 dB.
        float value = -1f * normalizedVolume * (normalizedVolume - 2f);
        float volume = Mathf.Lerp(MIN, MAX, value);
        return volume;
    }

    /// <summary>
    /// Converts logarithmic volume to normalized volume.
    /// Volume -80 dB .. 0 dB = Normalized volume 0 .. 1
    /// </summary>
    public static float RealToNormalized(float volume) {
        float i = Mathf.InverseLerp(MIN, MAX, volume);
        // Inverse of the curve above: -20 dB gives i = 0.75, sqrt(4 - 3) / 2 = 0.5, result 0.5.
        // InverseLerp clamps i to 0..1, keeping the root's argument non-negative.
        return -(Mathf.Sqrt(4f - 4f * i) / 2f) + 1f;
    }
}
