namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// The NextNibble enum class lists nibble positions
    /// </summary>
    public enum NextNibble
    {
        /// <summary>
        /// Zero-based positions of a nibble within a byte.
        /// </summary>
        Nibble1 = 0,
        Nibble2 = 1,
        Nibble3 = 2,
        Nibble4 = 3
    }
}
