/*
 * Builds a 5 x 5 grid of 1-degree points from 48N 4W, with u at 20 everywhere and v at zero. It
 * then checks that an optimizer whose route optimisation option is off reports itself disabled and
 * returns an empty path for a westbound leg from 50N 0E to 50N 2W.
 */
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part021
{
    public class RouteOptimizerTests
    {
        [Fact]
        public void ShortestPath_WithoutTheRouteOptimizationLicenceOption_FindsNoPath()
        {
            // westbound leg into a strong head wind: 20 m/s from the west over 48N-52N, 4W-0E
            var u = new ReadingsInterpolator(Enumerable.Repeat(20f, 25).ToArray(), 5, 5, 1, 1) { BottomLeftLatitude = 48, BottomLeftLongitude = -4 };
            var v = new ReadingsInterpolator(new float[25], 5, 5, 1, 1) { BottomLeftLatitude = 48, BottomLeftLongitude = -4 };
            var optimizer = new RouteOptimizer(u, v, true, false, new GribManager());
            var route = new Route { ETD = new System.DateTime(2024, 3, 5, 6, 0, 0) };
            var from = route.AddRoutePoint(50, 0);
            var to = route.AddRoutePoint(50, -2);

            Assert.False(optimizer.IsRouteOptimisationEnabled);
            Assert.Empty(optimizer.ShortestPath(from, to, 50000, 225, 0.6, false, 30));
        }
    }
}
