/// <summary>
/// Two camera heights, High and Low, marked serializable for storage.
/// </summary>
[System.Serializable]
public enum CameraAltitude
{
    High,
    Low
}
