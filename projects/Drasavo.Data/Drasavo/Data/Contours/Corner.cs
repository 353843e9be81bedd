/*
 * Bit flags marking the corners of a contour grid cell.
 */
using System;

namespace Drasavo.Data.Contours
{
    [Flags]
    public enum Corner : byte
    {
        None = 0,
        BottomLeft = 1,
        BottomRight = 2,
        TopRight = 4,
        TopLeft = 8,
        All = 15,

        /// <summary>
        /// Each fill flag is its corner flag shifted left by four bits.
        /// </summary>
        FillBottomLeft = 16,
        FillBottomRight = 32,
        FillTopRight = 64,
        FillTopLeft = 128,
    }
}
