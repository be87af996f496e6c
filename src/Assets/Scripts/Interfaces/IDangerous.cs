using UnityEngine;

/// <summary>
/// Something that poses a threat to the population and causes 
/// the panic display.  E.g. a volcano or a lion
/// </summary>
public interface IDangerous
{
    void SetAsThreat();
    void UpdateThreat();

    bool IsDangerous { get; }
}
