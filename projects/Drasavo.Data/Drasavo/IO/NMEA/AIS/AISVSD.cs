namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Own-ship voyage static data for the AIS transponder (the VSD sentence that
    /// AISReciever.TransmitOwnshipUpdate sends).
    /// </summary>
    public class AISVSD
    {
    }
}
