using UnityEngine;

/// <summary>
/// Something that responds to time updates - eating, changing tab panel,
/// changing resources
/// </summary>
public interface ITimeUpdate
{
    void TimeUpdate();
}
