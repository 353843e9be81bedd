/*
 * Names the two track category codes, 1 and 2, with Unset at -1, and gives each member an
 * EnumDisplayString label.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    public enum CATTRK {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString (DisplayString = "Based on a system of fixed marks")]
        BasedOnFixedMarks = 1,
        [EnumDisplayString (DisplayString = "Not based on a system of fixed marks")]
        NotBasedOnFixedMarks = 2
    }
}
