/// <summary>
/// Pairs a modifier amount with a tick count.
/// </summary>
public struct PropertyModifier
{
    public int ticks;
    public int modifier;
}
