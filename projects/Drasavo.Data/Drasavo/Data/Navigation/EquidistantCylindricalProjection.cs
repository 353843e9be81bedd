/*
 * Maps geographic degrees to metres on an equidistant cylindrical grid over the WGS84 semi-major
 * axis, and back; Deproject reverses Project step for step using the reciprocal radius and the
 * degrees-per-radian constant.
 */
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    public class EquidistantCylindricalProjection : IProjection
    {
        public double EasternLimit => coordLimit; // In m
        public double WesternLimit => -coordLimit; // In m

        public GPoint Project(GPoint geographicCoordinate) => Project(geographicCoordinate.x, geographicCoordinate.y);

        public GPoint Project(double x, double y) =>
            new GPoint
            {
                x = (x * DEGREEStoRADIANS) * System.Math.Cos(0 /* Latitude at which chart scale is true: Currently truly Equidistant */) * WGS84SEMIMAJOR,
                y = (y * DEGREEStoRADIANS) * WGS84SEMIMAJOR
            };

        public GPoint Deproject(GPoint projectedCoordinate) => Deproject(projectedCoordinate.x, projectedCoordinate.y);

        public GPoint Deproject(double x, double y) =>
            new GPoint
            {
                x = (x * ONEOVERWGS84SEMIMAJOR) / System.Math.Cos(0 /* Latitude at which chart scale is true */) * RADIANStoDEGREES,
                y = (y * ONEOVERWGS84SEMIMAJOR) * RADIANStoDEGREES
            };

        private const double DEGREEStoRADIANS = 0.01745329251994329444;
        private const double RADIANStoDEGREES = 57.29577951308232069639;
        private const double WGS84SEMIMAJOR = 6378137.0; // In metres
        private const double ONEOVERWGS84SEMIMAJOR = 1 / WGS84SEMIMAJOR;
        /// <summary>
        /// Equals pi times the semi-major axis, which is what Project gives for x = 180.
        /// </summary>
        private const double coordLimit = 20037508.3427892442D; // In m
    }
}
