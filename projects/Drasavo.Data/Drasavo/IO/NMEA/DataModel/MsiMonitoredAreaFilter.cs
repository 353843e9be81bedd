/*
 * Picks out the MSI items that fall within either of two zones: the cross-track zone, supplied by
 * an InstrumentPanel callback, and the route-monitoring region. TestZone checks each zone in turn
 * with a PolygonTester. Polylines are tested for intersection and points for coincidence, after
 * Mercator projection. A shared HashSet gathers the hits, so an item inside both zones is returned
 * once.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.Data.Serialisation;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.Spatial;
using System.Collections.Generic;
using System.Linq;

namespace Drasavo.IO.NMEA.DataModel
{
    public class MsiMonitoredAreaFilter
    {
        /// <summary>
        /// The output order comes from the HashSet, not from inputList.
        /// </summary>
        public List<IMsi> Filter(List<IMsi> inputList)
        {
            HashSet<IMsi> results = new HashSet<IMsi>();
            List<GPoint> points = CrossTrackZone;
            TestZone(inputList, results, points);

            points = MonitoringZone;
            TestZone(inputList, results, points);

            return results.ToList();
        }

        private List<GPoint> MonitoringZone
        {
            get
            {
                List<GPoint> mPoints = new List<GPoint>();
                // Without a panel or route monitoring the zone is empty; otherwise each region
                // point is projected to Mercator coordinates.
                if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouteMonitoring != null)
                {
                    List<GPoint> points = InstrumentPanel.TheInstrumentPanel.RouteMonitoring.GetMonitoredRegion();
                    if (points != null)
                    {
                        foreach (GPoint point in points)
                        {
                            mPoints.Add(Projection.Project(point));
                        }
                    }
                }
                return mPoints;
            }
        }
        private List<GPoint> CrossTrackZone
        {
            get
            {
                List<GPoint> mPoints = new List<GPoint>();
                // If no callback is attached, the zone is an empty list. Any points the callback
                // returns are used as they stand, without projection here.
                if (InstrumentPanel.OnGetCrossTrackZone != null)
                {
                    mPoints = InstrumentPanel.OnGetCrossTrackZone();
                }
                return mPoints;
            }
        }
        private void TestZone(List<IMsi> inputList, HashSet<IMsi> results, List<GPoint> points)
        {
            GBounds bounds = Calcbounds(points);
            PolygonTester tester = new PolygonTester(points, bounds, false);
            foreach (IMsi msi in inputList)
            {
                // Only polyline and point items are tested; any other IMsi is never added.
                if (msi is IMsiPolyLine)
                {
                    List<GPoint> mPoints = new List<GPoint>();
                    foreach (GeogPosition position in ((IMsiPolyLine)msi).Positions)
                    {
                        // Each position is projected with the same projection as the monitoring
                        // zone before the intersection test.
                        mPoints.Add(Projection.Project(position.Point));
                    }
                    if (tester.LineIntersects(mPoints) == true && results.Contains(msi) == false)
                    {
                        results.Add(msi);
                    }
                }
                else if (msi is IMsiPoint)
                {
                    IMsiPoint msiPoint = (IMsiPoint)msi;
                    GPoint gpoint = Projection.Project(msiPoint.Position.Point);
                    if (tester.PointIsCoincident(gpoint.x, gpoint.y) == true && results.Contains(msi) == false)
                    {
                        results.Add(msi);
                    }
                }
            }
        }
        private GBounds Calcbounds(List<GPoint> points)
        {
            // An empty list leaves min at MaxValue and max at MinValue, giving inverted bounds.
            // For example, the points (1,2) and (3,-1) give minX 1, minY -1, maxX 3 and maxY 2.
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            if (points.Count > 0)
            {
                foreach (GPoint point in points)
                {
                    if (minX > point.x)
                    {
                        minX = point.x;
                    }
                    if (maxX < point.x)
                    {
                        maxX = point.x;
                    }
                    if (minY > point.y)
                    {
                        minY = point.y;
                    }
                    if (maxY < point.y)
                    {
                        maxY = point.y;
                    }
                }
            }
            return new GBounds(minX, minY, maxX, maxY);
        }
        private IProjection Projection = new MercatorProjection();
    }
}
