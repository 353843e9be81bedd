namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Enum fo traffic light colours
    /// </summary>
    public enum TrafficLight
    {
        /// <summary>
        /// Red
        /// </summary>
        Red = 0,

        /// <summary>
        /// Amber
        /// </summary>
        Amber,

        /// <summary>
        /// Yellow
        /// </summary>
        Yellow,

        /// <summary>
        /// Green
        /// </summary>
        Green,

        // States the exec devices report beyond the four colours.
        White,
        Full,
        Empty,
        Unknown,
        OkNMEA,
        OkNMEARead,
        Magenta
    }
}
