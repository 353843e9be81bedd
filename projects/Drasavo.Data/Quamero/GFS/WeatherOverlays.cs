namespace Quamero.GFS
{
    /// <summary>
    /// Eums of possible gribated weather overlays we can display
    /// </summary>
    public enum WeatherOverlays
    {
        /// <summary>
        /// The overlays offered for display.
        /// </summary>
        Rain,
        Temperature,
        Swell,
        Wind,
    }
}
