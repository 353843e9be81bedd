/*
 * Exercises the voyage plan against a throwaway database. Each test gets a fresh temp folder and a
 * DBManager whose plans.db sits inside it, and Dispose clears both shared statics and deletes the
 * folder. Storage tests save a plan and read it back through DBManager.Manager.LoadPlan or
 * VoyagePlan.LoadVoyagePlan. Route-file tests write RTZ, CSV and RTN files into the same folder
 * and import them into routes. The remaining tests cover phase approval, squat and block volume,
 * the route zone and wheel-over geometry; GetRouteZone and the static RTZ imports are called with
 * VoyagePlan.CurrentPlan set to the plan they should use.
 */
using System;
using System.IO;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.Data.VoyagePlan.DB;
using Drasavo.IO.Spatial;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    // VoyagePlan.CurrentPlan and DBManager.Manager are shared by the whole program, so the tests
    // that set them run one after the other.
    [Collection("VoyagePlan")]
    public class VoyagePlanTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps each test's files apart, because xUnit builds a new
        /// instance of the class for every test.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "voyage-" + Guid.NewGuid().ToString("N"));

        public VoyagePlanTests()
        {
            Directory.CreateDirectory(folder);
            // Every database call in these tests goes through this static manager, so it must be
            // pointed at the temp file before any plan is saved.
            DBManager.Manager = new DBManager(Path.Combine(folder, "plans.db"));
        }

        public void Dispose()
        {
            // Both statics are reset before the folder is deleted, so a later test in the
            // collection sees neither this test's plan nor a manager whose file is gone.
            VoyagePlan.VoyagePlan.CurrentPlan = null;
            DBManager.Manager = null;
            // The recursive delete removes the database together with every route file the test
            // wrote.
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Points are added in the order given. With no points the result is an empty route, which
        /// several import tests use as the target to fill.
        /// </summary>
        private static Route MakeRoute(string description, bool alternative, params (double lat, double lon)[] points)
        {
            var route = new Route() { Description = description, IsAlternative = alternative };
            foreach (var p in points)
                route.AddRoutePoint(p.lat, p.lon);
            return route;
        }

        private string WriteRTZ(string name)
        {
            var file = Path.Combine(folder, name);
            // The leg element on waypoint 2 describes the leg arriving there, and its limits land
            // on the point that leg starts from: the RTZ test reads portsideXTD 0.2 back as
            // route[0].CrossTrackLimitPort, while radius 0.5 stays on route[1].
            File.WriteAllText(file,
                "<route xmlns=\"http://www.cirm.org/RTZ/1/0\" version=\"1.0\"><routeInfo routeName=\"Dover to Calais\"/><waypoints>" +
                "<waypoint id=\"1\"><position lat=\"51.1\" lon=\"1.3\"/></waypoint>" +
                "<waypoint id=\"2\" radius=\"0.5\"><position lat=\"51.0\" lon=\"1.6\"/><leg starboardXTD=\"0.1\" portsideXTD=\"0.2\" geometryType=\"Loxodrome\"/></waypoint>" +
                "<waypoint id=\"3\"><position lat=\"50.97\" lon=\"1.85\"/><leg starboardXTD=\"0.1\" portsideXTD=\"0.1\"/></waypoint>" +
                "</waypoints></route>");
            return file;
        }

        // --- storage

        [Fact]
        public void PlanIsSavedAndReadBackWithItsRoutesAndMarinerObjects()
        {
            // One or two objects of every kind the plan stores are filled in, so a single save and
            // load covers all of them.
            var plan = new VoyagePlan.VoyagePlan() { Name = "Dover - Calais" };
            plan.AllRoutes.AddRoute(MakeRoute("Main", false, (51.1, 1.3), (51.0, 1.6), (50.97, 1.85)));
            // The spare is alternative and is added second; after loading, MainRoute must still
            // resolve to the non-alternative Main.
            plan.AllRoutes.AddRoute(MakeRoute("Spare", true, (51.1, 1.3), (50.9, 1.5)));
            plan.Annotations.AddAnnotationPoint(51.05, 1.45).Description = "Ferry lane";
            plan.DangerLines.Add(new DangerLine(new GeogPosition(51.0, 1.4), new GeogPosition(51.0, 1.5), DangerLineType.NotMoreThan));
            var line = new Line() { ObjectName = "Clearing line", IsDangerHighlight = true };
            line.Add(new LinePoint(51.0, 1.2));
            line.Add(new LinePoint(51.1, 1.4));
            plan.Lines.AddLine(line);
            plan.PositionLines.AddLine(new PositionLine() { From = new GeogPosition(51.0, 1.3), To = new GeogPosition(51.02, 1.35) });
            plan.LogBook.Add(new LogbookItem("Pilot away") { DateTime = new DateTime(2026, 1, 2, 3, 4, 5), Position = new GeogPosition(51.1, 1.3) });
            // Leg 2 is the key this checklist item is filed under after loading.
            plan.ProductCheckList.Add(new ProductCheckListItem() { ShortName = "NP28", Leg = 2, OnBoardStatus = OnBoardStatus.OnBoard });
            plan.PlanOverview.Draft = 7.5;
            plan.AppraisalPhaseChecklist.Add(new PhaseChecklistItem("Charts corrected") { IsComplete = true });

            plan.SaveToDB();
            var read = DBManager.Manager.LoadPlan(plan.ID);

            Assert.Equal("Dover - Calais", read.Name);
            Assert.Equal(new[] { "Main", "Spare" }, read.AllRoutes.Select(r => r.Description));
            Assert.Equal(plan.AllRoutes[0].AsGPPoints().ToList(), read.AllRoutes[0].AsGPPoints().ToList());
            // Assert.Same checks that each loaded point refers back to its own loaded route, not
            // merely to an equal one.
            Assert.Same(read.AllRoutes[1], read.AllRoutes[1].RoutePoints[1].Route);
            Assert.Equal("Main", read.AllRoutes.MainRoute.Description);
            Assert.Equal("Ferry lane", read.Annotations.Single().Description);
            // Bearing is a computed double, so it is compared to nine decimal places rather than
            // exactly.
            Assert.Equal(plan.DangerLines[0].Bearing, read.DangerLines.Single().Bearing, 9);
            Assert.Equal(DangerLineType.NotMoreThan, read.DangerLines[0].LineType);
            var readLine = read.Lines.Single();
            Assert.Equal("Clearing line", readLine.ObjectName);
            Assert.True(readLine.IsDangerHighlight);
            Assert.Equal(line.AsGPPoints().ToList(), readLine.AsGPPoints().ToList());
            Assert.Same(readLine, readLine.LinePoints[1].Line);
            Assert.Equal(1, readLine.Number);
            Assert.Equal(1.35, read.PositionLines.Single().To.Longitude, 9);
            Assert.Equal("Pilot away", read.LogBook.Single().Note);
            // The item saved with Leg 2 must be the only entry found under key 2 of LegCheckList.
            Assert.Equal(OnBoardStatus.OnBoard, Assert.Single(read.ProductCheckList.LegCheckList[2]).OnBoardStatus);
            Assert.Equal(7.5, read.PlanOverview.Draft);
            Assert.True(read.AppraisalPhaseChecklist.Single().IsComplete);
            // PassagePlans must hold exactly one plan, the one just saved.
            Assert.Equal(plan.ID, DBManager.Manager.PassagePlans.Single().ID);
        }

        [Fact]
        public void RouteTakenOutOfThePlanLeavesTheDatabaseAtTheNextSave()
        {
            var plan = new VoyagePlan.VoyagePlan();
            plan.AllRoutes.AddRoute(MakeRoute("Main", false, (51.1, 1.3), (51.0, 1.6)));
            var spare = MakeRoute("Spare", true, (51.1, 1.3), (50.9, 1.5));
            plan.AllRoutes.AddRoute(spare);
            plan.SaveToDB();

            // Both steps come before the second save: the route leaves the collection, and its
            // UniqueID is reported to the plan. Only then does the reload find Main alone.
            plan.AllRoutes.Remove(spare);
            plan.NotifyRouteDelete(spare.UniqueID);
            plan.SaveToDB();

            Assert.Equal(new[] { "Main" }, DBManager.Manager.LoadPlan(plan.ID).AllRoutes.Select(r => r.Description));
        }

        [Fact]
        public void PlanTravelsAsXmlAndIsStoredUnderItsOwnID()
        {
            // The ID is set by hand so the test can show it travels inside the XML and is kept on
            // save rather than replaced.
            var plan = new VoyagePlan.VoyagePlan() { ID = 42, Name = "Received" };
            plan.AllRoutes.AddRoute(MakeRoute("Main", false, (51.1, 1.3), (51.0, 1.6)));

            var received = new VoyagePlan.VoyagePlan();
            // GetData serialises the plan to bytes, and ReadFromStream rebuilds a plan from them.
            received.ReadFromStream(new MemoryStream(plan.GetData()));
            received.SaveToDBWithoutQuameroSync();

            Assert.Equal(42, received.ID);
            // Loading with a null second argument also makes the loaded plan CurrentPlan. The
            // static GetMainRoute then reads it and returns Main's two points.
            var loaded = VoyagePlan.VoyagePlan.LoadVoyagePlan(42, null);
            Assert.Same(loaded, VoyagePlan.VoyagePlan.CurrentPlan);
            Assert.Equal(2, VoyagePlan.VoyagePlan.GetMainRoute().Count);
        }

        // --- route files

        [Fact]
        public void RTZAndCSVFilesReplaceTheRoutePoints()
        {
            var plan = new VoyagePlan.VoyagePlan();
            plan.PlanOverview.Draft = 6;
            plan.PlanOverview.ExpectedSpeed = 12;
            VoyagePlan.VoyagePlan.CurrentPlan = plan;
            var route = MakeRoute("Old", false, (0, 0), (1, 1));
            plan.AllRoutes.AddRoute(route);

            // The route's two old points are replaced by the file's three, and its Description is
            // overwritten with the file's routeName.
            VoyagePlan.VoyagePlan.ImportRTZFile(WriteRTZ("a.rtz"), route);

            Assert.Equal("Dover to Calais", route.Description);
            Assert.Equal(3, route.Count);
            // The 0.2 NM limit is stored in metres: 0.2 x 1852 = 370.4.
            Assert.Equal(0.2 * 1852, route[0].CrossTrackLimitPort, 6);
            Assert.Equal(0.5, route[1].Radius);
            // The draft comes from the plan's PlanOverview.Draft of 6.
            Assert.Equal(6, route.Draft);
            // The points are made with the plan's speed.
            Assert.Equal(12, route[0].ExpectedSpeed);

            var csv = Path.Combine(folder, "a.csv");
            // Exporting and re-importing carries positions, radius and cross-track limits through
            // CSV. The target route starts with one point of its own, and that point is replaced.
            VoyagePlan.VoyagePlan.ExportCSVfile(csv, route);
            var copy = MakeRoute("Copy", true, (0, 0));
            plan.ImportCSVFile(csv, copy);

            Assert.Equal(route.AsGPPoints().ToList(), copy.AsGPPoints().ToList());
            Assert.Equal(0.5, copy[1].Radius);
            Assert.Equal(route[0].CrossTrackLimitPort, copy[0].CrossTrackLimitPort);
        }

        [Fact]
        public void RTNFilePointsBelongToTheRouteSoItsArrivalTimesWork()
        {
            var rtn = Path.Combine(folder, "a.rtn");
            var saved = MakeRoute("Saved", false, (50.0, -1.0), (50.5, -1.0));
            // Only the first point's speed is set, and it governs the leg to the second point.
            saved[0].ExpectedSpeed = 10;
            saved.SaveToFile(rtn);
            var route = MakeRoute("R", false);

            // The points go into an empty route from a separate plan. The ETA check only works if
            // they are owned by route: 0.5 degree of latitude over 3 hours, checked to within a
            // minute.
            new VoyagePlan.VoyagePlan().ImportRTNFile(rtn, route);

            // 30 NM at 10 kn.
            Assert.Equal(route.ETD.AddHours(3), route[1].ETA, TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void CSVRowsThatDoNotParseAreSkipped()
        {
            var csv = Path.Combine(folder, "b.csv");
            // The header and the row with text coordinates are dropped, and the two good rows are
            // kept in order.
            File.WriteAllLines(csv, new[] { "WPT,Name,Latitude,Longitude", "1,A,50.5,1.25", "2,B,north,east", "3,C,50.6,1.3" });
            var route = MakeRoute("R", false);

            new VoyagePlan.VoyagePlan().ImportCSVFile(csv, route);

            // GPoint takes longitude first, so GPoint(1.25, 50.5) is row A.
            Assert.Equal(new[] { new GPoint(1.25, 50.5), new GPoint(1.3, 50.6) }, route.AsGPPoints().ToList());
        }

        [Fact]
        public void CSVWithoutSpeedsGivesThePointsThePlansSpeed()
        {
            var csv = Path.Combine(folder, "c.csv");
            File.WriteAllLines(csv, new[] { "WPT,Name,Latitude,Longitude", "1,A,50.5,1.25", "2,B,50.6,1.3" });
            var plan = new VoyagePlan.VoyagePlan();
            plan.PlanOverview.ExpectedSpeed = 12;
            var route = MakeRoute("R", false);

            // The file has no speed column, so each point gets PlanOverview.ExpectedSpeed, here
            // 12.
            plan.ImportCSVFile(csv, route);

            // Not 0, which reads back as 0.1 kn.
            Assert.Equal(12, route[0].ExpectedSpeed);
        }

        [Fact]
        public void RTZFromAnotherStationIsAddedAsANewRoute()
        {
            var plan = new VoyagePlan.VoyagePlan();
            plan.PlanOverview.ExpectedSpeed = 12;
            VoyagePlan.VoyagePlan.CurrentPlan = plan;
            WriteRTZ("b.rtz");

            // This overload takes a folder and a file name. With true and 1 the new route becomes
            // alternative and its SelectedRoutePoint is route[1]. A missing file returns false
            // instead of throwing.
            Assert.True(VoyagePlan.VoyagePlan.ImportRTZFile(folder, "b.rtz", true, 1));
            Assert.False(VoyagePlan.VoyagePlan.ImportRTZFile(folder, "missing.rtz"));

            // Single shows that only the first import added a route and the failed one added
            // nothing.
            var route = plan.AllRoutes.Single();
            Assert.True(route.IsAlternative);
            Assert.Same(route[1], route.SelectedRoutePoint);
            Assert.Equal(12, route[0].ExpectedSpeed);
        }

        [Fact]
        public void RouteImportedFromRTZIsKeptAsARoutePlanFile()
        {
            var route = new Route();
            route.ImportRTZ(WriteRTZ("c.rtz"));
            // RoutePlan stores the route under its folder by PlanName, and a second instance on
            // the same folder opens it by that name.
            var routePlan = new RoutePlan(folder) { Route = route, PlanName = "Crossing" };
            routePlan.Save();

            var opened = new RoutePlan(folder);
            opened.Open("Crossing");

            Assert.Equal(3, opened.Route.Count);
            // Coordinates are compared to five decimal places.
            Assert.Equal(route[2].Latitude, opened.Route[2].Latitude, 5);
            Assert.Equal(route[2].Longitude, opened.Route[2].Longitude, 5);
        }

        // --- approval

        [Fact]
        public void PlanIsApprovedOnlyWhenTheChecklistOfItsPhaseIsComplete()
        {
            var plan = new VoyagePlan.VoyagePlan();
            var appraisal = new PhaseChecklistItem("Weather checked");
            var planning = new PhaseChecklistItem("No-go areas marked");
            plan.AppraisalPhaseChecklist.Add(appraisal);
            plan.PlanningPhaseChecklist.Add(planning);

            // With the appraisal checklist incomplete, approval leaves the plan in Review.
            plan.ApprovedBy("Master");
            Assert.Equal(PlanPhase.Review, plan.RevisionControl.CurrentPhase);

            appraisal.IsComplete = true;
            // With appraisal complete, approval moves the phase to Planning without setting the
            // approval flag, and CanBeApproved stays false while the planning checklist is open.
            plan.ApprovedBy("Master");
            Assert.Equal(PlanPhase.Planning, plan.RevisionControl.CurrentPhase);
            Assert.False(plan.RevisionControl.ApprovalFlag);
            Assert.False(plan.CanBeApproved);

            planning.IsComplete = true;
            // With both checklists complete, the flag is set, the approver's name goes into
            // ModifiedBy, and CanBeApproved is false afterwards.
            plan.ApprovedBy("Master");
            Assert.True(plan.RevisionControl.ApprovalFlag);
            Assert.Equal("Master", plan.RevisionControl.ModifiedBy);
            Assert.False(plan.CanBeApproved);

            // UnApproved clears the flag and returns the phase to Review.
            plan.UnApproved();
            Assert.False(plan.RevisionControl.ApprovalFlag);
            Assert.Equal(PlanPhase.Review, plan.RevisionControl.CurrentPhase);

            // CanBeApproved is also false in the Amending phase.
            plan.RevisionControl.CurrentPhase = PlanPhase.Amending;
            Assert.False(plan.CanBeApproved);
        }

        // --- squat, block volume, zone, wheel-over

        [Fact]
        public void SquatAndBlockVolumeFollowThePlanFigures()
        {
            // LOA and beam are static on PlanOverview, so they hold for every plan rather than
            // this one alone.
            PlanOverview.VesselLOA = 100;
            PlanOverview.VesselBeam = 20;
            var plan = new VoyagePlan.VoyagePlan();
            plan.PlanOverview.Draft = 5;
            plan.PlanOverview.VolumeDisplacement = 8000;

            // Block volume is LOA x beam x draft: 100 x 20 x 5 = 10000.
            Assert.Equal(10000, plan.CalcBlockVolume(5));
            // Cb = 8000 t / 1.025 / 10000 = 0.78; open water Cb x 10² / 100, confined water twice that.
            Assert.Equal(0.8 / 1.025, plan.CalcSquat(10, UKCCalculationType.OpenWater), 9);
            Assert.Equal(1.6 / 1.025, plan.CalcSquat(10, UKCCalculationType.ConfindedWater), 9);

            // A route given the plan's defaults works out each waypoint's squat the same way and
            // fills in the waypoint's draft from the plan.
            var route = MakeRoute("R", false, (50.0, 1.0), (50.1, 1.0));
            // The speed is set after SetDefaults and Squat still uses it: 10 kn gives the same 0.8
            // / 1.025 as the plan's own calculation.
            plan.SetDefaults(route);
            route[0].ExpectedSpeed = 10;
            Assert.Equal(0.8 / 1.025, route[0].Squat, 9);
            Assert.Equal(5, route[0].ExpectedDraft);

            plan.PlanOverview.Draft = 0;
            // With both the plan's draft and the static DefaultDraft at 0 there is no draft to
            // work from, and squat comes out 0.
            VoyagePlan.VoyagePlan.DefaultDraft = 0;
            Assert.Equal(0, plan.CalcSquat(10, UKCCalculationType.OpenWater));
        }

        [Fact]
        public void RouteZoneSurroundsTheMainRoute()
        {
            var plan = new VoyagePlan.VoyagePlan();
            VoyagePlan.VoyagePlan.CurrentPlan = plan;
            var main = MakeRoute("Main", false, (50.0, 1.0), (50.0, 1.5), (50.3, 1.5));
            foreach (RoutePoint p in main.RoutePoints)
            {
                // 1852 metres is one nautical mile on each side of every leg.
                p.CrossTrackLimitPort = 1852;
                p.CrossTrackLimitStbd = 1852;
            }
            // The spare is added first and lies far away, so the zone has to come from the
            // non-alternative route rather than from the first one in the list.
            plan.AllRoutes.AddRoute(MakeRoute("Spare", true, (10, 10), (11, 11)));
            plan.AllRoutes.AddRoute(main);

            var zone = VoyagePlan.VoyagePlan.GetRouteZone();

            Assert.NotEmpty(zone);
            // One nautical mile either side: the ring reaches about one minute of latitude past
            // the first leg, and nothing of it lies near the spare route.
            Assert.InRange(zone.Min(p => p.y), 49.97, 49.99);
            Assert.InRange(zone.Max(p => p.y), 50.3, 50.33);
            // Every longitude stays between 0.9 and 1.6, close to the main route's 1.0 to 1.5 and
            // far from the spare's 10 to 11.
            Assert.All(zone, p => Assert.InRange(p.x, 0.9, 1.6));

            VoyagePlan.VoyagePlan.CurrentPlan = null;
            // Without a current plan, GetRouteZone returns an empty ring.
            Assert.Empty(VoyagePlan.VoyagePlan.GetRouteZone());
        }

        [Fact]
        public void WheelOverPointsLieOnBothLegsOfARightAngleTurn()
        {
            // The route runs east along the equator from longitude 0 to 1, then north. There one
            // degree is 60 NM.
            var route = MakeRoute("Turn", false, (0, 0), (0, 1), (1, 1));
            route[1].Radius = 0.5;
            var helper = new WheelOverHelper();

            var result = helper.CalculateWheelOverPoints(route[1], out var t1, out var t2, out var centre);

            // A 90 degree turn: each point is one radius (0.5 NM, 1/120 degree here) from the
            // waypoint, along its leg.
            Assert.Equal(WheelOverResult.Valid, result);
            Assert.Equal(1 - 1 / 120.0, t1.x, 4);
            Assert.Equal(0, t1.y, 4);
            Assert.Equal(1, t2.x, 4);
            Assert.Equal(1 / 120.0, t2.y, 4);
            // The centre shares t1's longitude and t2's latitude, making it the far corner of a
            // square with sides of one radius.
            Assert.Equal(t1.x, centre.x, 4);
            Assert.Equal(t2.y, centre.y, 4);
            // The first point has no arriving leg, so there is no turn to work out.
            Assert.Equal(WheelOverResult.NoPreviousLeg, helper.CalculateWheelOverPoints(route[0], out _, out _, out _));

            // After a great-circle leg (here along the equator) the turn is the same.
            route[0].CalculationType = CalculationType.GreatCircle;
            Assert.Equal(WheelOverResult.Valid, helper.CalculateWheelOverPoints(route[1], out var g1, out _, out _));
            Assert.Equal(t1.x, g1.x, 4);
        }

        [Fact]
        public void TurnAfterAShortGreatCircleLegKeepsItsRadius()
        {
            // A 6 NM great-circle leg along the equator, then 90 degrees north, radius 1 NM.
            var route = MakeRoute("Turn", false, (0, 0), (0, 0.1), (0.1, 0.1));
            // The type on route[0] makes the leg from point 0 to point 1 great circle.
            route[0].CalculationType = CalculationType.GreatCircle;
            route[1].Radius = 1;

            var result = new WheelOverHelper().CalculateWheelOverPoints(route[1], out var t1, out _, out _);

            // The arc fits the 6 NM leg, though not its last tenth: t1 lies one radius back.
            Assert.Equal(WheelOverResult.Valid, result);
            // A 1 NM radius is 1/60 degree at the equator, so t1 lies at longitude 0.1 - 1/60.
            Assert.Equal(0.1 - 1 / 60.0, t1.x, 4);
        }

        [Fact]
        public void TurnIntoAShortGreatCircleLegKeepsItsRadius()
        {
            // 90 degrees north off the equator, radius 1 NM, into a 6 NM great-circle leg; a 0.8 NM
            // leg out is shorter than the radius.
            WheelOverResult Turn(double legOut, out GPoint t2)
            {
                // An outgoing leg of legOut NM north is legOut / 60 degrees of latitude.
                var route = MakeRoute("Turn", false, (0, 0), (0, 0.1), (legOut / 60, 0.1));
                // Here the type is set on route[1], so it is the outgoing leg that is great
                // circle.
                route[1].CalculationType = CalculationType.GreatCircle;
                route[1].Radius = 1;
                return new WheelOverHelper().CalculateWheelOverPoints(route[1], out _, out t2, out _);
            }

            Assert.Equal(WheelOverResult.Valid, Turn(6, out var t2));
            // t2 lies one radius, 1/60 degree, up the outgoing leg.
            Assert.Equal(1 / 60.0, t2.y, 4);
            Assert.Equal(WheelOverResult.ArcTooLarge, Turn(0.8, out _));
        }
    }
}
