/*
 * Converts S-100 geometry objects into Shape objects of point, multipoint, polyline or polygon
 * type. The IGM_Object overload picks a typed overload by testing for surface, composite curve,
 * curve, multipoint and point in that order, and returns null when none matches. Curve-based
 * shapes take their vertices from GetCurveBoundary and flip curves whose orientation is Reverse.
 * GetPoint copies coordinates into GPoint or GPoint3.
 */
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Quamero.Data.S100
{
    public class S100ShapeBuilder
    {

        /// <summary>
        /// The first type test that succeeds decides the overload; closed matters only for curves
        /// and composite curves, where it selects Polygon over PolyLine.
        /// </summary>
        public static Shape GetShape(IGM_Object gM_Object, bool closed = false)
        {
            GM_Surface surf = gM_Object as GM_Surface;
            if (surf != null)
            {
                return GetShape(surf);
            }

            GM_CompositeCurve gm_cc = gM_Object as GM_CompositeCurve;
            if (gm_cc != null)
            {
                return GetShape(gm_cc, closed);
            }

            GM_Curve gm_c = gM_Object as GM_Curve;
            if (gm_c != null)
            {
                return GetShape(gm_c, closed);
            }

            GM_MultiPoint mpt = gM_Object as GM_MultiPoint;
            if (mpt != null)
            {
                return GetShape(mpt);
            }

            GM_Point pt = gM_Object as GM_Point;
            if (pt != null)
            {
                return GetShapePoint(pt);
            }

            return null;
        }

        /// <summary>
        /// Concatenates the exterior ring's curves into a single polygon part. Circle segments are
        /// skipped, and only Loxodromic curves add points, and only when the ring's UsageIndicator
        /// is Exterior. A ring with no such curves yields a polygon with one empty part, and an
        /// exception leaves shp null.
        /// </summary>
        public static Shape GetShape(GM_Surface gM_Surface)
        {
            Shape shp = null;
            try
            {
                List<GPoint[]> parts = new List<GPoint[]>();

                List<GPoint> pts = new List<GPoint>();

                GM_Ring gR = gM_Surface.Exterior;

                for (int j = 0; j < gR.Curves.Count; j++)
                {

                    GM_Curve gC = gR.Curves[j];

                    if (gC.Curve_Segment is GM_CircleByCenterPoint) { continue; }

                    GPoint[] gPoints = S100ShapeBuilder.GetCurveBoundary(gC);

                    if (gC.Interpolation == Quamero.Data.S101.Interpolation.Loxodromic)
                    {

                        if (gC.Orientation == Quamero.Data.S101.Orientation.Reverse)
                        {
                            // Reversed curves are flipped so that consecutive curves join end to
                            // start in the combined part.
                            gPoints = gPoints.Reverse().ToArray();
                        }

                        if (gR.UsageIndicator == Quamero.Data.S101.UsageIndicator.Exterior)
                        {
                            pts.AddRange(gPoints);
                        }
                    }

                }

                parts.Add(pts.ToArray());

                shp = new Shape(ShapeType.Polygon, parts.ToArray());

            }
            catch { }

            return shp;
        }
        public static Shape GetShape(GM_MultiPoint gM_MultiPoint)
        {
            Shape shp = new Shape(ShapeType.MultiPoint, 0);

            // The array is sized to the source count; entries that are not GM_Point3 stay at their
            // default value, so positions still line up with the source list.
            GPoint3[] GPoint3s = new GPoint3[gM_MultiPoint.Points.Count];
            for (int j = 0; j < gM_MultiPoint.Points.Count; j++)
            {


                GM_Point3 gPt = gM_MultiPoint.Points[j] as GM_Point3;
                if (gPt != null)
                {

                    GPoint3 gPt3 = S100ShapeBuilder.GetPoint(gPt);

                    GPoint3s[j] = gPt3;
                }

            }
            shp.Points3 = GPoint3s;
            shp.CalcExtents();
            return shp;
        }

        public static Shape GetShape(GM_CompositeCurve gM_CompositeCurve, bool closed = false)
        {
            Shape shp = null;

            // Each curve becomes its own part in source order, reversed when its orientation is
            // Reverse; closed turns the parts into polygon rings instead of polyline parts.
            GPoint[][] gCurves = new GPoint[gM_CompositeCurve.Curves.Count][];
            for (int i = 0; i < gM_CompositeCurve.Curves.Count; i++)
            {
                GM_Curve gC = gM_CompositeCurve.Curves[i];

                GPoint[] gPoints = S100ShapeBuilder.GetCurveBoundary(gC);

                if (gC.Orientation == Quamero.Data.S101.Orientation.Reverse)
                {
                    gPoints = gPoints.Reverse().ToArray();
                }

                gCurves[i] = gPoints;
            }

            if (closed)
            {
                shp = new Shape(ShapeType.Polygon, gCurves);
            }
            else
            {
                shp = new Shape(ShapeType.PolyLine, gCurves);
            }


            shp.CalcExtents();

            return shp;
        }

        public static Shape GetShape(GM_Curve curve, bool closed)
        {
            Shape shp = null;

            if (closed)
            {
                shp = new Shape(ShapeType.Polygon, 0);
            }
            else
            {
                shp = new Shape(ShapeType.PolyLine, 0);
            }

            // The curve's boundary points become the shape's only point list; the shape type
            // depends only on closed.
            shp.Points = S100ShapeBuilder.GetCurveBoundary(curve);

            shp.CalcExtents();

            return shp;
        }

        public static GPoint[] GetCurveBoundary(GM_Curve curve)
        {
            // If a point conversion throws, the loop stops and later entries stay at their default
            // value; the partly filled array is still returned.
            GPoint[] gPoints = new GPoint[curve.Boundary.Count];
            try
            {
                for (int j = 0; j < curve.Boundary.Count; j++)
                {

                    GPoint gPt = S100ShapeBuilder.GetPoint(curve.Boundary[j]);

                    gPoints[j] = gPt;

                }
            }
            catch { }

            return gPoints;
        }

        public static Shape GetShapePoint(IGM_Object pt)
        {
            Shape shp = new Shape(ShapeType.Point, 0);
            // A GM_Point3 keeps its Z value in Points3; any other object is cast to GM_Point and
            // stored as a 2D point in Points.
            if (pt as GM_Point3 is not null)
            {
                shp.Points3 = new GPoint3[1];
                shp.Points3[0] = S100ShapeBuilder.GetPoint(pt as GM_Point3);
            }
            else
            {
                shp.Points = new GPoint[1];
                shp.Points[0] = S100ShapeBuilder.GetPoint(pt as GM_Point);
            }

            shp.CalcExtents();

            return shp;
        }

        public static GPoint GetPoint(GM_Point pt)
        {
            // Only X and Y are copied, so any height on the source is dropped.
            return new GPoint(pt.X, pt.Y);
        }

        public static GPoint3 GetPoint(GM_Point3 pt)
        {
            return new GPoint3(pt.X, pt.Y, pt.Z);
        }
    }
}
