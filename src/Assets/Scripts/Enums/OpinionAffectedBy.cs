/// <summary>
/// The opinion that other tribes are affected by.
/// </summary>
public enum OpinionAffectedBy
{
    BorderTransgression,
    BrokenAlliance,
    CommandmentViews,
    BlessedOrCondemned,
    CreateAllianceCommandment,
    Doctrine,
    PriestConverting,
    StopWarCommandment,
    WageWarCommandment,
    WagedWarOnAllies,
    WagedWarOnUs,
    /// <summary>
    /// Undefined is last, so a default value is BorderTransgression, not Undefined.
    /// </summary>
    Undefined,
}
