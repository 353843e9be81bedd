namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Whether the operator has seen the latest AIS safety message of a target; None until one
    /// arrives.
    /// </summary>
    public enum SafetyMessageStatus
    {
        None,
        UnRead,
        Read
    }
}
