/*
 * Enum values are the code characters, so casting a received char maps directly; for example,
 * (NSRIngerity)'F' is Failed.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    public enum NSRIngerity
    {
        Passed = 'P',
        Failed = 'F',
        Doubtuful = 'D',
        NotAvailable = 'N'
    }

    public enum NSRPlausibility
    {
        Yes = 'A',
        No = 'V',
        NotAvailable = 'N'
    }
}
