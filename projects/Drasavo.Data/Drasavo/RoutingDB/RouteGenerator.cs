/*
 * Keeps one shared RouteLookup for the process and builds routes from it. Initialise must run
 * first; until then the routing calls return their input unchanged and IsA2BEnabled is false. The
 * lookup calls back into this class to get the route sets held as RTZ files in its update and
 * delete folders. The ECA and high-risk options are read through caller-supplied callbacks on
 * every route request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;

namespace Drasavo.RoutingDB
{
    public class RouteGenerator
    {
        private static RouteLookup routelookup;

        public static RouteLookup RouteLookup
        {
            get { return routelookup; }
        }

        /// <summary>
        /// These are set by the caller; while they are unset, OptimizeForECA and AvoidHighRiskZones
        /// read false.
        /// </summary>
        public static Func<bool> OnGetOptimiseForECA { get; set; }
        public static Func<bool> OnGetAvoidHigRiskZones { get; set; }

        public static AddAnnotationObject OnAddAnnotationObject { get; set; }

        public static bool OptimizeForECA
        {
            get { return OnGetOptimiseForECA != null && OnGetOptimiseForECA.Invoke(); }
        }

        public static bool AvoidHighRiskZones
        {
            get { return OnGetAvoidHigRiskZones != null && OnGetAvoidHigRiskZones.Invoke(); }
        }


        public static void Initialise(string dbDir)
        {
            // Unhooks the old lookup so it no longer calls these handlers once it is replaced.
            if (routelookup != null)
            {
                routelookup.OnUpdateRoutingDB -= UpDateRoutingDB;
                routelookup.OnDeleteRoutingDB -= DeleteRoutingDB;
            }

            var routeHelperDict = new RouteHelper(dbDir);
            routeHelperDict.InternationalWatersPolygons = RouteHelper.InternationalWaterTesters;
            routelookup = new RouteLookup(dbDir, routeHelperDict, true);
            routelookup.OnUpdateRoutingDB += UpDateRoutingDB;
            routelookup.OnDeleteRoutingDB += DeleteRoutingDB;
            routelookup.ReadRtzFromUpdateFolder();
        }

        public static bool IsA2BEnabled { get { return routelookup != null && RouteLookup.IsA2BEnabled; } }

        public static HashSet<List<GeogPosition>> UpDateRoutingDB()
        {
            return RouteHashSetFromRtzFolder(routelookup.RoutingDBUpdateFolder);
        }

        public static HashSet<List<GeogPosition>> DeleteRoutingDB()
        {
            return RouteHashSetFromRtzFolder(routelookup.RoutingDBDeleteFolder);
        }

        public static HashSet<List<GeogPosition>> RouteHashSetFromRtzFolder(string folder)
        {
            var dir = new DirectoryInfo(folder);
            var routepoints = new HashSet<List<GeogPosition>>();
            try
            {
                // The folder is created when missing, so a first run yields an empty set.
                if (!dir.Exists)
                {
                    dir.Create();
                }

                // Files are read oldest first by creation time. Each list is a new instance, so
                // the set keeps one entry per file even when two routes are identical.
                foreach (var f in dir.GetFiles("*.rtz").OrderBy(f => f.CreationTimeUtc))
                {
                    var r = new Route();
                    r.ImportRTZ(f.FullName);
                    routepoints.Add(r.RoutePoints.ToList<GeogPosition>());
                }
            }
            catch (Exception ex)
            {
                // Any failure is handed to ExceptionHandler, and the routes read so far are
                // returned.
                new ExceptionHandler(ex);
            }

            return routepoints;
        }

        public static Route GenerateRoute(Route route, RouteQuery query)
        {
            if (routelookup != null && route != null)
            {
                // Only the route's first and last points are used, as endpoints; the path found
                // between them replaces all of its points.
                var from = route.RoutePoints.FirstOrDefault();
                var to = route.RoutePoints.LastOrDefault();
                // The query's ECA and high-risk flags are overwritten from the callbacks.
                query.OptimiseForECA = OptimizeForECA;
                query.OptimiseForHighRiskZone = AvoidHighRiskZones;
                var path = routelookup.FindPath(from, to, query, false);
                route.Clear();
                foreach (var p in path)
                {
                    route.AddRoutePoint(p.Latitude, p.Longitude);
                }

                foreach (var p in route.RoutePoints)
                {
                    // Points whose next leg is longer than 500 switch to great-circle calculation;
                    // shorter legs keep their default.
                    if ( p.NextDistToGo > 500)
                    {
                        p.CalculationType = CalculationType.GreatCircle;
                    }
                }
            }

            return route;
        }

        public static Route AddRoute(GeogPosition from, GeogPosition to, Route route)
        {
            if (routelookup != null)
            {
                // A route with more than two points is left alone and a new alternative route is
                // built instead; a null route is returned as null with no lookup.
                if (route != null && route.Count > 2)
                {
                    route = new Route();
                    route.IsAlternative = true;
                }
                if (route != null)
                {
                    // A fresh query carries only the two callback options.
                    var q = new RouteQuery();
                    q.OptimiseForECA = OptimizeForECA;
                    q.OptimiseForHighRiskZone = AvoidHighRiskZones;
                    var path = routelookup.FindPath(from, to, q, false);
                    route.Clear();
                    foreach (var p in path)
                    {
                        route.AddRoutePoint(p.Latitude, p.Longitude);
                    }
                    foreach (var p in route.RoutePoints)
                    {
                        if (p.NextDistToGo > 500)
                        {
                            p.CalculationType = CalculationType.GreatCircle;
                        }
                    }
                }
            }

            return route;
        }
    }
}
