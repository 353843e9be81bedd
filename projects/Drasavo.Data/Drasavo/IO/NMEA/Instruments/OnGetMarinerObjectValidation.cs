/*
 * Callback that supplies the mariner's lines and annotations through IMarinerObjectValidation.
 */
using Drasavo.Data.VoyagePlan;

namespace Drasavo.IO.NMEA.Instruments
{
    public delegate IMarinerObjectValidation OnGetMarinerObjectValidation();
}
