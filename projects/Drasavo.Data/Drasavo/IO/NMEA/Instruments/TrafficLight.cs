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
        Magenta,
        // States the 030 widgets show.
        Blink,
        Ok,
        Warn,
        // The 030 conning panel's state while no heading is read.
        Unworthy,
        // The cross-track light (006 CrossTrackControl) between amber and red.
        DarkAmber
    }
}
