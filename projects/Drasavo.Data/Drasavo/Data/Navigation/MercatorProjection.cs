using System;
using System.Collections.Generic;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// A Mercator Projection which inherits from 
    /// an IProjection interface.
    /// </summary>
    public class MercatorProjection : IProjection
    {
        /// <summary>
        /// Multiplying by this converts degrees to radians, e.g. 90 degrees becomes about 1.5708.
        /// </summary>
        private const Double DEGREEStoRADIANS = Math.PI / 180d;
        private const Double RADIANStoDEGREES = 180d / Math.PI;
        private const Double WGS84SEMIMAJOR = 6378137e0;
        /// <summary>
        /// Reciprocal of the semi-major axis so deprojection multiplies instead of dividing.
        /// </summary>
        private const Double ONEOVERWGS84SEMIMAJOR = 1e0d / WGS84SEMIMAJOR;
        /// <summary>
        /// Half the equator's length in metres, about 20037508.34, the x value of longitude 180
        /// degrees.
        /// </summary>
        private const Double coordLimit = WGS84SEMIMAJOR * Math.PI;

        public MercatorProjection()
        {

        }

        /// <summary>
        /// Projects the specified geographic coordinate using Mercator projection.
        /// </summary>
        /// <param name="geographicCoordinate">The coordinate to project in degrees.</param>
        /// <returns>The result in metres from the origin.</returns>
        public GPoint Project(GPoint geographicCoordinate)
        {
            // Both axes are scaled by the WGS84 semi-major axis, so x is the arc length along the
            // equator: 1 degree east gives about 111319.49 metres.
            return new GPoint
            {
                x = geographicCoordinate.x * DEGREEStoRADIANS * WGS84SEMIMAJOR,
                y = Math.Log(Math.Tan((Math.PI / 4) + (geographicCoordinate.y * DEGREEStoRADIANS / 2)))
                * WGS84SEMIMAJOR
            };
        }

        /// <summary>
        /// Projects the coordinate specified by x and y values.
        /// </summary>
        /// <param name="x">The longitude in degrees.</param>
        /// <param name="y">The latitude in degrees.</param>
        /// <returns>The point in projected coordinates in metres from the
        /// origin.</returns>
        public GPoint Project(double x, double y)
        {
            return new GPoint
                (
                    x * DEGREEStoRADIANS * WGS84SEMIMAJOR,
                    Math.Log(Math.Tan((Math.PI / 4) + (y * DEGREEStoRADIANS / 2)))
                    * WGS84SEMIMAJOR
                );
        }

        /// <summary>
        /// Deprojects the specified coordinates according to Mercator projection.
        /// </summary>
        /// <param name="projectedCoordinate">The projected coordinate in metres from the origin.</param>
        /// <returns>The result in degrees.</returns>
        public GPoint Deproject(GPoint projectedCoordinate)
        {
            return new GPoint
            {
                x = projectedCoordinate.x * ONEOVERWGS84SEMIMAJOR * RADIANStoDEGREES,
                y = Math.Atan(Math.Sinh(projectedCoordinate.y *
                    ONEOVERWGS84SEMIMAJOR)) * RADIANStoDEGREES
            };
        }

        /// <summary>
        /// Deprojects the specified coordinates according to Mercator projection.
        /// </summary>
        /// <param name="x">The projected x coordinate in metres from the origin.</param>
        /// <param name="y">The projected y coordinate in metres from the origin.</param>
        /// <returns>The result in degrees.</returns>
        public GPoint Deproject(double x, double y)
        {
            return new GPoint
                (
                    x * ONEOVERWGS84SEMIMAJOR * RADIANStoDEGREES,
                    Math.Atan(Math.Sinh(y * ONEOVERWGS84SEMIMAJOR)) * RADIANStoDEGREES
                );
        }

        /// <summary>
        /// The projected x of longitude minus 180 degrees.
        /// </summary>
        public double WesternLimit
        {
            get { return -coordLimit; }
        }

        public double EasternLimit
        {
            get { return coordLimit; }
        }

        /// <summary>
        /// Lazily evaluated, so points are projected only as the result is enumerated.
        /// </summary>
        public IEnumerable<GPoint> Project(IEnumerable<GPoint> line)
        {
            foreach (var p in line)
                yield return Project(p);
        }

        /// <summary>
        /// Lazy like Project, so each enumeration deprojects the source again.
        /// </summary>
        public IEnumerable<GPoint> DeProject(IEnumerable<GPoint> line)
        {
            foreach (var p in line)
                yield return Deproject(p);
        }
    }
}
