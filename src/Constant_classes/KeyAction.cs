/// <summary>
/// Names of input actions as string constants. Each value matches its identifier, so code can use
/// the constant wherever that string key is expected. The actions fall into groups: camera
/// movement, dragging, rotation and zoom; the three speed settings and pause; opening the command
/// and word tablets, calendar, global faith, dispositions, world overview and tech tree; and
/// multi-select and back. Because these are const, their values are compiled into every caller, so
/// callers must be rebuilt when a value changes.
/// </summary>
public static class KeyAction 
{
    public const string CameraLeft = "CameraLeft";
    public const string CameraRight = "CameraRight";
    public const string CameraForward = "CameraForward";
    public const string CameraBackward = "CameraBackward";
    public const string CameraUp = "CameraUp";
    public const string CameraDown = "CameraDown";
    public const string CameraDrag = "CameraDrag";
    public const string CameraRotateOrbital = "CameraRotateOrbital";
    public const string CameraRotateStationary = "CameraRotateStationary";
    public const string CameraRotateLeft = "CameraRotateLeft";
    public const string CameraRotateRight = "CameraRotateRight";
    public const string CameraRotateDragLeft = "CameraRotateDragLeft";
    public const string CameraRotateDragRight = "CameraRotateDragRight";
    public const string CameraRotateDragUp = "CameraRotateDragUp";
    public const string CameraRotateDragDown = "CameraRotateDragDown";
    public const string CameraZoomIn = "CameraZoomIn";
    public const string CameraZoomOut = "CameraZoomOut";
    public const string Speed1 = "Speed1";
    public const string Speed2 = "Speed2";
    public const string Speed3 = "Speed3";
    public const string Pause = "Pause";
    public const string CommandTablet = "CommandTablet";
    public const string WordTablet = "WordTablet";
    public const string Calender = "Calender";
    public const string GlobalFaith = "GlobalFaith";
    public const string Dispositions = "Dispositions";
    public const string WorldOverview = "WorldOverview";
    public const string TechTree = "TechTree";
    public const string MultiSelect = "MultiSelect";
    public const string Back = "Back";
}
