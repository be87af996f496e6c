/// <summary>
/// Ways a follower can die; Count sits last, so it equals the number of causes above it, and new
/// causes belong above it.
/// </summary>
public enum CauseOfDeath
{
    Unassigned,
    OldAge,
    NoFood,
    Drowned, 
    HomehutFlood,
    NotAllowedToEat,
    Cannibalized, 
    CantGoAnywhere,
    KilledByLion,
    KilledByHyena,
    KilledByHippo,
    KilledByFollower,
    Count
}
