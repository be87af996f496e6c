/// <summary>
/// Something that can be obtained with the expertise resource.
/// </summary>
public enum ExpertiseType
{
    Diplomacy,
    Granary,
    Trading,
    Warfare,
    Mining,
    Construction,
    /// <summary>
    /// None is last (6), so a default value is Diplomacy, not None.
    /// </summary>
    None
}
