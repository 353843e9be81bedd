/*
 * Web-facing copy of a navigation route, holding a number, times, a description and a list of
 * WebRoutePoint built from the route's points.
 */
using Drasavo.Data.Navigation;
using System;
using System.Collections.Generic;

namespace Drasavo.OEM.DataModel
{
    public interface IPlannedRoute
    {
        int Number { get; set; }
        DateTime ETD { get; set; }
        DateTime ETA { get; set; }
        string Description { get; set; }
        List<WebRoutePoint> RoutePoints { get; }
    }
    public class PlannedRoute : IPlannedRoute
    {
        /// <summary>
        /// Leaves RoutePoints null; only the Route constructor creates the list.
        /// </summary>
        public PlannedRoute()
        {

        }
        public PlannedRoute(Route route)
        {
            // Each RoutePoint is converted in turn, so the point order follows the source route.
            RoutePoints = new List<WebRoutePoint>();
            
            foreach (RoutePoint rpt in route.RoutePoints)
            {
                RoutePoints.Add(new WebRoutePoint(rpt));
            }

            Number = route.Number;
            ETA = route.ETA;
            ETD = route.ETD;
            Description = route.Description;
        }
        public int Number { get; set; }
        public DateTime ETD { get; set; }
        public DateTime ETA { get; set; }
        public string Description { get; set; }
        public List<WebRoutePoint> RoutePoints { get; set; }
    }
}
