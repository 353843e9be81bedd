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
    }
}
