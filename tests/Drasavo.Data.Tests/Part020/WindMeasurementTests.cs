using Drasavo.Data.Navigation;
using Drasavo.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part020
{
    public class WindMeasurementTests
    {
        [Fact]
        public void GetOptimisationWeight_HeadWindLegTakesLongerThanFollowingWind()
        {
            // 10 m/s blowing towards the south (from the north): 19.4 kn, Beaufort 5
            var wind = new WindMeasurement { UWind = 0, VWind = -10 };
            var south = new GeogPosition(50, 0, true);
            var north = new GeogPosition(51, 0, true);

            double northbound = wind.GetOptimisationWeight(south, north, 15, 50000, 225, 0.6, false);
            double southbound = wind.GetOptimisationWeight(north, south, 15, 50000, 225, 0.6, false);

            // 60 nm at the Kwon speeds 13.93 kn (head sea) and 14.93 kn (following sea)
            Assert.Equal(60 / 13.9296, northbound, 2);
            Assert.Equal(60 / 14.9304, southbound, 2);
        }

        [Fact]
        public void GribRecord_GetReadingsAgain_TakesTheDirectionOfTheNewWind()
        {
            float u = 10, v = 0;
            var record = new WindMeasurementGribRecord(0, 0, new GeogPosition(50, 0, true), 0) { GetUWind = (x, y) => u, GetVWind = (x, y) => v };

            record.GetReadings(0, 0);
            Assert.Equal(90, record.Direction);

            // the wind turns to blow towards the south
            u = 0;
            v = -10;
            record.GetReadings(0, 0);
            Assert.Equal(180, record.Direction);
        }
    }
}
