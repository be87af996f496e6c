using UnityEngine;

/// <summary>
/// Something that responds to time unit updates.  This is different to hour
/// updates because time units always happen.
/// </summary>
public interface ITimeUnitUpdate
{
    void TimeUnitUpdate();
}
