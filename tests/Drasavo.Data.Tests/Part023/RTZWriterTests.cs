/*
 * Writes a three-point route to an RTZ file with RTZWriter and imports it into a new Route. It
 * checks that the description, point count, a longitude, both cross-track limits of the first
 * point and the second point's calculation type come back unchanged.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Exec;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    public class RTZWriterTests
    {
        [Fact]
        public void WrittenRoute_ImportsBackWithItsPointsAndLimits()
        {
            var route = new Route() { Description = "Solent to Le Havre" };
            route.AddRoutePoint(50.75, -1.25);
            route.AddRoutePoint(50.5, -0.5);
            route.AddRoutePoint(49.5, 0.1);
            route.RoutePoints[0].CrossTrackLimitStbd = 185.2;
            route.RoutePoints[0].CrossTrackLimitPort = 370.4;
            route.RoutePoints[1].CalculationType = CalculationType.GreatCircle;
            // A unique file name per run, so a file left from an earlier run is never the one read
            // back.
            string file = Path.Combine(Path.GetTempPath(), "rtz023_" + Guid.NewGuid().ToString("N") + ".rtz");

            new RTZWriter(0).ConvertToXML(file, null, route, 0, 0);
            var back = new Route();
            back.ImportRTZ(file);

            Assert.Equal("Solent to Le Havre", back.Description);
            Assert.Equal(3, back.RoutePoints.Count);
            // Compared to 6 decimal places, allowing for rounding in the written text.
            Assert.Equal(-0.5, back.RoutePoints[1].Longitude, 6);
            // The limits are compared to 3 decimal places.
            Assert.Equal(185.2, back.RoutePoints[0].CrossTrackLimitStbd, 3);
            Assert.Equal(370.4, back.RoutePoints[0].CrossTrackLimitPort, 3);
            Assert.Equal(CalculationType.GreatCircle, back.RoutePoints[1].CalculationType);
        }
    }
}
