/// <summary>
/// Holds input axis names for camera zoom and drag rotation as string constants.
/// </summary>
public static class AxisAction
{
    public const string CameraZoom = "CameraZoom";
    public const string CameraRotateDragX = "CameraRotateDragX";
    public const string CameraRotateDragY = "CameraRotateDragY";
}
