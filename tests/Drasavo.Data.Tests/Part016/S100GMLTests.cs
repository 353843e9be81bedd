/*
 * Tests decoding and building of S-124 navigational warnings and S-421 routes. Each test writes a
 * small GML document into a folder made per test instance, decodes it, and checks the model the
 * decoder fills. Warning parts, geometries and route waypoints are keyed by their gml:id.
 * Positions are written latitude first and come back with X as longitude. Two tests build an S-124
 * or plain S-100 GML dataset in memory instead, checking element names and geometry lookup. The
 * route tests also check that decimals parse the same under a comma culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Quamero.Data.S100;
using Quamero.Data.S100.S124;
using Quamero.Data.S100.S421;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// S-124 navigational warning and S-421 route from small GML files the tests write.
    /// </summary>
    public class S100GMLTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance keeps the tests' files apart, and Dispose removes it
        /// recursively.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "s100gml-" + Guid.NewGuid().ToString("N"));

        public S100GMLTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Writes the text under the test folder and returns the full path that the decoders are
        /// given.
        /// </summary>
        string Write(string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// These prefixes are shared by both products' documents. Each document adds its own
        /// product prefix before them.
        /// </summary>
        const string Namespaces = "xmlns:gml='http://www.opengis.net/gml/3.2' xmlns:S100='http://www.iho.int/s100gml/5.0' xmlns:xlink='http://www.w3.org/1999/xlink'";

        [Fact]
        public void WarningDecodesPreamblePartAndGeometry()
        {
            string path = Write("124TEST.gml",
                "<S124:Dataset xmlns:S124='http://www.iho.int/S124/gml/2.0' " + Namespaces + " gml:id='DS1'>" +
                "<S100:DatasetIdentificationInformation><S100:datasetFileIdentifier>124TEST</S100:datasetFileIdentifier><S100:datasetTitle>Wreck</S100:datasetTitle></S100:DatasetIdentificationInformation>" +
                "<S124:NAVWARNPreamble gml:id='PR1'><S124:messageSeriesIdentifier><S124:agencyResponsibleForProduction>UKHO</S124:agencyResponsibleForProduction>" +
                "<S124:nameOfSeries>NAVAREA I</S124:nameOfSeries><S124:warningNumber>123</S124:warningNumber><S124:warningType code='1'/><S124:year>2026</S124:year></S124:messageSeriesIdentifier>" +
                "<S124:generalArea><S124:locationName><S124:language>eng</S124:language><S124:text>English Channel</S124:text></S124:locationName></S124:generalArea></S124:NAVWARNPreamble>" +
                "<S124:NAVWARNPart gml:id='P1'><S124:restriction code='7'>entry prohibited</S124:restriction>" +
                "<S124:geometry><S100:pointProperty><S100:Point gml:id='G1'><gml:pos>50.5 -1.25</gml:pos></S100:Point></S100:pointProperty></S124:geometry></S124:NAVWARNPart>" +
                "</S124:Dataset>");

            // Decode takes a file path and returns the whole warning: identification, preamble and
            // parts.
            S124NavigationWarning warning = new S124GMLDecoder().Decode(path);

            Assert.Equal("Wreck", warning.S100_DatasetIdentificationInformation.DatasetTitle);
            Assert.Equal(123, warning.NavWarningPreamble.MessageSeriesIdentifier.WarningNumber);
            Assert.Equal("NAVAREA I", warning.NavWarningPreamble.MessageSeriesIdentifier.NameOfSeries);
            var part = warning.NavWarningParts["P1"];
            Assert.Equal(7, part.Restriction.Code);
            // The part's geometry dictionary is keyed by the point's gml:id, not by the part's.
            GM_Point point = Assert.IsType<GM_Point>(part.Geometries["G1"]);
            // gml:pos lists latitude first, so "50.5 -1.25" gives X = -1.25 (longitude) and Y =
            // 50.5 (latitude).
            Assert.Equal(-1.25f, point.X);
            Assert.Equal(50.5f, point.Y);
            // A path with no file behind it decodes to null.
            Assert.Null(new S124GMLDecoder().Decode(Path.Combine(folder, "absent.gml")));
        }

        // Point and curve parts are written under the one S-124 name, as NavwarnAreaAffected is.
        [Fact]
        public void WarningPartsShareOneElementNameWhateverTheirGeometry()
        {
            var point = new NavWarningPart();
            // This constructor takes longitude then latitude, matching the X and Y the decoder
            // produces.
            point.Geometries["G1"] = new GM_Point(-1.25, 50.5) { GMLID = "G1" };
            var curve = new NavWarningPart();
            curve.Geometries["G2"] = new GM_Curve { GMLID = "G2" };
            var warning = new S124NavigationWarning { S100_DatasetIdentificationInformation = new S100_DatasetIdentificationInformation { DatasetTitle = "Wreck" } };
            warning.NavWarningParts["P1"] = point;
            warning.NavWarningParts["P2"] = curve;
            var dataSet = new S124DataSet();
            dataSet.AddNavigationWarning(warning);

            // Both parts land as NavwarnPart elements under Feature elements, so a point part and
            // a curve part count the same: 2.
            Assert.Equal(2, dataSet.FeaturesElement.SelectNodes("Feature/NavwarnPart").Count);
        }

        // A feature made by CreateFeature, with the primitive on itself, resolves to its point.
        [Fact]
        public void CreatedPointFeatureResolvesToItsPoint()
        {
            var dataSet = new S100GMLDataSet();
            // The first argument becomes X, as the -1.25 checked below shows. The element is
            // appended before the feature refers to it by id.
            var pointElement = dataSet.CreatePointElement("-1.25", "50.5");
            dataSet.PointsElement.AppendChild(pointElement);

            var feature = dataSet.CreateFeature("Point", pointElement.GetAttribute("id"));

            // GetGeometry is given only the feature and returns the point whose id the feature was
            // created with.
            GM_Point point = Assert.IsType<GM_Point>(dataSet.GetGeometry(feature));
            Assert.Equal(-1.25f, point.X);
        }

        /// <summary>
        /// Each area is one part P&lt;id&gt; holding surface S&lt;id&gt;, whose exterior ring
        /// carries the given gml:id. Every area uses the same four-point ring, and interior is
        /// inserted after the exterior as raw GML.
        /// </summary>
        static string Area(string id, string exteriorId, string interior) =>
            "<S124:NAVWARNPart gml:id='P" + id + "'><S124:geometry><S100:surfaceProperty><S100:Surface gml:id='S" + id + "'><gml:patches><gml:PolygonPatch>" +
            "<gml:exterior gml:id='" + exteriorId + "'><gml:LinearRing><gml:posList>50.0 -1.0 50.0 -0.9 50.1 -0.9 50.0 -1.0</gml:posList></gml:LinearRing></gml:exterior>" + interior +
            "</gml:PolygonPatch></gml:patches></S100:Surface></S100:surfaceProperty></S124:geometry></S124:NAVWARNPart>";

        // Each area keeps its own exterior ring, and a hole's points stay out of it.
        [Fact]
        public void EachWarningAreaKeepsItsOwnExterior()
        {
            string path = Write("124AREAS.gml",
                "<S124:Dataset xmlns:S124='http://www.iho.int/S124/gml/2.0' " + Namespaces + " gml:id='DS1'>" +
                "<S100:DatasetIdentificationInformation><S100:datasetTitle>Areas</S100:datasetTitle></S100:DatasetIdentificationInformation>" +
                "<S124:NAVWARNPreamble gml:id='PR1'/>" + Area("1", "E1", "") +
                Area("2", "E2", "<gml:interior><gml:LinearRing><gml:posList>50.02 -0.98 50.02 -0.96 50.04 -0.96 50.02 -0.98</gml:posList></gml:LinearRing></gml:interior>") +
                "</S124:Dataset>");

            S124NavigationWarning warning = new S124GMLDecoder().Decode(path);

            GM_Surface first = Assert.IsType<GM_Surface>(warning.NavWarningParts["P1"].Geometries["S1"]);
            GM_Surface second = Assert.IsType<GM_Surface>(warning.NavWarningParts["P2"].Geometries["S2"]);
            // Reading each surface's own exterior id shows the second area does not reuse the
            // first's ring.
            Assert.Equal("E1", first.Exterior.Curves[0].GMLID);
            Assert.Equal("E2", second.Exterior.Curves[0].GMLID);
            // The exterior ring has four positions and the hole four more. A count of 4, not 8,
            // shows the hole's points are kept out of the exterior curve.
            Assert.Equal(4, second.Exterior.Curves[0].Boundary.Count);
        }

        // Each part keeps only the affected area written inside it.
        [Fact]
        public void EachWarningPartKeepsItsOwnAffectedArea()
        {
            string path = Write("124AFFECTED.gml",
                "<S124:Dataset xmlns:S124='http://www.iho.int/S124/gml/2.0' " + Namespaces + " gml:id='DS1'>" +
                "<S100:DatasetIdentificationInformation><S100:datasetTitle>Affected</S100:datasetTitle></S100:DatasetIdentificationInformation>" +
                "<S124:NAVWARNPreamble gml:id='PR1'/>" +
                "<S124:NAVWARNPart gml:id='P1'><S124:NavwarnAreaAffected gml:id='A1'/></S124:NAVWARNPart>" +
                "<S124:NAVWARNPart gml:id='P2'><S124:NavwarnAreaAffected gml:id='A2'/></S124:NAVWARNPart>" +
                "</S124:Dataset>");

            S124NavigationWarning warning = new S124GMLDecoder().Decode(path);

            // Impacts is keyed by the gml:id of each NavwarnAreaAffected. A1 appears only under P1
            // and A2 only under P2.
            Assert.Equal(new[] { "A1" }, warning.NavWarningParts["P1"].Impacts.Keys);
            Assert.Equal(new[] { "A2" }, warning.NavWarningParts["P2"].Impacts.Keys);
        }

        /// <summary>
        /// An optional schedule block that Route places between the waypoints and the leg.
        /// </summary>
        const string RouteSchedule = "<S421:routeSchedule gml:id='S1'><routeScheduleID>1</routeScheduleID><routeScheduleName>plan</routeScheduleName></S421:routeSchedule>";

        /// <summary>
        /// Builds one route with two waypoints, the given schedule text and one leg. Only WP1
        /// carries a turn radius, written with a decimal point.
        /// </summary>
        static string Route(string schedule) =>
            "<S421:Dataset xmlns:S421='http://www.iho.int/S421/gml/1.0' " + Namespaces + ">" +
            "<S421:route gml:id='R1'><routeFormatVersion>1.0</routeFormatVersion><routeID>urn:mrn:test:route</routeID><routeEditionNo>2</routeEditionNo></S421:route>" +
            "<S421:routeInfo gml:id='I1'><routeInfoName>Solent</routeInfoName><routeInfoVesselName>Test</routeInfoVesselName></S421:routeInfo>" +
            "<S421:routeWaypoint gml:id='WP1'><routeWaypointID>1</routeWaypointID><routeWaypointTurnRadius>0.5</routeWaypointTurnRadius>" +
            "<geometry><S100:pointProperty><S100:Point gml:id='PT1'><gml:pos>50.70 -1.30</gml:pos></S100:Point></S100:pointProperty></geometry></S421:routeWaypoint>" +
            "<S421:routeWaypoint gml:id='WP2'><routeWaypointID>2</routeWaypointID>" +
            "<geometry><S100:pointProperty><S100:Point gml:id='PT2'><gml:pos>50.80 -1.10</gml:pos></S100:Point></S100:pointProperty></geometry></S421:routeWaypoint>" +
                schedule +
            "<S421:routeWaypointLeg gml:id='L1'><routeWaypointLegStarboardXTDL>100</routeWaypointLegStarboardXTDL><routeWaypointLegSafetyContour>10</routeWaypointLegSafetyContour></S421:routeWaypointLeg>" +
            "</S421:Dataset>";

        [Fact]
        public void RouteDecodesInfoWaypointsAndLegs()
        {
            S421Route route = new S421DataSetDecoder().Decode(Write("421TEST.gml", Route(RouteSchedule)));

            // The route's GMLID comes from the routeID element, not from the gml:id R1 on the
            // route element.
            Assert.Equal("urn:mrn:test:route", route.GMLID);
            Assert.Equal("Solent", route.Info.Name);
            // Waypoints are keyed by their gml:id, in document order.
            Assert.Equal(new[] { "WP1", "WP2" }, route.WayPoints.Keys);
            Assert.Equal(0.5, route.WayPoints["WP1"].TurnRadius);
            GM_Point second = Assert.IsType<GM_Point>(route.WayPoints["WP2"].Geometry);
            // The coordinates go through float, so they are compared to four decimal places. The
            // position "50.80 -1.10" gives X = -1.1 and Y = 50.8.
            Assert.Equal(-1.1f, second.X, 4);
            Assert.Equal(50.8f, second.Y, 4);
        }

        // The schedule is optional in S-421.
        [Fact]
        public void RouteWithoutAScheduleDecodes()
        {
            // An empty string leaves the schedule element out entirely.
            S421Route route = new S421DataSetDecoder().Decode(Write("421NOSCHEDULE.gml", Route("")));

            Assert.Equal(new[] { "WP1", "WP2" }, route.WayPoints.Keys);
        }

        // The route's decimals are written with a point, and read so whatever the culture.
        [Fact]
        public void RouteDecimalsReadTheSameInACommaCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator and the point groups thousands, so a
            // culture-bound parse of "0.5" would give 5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                S421Route route = new S421DataSetDecoder().Decode(Write("421CULTURE.gml", Route(RouteSchedule)));

                Assert.Equal(0.5, route.WayPoints["WP1"].TurnRadius);
            }
            finally
            {
                // The culture is restored in finally, so a failed assert does not leave de-DE set
                // for later tests on the same thread.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
