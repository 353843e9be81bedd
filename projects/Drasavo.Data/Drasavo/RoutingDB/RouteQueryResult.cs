/*
 * Holds a route query's output: route segments as point lists, great-circle, rhumb-line and ECA
 * distances, two ETAs and an info string.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public class RouteQueryResult
    {
        /// <summary>
        /// Route starts as an empty list so segments can be added without a null check. Distances
        /// stay 0, ETAs DateTime.MinValue and Info null until they are set.
        /// </summary>
        public RouteQueryResult()
        {
            Route = new List<List<global::Drasavo.IO.Spatial.GPoint>>();
        }
        public List<List<global::Drasavo.IO.Spatial.GPoint>> Route { get; set; }
        public double DistanceGC { get; set; }
        public double DistanceRL { get; set; }
        public double DistanceECA { get; set; }
        public DateTime ETAGreateCircle { get; set; }
        public DateTime ETARhumbLine { get; set; }
        public string Info { get; set; }
    }

}
