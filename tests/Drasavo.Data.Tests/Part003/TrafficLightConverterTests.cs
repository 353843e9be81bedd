using System.IO;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Xunit;

namespace Drasavo.Data.Tests.Part003
{
    public class TrafficLightConverterTests
    {
        // A cell the plan needs but the ship does not hold is listed as not on board and shows no
        // light; once the mariner marks it Ignore on the checklist it shows red.
        [Fact]
        public void CellOnTheChecklistShowsRedOnlyWhenIgnored()
        {
            var enc = new Drasavo.Data.ENC.SQLDB.ENC(Path.GetTempPath(), Path.GetTempPath(), new ProductType(0, "AVCS")) { CellName = "GB40162A" };
            var route = new Route();
            route.AddRoutePoint(51.1, 1.3);
            var checklist = new ProductCheckList();

            var item = checklist.Add(enc, route[0]);

            Assert.Same(item, enc.CheckListItem);
            Assert.Equal(OnBoardStatus.NotOnBoard, item.OnBoardStatus);
            Assert.Same(enc, Assert.Single(checklist.ENCCells));
            Assert.Equal(TrafficLight.None, TrafficLightConverter.GetTrafficLight(enc));

            item.OnBoardStatus = OnBoardStatus.Ignore;
            Assert.Equal(TrafficLight.Red, TrafficLightConverter.GetTrafficLight(enc));
        }
    }
}
