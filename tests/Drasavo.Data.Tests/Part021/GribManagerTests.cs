/*
 * Tests GribManager on small GRIB2 files built by GribTestFiles. The tests cover the forecast
 * times keyed by reference time plus step, the choice of the nearest forecast with its 12-hour
 * limit, and one entry per time when a variable repeats at another level. They also cover readings
 * that follow SelectedForecast and the row order the interpolator gives. OnGetLatLong is the
 * identity throughout, so positions stay in degrees.
 */
using System.Linq;
using System.Numerics;
using Drasavo.Data.Navigation;
using Drasavo.Data.Tests.Part035;
using Drasavo.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part021
{
    public class GribManagerTests
    {
        // 3 x 2 grid, 1 degree, from 50N 0E, rows from the south
        private static float[] Grid(float a) => new[] { a, a + 1, a + 2, a + 3, a + 4, a + 5 };

        private static string WindFile() => GribTestFiles.Write("wind.grb2",
            GribTestFiles.Grib2(2, 2, 0, 3, 2, 50, 0, 1, 0x40, Grid(1), 0),
            GribTestFiles.Grib2(2, 3, 0, 3, 2, 50, 0, 1, 0x40, Grid(-4), 0),
            GribTestFiles.Grib2(2, 2, 6, 3, 2, 50, 0, 1, 0x40, Grid(10), 3),
            GribTestFiles.Grib2(2, 3, 6, 3, 2, 50, 0, 1, 0x40, Grid(-20), 3));

        [Fact]
        public void ForecastTimes_NearestForecast_AndWindAtAGridPoint()
        {
            var manager = new GribManager { GribFile = WindFile(), OnGetLatLong = v => v };

            Assert.Equal(new[] { GribTestFiles.RefTime, GribTestFiles.RefTime.AddHours(6) }, manager.TimeDic.Keys);
            // At +4 h the steps lie 4 h (step 0) and 2 h (step 6) away, so step 6 is chosen.
            var nearest = manager.GetNearest(GribTestFiles.RefTime.AddHours(4));
            Assert.Equal(6, nearest.PDS.ForecastTime);

            var u = manager.IntiliaseWindRecords(nearest);
            // With rows from the south, 51N 1E is index 4, the middle of the second row. At step 6
            // that gives 10 + 4 = 14 from Grid(10) and -20 + 4 = -16 from Grid(-20).
            var wind = manager.GetWindMeasureMentDic(u)[new GeogPosition(51, 1, true)];
            Assert.Equal((14.0, -16.0), (wind.UWind, wind.VWind));
        }

        [Fact]
        public void GetNearest_MoreThan12HoursAfterTheLastForecast_GivesNone()
        {
            var manager = new GribManager { GribFile = WindFile(), OnGetLatLong = v => v };

            // The last forecast is at +6 h: +18 h is exactly 12 h later and is still accepted,
            // while +19 h gives null.
            Assert.Null(manager.GetNearest(GribTestFiles.RefTime.AddHours(19)));
            Assert.NotNull(manager.GetNearest(GribTestFiles.RefTime.AddHours(18)));
        }

        [Fact]
        public void TimeDic_WindAtTwoLevels_KeepsOneForecastPerTime()
        {
            // u wind 10 m above ground and at 850 hPa in each forecast step
            string path = GribTestFiles.Write("levels.grb2",
                GribTestFiles.Grib2(2, 2, 0, 3, 2, 50, 0, 1, 0x40, Grid(1), 0),
                GribTestFiles.Grib2(2, 2, 0, 3, 2, 50, 0, 1, 0x40, Grid(2), 0, surface: 100),
                GribTestFiles.Grib2(2, 2, 6, 3, 2, 50, 0, 1, 0x40, Grid(3), 0),
                GribTestFiles.Grib2(2, 2, 6, 3, 2, 50, 0, 1, 0x40, Grid(4), 0, surface: 100));
            var manager = new GribManager { GribFile = path, OnGetLatLong = v => v };

            Assert.Equal(new[] { GribTestFiles.RefTime, GribTestFiles.RefTime.AddHours(6) }, manager.TimeDic.Keys);
            // At +5 h, step 6 is 1 h away against 5 h for step 0.
            Assert.Equal(6, manager.GetNearest(GribTestFiles.RefTime.AddHours(5)).PDS.ForecastTime);
        }

        [Fact]
        public void GetTemperatureReadings_AnotherForecastSelected_GivesItsReadings()
        {
            // temperature 1..6 at the analysis and 21..26 six hours on
            string path = GribTestFiles.Write("temperature.grb2",
                GribTestFiles.Grib2(0, 0, 0, 3, 2, 50, 0, 1, 0x40, Grid(1), 0),
                GribTestFiles.Grib2(0, 0, 6, 3, 2, 50, 0, 1, 0x40, Grid(21), 0));
            // 100 pixels a degree, y down the screen
            var manager = new GribManager { GribFile = path, OnGetLatLong = v => v, OnGetPixelPoint = v => new Vector2(v.X * 100, -v.Y * 100) };
            var forecasts = manager.ForecastTimes.ToList();
            foreach (var forecast in forecasts)
            {
                // Each forecast's interpolator gets the inverse of OnGetPixelPoint, dividing by
                // 100 and negating Y, so pixel points map back to degrees.
                manager.GetReadingsInterpolator(forecast).OnGetLatLongList = points => points.Select(p => new Vector2(p.X / 100, -p.Y / 100)).ToList();
            }

            Assert.InRange(manager.GetTemperatureReadings().Max(r => r.Value), 1, 6);
            // After the selection changes, GetTemperatureReadings must draw on the +6 h grid,
            // whose values are 21 to 26.
            manager.SelectedForecast = forecasts[1];

            Assert.InRange(manager.GetTemperatureReadings().Min(r => r.Value), 21, 26);
        }

        [Fact]
        public void GetReadingsInterpolator_BottomLeftIsTheSouthWestPoint()
        {
            // the file scans north to south: the first row of values is the northern one
            string path = GribTestFiles.Write("temp.grb2",
                GribTestFiles.Grib2(0, 0, 0, 3, 2, 51, 0, 1, 0, new float[] { 7, 8, 9, 1, 2, 3 }, 0));
            var manager = new GribManager { GribFile = path, OnGetLatLong = v => v };

            var interpolator = manager.GetReadingsInterpolator(manager.ForecastTimes.First());

            Assert.Equal((50f, 0f), (interpolator.BottomLeftLatitude, interpolator.BottomLeftLongitude));
            // The interpolator reverses the row order: the southern row 1, 2, 3 at 50N comes
            // first, even though the message's first point is at 51N.
            Assert.Equal(new float[] { 1, 2, 3, 7, 8, 9 }, interpolator.Data);
        }
    }
}
