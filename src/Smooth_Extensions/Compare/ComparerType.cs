/*
 * Tells ordering comparers apart from equality comparers, with None as zero.
 */
namespace Smooth.Compare
{
    public enum ComparerType
    {
        None = 0,
        Comparer = 1,
        EqualityComparer = 2
    }
}
