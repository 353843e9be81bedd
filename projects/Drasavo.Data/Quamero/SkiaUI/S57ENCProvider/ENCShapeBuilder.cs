/*
 * Turns S-57 features and spatial links into the point, line and polygon shapes the globe view
 * draws, and caches each result on its source object under a string tag so it is built once per
 * tag. The Get methods read that cache and fall back to the Build methods. The Build methods fetch
 * raw geometry through IHOENCDataModel.GetShape, pass each point's y before its x to the builders,
 * and copy the SCAMIN and SCAMAX attributes into MinScale and MaxScale when present. A spatial can
 * hold two separate line copies, one per tag, so the same geometry can be drawn at two scales. The
 * Clipper helpers move coordinates to and from Clipper's integer grid, scaled by 1e8, and rebuild
 * polygons from a Clipper result node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Drasavo.Data.IHO;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Shape = Drasavo.IO.SHP.Shape;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    public static class ENCShapeBuilder
    {
        /// <summary>
        /// Cache keys: each line getter owns one of the two tags, while the point and area getters
        /// use only the first.
        /// </summary>
        private const string cShapeTag = "GLOBESHAPETAG1";
        private const string cShapeTag2 = "GLOBESHAPETAG2";
        /// <summary>
        /// Fixed-point factor for Clipper's integer coordinates, e.g. 12.5 becomes 1,250,000,000;
        /// GetPolygonFromClipper scales back with its own 1e-8 constant, so both values must change
        /// together.
        /// </summary>
        private const long cToClipper = 100000000;

        /// <summary>
        /// Builds the feature's points on first request and stores them under the primary tag,
        /// where later calls find them.
        /// </summary>
        public static ENCPoints GetPointShape(Feature pointFeature)
        {
            var shape = pointFeature.GetTag(cShapeTag) as ENCPoints;
            if (shape == null)
            {
                shape = BuildPointCollection(pointFeature);
                pointFeature.SetTag(cShapeTag, shape);
            }

            return shape;
        }

        /// <summary>
        /// When only the secondary copy is cached, it is cloned rather than stored again, so the
        /// two tags never hold the same instance.
        /// </summary>
        public static ENCLine GetLineShape(SpatialLink link)
        {
            Spatial span = link.spatial;
            var shape = span.GetTag(cShapeTag) as ENCLine;
            if (shape == null)
            {
                // Test if in cache under that second Tag for possible
                // second rendering
                var shape2 = span.GetTag(cShapeTag2) as ENCLine;
                if (shape2 != null)
                {
                    // Clone this polygon as it will be rendered for different scale
                    shape = (ENCLine)shape2.CloneLine();
                }
                else
                {
                    shape = BuildLine(link);
                }
                span.SetTag(cShapeTag, shape);
            }

            return shape;
        }

        /// <summary>
        /// Mirror of GetLineShape for the second tag: it reuses a clone of the primary line when
        /// one is cached, and otherwise builds the line from the link.
        /// </summary>
        public static ENCLine GetSecondaryLineShape(SpatialLink link)
        {
            Spatial span = link.spatial;
            var shape = span.GetTag(cShapeTag2) as ENCLine;
            if (shape == null)
            {
                var shape1 = span.GetTag(cShapeTag) as ENCLine;
                if (shape1 != null)
                {
                    // Clone this polygon as it will be rendered for different scale
                    shape = (ENCLine)shape1.CloneLine();
                }
                else
                {
                    shape = BuildLine(link);
                }
                span.SetTag(cShapeTag2, shape);
            }

            return shape;
        }


        public static ENCPolygon GetAreaShape(Feature area)
        {
            var shape = area.GetTag(cShapeTag) as ENCPolygon;
            if (shape == null)
            {
                shape = BuildAreaPolygon(area);
                area.SetTag(cShapeTag, shape);
            }

            return shape;
        }

        /// <summary>
        /// For PointZ shapes each point carries its z value as text with one decimal, e.g. z 12.34
        /// gives "12.3"; other shape types read the 2D Points array and set no text.
        /// </summary>
        public static ENCPoints BuildPointCollection(Feature pointFeature)
        {
            Shape points = IHOENCDataModel.GetShape(pointFeature, null);

            ENCPoints ret;
            if (points.Type == ShapeType.PointZ)
            {
                ret = new ENCPoints(pointFeature.Identifier, points.Points3.Length);
                for (int i = 0; i < points.Points3.Length; i++)
                {
                    GPoint3 p = points.Points3[i];
                    ret[i] = new TextPoint((float)p.y, (float)p.x) { Text = p.z.ToString("f1") };
                }
            }
            else
            {
                ret = new ENCPoints(pointFeature.Identifier, points.Points.Length);
                for (int i = 0; i < points.Points.Length; i++)
                {
                    GPoint p = points.Points[i];
                    ret[i] = new TextPoint((float)p.y, (float)p.x);
                }
            }
            // Scale limits keep their defaults unless the feature has the attribute.
            double d = 0;
            if (pointFeature.GetDoubleAttribute(IHOAttribute.SCAMIN, ref d))
            {
                ret.MinScale = d;
            }

            double d1 = 0;
            if (pointFeature.GetDoubleAttribute(IHOAttribute.SCAMAX, ref d1))
            {
                ret.MaxScale = d1;
            }

            return ret;
        }

        /// <summary>
        /// Builds a one-point collection from the first 3D point whose x and y exactly equal p. If
        /// nothing matches, slot 0 keeps whatever the constructor gave it. Points3 is read whatever
        /// the shape type is.
        /// </summary>
        public static ENCPoints BuildPointCollection(Feature pointFeature, GPoint p)
        {
            Shape points = IHOENCDataModel.GetShape(pointFeature, null);
            ENCPoints ret = new ENCPoints(pointFeature.Identifier, 1);
            for (int i = 0; i < points.Points3.Length; i++)
            {
                GPoint3 p1 = points.Points3[i];
                if (p1.x == p.x && p1.y == p.y)
                {
                    ret[0] = new TextPoint((float)p1.y, (float)p1.x) { Text = p1.z.ToString("f1") };
                    break;
                }
            }

            double d = 0;
            if (pointFeature.GetDoubleAttribute(IHOAttribute.SCAMIN, ref d))
            {
                ret.MinScale = d;
            }

            double d1 = 0;
            if (pointFeature.GetDoubleAttribute(IHOAttribute.SCAMAX, ref d1))
            {
                ret.MaxScale = d1;
            }

            return ret;
        }

        /// <summary>
        /// Builds the polygon from the feature's geometry and then sets the feature's own scale
        /// limits on it.
        /// </summary>
        public static ENCPolygon BuildAreaPolygon(Feature areaFeature)
        {
            ENCPolygon shape = BuildAreaPolygon(IHOENCDataModel.GetShape(areaFeature, null));

            double d = 0;
            if (areaFeature.GetDoubleAttribute(IHOAttribute.SCAMIN, ref d))
            {
                shape.MinScale = d;
            }

            double d1 = 0;
            if (areaFeature.GetDoubleAttribute(IHOAttribute.SCAMAX, ref d1))
            {
                shape.MaxScale = d1;
            }

            return shape;
        }

        /// <summary>
        /// Builds a polygon from a S57 area shape, using polygon as filling
        /// </summary>
        /// <param name="shape">The source shape</param>
        public static ENCPolygon BuildAreaPolygon(Shape shape)
        {
            // Start first part in builder
            var builder = new LineBuilder();
            // Part 0 becomes the outer perimeter, and its bounds are copied from the whole shape
            // instead of being computed from the points.
            AddPointData(builder, shape.Part(0));
            var outerPerimeter = builder.ToClosedPolyline(false);

            var polygon = new ENCPolygon(outerPerimeter);
            polygon.Perimeter.Bounds = new Bounds(shape.Bounds.left, shape.Bounds.top,
                                                  shape.Bounds.right, shape.Bounds.bottom);
            // Each further part becomes an internal contour; the builder is reset between parts so
            // that points do not carry over.
            for (int i = 1; i < shape.NumParts; i++)
            {
                builder.Reset();
                AddPointData(builder, shape.Part(i));
                polygon.InternalContours.Add(builder.ToClosedPolyline(false));
            }

            return polygon;
        }

        /// <summary>
        /// Builds one line per link in list order, with no caching; an empty list gives an empty
        /// array.
        /// </summary>
        public static ENCLine[] BuildLine(List<SpatialLink> links)
        {
            ENCLine[] lines = new ENCLine[links.Count];
            for (int i = 0; i < links.Count; i++)
            {
                SpatialLink link = links[i];
                lines[i] = BuildLine(link);
            }

            return lines;
        }

        public static ENCLine BuildLine(SpatialLink link)
        {
            Shape shape = IHOENCDataModel.GetShape(link, null);
            return BuildLine(shape);
        }

        /// <summary>
        /// Builds a poly line from a S57 shape.
        /// </summary>
        /// <param name="shape">The source shape</param>
        public static ENCLine BuildLine(Shape shape)
        {
            // Start first part in builder
            var builder = new LineBuilder();
            // All points go into one polyline in order, however many parts the shape has.
            for (int j = 0; j < shape.Points.Count(); j++)
            {
                GPoint p = shape.Points[j];
                builder.AddPoint((float)p.y, (float)p.x);
            }

            // Bounds are computed on the builder before the ENCLine is created from it.
            builder.ComputeBounds();
            return new ENCLine(builder);
        }

        public static List<IntPoint> GetClipperPolygon(IEnumerable<GPoint> gpoints)
        {
            // Keeps x as X and y as Y. The cast truncates toward zero after scaling, so any detail
            // finer than 1e-8 is dropped.
            return gpoints.Select(p => new IntPoint((long)(p.x * cToClipper), (long)(p.y * cToClipper))).ToList();
        }


        /// <summary>
        /// The node's contour becomes the perimeter and each direct child's contour becomes a hole;
        /// children of those children are not visited.
        /// </summary>
        public static ENCPolygon GetPolygonFromClipper(PolyNode fromClipper)
        {
            const float inv = 1.0f / 100000000;

            LineBuilder builder = new LineBuilder();
            foreach (var p in fromClipper.Contour)
            {
                // Y is passed first, matching the y-before-x order used when building from S-57
                // shapes, and each value is scaled back by 1e-8.
                builder.AddPoint((float)p.Y * inv, (float)p.X * inv);
            }

            var forPerimeter = builder.ToClosedPolyline(true);
            // Built polygon with correct clockwise orientation
            // Outer clockwise and all internal counter clockwise
            ENCPolygon polygon = new ENCPolygon(forPerimeter.IsClockwise
                ? forPerimeter : forPerimeter.CloneReverse());

            foreach (var n in fromClipper.Childs)
            {
                builder.Reset();
                foreach (var p in n.Contour)
                {
                    builder.AddPoint((float)p.Y * inv, (float)p.X * inv);
                }

                var pl = builder.ToClosedPolyline(true);
                // Holes are made counter-clockwise, opposite to the perimeter, by reversing any
                // contour that comes out clockwise.
                polygon.InternalContours.Add(pl.IsClockwise ? pl.CloneReverse() : pl);
            }
            return polygon;
        }

        /// <summary>
        /// Appends each point of one part with y before x, the same order the other builders use.
        /// </summary>
        private static void AddPointData(LineBuilder builder, GPoint[] points)
        {
            for (int j = 0; j < points.Count(); j++)
            {
                GPoint p = points[j];
                builder.AddPoint((float)p.y, (float)p.x);
            }
        }

    }
}
