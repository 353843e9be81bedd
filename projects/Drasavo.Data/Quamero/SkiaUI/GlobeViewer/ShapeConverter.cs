/*
 * Converts shapes and point lists between geographic, projected and pixel coordinates through a
 * GIS view, and builds SkiaSharp paths from them. Pixel positions come from the view's
 * GetPixelPoint or GetPixelPointFromProjected, and GetPointsFromPath reverses the mapping with
 * GetGeographicPoint, so each result depends on the state of the view at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SkiaSharp;
using Drasavo.Data;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{

    public class ShapeConverter
    {
        IGISView gISView;
        public SKRect Bounds
        {
            get
            {
                // Read from the view on each access, so it follows the view as it changes.
                var bounds = GISView.GetPixelBounds();
                return new SKRect((float)bounds.left,
                    (float)bounds.bottom,
                    (float)bounds.right,
                    (float)bounds.top);
            }
        }
        public bool Contains(SKPoint[]pts)
        {
            // Returns true as soon as any point lies inside Bounds; an empty array gives false.
            foreach(var pt in pts)
            {
                if (Bounds.Contains(pt))
                    return true;
            }
            return false;
        }
        public ShapeConverter(IGISView view)
        {
            this.gISView = view;
        }
        public List<SKPoint[]> GetSKPointsFromShape(Shape shape)
        {
            var skPoints = new List<SKPoint[]>();
            // Each part becomes its own array of pixel points, kept in part order.
            for (int p = 0; p < shape.Parts.Count(); p++)
            {
                var part = shape.Parts[p];
                var spart = new SKPoint[part.Length];
                for (int i = 0; i < part.Count(); i++)
                {
                    GPoint ptn = part[i];
                    spart[i] = PointAdapter.Convert(this.GISView.GetPixelPoint(ptn));
                }
                skPoints.Add(spart);
            }
            return skPoints;
        }
        public SKPath CreatePathFromPoints(IEnumerable<GPoint> pts, bool closed = true)
        {
            var path = new SKPath();
            // pts is enumerated twice, once to count and once to fill, so it must yield the same
            // points both times.
            var spoints = new SKPoint[pts.Count()];
            int i = 0;
            foreach (var pt in pts)
            {
                spoints[i] = PointAdapter.Convert(this.GISView.GetPixelPoint(pt));
                ++i;
            }
            path.AddPoly(spoints,closed);
            return path;
        }
        public SKPath GetPolygonPathFromShape(Shape shape)
        {
            var pts = this.GetSKPointsFromShape(shape);
            var skPath = new SKPath();
            // With Winding fill, a point is filled when the winding count of the contours around
            // it is non-zero.
            skPath.FillType = SKPathFillType.Winding;
            int i = 0;
            foreach (var p in pts)
            {
                if (i==0)
                    skPath.AddPoly(p);
                skPath.AddPoly(p);
            }
            return skPath;
        }
        public SKPath GetLinePathFromShape(Shape shape)
        {
            // Only the first part is used, as an open polyline; a shape with no parts makes pts[0]
            // throw.
            var pts = this.GetSKPointsFromShape(shape);
            var skPath = new SKPath();
            skPath.AddPoly(pts[0], false);
            return skPath;
        }

        public GPoint[] GetPointsFromPath(SKPath sKPath)
        {
            // Each path point is taken as a pixel position and mapped back to a geographic point,
            // keeping the path's point order.
            var points = new GPoint[sKPath.Points.Length];
            for (int i = 0; i < sKPath.Points.Length; i++)
            {
                var sPt = sKPath.Points[i];
                var gPt = GISView.GetGeographicPoint(sPt.X, sPt.Y);
                points[i] = gPt;
            }
            return points;
        }

        public SKPath GetPixelPathFromProjectedPath(SKPath projectedPath)
        {
            //must be projected coordinates
            var points = new SKPoint[projectedPath.Points.Length];
            int i = 0;
            foreach(var pt in projectedPath.Points)
            {
                // Path points are read as projected x and y values, not as pixels or geographic
                // coordinates.
                var gpt = new GPoint { x = pt.X, y = pt.Y };
                points[i] = PointAdapter.Convert( this.GISView.GetPixelPointFromProjected(gpt));
                ++i;
            }
            var skPath = new SKPath();
            // The result is always added as an open polyline.
            skPath.AddPoly(points,false);
            return skPath;
        }

        public IGISView GISView
        {
            get { return gISView; }
        }
    }
}
