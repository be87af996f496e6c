using UnityEngine;

/// <summary>
/// Something that responds to period updates - update dispositions
/// </summary>
public interface IPeriodUpdate
{
    void PeriodUpdate();
}
