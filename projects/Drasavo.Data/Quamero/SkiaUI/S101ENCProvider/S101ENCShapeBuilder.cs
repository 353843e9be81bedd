/*
 * Converts an S-101 feature's spatial associations into globe shapes: polygons for surfaces, lines
 * for curves and composite curves, and point sets for points and multipoints. GetENCShape walks
 * the associations, and GetShape dispatches on the association type, can flatten surfaces and
 * curves into points, and sets FeatureID as the shape's Name. Coordinates come from
 * S100ShapeBuilder and become TextPoints. Where a scaleMinimum attribute parses as an
 * invariant-culture number, it sets MinScale on every shape type except a plain curve.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Quamero.Data.S100;
using Quamero.Data.S100.S101;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.IO.Spatial;

namespace Quamero.SkiaUI.S101ENCProvider
{
    public static class S101ENCShapeBuilder
    {
        public const string csScaleMinimum = "scaleMinimum";

        /// <summary>
        /// Every association that is not skipped is converted, but only the last result is
        /// returned. For example, with [member curve of a composite, composite curve], the first is
        /// skipped and the composite's line is returned. The result is null when the list is empty
        /// or every entry is skipped.
        /// </summary>
        public static Shape GetENCShape(S101Feature feature, bool forcePoints = false)
        {
            Shape s = null;
            for (int k = 0; k < feature.SpatialAssoications.Count; k++)
            {
                IS101SpatialAssociation spatialAssociation = feature.SpatialAssoications[k];
                // A cell read back from its SENC also lists each member curve of a composite
                // curve, with the composite's type: the composite gives the shape.
                if (spatialAssociation is S101SpatialAssociationCurve && spatialAssociation.SpatialType == RecordName.CompositeCurve.ToString())
                    continue;
                s = GetShape(feature, spatialAssociation, forcePoints);
            }
            return s;
        }

        /// <summary>
        /// forcePoints affects only surfaces and curves: their vertices are copied into a new
        /// ENCPoints keyed by feature.ID. Points and multipoints ignore it. An association of any
        /// other type produces null, and no Name is set.
        /// </summary>
        public static Shape GetShape(S101Feature feature, IS101SpatialAssociation spatialAssociation, bool forcePoints = false)
        {

            Shape shape = null;
            if (spatialAssociation is S101SpatialAssoicationSurface)
            {
                shape = GetShape(feature, spatialAssociation as S101SpatialAssoicationSurface);
                if (forcePoints)
                {
                    // The polygon's perimeter points become the point set.
                    TextPoint[] p = (shape as ENCPolygon).Perimeter.Points;
                    ENCPoints points = new ENCPoints(feature.ID, p);
                    shape = points;
                }
            }
            else if (spatialAssociation is S101SpatialAssoicationCompositeCurve)
            {
                shape = GetShape(feature, spatialAssociation as S101SpatialAssoicationCompositeCurve);
                if (forcePoints)
                {
                    TextPoint[] p = (shape as ENCLine).Points;
                    ENCPoints points = new ENCPoints(feature.ID, p);
                    shape = points;
                }
            }
            else if (spatialAssociation is S101SpatialAssociationCurve)
            {
                shape = GetShape(feature, spatialAssociation as S101SpatialAssociationCurve);
                if (forcePoints)
                {
                    TextPoint[] p = (shape as ENCLine).Points;
                    ENCPoints points = new ENCPoints(feature.ID, p);
                    shape = points;
                }
            }
            else if (spatialAssociation is S101SpatialAssoicationMultiPoint)
            {
                shape = GetShape(feature, spatialAssociation as S101SpatialAssoicationMultiPoint);
            }
            else if (spatialAssociation is S101SpatialAssoicationPoint)
            {
                shape = GetShape(feature, spatialAssociation as S101SpatialAssoicationPoint);
            }

            if (shape != null)
            {
                // Name takes FeatureID, while ENCPoints shapes are also built with feature.ID.
                // These are two separate feature properties.
                shape.Name = feature.FeatureID;
            }
            return shape;
        }

        /// <summary>
        /// Exterior curves that are not loxodromic are skipped, as in S100ShapeBuilder (whose shape
        /// AcceptFeature tests). Interior ring curves are always added,
        /// whatever their interpolation. Reverse-oriented curves have their points reversed so each
        /// ring is traced in one direction.
        /// </summary>
        static Shape GetShape(S101Feature feature, S101SpatialAssoicationSurface spatialAssociation)
        {
            LineBuilder builder = new LineBuilder();
            var interiorLines = new List<Line>();
            
            GM_Ring r = spatialAssociation.Surface.Exterior;
            for (int k = 0; k < r.Curves.Count; k++)
            {
                GM_Curve c = r.Curves[k];
                // Every curve's points are appended to one builder in ring order, so the exterior
                // becomes a single line.
                var tpts = GetTextPoints(S100ShapeBuilder.GetCurveBoundary(c));
                if (c.Interpolation == Quamero.Data.S101.Interpolation.Loxodromic)
                {
                    if (c.Orientation == Quamero.Data.S101.Orientation.Reverse)
                    {
                        tpts = tpts.Reverse().ToArray();
                    }
                    for (int i = 0; i < tpts.Length; i++)
                    {
                        TextPoint p = tpts[i];
                        builder.AddPoint(p);

                    }

                }
            }

            for (int i = 0; i < spatialAssociation.Surface.Interior.Count; i++)
            {
                GM_Ring ppRing = spatialAssociation.Surface.Interior[i];
                var lineBuilder = new LineBuilder();
                for (int k = 0; k < ppRing.Curves.Count; k++)
                {
                    GM_Curve c = ppRing.Curves[k];
                    var tpts = GetTextPoints(S100ShapeBuilder.GetCurveBoundary(c));
                    if (c.Orientation == Quamero.Data.S101.Orientation.Reverse)
                    {
                        tpts = tpts.Reverse().ToArray();
                    }

                    for (int j = 0; j < tpts.Length; j++)
                    {
                        var p = tpts[j];
                        lineBuilder.AddPoint(p);
                    }
                }

                // Each interior ring becomes its own Line, kept apart from the exterior.
                interiorLines.Add(new Line(lineBuilder));
            }
            builder.ComputePolygonBounds();
            ENCPolygon polygon = new ENCPolygon(new Line(builder), interiorLines);

            // Only the first scaleMinimum attribute is used. NumberStyles.Number allows thousands
            // separators: "25,000" gives 25000, while "abc" fails TryParse and leaves MinScale
            // unchanged.
            S101Attribute minScaleAtt = feature.GetAttributes(csScaleMinimum).FirstOrDefault();
            if (minScaleAtt != null)
            {
                if (double.TryParse(minScaleAtt.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out double minScale))
                {
                    polygon.MinScale = minScale;
                }
            }
            return polygon;
        }

        /// <summary>
        /// Builds one line from all member curves in order, reversing each member marked Reverse
        /// before its points are appended.
        /// </summary>
        static Shape GetShape(S101Feature feature, S101SpatialAssoicationCompositeCurve spatialAssociation)
        {
            LineBuilder builder = new LineBuilder();
            for (int k = 0; k < spatialAssociation.CompositeCurve.Curves.Count; k++)
            {
                GM_Curve c = spatialAssociation.CompositeCurve.Curves[k];
                var p = GetTextPoints(S100ShapeBuilder.GetCurveBoundary(c));
                // Every curve is kept, whatever its interpolation, as in S100ShapeBuilder.
                if (c.Orientation == Quamero.Data.S101.Orientation.Reverse)
                {
                    p = p.Reverse().ToArray();
                }
                for (int i = 0; i < p.Length; i++)
                {
                    TextPoint pt = p[i];
                    builder.AddPoint(pt);
                }
            }
            builder.ComputeBounds();
            ENCLine line = new ENCLine(builder);

            S101Attribute minScaleAtt = feature.GetAttributes(csScaleMinimum).FirstOrDefault();
            if (minScaleAtt != null)
            {
                if (double.TryParse(minScaleAtt.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out double minScale))
                {
                    line.MinScale = minScale;
                }
            }
            return line;
        }

        /// <summary>
        /// A plain curve is taken as-is: its orientation is not checked and no MinScale is applied.
        /// </summary>
        static Shape GetShape(S101Feature feature, S101SpatialAssociationCurve spatialAssociation)
        {
            LineBuilder builder = new LineBuilder(GetTextPoints(S100ShapeBuilder.GetCurveBoundary(spatialAssociation.Curve)));
            builder.ComputeBounds();
            return new ENCLine(builder);
        }

        static Shape GetShape(S101Feature feature, S101SpatialAssoicationPoint spatialAssociation)
        {
            // Creates a one-slot point set, which the next lines fill at index 0.
            ENCPoints shape = new ENCPoints(feature.ID, 1);

            var p = S100ShapeBuilder.GetPoint(spatialAssociation.Point);

            shape.Points[0] = new TextPoint(p);
            
            S101Attribute minScaleAtt = feature.GetAttributes(csScaleMinimum).FirstOrDefault();
            if (minScaleAtt != null)
            {
                if (double.TryParse(minScaleAtt.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out double minScale))
                {
                    shape.MinScale = minScale;
                }
            }
            return shape;
        }


        /// <summary>
        /// Entries that are not GM_Point3 leave their slot in pts unset. Every other entry keeps
        /// its position.
        /// </summary>
        static Shape GetShape(S101Feature feature, S101SpatialAssoicationMultiPoint spatialAssociation)
        {
            var pts = new GPoint3[spatialAssociation.Points.Points.Count];
            for (int k = 0; k < spatialAssociation.Points.Points.Count; k++)
            {
                GM_Point3 point = spatialAssociation.Points.Points[k] as GM_Point3;
                if (point != null)
                {
                    GPoint3 p = S100ShapeBuilder.GetPoint(point);
                    pts[k] = p;
                }
            }
            TextPoint[] marePts = GetTextPoints(pts);
            ENCPoints shape = new ENCPoints(feature.ID, marePts);

            S101Attribute minScaleAtt = feature.GetAttributes(csScaleMinimum).FirstOrDefault();
            if (minScaleAtt != null)
            {
                if (double.TryParse(minScaleAtt.Value, NumberStyles.Number, CultureInfo.InvariantCulture, out double minScale))
                {
                    shape.MinScale = minScale;
                }
            }
            return shape;
        }

        /// <summary>
        /// Produces one TextPoint per input point, in the same order. An empty input gives an empty
        /// array.
        /// </summary>
        public static TextPoint[] GetTextPoints(GPoint[] pts)
        {
            TextPoint[] topts = new TextPoint[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                topts[i] = new TextPoint(pts[i]);
            }
            return topts;
        }

        /// <summary>
        /// The constructor receives y before x, and z becomes the label text through
        /// double.ToString(), which uses the current culture. For example, (x 10, y 20, z 5.5)
        /// gives TextPoint(20, 10) with the text "5.5", or "5,5" under a culture that uses a comma
        /// decimal separator.
        /// </summary>
        public static TextPoint[] GetTextPoints(GPoint3[] pts)
        {
            TextPoint[] topts = new TextPoint[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                topts[i] = new TextPoint(pts[i].y, pts[i].x)
                {
                    Text = pts[i].z.ToString()
                };
            }
            return topts;
        }
    }
}
