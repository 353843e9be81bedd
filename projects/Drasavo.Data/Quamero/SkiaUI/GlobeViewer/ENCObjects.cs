/*
 * Chart-object variants of the globe's point, line and polygon types that add scale limits
 * starting at -1, a layer index and an opaque GraphicsCache. Two point collections work out their
 * points on demand in GetVisible: ENCAreaCentre clips a polygon's perimeter to the view in pixel
 * space with Clipper and puts one label point inside each visible piece, moving it away from the
 * own ship when they are too close, and ENCLineMidpoint clips a line to the view and takes the
 * length midpoint of each piece. Each Clone copies the scale limits, DataContext and Presenter.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Line = Quamero.GlobeViewer.GlobeView.GlobeData.Line;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class ENCPoints : PointCollection, IGraphicsCache, IScaleDependent
    {
        public ENCPoints(ulong id, int count)
                        : this(id.ToString(), count)
        {
        }

        public ENCPoints(string name, int count)
                        : base(name, count)
        {
            MinScale = -1;
            MaxScale = -1;
        }

        public ENCPoints(ulong id, ICollection<TextPoint> points)
                : this(id.ToString(), points)
        {
        }

        public ENCPoints(string name, ICollection<TextPoint> points)
                : base(name, points)
        {
            MinScale = -1;
            MaxScale = -1;
        }

        /// <summary>
        /// Opaque per-object slot; Clone hands the same reference to the copy.
        /// </summary>
        public object GraphicsCache { get; set; }

        /// <summary>
        /// The copy receives this instance's Points collection through the constructor; LayerIndex
        /// is not copied.
        /// </summary>
        public override PointCollection Clone()
        {
            return new ENCPoints(this.Name, (ICollection<TextPoint>)this.Points)
                                    {
                                        MinScale = this.MinScale,
                                        MaxScale = this.MaxScale,
                                        DataContext = this.DataContext,
                                        Presenter = this.Presenter,
                                        GraphicsCache = this.GraphicsCache,
                                    };
        }

        public double MinScale { get; set; }

        public double MaxScale { get; set; }

        public int LayerIndex { get; set; }
    }

    /// <summary>
    /// Passes a count of one to the base; its visible points are recomputed from the area on every
    /// GetVisible call.
    /// </summary>
    public class ENCAreaCentre : ENCPoints
    {
        private ENCPolygon area;
        /// <summary>
        /// Supplies every geographic-to-pixel conversion, the own-ship position and the view scale
        /// used below.
        /// </summary>
        private GlobePresenter globePresenter;

        public ENCAreaCentre(ulong id, ENCPolygon area, GlobePresenter globePresenter)
                        : this(id.ToString(), area, globePresenter)
        {
        }

        public ENCAreaCentre(string name, ENCPolygon area, GlobePresenter globePresenter)
                        : base(name, 1)
        {
            this.area = area;
            this.globePresenter = globePresenter;
        }

        /// <summary>
        /// Returns an empty set without clipping when the view box and the area bounds do not
        /// overlap; visibilityChanged is left untouched.
        /// </summary>
        public override ICollection<TextPoint> GetVisible(Bounds worldClipBox, ref bool visibilityChanged)
        {
            if (!worldClipBox.Coincides(this.area.Bounds, false))
            {
                return new HashSet<TextPoint>();
            }

            // Clipper works in integer coordinates, so the perimeter and the view box are both
            // converted to pixels and truncated; only the perimeter is added as subject, not the
            // internal contours.
            var clipper = new ClipperLib.Clipper(0);
            var input = new List<List<ClipperLib.IntPoint>>();
            List<ClipperLib.IntPoint> perimeter = ToClipperPoly(this.area.Perimeter);

            input.Add(perimeter);

            clipper.AddPaths(input, ClipperLib.PolyType.ptSubject, true);

            // The box corners go through the same pixel conversion as the perimeter, so both
            // polygons share one coordinate space.
            var topLeft = new GPoint(worldClipBox.LeftLongitude, worldClipBox.TopLatitude);
            var topLeftPixel = this.globePresenter.GetPixelPoint(topLeft);
            var bottomRight = new GPoint(worldClipBox.RightLongitude, worldClipBox.BottomLatitude);
            var bottomRightPixel = this.globePresenter.GetPixelPoint(bottomRight);
            var pixelRight = (long)bottomRightPixel.X;

            var worldClipBoxPolygon = new List<ClipperLib.IntPoint>();

            worldClipBoxPolygon.Add(new ClipperLib.IntPoint((long)topLeftPixel.X, (long)topLeftPixel.Y));
            worldClipBoxPolygon.Add(new ClipperLib.IntPoint(pixelRight, (long)topLeftPixel.Y));
            worldClipBoxPolygon.Add(new ClipperLib.IntPoint(pixelRight, (long)bottomRightPixel.Y));
            worldClipBoxPolygon.Add(new ClipperLib.IntPoint((long)topLeftPixel.X, (long)bottomRightPixel.Y));

            clipper.AddPath(worldClipBoxPolygon, ClipperLib.PolyType.ptClip, true);

            var solutionClip = new List<List<ClipperLib.IntPoint>>();
            // When the view cuts across the area, the intersection can split it into several
            // pieces, and each piece yields one label point.
            clipper.Execute(ClipperLib.ClipType.ctIntersection, solutionClip);
            var points = new HashSet<TextPoint>();

            solutionClip.ForEach(portion =>
            {
                var point = this.GetCentroid(portion);
                points.Add(point);
            });

            return points;
        }

        private List<ClipperLib.IntPoint> ToClipperPoly(Line line)
        {
            List<ClipperLib.IntPoint> outp = new List<ClipperLib.IntPoint>();

            foreach (TextPoint pnt in line.Points)
            {
                var pnt2 = this.globePresenter.GetPixelPoint(new GPoint(pnt.Longitude, pnt.Latitude));
                outp.Add(new ClipperLib.IntPoint((long)(pnt2.X), (long)(pnt2.Y)));
            }

            return outp;
        }

        /// <summary>
        /// Area-weighted centroid from shoelace sums: the square (0,0),(4,0),(4,4),(0,4) gives A=16
        /// and both sums 192, so Cx=Cy=192/96=2. The sign of A follows the ring's winding and
        /// cancels in the quotients.
        /// </summary>
        private TextPoint GetCentroid(List<ClipperLib.IntPoint> polygon)
        {
            double A = 0;
            double Cx = 0;
            double Cy = 0;

            for (int point = 0; point < polygon.Count; point++)
            {
                int pointPlusOne = (point + 1) % polygon.Count;
                double scalarComponent = (polygon[point].X * polygon[pointPlusOne].Y) - (polygon[pointPlusOne].X * polygon[point].Y);

                A += scalarComponent;
                Cx += (polygon[point].X + polygon[pointPlusOne].X) * scalarComponent;
                Cy += (polygon[point].Y + polygon[pointPlusOne].Y) * scalarComponent;
            }
            A /= 2;
            Cx /= (6 * A);
            Cy /= (6 * A);

            // EnsureInside counts its calls here; a count of eight or more means seven or more
            // moves were needed or none succeeded, and the centre is then set to pixel (0,0).
            int iterationCount = 0;

            var insetCenter = EnsureInside(polygon, Cx, Cy, ref iterationCount);

            if (iterationCount >= 8)
            {
                insetCenter = new SKPoint(0, 0);
            }

            // Converts the pixel back to geographic; y becomes latitude and x longitude in
            // TextPoint's order.
            var gCenter = this.globePresenter.GetGeographicPoint(PointAdapter.ConvertToVector2(insetCenter));
            var centroid = new TextPoint(gCenter.y, gCenter.x);
            return this.ApplyOwnShipOffset(centroid);
        }

        /// <summary>
        /// A centroid of a concave piece can lie outside it, so this moves the point by
        /// quarter-extent steps, each from the previous point, until PointInPolygon no longer
        /// returns 0 (outside) or the ninth call stops. With steps a and b, calls one to eight move
        /// y+b, x+a, y-2b, x-4a, y+2b, y-4b, y+2b, x-6a. Offsets are integer quarters, so an extent
        /// under 4 pixels gives no step in that direction.
        /// </summary>
        private SKPoint EnsureInside(List<ClipperLib.IntPoint> polygon, double x, double y, ref int iterationCount)
        {
            var newPointX = x;
            var newPointY = y;

            var maxLongX = polygon.Max(p => p.X);
            var minLongX = polygon.Min(p => p.X);
            var maxLatY = polygon.Max(p => p.Y);
            var minLatY = polygon.Min(p => p.Y);

            // find a point that it is inside a rectangle inside the collapsed area
            var xOffset = (maxLongX - minLongX) / 4;
            var yOffset = (maxLatY - minLatY) / 4;

            iterationCount++;

            if (ClipperLib.Clipper.PointInPolygon(new ClipperLib.IntPoint(newPointX, newPointY), polygon) == 0 && iterationCount <= 8)
            {
                var offSetMultiplier = (iterationCount / 4) + 1;

                if (iterationCount % 4 == 0)
                {
                    newPointX = x - (2 * (xOffset * offSetMultiplier));
                }
                else if (iterationCount % 3 == 0)
                {
                    newPointY = y - (2 * (yOffset * offSetMultiplier));
                }
                else if (iterationCount % 2 == 0)
                {
                    newPointX = x + (xOffset * offSetMultiplier);
                }
                else
                {
                    newPointY = y + (yOffset * offSetMultiplier);
                }

                return this.EnsureInside(polygon, newPointX, newPointY, ref iterationCount);
            }

            return new SKPoint((float)newPointX, (float)newPointY);
        }

        /// <summary>
        /// Moves a label whose pixel lies within 20 mm of the own ship onto the rhumb line from the
        /// ship towards it; with no own-ship position, or on any exception, the centroid is
        /// returned unchanged.
        /// </summary>
        private TextPoint ApplyOwnShipOffset(TextPoint inPt)
        {
            var centroid = inPt;

            try
            {
                if (this.globePresenter.GetOwnShipPosition != null && this.globePresenter.GetOwnShipPosition() != null)
                {
                    var position = this.globePresenter.GetOwnShipPosition();
                    var pixelPosition = this.globePresenter.GetPixelPoint(position.Point);
                    var projected = PointAdapter.ConvertToVector2(centroid.Projected);
                    var pixelPosition2 = this.globePresenter.GetPixelPointFromProjected(projected);

                    double minDistanceToOwnShipForPopup = SystemInfo.Primary.MMToPixel(20);

                    var deltaLR = System.Math.Abs(pixelPosition2.X - pixelPosition.X);
                    var deltaTB = System.Math.Abs(pixelPosition2.Y - pixelPosition.Y);
                    var distance = System.Math.Sqrt((deltaLR * deltaLR) + (deltaTB * deltaTB));

                    // Example: ship pixel (100,100) and label pixel (103,104) are 5 pixels apart,
                    // so the label moves whenever 20 mm is more than 5 pixels.
                    if (distance < minDistanceToOwnShipForPopup)
                    {
                        var geogPos = new GeogPosition(this.globePresenter.GetGeographicPoint(pixelPosition2));
                        var rhumbCourse = position.RLCourseTo(geogPos);
                        distance = 0.02; // expressed in nautical miles
                        // 0.02 is multiplied by ViewScale and divided by METERSinNAUTICALMILE
                        // before use as the RLDestination distance; at ViewScale 50000 that is
                        // 1000 divided by that constant.
                        distance = (distance * this.globePresenter.ViewScale) / GeogPosition.METERSinNAUTICALMILE;
                        var outPos = position.RLDestination(rhumbCourse, distance);
                        centroid = new TextPoint(outPos.Latitude, outPos.Longitude);
                    }
                }
            }
            catch
            {
            }

            return centroid;
        }

        private TextPoint GetCentroid2(List<ClipperLib.IntPoint> polygon)
        {
            float sumX = 0;
            float sumY = 0;

            foreach (var point in polygon)
            {
                sumX += point.X;
                sumY += point.Y;
            }

            var gCentroid = this.globePresenter.GetGeographicPoint(new Vector2(sumX, sumY));
            return new TextPoint(gCentroid.y, gCentroid.x);
        }

        /// <summary>
        /// GraphicsCache and LayerIndex are not carried over; the copy uses the same area and
        /// presenter.
        /// </summary>
        public override PointCollection Clone()
        {
            return new ENCAreaCentre(this.Name, this.area, this.globePresenter)
            {
                MinScale = this.MinScale,
                MaxScale = this.MaxScale,
                DataContext = this.DataContext,
                Presenter = this.Presenter,
            };
        }
    }

    public class ENCLineMidpoint : ENCPoints
    {
        private Line line;

        public ENCLineMidpoint(ulong id, Line line)
                       : this(id.ToString(), line)
        {
        }

        public ENCLineMidpoint(string name, Line line)
                : base(name, 1)
        {
            this.line = line;
        }

        /// <summary>
        /// Always reports a visibility change. Points go to the clipper as (longitude, latitude)
        /// vectors and come back swapped into TextPoint's (latitude, longitude) order, and each
        /// clipped piece gives one midpoint.
        /// </summary>
        public override ICollection<TextPoint> GetVisible(Bounds worldClipBox, ref bool visibilityChanged)
        {
            visibilityChanged = true;

            Vector2[] pointsLong = new Vector2[this.line.PointCount];

            for (int i = 0; i < this.line.PointCount; i++)
            {
                pointsLong[i] = new Vector2(this.line.Points[i].Longitude,
                                            this.line.Points[i].Latitude);
            }

            var clipper = new LineClipper(worldClipBox.LeftLongitude, worldClipBox.TopLatitude, worldClipBox.RightLongitude, worldClipBox.BottomLatitude);
            var clippedLines = clipper.ClipLine(pointsLong);
            var lines = new HashSet<TextPoint>();

            foreach (var clippedLine in clippedLines)
            {
                LineBuilder builder = new LineBuilder();

                foreach (var point in clippedLine)
                {
                    builder.AddPoint(new TextPoint(point.Y, point.X));
                }

                lines.Add(this.GetRunLengthMidpoint(builder.ToPolyline()));
            }

            return lines;
        }

        /// <summary>
        /// Length is measured in plain degrees, treating latitude and longitude as a plane. An
        /// empty line gives (0,0), and on an exception the values reached so far are returned after
        /// the exception goes to ExceptionHandler. A one-point line reaches the general branch,
        /// where total length 0 falls to the last fallback and returns that point.
        /// </summary>
        private TextPoint GetRunLengthMidpoint(Line line)
        {
            float resultLatitude = 0;
            float resultLongitude = 0;

            try
            {
                if (line.Points.Length > 0)
                {
                    if (line.Points.Length == 0)
                    {
                        resultLatitude = line[0].Latitude;
                        resultLongitude = line[0].Longitude;
                    }
                    else if (line.Points.Length == 2)
                    {
                        resultLatitude = 0.5f * (line[0].Latitude + line[1].Latitude);
                        resultLongitude = 0.5f * (line[0].Longitude + line[1].Longitude);
                    }
                    else
                    {
                        var cummulativeLengths = new List<double>();
                        cummulativeLengths.Add(0);
                        double totalLength = 0;
                        var prevPoint = line[0];

                        for (int i = 1; i < line.PointCount; i++)
                        {
                            var currPoint = line[i];
                            var dLat = currPoint.Latitude - prevPoint.Latitude;
                            var dLon = currPoint.Longitude - prevPoint.Longitude;
                            var cdLatLon = Math.Sqrt(dLat * dLat + dLon * dLon);
                            totalLength += cdLatLon;
                            cummulativeLengths.Add(totalLength);

                            prevPoint = currPoint;
                        }

                        // Finds the first cumulative length strictly above half and steps back one
                        // to the segment holding the midpoint. Example: lengths 0,3,4 give half 2,
                        // the loop stops at index 1, j becomes 0 and mult=2/3, so the result lies
                        // two thirds along the first segment.
                        var halfCummulativeLegth = 0.5 * totalLength;
                        var j = 0;

                        foreach (var cummulativeL in cummulativeLengths)
                        {
                            if (halfCummulativeLegth < cummulativeL)
                            {
                                break;
                            }

                            j++;
                        }

                        j--;
                        float mult = 0;

                        // With a positive total this branch always holds and the denominator is
                        // positive, because the next bound exceeds half and the previous one does
                        // not; a zero total (all points equal) goes to the else branch, which
                        // averages the first and last points.
                        if (j + 1 < cummulativeLengths.Count)
                        {
                            mult = (float)((halfCummulativeLegth - cummulativeLengths[j]) / (cummulativeLengths[j + 1] - cummulativeLengths[j]));
                            var pt1 = line[j];
                            var pt2 = line[j + 1];
                            resultLatitude = (1 - mult) * pt1.Latitude + (mult * pt2.Latitude);
                            resultLongitude = (1 - mult) * pt1.Longitude + (mult * pt2.Longitude);
                        }
                        else
                        {
                            resultLatitude = 0.5f * (line[0].Latitude + line[cummulativeLengths.Count - 1].Latitude);
                            resultLongitude = 0.5f * (line[0].Longitude + line[cummulativeLengths.Count - 1].Longitude);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                var handler = new Drasavo.Data.General.ExceptionHandler(exc);
            }

            return new TextPoint(resultLatitude, resultLongitude);
        }

        public override PointCollection Clone()
        {
            return new ENCLineMidpoint(this.Name, this.line)
            {
                MinScale = this.MinScale,
                MaxScale = this.MaxScale,
                DataContext = this.DataContext,
                Presenter = this.Presenter,
            };
        }
    }

    public class ENCLine : Line, IGraphicsCache, IScaleDependent
    {
        public ENCLine(int pointCount)
                        : base(pointCount)
        {
            MinScale = -1;
            MaxScale = -1;
        }

        public ENCLine(LineBuilder builder)
                : base(builder)
        {
            MinScale = -1;
            MaxScale = -1;
        }

        public object GraphicsCache { get; set; }

        /// <summary>
        /// Builds fresh TextPoints and a fresh Bounds; a point whose copy throws leaves that slot
        /// at the new line's initial value. GraphicsCache is shared and LayerIndex is not copied.
        /// </summary>
        public override Line CloneLine()
        {
            ENCLine clone = new ENCLine(this.PointCount);

            for (int i = 0; i < this.PointCount; i++)
            {
                try
                {
                    clone[i] = new TextPoint(this.Points[i].Latitude, this.Points[i].Longitude);
                }
                catch
                {
                }
            }

            clone.name = this.name;
            clone.Presenter = this.Presenter;
            clone.Bounds = new Bounds(this.Bounds.LeftLongitude, this.Bounds.TopLatitude, this.Bounds.RightLongitude, this.Bounds.BottomLatitude);
            clone.MinScale = this.MinScale;
            clone.MaxScale = this.MaxScale;
            clone.DataContext = this.DataContext;
            clone.GraphicsCache = this.GraphicsCache;
            return clone;
        }

        public double MinScale { get; set; }

        public double MaxScale { get; set; }

        public int LayerIndex { get; set; }
    }

    public class ENCPolygon : Polygon, IGraphicsCache, IScaleDependent
    {
        public ENCPolygon(Line perimeter)
                : base(perimeter)
        {
            MinScale = -1;
            MaxScale = -1;
        }

        public ENCPolygon(Line perimeter, IEnumerable<Line> internalContours)
                : base(perimeter, internalContours)
        {
            MinScale = -1;
            MaxScale = -1;
        }

        public double MinScale { get; set; }

        public double MaxScale { get; set; }

        public int LayerIndex { get; set; }

        public object GraphicsCache { get; set; }

        /// <summary>
        /// Hands the same perimeter Line and contour collection to the new polygon's constructor;
        /// LayerIndex is not copied.
        /// </summary>
        public override Polygon Clone()
        {
            return new ENCPolygon(this.Perimeter, (IEnumerable<Line>)this.InternalContours)
            {
                MinScale = this.MinScale,
                MaxScale = this.MaxScale,
                DataContext = this.DataContext,
                Presenter = this.Presenter,
                GraphicsCache = this.GraphicsCache,
            };
        }
    }
}
