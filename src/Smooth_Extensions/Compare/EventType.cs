/*
 * Numbered outcomes of comparer registration and lookup, including the default and JIT creation
 * cases.
 */
namespace Smooth.Compare
{
    public enum EventType
    {
        None = 0,
        Registered = 1,
        AlreadyRegistered = 2,
        FindRegistered = 3,
        FindUnregistered = 4,
        EfficientDefault = 5,
        InefficientDefault = 6,
        InvalidDefault = 7,
        CustomJit = 8,
        FactoryJit = 9
    }
}
