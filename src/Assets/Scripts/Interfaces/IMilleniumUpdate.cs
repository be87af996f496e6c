using UnityEngine;

/// <summary>
/// Something that responds to millenium updates - migration
/// </summary>
public interface IMilleniumUpdate
{
    void MilleniumUpdate();
}
