/*
 * Checks that CrossTrackDevice measures how far a fixed position lies off a one-leg route. A stub
 * IFixHandler gives it the position, and the deviation is read after one CheckWarnings call.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.Instruments;
using System;
using System.IO;
using Xunit;

namespace Drasavo.Data.Tests.Part023
{
    [Collection("InstrumentPanel")]
    public class CrossTrackTests
    {
        /// <summary>
        /// Always returns the fix it was given and has no secondary fix, so the device reads a
        /// chosen position.
        /// </summary>
        private class FixAt : IFixHandler
        {
            public IFix Fix;
            public IFix GetLatest() { return Fix; }
            public IFix GetLastestFixSecondary() { return null; }
        }

        [Fact]
        public void ShipNorthOfTheLeg_HasCrossTrackError()
        {
            var panel = new InstrumentPanel(null);
            panel.Initialise(Path.Combine(Path.GetTempPath(), "xt023_" + Guid.NewGuid().ToString("N")));
            var route = new Route();
            route.AddRoutePoint(50.0, 0.0);
            route.AddRoutePoint(50.0, 1.0);
            var fix = new Fix() { GeogPosition = new GeogPosition(50.01, 0.5, true), TimeStamp = DateTime.UtcNow };
            var device = new CrossTrackDevice(600000, new FixAt() { Fix = fix }, 500.0);
            device.Route = route;

            device.CheckWarnings();

            // 0.01° of latitude north of a leg along 50N is about 0.6 NM, or 1111 m. Abs is used
            // because the sign depends on which side of the leg the ship lies.
            Assert.InRange(Math.Abs(device.CrossTrackDeviation), 1100.0, 1125.0);
            device.ShutDown();
            panel.ShutDown();
        }
    }
}
