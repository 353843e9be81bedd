/*
 * Measures how far a test point lies from a polyline held in projected coordinates, returning the
 * nearest distance, a signed side, the nearest point and a fractional vertex parameter. The
 * constructor fixes the line, a projection and a dateline, and the dateline setter builds a
 * LineSplitter to match it. For each segment, the ends are deprojected and split at the dateline,
 * so a segment crossing it is measured using only the piece on the test point's side. The test x
 * is also shifted by the dateline range when the foot of the perpendicular lies across the line
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Query
{
    public class ClosestApproach
    {
        /// <summary>
        /// Outcome of one query. beforeStart is left true when the winning measurement was to a
        /// segment's start vertex, or when no segment ever won.
        /// </summary>
        public class Result
        {
            public double distance;
            /// <summary>
            /// Perpendicular distance with its side kept. It is positive when the point is to the
            /// left of the segment direction, taking x to the right and y up, as the cross product
            /// further down shows.
            /// </summary>
            public double signedDistance;
            /// <summary>
            /// Position along the line in vertex units. The whole part is the segment index and the
            /// fraction is the share along that segment; for example, 2.25 is a quarter of the way
            /// along the third segment.
            /// </summary>
            public double parameter;
            public GPoint closestPoint;
            public bool beforeStart;
            public bool afterEnd;

            public Result()
            {
                distance = 0;
                parameter = 0;
                closestPoint = new GPoint();
                beforeStart = true;
                afterEnd = false;
            }
        }

        private readonly IProjection projection;
        private readonly IEnumerable<GPoint> refLine;
        private Dateline dateline;
        private LineSplitter splitter;

        public Dateline Dateline
        {
            get { return dateline; }
            // Setting the dateline also rebuilds the splitter from its limits, so the two stay in
            // step. The constructor assigns through this property so that the splitter exists
            // before any query runs.
            set
            {
                dateline = value;
                splitter = new LineSplitter(dateline.WesternLimit, dateline.EasternLimit);
            }
        }

        public IEnumerable<GPoint> ReferenceLine
        {
            get { return refLine; }
        }

        /// <summary>
        /// Needs at least two points, or it throws ArgumentException. A null projection falls back
        /// to NullProjection and a null dateline to -180..180. The line reference is stored as
        /// given and is enumerated again on each query.
        /// </summary>
        public ClosestApproach(IEnumerable<GPoint> line, IProjection projection = null, Dateline dateline = null)
        {
            if (line.Count() < 2)
                throw new System.ArgumentException("Not enough points on line");

            refLine = line;

            this.projection = projection ?? new NullProjection();

            Dateline = dateline != null ? dateline : new Dateline(-180, 180);
        }

        /// <summary>
        /// x and y must be in the same projected units as the reference line points. Each vertex
        /// after the first closes a segment with the previous one, and the smallest distance over
        /// all segments wins. Because the comparisons are strict, a tie keeps the earlier segment.
        /// </summary>
        public Result PointClosestApproach(double x, double y, string callingMethod = "")
        {
            Result result = new Result();

            GPoint segStart, segEnd = new GPoint();

            bool first = true;
            int segmentIndex = 0;
            result.distance = double.MaxValue;

            int q = 0;
            double testX = x;
            foreach (GPoint p in refLine)
            {
                if (first)
                {
                    first = false;
                    segEnd = p;
                    result.closestPoint = p;
                }
                else
                {
                    // As the line processed has already been clipped by SENC boundaries
                    // THIS *BIT OF CODE* ALSO HANDLE SPLITS ACROSS BOUNDARY DATELINES; E.G., ROUTES CROSSING FROM -179 TO 179 LONG
                    // THIS MEANS THAT THE POSITION BEING TESTED ALSO NEEDS TO BE ADJUSTED IF IT'S SITUATED ACTUALLY WITHIN THIS REGION
                    q++;
                    segStart = segEnd;
                    segEnd = p;

                    // The deprojected ends and point are only used to decide dateline handling.
                    // The distance arithmetic below stays in projected units.
                    GPoint segStartDep = projection.Deproject(segStart);
                    GPoint segEndDep = projection.Deproject(segEnd);
                    GPoint ptDep = projection.Deproject(x, y);

                    segStartDep.x = GeogPosition.NormalizeLongtitude(segStartDep.x);
                    segEndDep.x = GeogPosition.NormalizeLongtitude(segEndDep.x);

                    // One piece means the segment does not cross the dateline, and it is used as
                    // is. Otherwise piece 0 is used when NumericalCrossing reports no crossing
                    // between the segment start and the test point, and piece 1 when it reports
                    // any crossing.
                    List<GPoint[]> splitSegment = splitter.SplitAcrossDateLine(segStartDep, segEndDep);

                    GPoint segStartProjToUse;
                    GPoint segEndProjToUse;

                    if (splitSegment.Count == 1)
                    {
                        segStartProjToUse = segStart;
                        segEndProjToUse = segEnd;
                    }
                    else
                    {
                        DatelineCrossing dateCrossStart = this.dateline.NumericalCrossing(segStartDep.x, ptDep.x);
                        switch (dateCrossStart)
                        {
                            case DatelineCrossing.None:
                            {
                                segStartProjToUse = projection.Project(splitSegment[0][0]);
                                segEndProjToUse = projection.Project(splitSegment[0][1]);
                                break;
                            }
                            default:
                            {
                                segStartProjToUse = projection.Project(splitSegment[1][0]);
                                segEndProjToUse = projection.Project(splitSegment[1][1]);
                                break;
                            }
                        }
                    }

                    double vx = segEndProjToUse.x - segStartProjToUse.x;
                    double vy = segEndProjToUse.y - segStartProjToUse.y;
                    double lenSqr = (vx * vx) + (vy * vy);
                    double wx = x - segStartProjToUse.x;
                    double wy = y - segStartProjToUse.y;

                    // closeness is the projection of w onto v as a fraction of the segment: below
                    // 0 the foot falls before the start, and above 1 it falls past the end. For
                    // example, start (0,0), end (4,0) and point (1,3) give 4/16 = 0.25 and a foot
                    // at (1,0). A zero-length segment gives NaN, which fails both range tests
                    // below and lands in the past-end case.
                    double closeness = ((wx * vx) + (wy * vy)) / lenSqr;

                    double closex = segStartProjToUse.x + closeness * vx;
                    double closey = segStartProjToUse.y + closeness * vy;

                    GPoint cpDeproj = projection.Deproject(closex, closey);
                    // Compares the longitudes of the test point and the foot. When they lie on
                    // opposite sides, the shift below makes wx measure across the dateline rather
                    // than around the world.
                    DatelineCrossing dateCross = this.dateline.NumericalCrossing(ptDep.x, cpDeproj.x);
                    // The test x is shifted by a dateline range in the same direction as the
                    // crossing. x is restored before the next segment is measured.
                    switch (dateCross)
                    {
                        case DatelineCrossing.EastToWest:
                            x -= this.dateline.Range;
                            wx -= this.dateline.Range;
                            break;

                        case DatelineCrossing.WestToEast:
                            x += this.dateline.Range;
                            wx += this.dateline.Range;
                            break;
                    }

                    // The cross product of v and w divided by |v| is the signed perpendicular
                    // distance. In the example above it is (4*3 - 0*1)/4 = 3, which is positive
                    // for a point left of the direction.
                    double dx = (vx * wy - vy * wx) / Math.Sqrt(lenSqr);

                    // Before the start, the distance is the straight line to segStart itself, but
                    // the sign still comes from the perpendicular side.
                    if (closeness < 0)
                    {
                        int sign = dx >= 0 ? 1 : -1;
                        dx = Math.Sqrt(wx * wx + wy * wy);
                        if (dx < result.distance)
                        {
                            result.signedDistance = sign * dx;
                            result.distance = dx;
                            result.closestPoint = segStart;
                            result.parameter = segmentIndex;
                            result.beforeStart = closeness < 1.0;
                        }
                    }
                    else if (closeness <= 1.0)
                    {
                        double absdx = Math.Abs(dx);
                        if (absdx < result.distance)
                        {
                            result.signedDistance = dx;
                            result.distance = absdx;
                            // The interior case is the only one that records a new point (the
                            // foot) rather than a vertex, and it clears both end flags.
                            result.closestPoint = new GPoint(closex, closey);
                            result.parameter = segmentIndex + closeness;
                            result.beforeStart = false;
                            result.afterEnd = false;
                        }
                    }
                    else
                    {
                        // Subtracting v turns w into the offset from segEnd, so this is the
                        // straight-line distance to the end vertex.
                        wx -= vx;
                        wy -= vy;
                        int sign = dx >= 0 ? 1 : -1;
                        dx = Math.Sqrt(wx * wx + wy * wy);
                        if (dx < result.distance)
                        {
                            result.signedDistance = sign * dx;
                            result.distance = dx;
                            result.closestPoint = segEnd;
                            result.parameter = segmentIndex + 1;
                            result.beforeStart = false;
                            // afterEnd is set only when this end vertex is the final point of the
                            // whole line; Count() walks the sequence again each time.
                            result.afterEnd = (result.parameter == refLine.Count() - 1);
                        }
                    }
                    
                    x = testX;
                    ++segmentIndex;
                }
            }

            return result;
        }
    }
}
