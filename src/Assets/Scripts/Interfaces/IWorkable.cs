public interface IWorkable
{
    /// <summary>
    /// Maximum reservable time units per turn.
    /// </summary>
    int availableWorkTime { get; }
    int ReserveWorkTime(int maxTime);
}
