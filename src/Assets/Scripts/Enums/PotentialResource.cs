namespace Skynet
{
/// <summary>
/// The resources that different types of markers have as a potential to produce
/// </summary>
public enum PotentialResources
{
    /// <summary>
    /// None is 0, so a default value means no potential resource.
    /// </summary>
    None,
    Food,
    Gems,
    Metal,
    Wealth,
    Prosperity,
    Production,
    Expertise,
    Faith
}
}
