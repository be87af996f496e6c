using UnityEngine;

/// <summary>
/// Something that responds to cycle updates - beginning of cycle faith
/// </summary>
public interface ICycleUpdate
{
    void CycleUpdate();
}
