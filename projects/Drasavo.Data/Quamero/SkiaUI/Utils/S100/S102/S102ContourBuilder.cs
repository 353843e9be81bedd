/*
 * Traces contour lines at one depth value through a gridded surface and returns them as lists of
 * geographic points. The grid comes either from a BathymetryCoverage, analysed with
 * S102ContourFinder, or from a raw float array, analysed with ContourFinder; a null coverage field
 * selects the raw path everywhere. AnalyseGrid must run before GetContours. GetContours collects
 * the finder's contours and maps each edge crossing from cell indices to coordinates using origin,
 * Dx, Dy and SampleRate.
 */
using Drasavo.Data.Contours;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.SkiaUI.S101ENCProvider;
using SkiaSharp;
using System;
using System.Collections.Generic;

namespace Quamero.SkiaUI.Utils.S100.S102
{
    public class S102ContourBuilder
    {
        /// <summary>
        /// Copied into the finder by AnalyseGrid, so later changes do not reach the current finder,
        /// but they do affect the scaling in BuildGeoContours when GetContours runs.
        /// </summary>
        public int SampleRate { get; set; } = 1;

        private readonly float fillValue;

        private S102ContourFinder s102Finder;
        private ContourFinder finder;

        private BathymetryCoverage coverage;

        private float[,] rawData;

        private int NX;
        private int NY;

        private GM_Point origin;

        private double Dx;
        private double Dy;

        public S102ContourBuilder(BathymetryCoverage coverage)
        {
            this.coverage = coverage;

            this.fillValue = (float)coverage.FillValue;
            this.NX = coverage.NX;
            this.NY = coverage.NY;
            this.origin = coverage.origin;
            this.Dx = coverage.Dx;
            this.Dy = coverage.Dy;
        }

        /// <summary>
        /// The first array dimension is taken as X (NX) and the second as Y (NY); fillValue,
        /// 1000000 unless given, is passed on to the finder.
        /// </summary>
        public S102ContourBuilder(float[,] data, GM_Point origin, double dx, double dy, float fillValue = 1000000)
        {
            this.rawData = data;

            this.fillValue = fillValue;
            this.NX = data.GetLength(0);
            this.NY = data.GetLength(1);
            this.origin = origin;

            this.Dx = dx;
            this.Dy = dy;
        }

        /// <summary>
        /// An Action describing how to handle the discovery of Segments
        /// </summary>
        public Action<Drasavo.Data.Contours.Cell, Drasavo.Data.Contours.Edge> SegmentFound { get; set; }

        /// <summary>
        /// Runs the whole-grid analysis and converts its result in one step.
        /// </summary>
        public List<List<GM_Point>> BuildContours(float contourValue)
        {

            this.AnalyseGrid(contourValue);

            return this.GetContours();
        }

        public void AnalyseGrid(float contourValue)
        {
            if (coverage == null)
            {
                finder = new ContourFinder(rawData, contourValue, fillValue)
                {
                    SegmentFound = this.SegmentFound,
                    SampleRate = this.SampleRate
                };
                finder.AnalyseGrid();
            }
            else
            {
                s102Finder = new S102ContourFinder(coverage.Values, contourValue, fillValue)
                {
                    SegmentFound = this.SegmentFound,
                    SampleRate = this.SampleRate
                };
                s102Finder.AnalyseGrid();
            }
        }
        /// <summary>
        /// Bounds are clamped: a negative x0 or y0 becomes 0, and a negative or too large x1 or y1
        /// becomes NX or NY. Example: with NX 100, x0 = -1 and x1 = -1 give the full range 0 to
        /// 100.
        /// </summary>
        public void AnalyseGrid(float contourValue, int x0, int y0, int x1, int y1)
        {
            // Sanitise the 'optional' args.
            if (x0 < 0) x0 = 0;
            if (x1 < 0 || x1 > NX) x1 = NX;
            if (y0 < 0) y0 = 0;
            if (y1 < 0 || y1 > NY) y1 = NY;

            if (coverage == null)
            {
                finder = new ContourFinder(rawData, x0, y0, x1, y1, contourValue, fillValue)
                {
                    SegmentFound = this.SegmentFound,
                    SampleRate = this.SampleRate
                };
                finder.AnalyseGrid();
            }
            else
            {
                s102Finder = new S102ContourFinder(coverage.Values, x0, y0, x1, y1, contourValue, fillValue)
                {
                    SegmentFound = this.SegmentFound,
                    SampleRate = this.SampleRate
                };
                s102Finder.AnalyseGrid();
            }
        }

        /// <summary>
        /// Returns the contours found during the last grid analysis operation
        /// as a list of lists of 'vertices'.
        /// </summary>
        public List<List<GM_Point>> GetContours()
        {
            if (finder == null && s102Finder == null)
                throw new InvalidOperationException("AnalyseGrid must be called");

            List<Drasavo.Data.Contours.Contour> dataContours;
            if (coverage == null)
            {
                dataContours = finder.CompleteGeneration();
                return BuildGeoContours(dataContours);
            }

            var contour = s102Finder.CompleteGeneration();
            return BuildGeoContours(contour);
        }

        /// <summary>
        /// Converts the given contours to lists of geographic 'vertices'.
        /// </summary>
        private List<List<GM_Point>> BuildGeoContours(List<Drasavo.Data.Contours.Contour> dataContours)
        {
            // Each crossing's cell index is offset along the crossed edge by crossesAt, scaled by
            // SampleRate, and then mapped linearly to coordinates. Example: cell (10, 4), Right
            // edge, crossesAt 0.25 and SampleRate 2 give crossX 12 and crossY 4.5, so the point is
            // (ox + 12 Dx, oy + 4.5 Dy).
            float ox = origin.X;
            float oy = origin.Y;

            var contours = new List<List<GM_Point>>();

            foreach (var contour in dataContours)
            {
                var crossings = new List<GM_Point>();

                foreach (var crossing in contour.Crossings)
                {
                    double crossX = crossing.cell.x;
                    double crossY = crossing.cell.y;

                    // Left and Bottom edges lie at the cell's own x or y; Right and Top lie one
                    // sample step further, so SampleRate is added to x or y.
                    switch (crossing.edge)
                    {
                        case Edge.Left:
                            crossY += crossing.crossesAt * SampleRate; break;
                        case Edge.Right:
                            crossY += crossing.crossesAt * SampleRate;
                            crossX += SampleRate;
                            break;
                        case Edge.Bottom:
                            crossX += crossing.crossesAt * SampleRate; break;
                        case Edge.Top:
                            crossX += crossing.crossesAt * SampleRate;
                            crossY += SampleRate;
                            break;
                    }

                    var point = new GM_Point(ox + Dx * crossX, oy + Dy * crossY);
                    crossings.Add(point);
                }
                contours.Add(crossings);
            }
            return contours;
        }
    }

    /// <summary>
    /// Holds a segment's start and end points and an intersection point, as given to the
    /// constructor.
    /// </summary>
    public struct S102ContourSegment
    {
        public GPoint start;
        public GPoint end;
        public GPoint intersection;

        public S102ContourSegment(GPoint start, GPoint end, GPoint intersection)
        {
            this.start = start;
            this.end = end;
            this.intersection = intersection;
        }
    }
}
