/*
 * Classifies a parsed instruction as a geometry command and, for instructions that carry
 * coordinates, turns them into a projected point. The constructor maps Command to
 * GeometryCommandType. GetPosition reads the second and third comma-separated parameters as
 * longitude and latitude, then projects them with MercatorProjection. It caches the result in
 * projected and cached, so the parse and projection happen once per instance. Rendering is a
 * settable slot with no logic of its own.
 */
namespace Quamero.Data.S101
{
    using Drasavo.Data.Navigation;
    using Drasavo.IO.Spatial;
    using System.Globalization;

    public class GeometryCommand : DrawingInstruction
    {
        public GeometryCommand(string instruction, S101Feature s101Feature)
            : base(instruction, s101Feature)
        {
            if (this.Command == csSpatialReference)
            {
                this.CommandType = GeometryCommandType.SpatialReference;
            }
            else if (this.Command == csAugmentedPoint)
            {
                this.CommandType = GeometryCommandType.AugmentedPoint;
            }
            else if (this.Command == csAugmentedRay)
            {
                this.CommandType = GeometryCommandType.AugmentedRay;
            }
            else if (this.Command == csAugmentedPath)
            {
                this.CommandType = GeometryCommandType.AugmentedPath;
            }
            else if (this.Command == csPolyline)
            {
                this.CommandType = GeometryCommandType.Polyline;
            }
            else if (this.Command == csArc3Points)
            {
                this.CommandType = GeometryCommandType.Arc3Points;
            }
            else if (this.Command == csArcByRadius)
            {
                this.CommandType = GeometryCommandType.ArcByRadius;
            }
            else if (this.Command == csAnnulus)
            {
                this.CommandType = GeometryCommandType.Annulus;
            }
            else if (this.Command == csClearGeometry)
            {
                this.CommandType = GeometryCommandType.ClearGeometry;
            }
        }

        /// <summary>
        /// This stays at the enum's zero value if Command matches none of the nine constants.
        /// </summary>
        public GeometryCommandType CommandType { get; private set; }

        private GPoint projected;

        private bool cached;

        /// <summary>
        /// ParametersList needs at least three entries, or parameters[2] throws
        /// IndexOutOfRangeException. Entry 0 is ignored.
        /// </summary>
        public GPoint GetPosition()
        {
            if (false == this.cached)
            {
                var parameters = this.ParametersList;

                var sLon = parameters[1];
                var sLat = parameters[2];

                float lon;
                // NumberStyles.Number accepts a sign, whitespace, a decimal point and thousands
                // separators, but no exponent. A failed parse leaves 0, so "X,12.5,abc" gives lon
                // 12.5 and lat 0 without any error.
                float.TryParse(sLon, NumberStyles.Number, CultureInfo.InvariantCulture, out lon);

                float lat;
                float.TryParse(sLat, NumberStyles.Number, CultureInfo.InvariantCulture, out lat);

                var point = new GPoint(lon, lat);

                var mp = new MercatorProjection();

                this.projected = mp.Project(point);

                // The flag is set only after projecting, so later calls skip both parsing and
                // projection and return the stored GPoint.
                this.cached = true;
            }

            return this.projected;
        }

        private object rendering;

        public object Rendering
        {
            get => this.rendering;
            set => this.rendering = value;
        }
    }
}
