using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Navigation
{
    /// <summary>
    /// A mariner's line: an ordered list of points drawn by the user, with its display settings.
    /// Each point knows its line, and a change to the line is reported through OnUpdate.
    /// </summary>
    [Serializable]
    public class Line
    {
        // --- points

        private List<LinePoint> linePoints = new List<LinePoint>();

        public Line()
        {
        }

        public Line(IEnumerable<LinePoint> points)
        {
            foreach (var point in points)
                Add(point);
        }

        public List<LinePoint> LinePoints
        {
            get { return linePoints; }
            set
            {
                linePoints = value ?? new List<LinePoint>();
                foreach (var point in linePoints)
                    point.Line = this;
            }
        }

        public int Count => linePoints.Count;

        public int IndexOf(LinePoint point)
        {
            return linePoints.IndexOf(point);
        }

        public void Add(LinePoint point)
        {
            point.Line = this;
            linePoints.Add(point);
            NotifyObservers();
        }

        public void Insert(int index, LinePoint point)
        {
            point.Line = this;
            linePoints.Insert(index, point);
            NotifyObservers();
        }

        public void Remove(LinePoint point)
        {
            if (linePoints.Remove(point))
            {
                if (SelectedLinePoint == point)
                    SelectedLinePoint = null;
                point.Line = null;
                NotifyObservers();
            }
        }

        public IEnumerable<GPoint> AsGPPoints()
        {
            return linePoints.Select(p => p.Point).ToList();
        }

        // --- editing state

        [XmlIgnore]
        public LinePoint SelectedLinePoint { get; set; }

        [XmlIgnore]
        public int InsertIndex { get; set; } = -1;

        [XmlIgnore]
        public LineCollection LineCollection { get; set; }

        /// <summary>
        /// One-based position in the owning collection, or -1 for a line with no collection.
        /// </summary>
        [XmlIgnore]
        public int Number
        {
            get
            {
                if (LineCollection != null)
                    return LineCollection.IndexOf(this) + 1;
                return -1;
            }
        }

        // --- display

        public string ObjectName { get; set; } = "Line";

        public string Description { get; set; } = string.Empty;

        public string ColourString { get; set; } = "#FF000000";

        public LineStyle LineStyle { get; set; } = LineStyle.Solid;

        public double Thickness { get; set; } = 1;

        public double Opacity { get; set; } = 1;

        /// <summary>
        /// The paint the line adorner built for this line (an SKPaint), kept until the theme
        /// changes.
        /// </summary>
        [XmlIgnore]
        public object BrushCache { get; set; }

        /// <summary>
        /// Drops the cached paint, so the next draw builds it in the new theme's colours.
        /// </summary>
        public void ThemeChanged()
        {
            BrushCache = null;
        }

        /// <summary>
        /// A complete line is closed: it is drawn as a polygon.
        /// </summary>
        public bool IsComplete { get; set; }

        /// <summary>
        /// Marks the line as a danger to navigation, so route validation reports it.
        /// </summary>
        public bool IsDangerHighlight { get; set; }

        /// <summary>
        /// The route leg the line belongs to; zero for lines that belong to no leg.
        /// </summary>
        public int SortIndex { get; set; }

        [XmlIgnore]
        public Action OnUpdate { get; set; }

        public void NotifyObservers()
        {
            if (LineCollection != null)
                LineCollection.Modified = true;

            OnUpdate?.Invoke();
        }
    }
}
