/*
 * Declares a time-source callback and a reading quality numbered Bad 0, Warning 1, Good 2.
 */
using Drasavo.Data.Query;
using Drasavo.Data.Utils;
using System;
using System.Collections.Concurrent;

namespace Drasavo.IO.NMEA.Instruments
{
    public delegate DateTime OnGetTime();
    public enum ReadingQuality
    {
        Bad,
        Warning,
        Good
    }
}
