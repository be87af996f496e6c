/*
 * Forces a quality level and shadow distance while enabled, then reloads the player's options when
 * disabled.
 */
using UnityEngine;

public class QualityOverride : MonoBehaviour {

    [SerializeField]
    int qualityLevelOverride;
    [SerializeField]
    float shadowDistance;

    bool applicationQuitting;

    void OnEnable()
    {
        QualitySettings.SetQualityLevel(qualityLevelOverride);
        QualitySettings.shadowDistance = shadowDistance;
    }

    void OnDisable()
    {
        // Unity calls OnApplicationQuit before OnDisable, so options are not reloaded during
        // shutdown.
        if (!applicationQuitting) Options.Load();
    }

    void OnApplicationQuit()
    {
        applicationQuitting = true;
    }
}
