/*
 * Converts between WGS84 longitude/latitude in degrees and spherical Web Mercator metres, using
 * the semi-major axis as the sphere radius. The limits give the projected x range.
 */
using System;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// Encapsaulates the EPSG:3857 projection, see https://epsg.io/3857
    /// </summary>
    public class EPSG3857Projection : IProjection
    {
        #region Public Methods
        /// <summary>
        /// The inverse: lon = x/a in degrees and lat = atan(sinh(y/a)).
        /// </summary>
        public GPoint Deproject(double x, double y)
        {
            return new GPoint(x * ONEOVERWGS84SEMIMAJOR * RADIANStoDEGREES,
                   Math.Atan(Math.Sinh(y * ONEOVERWGS84SEMIMAJOR)) * RADIANStoDEGREES);
        }

        public GPoint Deproject(GPoint projectedCoordinate)
        {
            return Deproject(projectedCoordinate.x, projectedCoordinate.y);
        }

        /// <summary>
        /// Forward: x = a·λ and y = a·ln(tanφ + secφ); at ±90° latitude y grows without bound.
        /// </summary>
        public GPoint Project(double x, double y)
        {
            double x1 = x * DEGREEStoRADIANS * WGS84SEMIMAJOR;
            double tmp = 1.0 / Math.Cos(y * DEGREEStoRADIANS);
            double y1 = Math.Log(Math.Tan(y * DEGREEStoRADIANS) + tmp) * WGS84SEMIMAJOR;
            return new GPoint(x1, y1);
        }

        public GPoint Project(GPoint geographicCoordinate)
        {
            return Project(geographicCoordinate.x, geographicCoordinate.y);
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The western limit of the projection (in projected coordinate units)
        /// </summary>
        public double WesternLimit
        {
            get
            {
               return -coordLimit;
              
            }
        }

        /// <summary>
        /// The eastern limit of the projection (in projected coordinate units)
        /// </summary>
        public double EasternLimit
        {
            get
            {
                return coordLimit;
            }
        }       
        #endregion

        #region Private Variables

        private const double DEGREEStoRADIANS = Math.PI / 180.0;
        private const double RADIANStoDEGREES = 57.29577951308232;
        private const double WGS84SEMIMAJOR = 6378137.0;
        private const double ONEOVERWGS84SEMIMAJOR = 1.0 / WGS84SEMIMAJOR;
        /// <summary>
        /// π times the semi-major axis, the x reached at ±180°.
        /// </summary>
        private const double coordLimit = 20037508.342789244;
        #endregion
    }

}
