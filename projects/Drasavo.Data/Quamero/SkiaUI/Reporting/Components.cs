/*
 * Declares an axis placement enum, defaulting to NotDisplayed, and a parameterless
 * DateTime-returning delegate.
 */
using System;

namespace Quamero.SkiaUI.Reporting
{
    public enum AxisLocation { 
        NotDisplayed,
        AxisLeft,
        AxisRight
    }

    public delegate DateTime OnGetTime();
}
