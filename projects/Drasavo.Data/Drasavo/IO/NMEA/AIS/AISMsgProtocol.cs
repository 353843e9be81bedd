namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// The AISMsgProtocol enum classs defines all message sentences available from the AIS sensor
    /// </summary>
  public  enum AISMsgProtocol
    {
        /// <summary>
        /// UNKNOWN is first, so it is the default for a sentence whose header is not recognised.
        /// </summary>
        UNKNOWN,
        AIVDM,
        AIVDO
    }
}
