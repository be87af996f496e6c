/*
 * Parameterless delegate yielding a T; only its namespace sets it apart from the unscaled one.
 */
namespace Behaviors.Scaled
{
    public delegate T Behavior<T>();
}
