using System.IO;
using System.Linq;
using Drasavo.Data.Tests.Part035;
using Quamero.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part020
{
    public class WorldWeatherTests
    {
        /// <summary>
        /// The one-degree world grid of World.Grb: 360 columns from 180W, 171 rows from 85S, with
        /// the given value at 10E 20N and 0 elsewhere.
        /// </summary>
        private static float[] World(float atPoint)
        {
            var values = new float[360 * 171];
            values[(20 + 85) * 360 + (10 + 180)] = atPoint;
            return values;
        }

        [Fact]
        public void GetWeatherAtTimestamp_GivesWindAndPressureOfThePoint()
        {
            string path = GribTestFiles.Write("World.Grb",
                GribTestFiles.Grib2(2, 2, 0, 360, 171, -85, -180, 1, 0x40, World(-10), 0),
                GribTestFiles.Grib2(2, 3, 0, 360, 171, -85, -180, 1, 0x40, World(0), 0),
                GribTestFiles.Grib2(3, 1, 0, 360, 171, -85, -180, 1, 0x40, World(101300), 0, surface: 101),
                GribTestFiles.Grib2(1, 7, 0, 360, 171, -85, -180, 1, 0x40, World(0), 0, surface: 1));
            var weather = WorldWeather.Singleton;
            weather.Store = new Grib2Store(path);
            weather.SwellStore = new Grib2Store(Path.Combine(Path.GetDirectoryName(path), "WorldSwell.Grb"));

            var at = weather.GetWeatherAtTimestamp(10, 20, weather.Store.Timestamps.First());

            // 10 m/s towards the west: from 090, 19.4 kn
            Assert.Equal((90.0, 19.438), (System.Math.Round(at.Wind.Direction, 3), System.Math.Round(at.Wind.Speed, 3)));
            Assert.Equal(1013, at.Pressure.Value, 3);
            Assert.Equal((0.0, 0.0), (at.Swell.Height, at.Swell.Direction));
        }
    }
}
