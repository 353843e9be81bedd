/*
 * Selects which measurements a manual plot uses, range and bearing together or either alone, each
 * with a display label.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    public enum ManualPlot
    {
        [EnumDisplayString(DisplayString = "Range and Bearing")]
        RngBrg,
        [EnumDisplayString(DisplayString = "Range only")]
        Range,
        [EnumDisplayString(DisplayString = "Bearing Only")]
        Bearing
    }
}
