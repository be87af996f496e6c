/*
 * Exposes an actor's current and maximum time units.
 */
namespace Skynet
{
    public interface IActionPerformer
    {
        int GetMaxTimeUnits { get; }
        int TimeUnits { get; }
    }
}
