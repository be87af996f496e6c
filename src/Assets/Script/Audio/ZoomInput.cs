using UnityEngine;

/// <summary>
/// This class is responsible for handling audio depending on camera height.
/// </summary>
[AddComponentMenu("Music/Zoom Input")]
public class ZoomInput : MonoBehaviour
{
    // Altitude represents a percentage of the max zoom height. If the camera
    // has a max height of 10, then an altitude of 0.85 should be at 8.5.
    private const float altitude = 0.85f;

    /// <summary>
    /// Value from 0 to 1 for the current zoom amount. This value may be
    /// undefined if used soon after a CameraController was added/enabled.
    /// </summary>
    public float ZoomAmount {
        get {
            // A higher camera gives a lower value. With min 2, max 10 and y 8 this is 1 - 6/8 =
            // 0.25. The result is not clamped, and equal min and max heights divide by zero.
            return 1f - (this.transform.position.y - MinZoomHeight) / (MaxZoomHeight - MinZoomHeight);
        }
    }
    public float MaxZoomHeight { get { return cameraController.maxFocusPointDistance; } }
    public float MinZoomHeight { get { return cameraController.minGroundDistance; } }

    // public vars
    public float zoom { get; private set; }

    // cache
    private CameraController cameraController;

    // vars
    private float timehigh;
    private float timelow;

    void Awake()
    {
        // Camera.main must exist and carry a CameraController when this wakes, or reading the zoom
        // heights throws.
        cameraController = Camera.main.GetComponent<CameraController>();
    }

    /// <summary>
    /// Returns whichever altitude gathered more time since the last call, then zeroes both
    /// counters. A tie, including two zeros, counts as Low.
    /// </summary>
    public CameraAltitude GetAltitude()
    {
        if (timehigh > timelow)
        {
            ResetAltitudeTime();
            return CameraAltitude.High;
        }
        else
        {
            ResetAltitudeTime();
            return CameraAltitude.Low;
        }
    }

    public void ResetAltitudeTime()
    {
        timehigh = 0;
        timelow = 0;
    }
}
