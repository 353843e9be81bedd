/*
 * Bit flags for cell edges; Verticals is Right|Left, Horizontals is Top|Bottom.
 */
using System;

namespace Drasavo.Data.Contours
{
    [Flags]
    public enum Edge : byte
    {
        None = 0,
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        All = 15,
        Verticals = 10,
        Horizontals = 5
    }
}
