namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// types of geogmetry for laying out waypoints.
    /// </summary>
    public enum WayPointLegGeometryType
    {
        /// <summary>
        /// Rhumb line: a line of constant bearing crossing every meridian at the same angle;
        /// rather than a straight line on the globe, it is a spiral tending towards one of the poles
        /// </summary>
        Lexodrome = 1,

        /// <summary>
        /// Geodesic curves, or bowed lines, produced as a result of travel along a great circle route
        /// </summary>
        Orthodrome
    }
}
