using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.RoutingDB;
using RouteHelper = Drasavo.RoutingDB.RouteHelper;
using Xunit;

namespace Drasavo.Data.Tests.Part005
{
    /// <summary>
    /// The routing graph is built from RTZ routes the tests write; the land and zone polygons are
    /// set on RouteHelper's static sets (they are static in the code, so these tests run in one
    /// collection).
    /// </summary>
    [Collection("RouteHelper statics")]
    public class RoutingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "routing-" + Guid.NewGuid().ToString("N"));

        public RoutingTests()
        {
            Directory.CreateDirectory(folder);
            RouteHelper.LandTesters = new HashSet<List<GPoint>>();
            RouteHelper.ECAZoneTesters = new HashSet<List<GPoint>>();
            RouteHelper.HighRiskTesters = null;
            RouteHelper.InternationalWaterTesters = null;
            RouteHelper.TSSZones = new HashSet<TSSZone>();
        }

        public void Dispose()
        {
            RouteHelper.LandTesters = null;
            RouteHelper.ECAZoneTesters = null;
            Directory.Delete(folder, true);
        }

        // --- helpers
        private static List<GPoint> Square(double south, double west, double north, double east)
        {
            var projection = new MercatorProjection();
            return new List<GPoint>
            {
                projection.Project(new GPoint(west, south)), projection.Project(new GPoint(west, north)),
                projection.Project(new GPoint(east, north)), projection.Project(new GPoint(east, south)),
                projection.Project(new GPoint(west, south))
            };
        }

        private string WriteRtz(string folder, string name, params (double lat, double lon)[] waypoints)
        {
            string points = string.Join("", waypoints.Select((w, i) =>
                $"<waypoint id=\"{i + 1}\"><position lat=\"{w.lat.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" lon=\"{w.lon.ToString(System.Globalization.CultureInfo.InvariantCulture)}\"/></waypoint>"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, name + ".rtz");
            File.WriteAllText(file, $"<route xmlns=\"http://www.cirm.org/RTZ/1/0\" version=\"1.0\"><routeInfo routeName=\"{name}\"/><waypoints>{points}</waypoints></route>");
            return file;
        }

        /// <summary>
        /// The graph starts from the first RTZ route (AddRoute); the others are read through the
        /// update folder (ReadRtzFromUpdateFolder). No graph resource ships, so nothing else is in it.
        /// </summary>
        private RouteLookup LookupFromRtz(string firstRoute)
        {
            // The code's own A→B gate: the security-number constructor.
            var lookup = new RouteLookup(1989, new RouteHelper());
            var route = new Route();
            route.ImportRTZ(firstRoute);
            lookup.AddRoute(route);
            string updates = Path.Combine(folder, "updates");
            lookup.OnUpdateRoutingDB = () => RouteGenerator.RouteHashSetFromRtzFolder(updates);
            lookup.ReadRtzFromUpdateFolder();
            return lookup;
        }

        private static (double, double) LatLon(GeogPosition p)
        {
            return (Math.Round(p.Latitude, 3), Math.Round(p.Longitude, 3));
        }

        // --- jobs
        [Fact]
        public void FindsAToBOverTheRtzGraphTrimmedRoundLand()
        {
            // An island on the equator between A (0,0) and B (0,2); the two routes meet north of it.
            RouteHelper.LandTesters.Add(Square(-0.3, 0.8, 0.3, 1.2));
            string west = WriteRtz(folder, "west", (0, 0), (0.1, 0.2), (0.5, 0.5), (0.5, 1.0));
            WriteRtz(Path.Combine(folder, "updates"), "east", (0.5, 1.0), (0.5, 1.5), (0, 2));
            var lookup = LookupFromRtz(west);

            // A and B lie just off the graph's ends and are joined to them.
            var path = lookup.FindPath(new GeogPosition(0, -0.05), new GeogPosition(0, 2.05), new RouteQuery { ProcessingOption = RouteQueryProcessingOption.Trim });

            // Waypoints with clear water beyond them are trimmed from the start; the corner
            // north of the island stays, so no leg crosses the land.
            Assert.Equal(new[] { (0.0, -0.05), (0.5, 1.0), (0.5, 1.5), (0.0, 2.0), (0.0, 2.05) }, path.Select(LatLon).ToArray());
            var projection = new MercatorProjection();
            for (int i = 1; i < path.Count; i++)
            {
                Assert.False(lookup.RouteHelper.TestLineIntersectsLand(projection.Project(path[i - 1].Point), projection.Project(path[i].Point)));
            }
        }

        [Fact]
        public void AWaypointReachedPastBlockedLandIsKept()
        {
            // An island on the equator blocks waypoint 0 to waypoint 2; the destination is clear of it.
            RouteHelper.LandTesters.Add(Square(-0.1, 0.4, 0.1, 0.6));
            var path = new List<GeogPosition> { new GeogPosition(0, 0), new GeogPosition(0.5, 0.5), new GeogPosition(0, 1), new GeogPosition(0.5, 1.5) };

            path = new RouteHelper().TrimAroundLand(path);

            Assert.Equal(new[] { (0.0, 0.0), (0.5, 1.5) }, path.Select(LatLon).ToArray());
        }

        [Fact]
        public void AWaypointInALaneHeadingNearNorthIsKept()
        {
            // The lane runs 355 degrees; the leg from waypoint 1 runs 5 degrees.
            RouteHelper.TSSZones.Add(new TSSZone { Orientation = 355, Points = new List<GPoint> { new GPoint(-0.1, -0.1), new GPoint(-0.1, 0.1), new GPoint(0.1, 0.1), new GPoint(0.1, -0.1), new GPoint(-0.1, -0.1) } });
            var path = new List<GeogPosition> { new GeogPosition(-1, 0), new GeogPosition(0, 0), new GeogPosition(1, 0.0875) };

            path = new RouteHelper().TrimTSS(path);

            Assert.Equal(new[] { (-1.0, 0.0), (0.0, 0.0), (1.0, 0.088) }, path.Select(LatLon).ToArray());
        }

        [Fact]
        public void ClosedPointsAreAvoided()
        {
            string north = WriteRtz(folder, "north", (0, 0), (0.5, 1.0), (0, 2));
            WriteRtz(Path.Combine(folder, "updates"), "south", (0, 0), (-0.5, 1.0), (0, 2));

            // Closing the northern waypoint sends the route south.
            var lookup = LookupFromRtz(north);
            var query = new RouteQuery { ClosedPoints = new List<ClosedPoint> { new ClosedPoint { Latitude = 0.5, Longitude = 1.0, EffectiveRangeNm = 5 } } };
            var path = lookup.FindPath(new GeogPosition(0, 0), new GeogPosition(0, 2), query);
            Assert.Contains((-0.5, 1.0), path.Select(LatLon));
            Assert.DoesNotContain((0.5, 1.0), path.Select(LatLon));
        }

        [Fact]
        public void TheShortestOptionSkipsANearerVertexWithNoWayToTheTarget()
        {
            string lane = WriteRtz(folder, "lane", (0, 0), (0, 1), (0, 2));
            // A short route of its own, nearer the start than the lane and not joined to it.
            WriteRtz(Path.Combine(folder, "updates"), "apart", (0.3, -0.2), (0.6, -0.2));
            var lookup = LookupFromRtz(lane);

            var path = lookup.FindShortestFromOptions(new GeogPosition(0.3, -0.3), new GeogPosition(0, 2), new RouteQuery(), out _, 10);

            // The path comes back target first, from a vertex of the lane.
            Assert.Equal((0.0, 2.0), path.Select(LatLon).FirstOrDefault());
        }

        [Fact]
        public void AnAutoRouteFromClosedWaterRunsThroughTheVertexItsSearchStartedFrom()
        {
            // A lies in closed water, nearest to a short route that is not joined to the lane.
            var closedWater = Square(0.2, -0.4, 0.4, -0.25);
            RouteHelper.InternationalWaterTesters = new HashSet<List<GPoint>> { closedWater };
            RouteHelper.LookupDic[closedWater] = new Area();
            string lane = WriteRtz(folder, "lane", (0, 0), (0, 2));
            WriteRtz(Path.Combine(folder, "updates"), "apart", (0.3, -0.2), (0.6, -0.2));
            var lookup = LookupFromRtz(lane);

            var path = lookup.FindPath(new GeogPosition(0.3, -0.3), new GeogPosition(0, 2), new RouteQuery { ProcessingOption = RouteQueryProcessingOption.Auto });

            RouteHelper.LookupDic.Remove(closedWater);
            Assert.Equal(new[] { (0.3, -0.3), (0.0, 0.0), (0.0, 2.0) }, path.Select(LatLon).ToArray());
        }

        private class Area : ISelectable
        {
            public bool IsSelected { get; set; }
        }

        [Fact]
        public void ADeleteRequestFarFromEveryLegDeletesNone()
        {
            string lane = WriteRtz(folder, "lane", (0, 0), (0.5, 1.0), (0, 2));
            var lookup = LookupFromRtz(lane);
            int legs = lookup.Graph[new GeogPosition(0, 0)].Count;

            // From the first waypoint to a point more than 300 nm from every leg's end.
            lookup.OnDeleteRoutingDB = () => new HashSet<List<GeogPosition>> { new List<GeogPosition> { new GeogPosition(0, 0), new GeogPosition(5, 5) } };
            lookup.ReadRtzFromUpdateFolder();

            Assert.Equal(legs, lookup.Graph[new GeogPosition(0, 0)].Count);
        }

        [Fact]
        public void StartupBuildsTheGraphFromTheUpdateFolderAndKeepsTheLicenceGate()
        {
            string db = Path.Combine(folder, "db");
            WriteRtz(Path.Combine(db, "RoutingDBUpdate"), "lane", (0, 0), (0.5, 1.0), (0, 2));

            RouteGenerator.Initialise(db);

            Assert.Equal(3, RouteGenerator.RouteLookup.Graph.Count);
            // No licence on this machine: the generator finds no way through the graph.
            Assert.False(RouteGenerator.IsA2BEnabled);
            var route = new Route();
            route.AddRoutePoint(0, 0);
            route.AddRoutePoint(0, 2);
            RouteGenerator.GenerateRoute(route, new RouteQuery());
            Assert.DoesNotContain((0.5, 1.0), route.RoutePoints.Select(LatLon));
        }

        [Fact]
        public void TheGraphIsSavedEncryptedAndReadBack()
        {
            string db = Path.Combine(folder, "db");
            var lookup = new RouteLookup(db, new RouteHelper());
            var route = new Route();
            route.ImportRTZ(WriteRtz(folder, "one", (50, -5), (50.5, -4), (51, -2)));
            lookup.AddRoute(route);

            lookup.ConsumeRtzFilesIntoMainGraph();

            // Only the encrypted copy stays on disk, and a new lookup reads the graph from it.
            Assert.False(File.Exists(lookup.RoutingDatFileName));
            Assert.True(File.Exists(lookup.RoutingDatEncryptedFileName));
            var reloaded = new RouteLookup(db, new RouteHelper());
            Assert.Equal(3, reloaded.Graph.Count);
            Assert.Equal(2, reloaded.LinkCount);
            Assert.Contains(new GeogPosition(50.5, -4), reloaded.Graph.Keys);
        }

        [Fact]
        public void ZoneSetsSavedToTheCallersFolderReadBack()
        {
            RouteHelper.LandTesters.Add(Square(-0.3, 0.8, 0.3, 1.2));
            RouteHelper.ECAZoneTesters.Add(Square(-1, 0.5, 1, 3));
            new RouteHelper().SaveInfo(folder);

            // The .zip is a bare GZip stream of the XML text, the form LoadInfo reads.
            RouteHelper.LandTesters = null;
            RouteHelper.ECAZoneTesters = null;
            using (var zip = new System.IO.Compression.GZipStream(File.OpenRead(Path.Combine(folder, "RouteHelper.zip")), System.IO.Compression.CompressionMode.Decompress))
            {
                new RouteHelper().ReadFromStream(zip);
            }
            Assert.Equal(Square(-0.3, 0.8, 0.3, 1.2), Assert.Single(RouteHelper.LandTesters));
            Assert.Single(RouteHelper.ECAZoneTesters);
            Assert.True(File.Exists(Path.Combine(folder, "RouteHelper.txt")));
        }

        [Fact]
        public async System.Threading.Tasks.Task SecaUpdateFileBecomesTheEcaZones()
        {
            // <parent of the working folder>/Marpol/SECA_areas.geojson, as the update arrives.
            string work = Path.Combine(folder, "work");
            Directory.CreateDirectory(work);
            Directory.CreateDirectory(Path.Combine(folder, "Marpol"));
            File.WriteAllText(Path.Combine(folder, "Marpol", "SECA_areas.geojson"),
                "{\"type\":\"FeatureCollection\",\"features\":[{\"type\":\"Feature\",\"properties\":{\"name\":\"North Sea\"},"
                + "\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[0,50],[0,52],[3,52],[3,50],[0,50]]]}},"
                + "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Point\",\"coordinates\":[1,1]}}]}");
            var helper = new RouteHelper(work);

            await helper.ConsumeEcaZoneUpdates();
            helper.InitialiseBounds();

            Assert.Single(helper.ECAZoneTestersPolygons);
            Assert.True(helper.PointInsideZone(new GPoint(1.5, 51)));
            Assert.False(helper.PointInsideZone(new GPoint(5, 51)));
        }

        [Fact]
        public void DistanceAndEtaWithTheLegInsideAnEca()
        {
            // The zone's western edge slants across the equator at 0.5° E.
            var projection = new MercatorProjection();
            RouteHelper.ECAZoneTesters.Add(new[] { (-1, 0.4), (1, 0.6), (1, 3.0), (-1, 3.0), (-1, 0.4) }
                .Select(p => projection.Project(new GPoint(p.Item2, p.Item1))).ToList());
            var helper = new RouteHelper();
            var calculator = new DistanceCalculator(helper);
            var departure = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Along the equator: 60 nm to (0,1) then 60 nm more to (0,2).
            calculator.CalculateRouteETA(new List<GPoint> { new GPoint(0, 0), new GPoint(1, 0), new GPoint(2, 0) }, departure, 12);

            Assert.Equal(120.0, calculator.TotalRLDistance, 0);
            Assert.Equal(calculator.TotalRLDistance, calculator.TotalGCDistance, 1);
            Assert.Equal(departure.AddHours(calculator.TotalRLDistance / 12), calculator.ETARhumbLine);
            // Half the first leg (from the zone edge at 0.5° E) and all of the second.
            Assert.Equal(90.0, calculator.TotalRLDistanceInsideECA, 0);
        }

        [Fact]
        public void AZoneCrossedOnALaterLegIsPassedRoundAndTheWaypointsBeforeItStay()
        {
            // A diamond zone across the second leg; the third waypoint is inside it.
            var projection = new MercatorProjection();
            var zones = new HashSet<List<GPoint>> { new[] { (0, 0.8), (1, 1.5), (0, 2.2), (-1, 1.5), (0, 0.8) }
                .Select(p => projection.Project(new GPoint(p.Item2, p.Item1))).ToList() };
            var path = new List<GeogPosition> { new GeogPosition(0.3, 0), new GeogPosition(0.2, 0.5), new GeogPosition(0, 1.5), new GeogPosition(-0.2, 3), new GeogPosition(-0.3, 3.5) };

            path = new RouteHelper().AvoidZones(path, zones);

            // The crossing leg is replaced by one round the zone's southern corner; the waypoints
            // before it stay and the leg's end is there once.
            Assert.Equal(new[] { (0.3, 0.0), (0.2, 0.5), (-1.0, 1.5), (-0.2, 3.0), (-0.3, 3.5) }, path.Select(LatLon).ToArray());
        }

        // The parameterless calculator works over a route helper of its own.
        [Fact]
        public void DistanceWithTheParameterlessCalculator()
        {
            var calculator = new DistanceCalculator();

            calculator.CalculateRoute(new List<GPoint> { new GPoint(0, 0), new GPoint(1, 0) });

            Assert.Equal(60.0, calculator.TotalRLDistance, 0);
            Assert.Equal(0.0, calculator.TotalRLDistanceInsideECA);
        }
    }
}
