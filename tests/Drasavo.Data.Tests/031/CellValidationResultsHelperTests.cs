using System.Threading.Tasks;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Quamero.Data.S100;
using Xunit;

namespace Drasavo.Data.Tests.Part031
{
    public class CellValidationResultsHelperTests
    {
        [Fact]
        public async Task ProcessBuildsTheCorridorAroundTheRouteLegs()
        {
            var projection = new MercatorProjection();
            var helper = new CellValidationResultsHelper(projection, null);
            var route = new Route();
            route.AddRoutePoint(50, 0).CrossTrackLimit = 1000;
            route.AddRoutePoint(50, 1);

            Assert.True(await helper.Process(new Annotations(), route));

            // The clip path holds the leg and 1000 m either side of it, nothing 0.1° (11 km) off.
            var onLeg = projection.Project(new GPoint(0.5, 50));
            var beside = projection.Project(new GPoint(0.5, 50.005));
            var off = projection.Project(new GPoint(0.5, 50.1));
            Assert.True(helper.ClipPath.Contains((float)onLeg.x, (float)onLeg.y));
            Assert.True(helper.ClipPath.Contains((float)beside.x, (float)beside.y));
            Assert.False(helper.ClipPath.Contains((float)off.x, (float)off.y));
        }
    }
}
