using System;
using System.Collections.Generic;
using System.Linq;

using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// The operational area: the latitudes the view can show, ±MaxLatitude (Mercator diverges at
    /// the poles; the ENC manager's world coverage stops at the same ±85°). The route adorner and
    /// the monitoring adorner highlight what lies outside it.
    /// </summary>
    public partial class GlobePresenter
    {
        // --- operational area

        /// <summary>
        /// The polygon (x longitude, y latitude) north of the operational area.
        /// </summary>
        public List<GPoint> GetOutsideOperationalAreaNorth()
        {
            return new List<GPoint>
            {
                new GPoint(-180.0, MaxLatitude),
                new GPoint(180.0, MaxLatitude),
                new GPoint(180.0, 90.0),
                new GPoint(-180.0, 90.0),
            };
        }

        /// <summary>
        /// The parts of a polyline (x longitude, y latitude) that lie north or south of the
        /// operational area, one line per part. Legs are cut where they cross the limit, in
        /// projected coordinates, so a rhumb-line leg is cut where it is drawn.
        /// </summary>
        public List<GlobeData.Line> GetClippedLinesOutSideOperationalArea(IEnumerable<GPoint> points)
        {
            var result = new List<GlobeData.Line>();
            var list = points?.ToList() ?? new List<GPoint>();
            var projection = GlobeData.Projection;
            double limitY = projection.Project(0, MaxLatitude).y;
            LineBuilder part = null;

            for (int i = 0; i < list.Count; i++)
            {
                GPoint p = list[i];
                GPoint projected = projection.Project(p);
                int side = Side(projected.y, limitY);

                if (i > 0)
                {
                    GPoint prev = list[i - 1];
                    GPoint prevProjected = projection.Project(prev);
                    int prevSide = Side(prevProjected.y, limitY);
                    if (prevSide != side)
                    {
                        // The leg crosses one or both limits: cut it at each crossing in turn.
                        foreach (double y in new[] { limitY, -limitY }.OrderBy(y => prevSide == 1 ? -y : y))
                        {
                            if ((prevProjected.y - y) * (projected.y - y) < 0)
                            {
                                double t = (y - prevProjected.y) / (projected.y - prevProjected.y);
                                GPoint cut = projection.Deproject(new GPoint(prevProjected.x + t * (projected.x - prevProjected.x), y));
                                if (part != null)
                                {
                                    part.AddPoint(cut.y, cut.x);
                                    result.Add(part.ToPolyline());
                                    part = null;
                                }
                                else
                                {
                                    part = new LineBuilder();
                                    part.AddPoint(cut.y, cut.x);
                                }
                            }
                        }
                    }
                }

                if (side != 0)
                {
                    if (part == null)
                    {
                        part = new LineBuilder();
                    }
                    part.AddPoint(p.y, p.x);
                }
            }

            if (part != null && part.Points.Count() > 1)
            {
                result.Add(part.ToPolyline());
            }

            return result;
        }

        /// <summary>
        /// 1 north of the operational area, -1 south of it, 0 inside.
        /// </summary>
        private static int Side(double projectedY, double limitY)
        {
            if (projectedY > limitY)
            {
                return 1;
            }
            if (projectedY < -limitY)
            {
                return -1;
            }
            return 0;
        }
    }
}
