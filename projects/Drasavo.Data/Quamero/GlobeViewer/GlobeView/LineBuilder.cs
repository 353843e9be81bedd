/*
 * Collects latitude/longitude TextPoints for one line or ring, works out their bounding box, and
 * turns them into a Line. Adding or changing points never touches the bounds. The bounds change
 * only through ComputeBounds and its two variants, which ToPolyline and, by default,
 * ToClosedPolyline call first. ComputeBounds uses the rectangle variant, which can mark the box as
 * crossing the date line, for up to four points, and plain accumulation into Bounds for more.
 */
using System.Collections.Generic;
using System;
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using System.Numerics;

namespace Quamero.GlobeViewer.GlobeView
{
    public class LineBuilder
    {
        private List<TextPoint> points = new List<TextPoint>();
        private Bounds bounds = new Bounds();
        private string name = string.Empty;

        public LineBuilder()
        {
        }

        public LineBuilder(IEnumerable<TextPoint> points)
        {
            this.points.AddRange(points);
            // Only this constructor computes bounds by itself; the empty constructor leaves Bounds
            // as constructed.
            ComputeBounds();
        }

        //=============================== Management ===============================

        public void Reset()
        {
            points.Clear();
            bounds.Reset();
        }

        //=============================== Lat/Lon ===============================

        public void AddPoint(double latitude, double longitude)
        {
            AddPoint((float)latitude, (float)longitude);
        }


        public void AddPoint(float latitude, float longitude)
        {
            var tp = new TextPoint(latitude, longitude);
            points.Add(tp);
        }

        public void AddPoint(TextPoint point)
        {
            // Stores a new TextPoint built from the argument rather than the argument itself.
            points.Add(new TextPoint(point));
        }

        /// <summary>
        /// This is the live list; changes made through it also leave the bounds untouched.
        /// </summary>
        public List<TextPoint> Points { get { return points; } }

        public TextPoint Point(int index)
        {
            return points[index];
        }

        public void SetPoint(int index, float latitude, float longitude)
        {
            points[index] = new TextPoint(latitude, longitude);
        }

        public int PointCount { get { return points.Count; } }

        public TextPoint FirstPoint
        {
            get
            {
                // An empty builder yields default(TextPoint) here, whereas LastPoint throws
                // ArgumentOutOfRangeException.
                if (points.Count > 0)
                    return points[0];
                else
                    return default(TextPoint);
            }
        }

        public TextPoint LastPoint
        {
            get { return points[points.Count - 1]; }
        }

        //=============================== Bounds ===============================

        public Bounds Bounds
        {
            get { return bounds; }
        }

        public Bounds ComputeBounds()
        {
            // Four points or fewer, such as a rectangle's corners, take the date-line-aware path;
            // five or more are accumulated plainly.
            if (points.Count <= 4)
                ComputeRectangleBounds();
            else
                ComputePolygonBounds();

            return bounds;
        }

        public Bounds ComputePolygonBounds()
        {
            bounds.Reset();

            for (var pi = 0; pi < points.Count; pi++)
            {
                var point = points[pi];
                bounds.Add(point);
            }

            return bounds;
        }

        public Bounds ComputeRectangleBounds()
        {
            // The start values lie outside any valid latitude or longitude, so the first point
            // replaces all four. With no points, they remain in the bounds.
            bounds.TopLatitude = -99;
            bounds.LeftLongitude = 999;
            bounds.BottomLatitude = 99;
            bounds.RightLongitude = -999;

            for (var pi = 0; pi < points.Count; pi++)
            {
                var point = points[pi];

                if (point.Longitude < bounds.LeftLongitude)
                    bounds.LeftLongitude = point.Longitude;
                if (point.Longitude > bounds.RightLongitude)
                    bounds.RightLongitude = point.Longitude;

                if (point.Latitude > bounds.TopLatitude)
                    bounds.TopLatitude = point.Latitude;
                if (point.Latitude < bounds.BottomLatitude)
                    bounds.BottomLatitude = point.Latitude;
            }

            // work out shortest way around the world
            var halfway = bounds.DLong(bounds.LeftLongitude, 180);
            var leftToRight = bounds.DLong(bounds.LeftLongitude, bounds.RightLongitude);

            // Only a box spanning negative to positive longitude can flip. For example, left -170
            // and right 170 become left 170 and right -170, flagged CrossesDateLine, when DLong
            // from left to 180 is smaller than DLong from left to right.
            if (bounds.LeftLongitude < 0 && bounds.RightLongitude > 0 && halfway < leftToRight)
            {
                var leftLong = bounds.LeftLongitude;
                bounds.LeftLongitude = bounds.RightLongitude;
                bounds.RightLongitude = leftLong;
                bounds.CrossesDateLine = true;
            }

            return bounds;
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public void CloseLine()
        {
            if (points.Count > 0)
            {
                // Uses exact float comparison, so a last point that differs even slightly from the
                // first gets a copy of the first appended.
                if (FirstPoint.Latitude != LastPoint.Latitude || FirstPoint.Longitude != LastPoint.Longitude)
                    AddPoint(FirstPoint.Latitude, FirstPoint.Longitude);
            }
        }

        public Line ToPolyline()
        {
            ComputeBounds();

            Line poly = null;
            // Any exception from the Line constructor is swallowed and replaced by new Line(0).
            try
            {
                poly = new Line(this);
            }
            catch (Exception)
            {
                return new Line(0);
            }
            return poly;
        }

        public Line ToClosedPolyline(bool computeBound = true)
        {
            // Bounds are taken before CloseLine appends the closing point; that point repeats the
            // first, so it cannot widen them.
            if (computeBound)
                ComputeBounds();

            Line poly = null;
            try
            {
                // CloseLine changes this builder, so the closing point stays in Points after the
                // call.
                CloseLine();
                poly = new Line(this);
            }
            catch (Exception)
            {
                return new Line(0);
            }
            return poly;
        }
    }
}
