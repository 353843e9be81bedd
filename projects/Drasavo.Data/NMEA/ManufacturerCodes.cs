namespace NMEA
{
    /// <summary>
    /// The three-letter maker code that follows "$P" in a proprietary sentence; unknown stands for
    /// any code not listed.
    /// </summary>
    public enum ManufacturerCodes
    {
        unknown,
        SKP
    }
}
