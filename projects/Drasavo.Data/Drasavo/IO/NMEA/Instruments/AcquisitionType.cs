/*
 * Members start at 1, so default(AcquisitionType), which is 0, has no name.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public enum AcquisitionType
    {
        A = 1,
        M = 2

    };
}
