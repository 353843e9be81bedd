/*
 * Exercises the tide and publication helpers against fixed station XML. SDKHelper turns
 * predictions plus station details into keyed height and rate readings, TotalTideQuery lays them
 * onto a route's points, and the remote query and response classes round-trip through their byte
 * buffers. The two XDocument fields are shared read-only inputs for the first two tests. The third
 * test switches off the static remote-interface flag, and that setting then holds for anything
 * else in the process that reads it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Drasavo.ADPSDK;
using Drasavo.Data.Navigation;
using Xunit;

namespace Drasavo.Data.Tests.Part011
{
    public class PublicationsTests
    {
        // Station details and predictions as the tide program returns them: a port with heights
        // and a tidal-stream station with rates.
        private static readonly XDocument Details = XDocument.Parse(@"<Stations>
            <Station><StationNumber>0089</StationNumber><Name>Dover</Name><Position>51.1144,1.3225</Position><Note>Standard port</Note></Station>
            <Station><StationNumber>SN001</StationNumber><Name>Dover Strait</Name><Position>51.0,1.5</Position></Station>
          </Stations>");

        private static readonly XDocument Predictions = XDocument.Parse(@"<Predictions>
            <Station><StationNumber>0089</StationNumber>
              <TideHeight><Time>2024-03-01T00:00:00Z</Time><Height>2.5</Height></TideHeight>
              <TideHeight><Time>2024-03-01T01:00:00Z</Time><Height>3.1</Height></TideHeight>
              <TideHeight />
            </Station>
            <Station><StationNumber>SN001</StationNumber>
              <Rate><Time>2024-03-01T00:00:00Z</Time><Rate>1.8</Rate><Direction>45</Direction></Rate>
            </Station>
            <Station><StationNumber>9999</StationNumber>
              <TideHeight><Time>2024-03-01T00:00:00Z</Time><Height>9</Height></TideHeight>
            </Station>
          </Predictions>");

        [Fact]
        public void ReadsTideHeightsAndRatesFromStationXml()
        {
            var heights = SDKHelper.GetTidesHeights(Predictions, Details);
            var rates = SDKHelper.GetTidesRates(Predictions, Details);

            // A station missing from the details is skipped; an empty height element too.
            Assert.Equal(2, heights.Count);
            // The readings come back keyed in a dictionary with no stated order, so they are
            // sorted by time before the earliest is taken, which is the 00:00 reading of 2.5.
            var first = heights.Values.OrderBy(t => t.Time).First();
            Assert.Equal("Dover", first.StationName);
            Assert.Equal(2.5, first.Height);
            Assert.Equal(51.1144, first.GeogPosition.Latitude, 4);
            var rate = Assert.Single(rates.Values);
            Assert.Equal((1.8, 45.0), (rate.Rate, rate.Direction));

            var stations = SDKHelper.GetTideStationsDetails(Details);
            // Each name joins the station number and name with a colon, and a station without a
            // Note element reports No Details.
            Assert.Equal(new[] { "0089: Dover", "SN001: Dover Strait" }, stations.Select(s => s.Name));
            Assert.Equal(new[] { "Standard port", "No Details" }, stations.Select(s => s.Details));
        }

        [Fact]
        public void PutsTheNearestPredictionsOnTheRoute()
        {
            // The departure at 00:50 falls between the 00:00 height of 2.5 and the 01:00 height of
            // 3.1, and the expected 3.1 is the reading 10 minutes away rather than the one 50
            // minutes away.
            var route = new Route { ETD = new DateTime(2024, 3, 1, 0, 50, 0, DateTimeKind.Utc) };
            route.AddRoutePoint(51.1, 1.35);

            new TotalTideQuery().ApplyPredictionToRoute(new StationQueryResults { Predictions = Predictions, Details = Details }, route);

            var tide = route.RoutePoints[0].Tide;
            Assert.Equal(3.1, tide.Height);
            Assert.Equal((1.8, 45.0), (tide.Rate, tide.Direction));
            // Both stations that feed the point are listed: the port for the height and SN001 for
            // the rate.
            Assert.Equal(new[] { "0089", "SN001" }, tide.TideStations);
        }

        [Fact]
        public void ReportsMissingPublicationProgramsThroughItsOwnErrorPath()
        {
            SDKHelper.RemoteInterfaceEnabled = false;

            Assert.Equal(string.Empty, SDKHelper.DeploymentDetails());
            Assert.False(SDKHelper.PRIRORIOEnabled);

            var route = new Route();
            route.AddRoutePoint(51.1, 1.35);
            route.AddRoutePoint(51.2, 1.45);
            // With no publication program available, the queries still return a result object with
            // null Predictions and Details instead of throwing.
            var results = new TotalTideQuery().PredictForRoute(route, DateTime.UtcNow, DateTime.UtcNow.AddHours(6), 5);
            Assert.Null(results.Predictions);
            Assert.Null(new ADLLQuery().PredictForRoute(route, 5).Details);
        }

        [Fact]
        public void RemoteQueryAndResponseRoundTripTheirWireFormat()
        {
            var query = new PRIRORIORemoteQuery { QueryType = PRIRORIOQueryType.ATT, QueryText = "<Route/>", WithIn = 2.5, ByExtent = true, North = 51, South = 50, East = 2, West = -1 };
            // Assigning Buffer decodes it, so a second object built only from the first one's
            // bytes must give back every field.
            var decoded = new PRIRORIORemoteQuery { Buffer = query.Buffer };
            Assert.Equal((PRIRORIOQueryType.ATT, "<Route/>", 2.5, true, 51.0, 50.0, 2.0, -1.0),
                (decoded.QueryType, decoded.QueryText, decoded.WithIn, decoded.ByExtent, decoded.North, decoded.South, decoded.East, decoded.West));
            // The type goes first as a 32-bit integer.
            Assert.Equal(4, BitConverter.ToInt32(query.Buffer, 0));

            var response = new PRIRORIORemotQueryeResponse { Suceeded = true, Prediction = "p", Details = "d" };
            var read = new PRIRORIORemotQueryeResponse { Buffer = response.Buffer };
            Assert.Equal((true, "p", "d"), (read.Suceeded, read.Prediction, read.Details));
            // A single byte is too short for the fields the reader expects, so decoding stops with
            // EndOfStreamException.
            Assert.Throws<System.IO.EndOfStreamException>(() => new PRIRORIORemotQueryeResponse { Buffer = new byte[] { 1 } });
        }
    }
}
