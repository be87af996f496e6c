/*
 * Same delegate shape as the scaled one; only the Behaviors.Unscaled namespace tells them apart.
 */
namespace Behaviors.Unscaled
{
    public delegate T Behavior<T>();
}
