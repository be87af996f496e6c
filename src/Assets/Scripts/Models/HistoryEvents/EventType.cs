/*
 * Follower actions and event kinds used by history records, both in the HistoryEvents namespace.
 */
using HistoryEvents;

namespace HistoryEvents {
public enum HistoryFollowerAction {NoAction, Farming, Mining,
    Reproducing, Hunting, Distributing
}

/// <summary>
/// Type of a history event
/// </summary>
public enum EventType
{
    /// <summary>
    /// The explicit zero makes NoType the value of any unset field.
    /// </summary>
    NoType = 0,
    GameStart,
    NewCycleFaith,
    CommandmentProclaimed,
    CommandmentForgotten,
    AssociationManifested,
    CityBuilt,
    CityRebuilt,
    CityRazed,
    FollowerActivity,
    FollowerDeath,
    DoctrineDominance,
    War,
	AllianceFormed,
    TradeEstablished,
    TradeEnded,
    CommandmentConverted,
    WordDiscovered,
    NewIsland,
    RainSeasonStarted,
    RainSeasonEnded,
    DrySeasonStarted,
    DrySeasonEnded,
    CityRenamed,
    /// <summary>
    /// Count equals the number of kinds above it, so new kinds must be appended above it.
    /// </summary>
    Count
}
}
