/*
 * Returns the latest fix and, through a second method, the latest secondary fix.
 */
using Drasavo.Data.Query;
using Drasavo.Data.Utils;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.IO.NMEA.Instruments
{
    public interface IFixHandler
    {
        IFix GetLatest();
        IFix GetLastestFixSecondary();
    }
}
