/*
 * Step delegate that advances a context passed by ref and writes the next element as an Option.
 */
using Smooth.Algebraics;

namespace Smooth.Slinq.Context
{
    public delegate void Mutator<T, C>(ref C context, out Option<T> next);
}
