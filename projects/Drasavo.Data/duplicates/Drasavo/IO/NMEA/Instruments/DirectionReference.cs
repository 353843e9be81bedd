namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Enum for direction reference types available
    /// </summary>
    public enum DirectionReference
    {
        /// <summary>
        /// Relative to own ship
        /// </summary>
        Relative = 0,

        /// <summary>
        /// Relative to true geographical north
        /// </summary>
        True
    }
}
