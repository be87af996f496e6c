/*
 * Flags for which side to remove; Both is 0x03, Left and Right combined.
 */
using System;

namespace Smooth.Slinq.Context
{
    [Flags]
    public enum ZipRemoveFlags
    {
        None = 0x00,
        Left = 0x01,
        Right = 0x02,
        Both = 0x03
    }
}
