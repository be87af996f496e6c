/*
 * Drives one cloud's snow particles and motion on game time, with particles playing from the start
 * only in the rain season. Awake seeds a random wiggle phase and scale threshold; SetPosition
 * layers the vertical wiggle onto a caller-supplied position behavior, and each TimeUpdate moves
 * the transform to that combined value.
 */
using System;
using UnityEngine;
using Behaviors.Scaled;

public class SnowCloud : GameTimeSystem, ITimeUpdate
{
    public ParticleSystem snow = null;
    
    public Vector3 BaseScale { get; set; }

    public Vector3 BasePosition { get; set; }

    public float ScaleScalar { get; set; }

    Behavior<Vector3> position;
    Behavior<Vector3> wiggle;

    Vector3 startPosition;
    Vector3 goalPosition;

    float scaleThreshold;

    void Awake()
    {
        snow.Stop();

        var time = Behavior.Time;
        var timeOffset = UnityEngine.Random.Range(0f, Mathf.PI*2);
        ScaleScalar = 1f;
        position = new Behavior<Vector3>(() => transform.position);
        wiggle = time.Select(t => Vector3.up * Mathf.Sin(t * SeasonManager.values.snowCloudWiggleSpeed + timeOffset)*SeasonManager.values.snowCloudWiggleAmount);
        scaleThreshold = UnityEngine.Random.Range(0f, 0.5f);
    }

    private void Start()
    {
        if (SeasonManager.instance.CurrentSeasonType == SeasonType.Rain)
        {
            snow.Play();
        }
    }

    public void SetScale(float scale)
    {
        // Scales below the random threshold give zero, and scales above it are stretched back to
        // 0..1, e.g. threshold 0.25 and scale 0.625 give (0.625 - 0.25) / 0.75 = 0.5.
        float warpedScale = scale < scaleThreshold ? 0 : (scale - scaleThreshold) / (1f - scaleThreshold);
        transform.localScale = warpedScale * ScaleScalar * BaseScale;
    }

    public void SetPosition(Behavior<Vector3> behavior)
    {
        position = Behavior.Combine(behavior, wiggle, (x, y) => x + y);
    }
    
    void ITimeUpdate.TimeUpdate()
    {
        transform.position = position.Invoke();
    }
}
