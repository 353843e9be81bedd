/*
 * Sums rhumb-line and great-circle distances over a list of waypoints, along with the rhumb-line
 * share that lies inside ECA zones, and turns the totals into arrival times at a given speed.
 * CalculateRoute walks consecutive point pairs, adds each leg to the totals and classifies the leg
 * against the zones through RouteHelper. CalculateRouteETA runs it first and then divides the
 * totals by the speed. Results are left in the public properties, which each CalculateRoute call
 * resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.RoutingDB
{
    public class DistanceCalculator
    {
        /// <summary>
        /// Supplies the zone set-up and the inside and perimeter tests used for every leg; the
        /// parameterless constructor builds its own.
        /// </summary>
        private RouteHelper routeHelper;
        private const bool IgnoreHighRiskArea = true;

        public DistanceCalculator()
        {
            this.routeHelper = new RouteHelper();
        }

        public DistanceCalculator(RouteHelper routeHelper)
        {
            this.routeHelper = routeHelper;
        }

        public void CalculateRoute(List<GPoint> points, double speed = 12.0)
        {
            // Totals are reset so each call reports only this route; with fewer than two points
            // they stay zero.
            TotalRLDistance = 0.0;
            TotalGCDistance = 0.0;
            TotalRLDistanceInsideECA = 0.0;
            var p = new List<GeogPosition>();
            foreach (var gPoint in points)
                p.Add(new GeogPosition(gPoint));
            // Zone points for these positions, taken from the ECA zone testers; their values are
            // searched below for one lying within each leg's box.
            var avoidZone = routeHelper.AvoidZonesSetUp(p, RouteHelper.ECAZoneTesters, false);
            var projection = new MercatorProjection();
            Speed = speed;
            if (points.Count > 1)
            {
                var geogPosition1 = new GeogPosition(points.FirstOrDefault());
                for (var index = 1; index < points.Count; ++index)
                {
                    var point2 = points[index];
                    var geogPosition2 = new GeogPosition(point2);
                    // Mercator box spanning the leg's two ends; a zone point inside it serves as
                    // the leg's crossing point for partial ECA distance.
                    var gBounds = GBounds.Calcbounds(new List<GPoint>
                    {
                        projection.Project(geogPosition1.Point),
                        projection.Project(geogPosition2.Point)
                    });
                    var zonePointFound = false;
                    var gPoint = new GPoint();
                    // Only the first zone point, in dictionary order, that falls in the box is
                    // kept.
                    foreach (var gPoint1 in avoidZone.Values)
                    {
                        var point = projection.Project(gPoint1);
                        if (gBounds.Contains(point))
                        {
                            zonePointFound = true;
                            gPoint = point;
                        }

                        if (zonePointFound)
                            break;
                    }

                    var rlDistance = geogPosition1.RLDistTo(geogPosition2);
                    var gcDistance = geogPosition1.GCDistTo(geogPosition2);
                    TotalRLDistance += rlDistance;
                    TotalGCDistance += gcDistance;

                    // A leg with both ends strictly inside counts whole, and so does one with one
                    // end inside and the other on the perimeter. With only one end inside, just
                    // the part from that end to the found zone point is added, and nothing if no
                    // zone point was in the box. A leg with neither end inside adds nothing.
                    if (PointInsideZone(geogPosition1.Point) && PointInsideZone(geogPosition2.Point))
                        AddECADistance(index, rlDistance);
                    else if (PointInsideZone(geogPosition1.Point) && routeHelper.PointOnPerimeter(geogPosition2.Point) ||
                             PointInsideZone(geogPosition2.Point) && routeHelper.PointOnPerimeter(geogPosition1.Point))
                        AddECADistance(index, rlDistance);
                    else if (PointInsideZone(geogPosition1.Point))
                    {
                        if (zonePointFound)
                        {
                            var geogPosition3 = new GeogPosition(projection.Deproject(gPoint));
                            rlDistance = geogPosition1.RLDistTo(geogPosition3);
                            AddECADistance(index, rlDistance);
                        }
                    }
                    else if (PointInsideZone(point2))
                    {
                        if (zonePointFound)
                        {
                            var geogPosition3 = new GeogPosition(projection.Deproject(gPoint));
                            rlDistance = new GeogPosition(point2).RLDistTo(geogPosition3);
                            AddECADistance(index, rlDistance);
                        }
                    }

                    geogPosition1 = geogPosition2;
                }
            }
        }

        private void AddECADistance(int i, double rlDistance)
        {
            TotalRLDistanceInsideECA += rlDistance;
        }

        public void CalculateRouteETA(List<GPoint> points, double speed = 12.0)
        {
            CalculateRouteETA(points, DateTime.UtcNow, speed);
        }

        public void CalculateRouteETA(List<GPoint> points, DateTime departure, double speed = 12.0)
        {
            Speed = speed;
            CalculateRoute(points, speed);
            // A zero, negative or NaN speed skips the ETAs and leaves their earlier values, though
            // the distances are still computed.
            if (!(speed > 0.0))
                return;
            // For example, a rhumb-line distance of 120 at speed 12 gives 10 hours after
            // departure.
            var hours = TotalRLDistance / speed;
            ETARhumbLine = departure.AddHours(hours);
            hours = TotalGCDistance / speed;
            ETAGreatCircle = departure.AddHours(hours);
        }

        public double TotalRLDistance { get; set; }

        public double TotalGCDistance { get; set; }

        public double TotalRLDistanceInsideECA { get; set; }

        public DateTime ETARhumbLine { get; set; }

        public DateTime ETAGreatCircle { get; set; }

        public double Speed { get; set; }

        /// <summary>
        /// Perimeter points count as outside, so a leg ending on a zone edge is handled by the
        /// perimeter branches of CalculateRoute.
        /// </summary>
        private bool PointInsideZone(GPoint pt)
        {
            return routeHelper.PointInsideZone(pt, true) && !routeHelper.PointOnPerimeter(pt);
        }
    }
}
