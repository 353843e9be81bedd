/*
 * Scales the east-west coordinate by the cosine of a standard parallel fixed at construction and
 * leaves north-south unchanged; values stay in degree units, and Deproject divides by the same
 * factor.
 */
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    public class EquirectangularProjection : IProjection
    {
        /// <summary>
        /// phi1 is in degrees; phi1 = 60 gives cosPhi1 = 0.5, so x = 100 projects to 50.
        /// </summary>
        public EquirectangularProjection(double phi1) => this.cosPhi1 = System.Math.Cos(DEGREEStoRADIANS * phi1);

        public GPoint Project(GPoint geographicCoordinate) => new GPoint(geographicCoordinate.x * cosPhi1, geographicCoordinate.y);
        public GPoint Project(double x, double y) => new GPoint(x * cosPhi1, y);
        public GPoint Deproject(GPoint projectedCoordinate) => new GPoint(projectedCoordinate.x / cosPhi1, projectedCoordinate.y);
        public GPoint Deproject(double x, double y) => new GPoint(x / cosPhi1, y);

        public double WesternLimit => -180.0;
        public double EasternLimit => 180.0;

        private const double DEGREEStoRADIANS = 0.01745329251994329444;
        private readonly double cosPhi1;
    }
}
