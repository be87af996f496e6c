using UnityEngine;

/// <summary>
/// Something that responds to age updates - death or reproduction
/// </summary>
public interface IAgeUpdate
{
    void AgeUpdate();
}
