/*
 * Writes small GRIB2 files and points the shared WorldWeather singleton at them. Point lookups are
 * checked for wind, pressure, rain and swell. The weather and storm adorners are drawn off screen
 * to check which pixels they paint. Every test sets the singleton's store, swell store, storm
 * store or working folder itself, since these persist from test to test. Render draws one adorner
 * on a 400 by 400 view. Assertions turn degrees into pixels through the presenter and test alpha,
 * because unpainted pixels read 0.
 */
using System;
using System.IO;
using System.Linq;
using Drasavo.Data.Tests.Part026;
using Drasavo.Data.Tests.Part035;
using Drasavo.IO.Spatial;
using Quamero.GFS;
using Quamero.GFS.SkiaUI;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;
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
            // Rows start at 85S and columns at 180W, one degree apart, so 20N is row 105 and 10E
            // is column 190: index 105 × 360 + 190 = 37990.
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
            // Singleton is shared by every test here, so both stores are replaced rather than
            // relying on what an earlier test left.
            var weather = WorldWeather.Singleton;
            weather.Store = new Grib2Store(path);
            // No WorldSwell.Grb is written beside this file, so the swell lookup finds nothing,
            // and swell height and direction are asserted as zero.
            weather.SwellStore = new Grib2Store(Path.Combine(Path.GetDirectoryName(path), "WorldSwell.Grb"));

            var at = weather.GetWeatherAtTimestamp(10, 20, weather.Store.Timestamps.First());

            // 10 m/s towards the west: from 090, 19.4 kn
            Assert.Equal((90.0, 19.438), (System.Math.Round(at.Wind.Direction, 3), System.Math.Round(at.Wind.Speed, 3)));
            // 101300 Pa reads back as 1013, so Pressure.Value is the grid value divided by 100.
            Assert.Equal(1013, at.Pressure.Value, 3);
            Assert.Equal((0.0, 0.0), (at.Swell.Height, at.Swell.Direction));
        }

        [Fact]
        public void GetWeatherAtTimestamp_WithoutARainRecord_GivesNoRain()
        {
            // the analysis time of GFS carries no precipitation rate
            string path = GribTestFiles.Write("World.Grb",
                GribTestFiles.Grib2(2, 2, 0, 360, 171, -85, -180, 1, 0x40, World(-10), 0),
                GribTestFiles.Grib2(2, 3, 0, 360, 171, -85, -180, 1, 0x40, World(0), 0),
                GribTestFiles.Grib2(3, 1, 0, 360, 171, -85, -180, 1, 0x40, World(101300), 0, surface: 101));
            var weather = WorldWeather.Singleton;
            weather.Store = new Grib2Store(path);
            weather.SwellStore = new Grib2Store(Path.Combine(Path.GetDirectoryName(path), "WorldSwell.Grb"));

            var at = weather.GetWeatherAtTimestamp(10, 20, weather.Store.Timestamps.First());

            // With the (1, 7) record left out, the lookup must still succeed, with rain 0 and
            // pressure read as usual.
            Assert.Equal(0, at.Rain.Value);
            Assert.Equal(1013, at.Pressure.Value, 3);
        }

        [Fact]
        public void GetWeatherAtTimestamp_GivesTheSwellOfThePointEastAndWestOfGreenwich()
        {
            // WorldSwell.Grb: the quarter-degree grid from 0E eastwards, 1440 columns by 681 rows
            // from 85S, 3.5 m at 10E 20N and 2.5 m at 10W 20N
            var swell = new float[1440 * 681];
            // On the quarter-degree grid, 20N is row (20 + 85) × 4 = 420 and 10E is column 40. 10W
            // has no negative column and sits at 350E, column 1400.
            swell[(20 + 85) * 4 * 1440 + 10 * 4] = 3.5f;
            swell[(20 + 85) * 4 * 1440 + 350 * 4] = 2.5f;
            string path = GribTestFiles.Write("World.Grb",
                GribTestFiles.Grib2(2, 2, 0, 360, 171, -85, -180, 1, 0x40, World(-10), 0),
                GribTestFiles.Grib2(2, 3, 0, 360, 171, -85, -180, 1, 0x40, World(0), 0),
                GribTestFiles.Grib2(3, 1, 0, 360, 171, -85, -180, 1, 0x40, World(101300), 0, surface: 101),
                GribTestFiles.Grib2(1, 7, 0, 360, 171, -85, -180, 1, 0x40, World(0), 0, surface: 1));
            string swellPath = Path.Combine(Path.GetDirectoryName(path), "WorldSwell.Grb");
            // The swell grid starts at 0E, not 180W, so its index arithmetic differs from the main
            // World.Grb grid's.
            File.WriteAllBytes(swellPath, GribTestFiles.Grib2(0, 3, 0, 1440, 681, -85, 0, 0.25, 0x40, swell, 0, surface: 1));
            var weather = WorldWeather.Singleton;
            weather.Store = new Grib2Store(path);
            weather.SwellStore = new Grib2Store(swellPath);

            Assert.Equal(3.5, weather.GetWeatherAtTimestamp(10, 20, weather.Store.Timestamps.First()).Swell.Height, 3);
            // A longitude of -10 must be wrapped to 350 to reach column 1400; reading 2.5 m proves
            // the lookup wraps west longitudes on the 0E-based grid.
            Assert.Equal(2.5, weather.GetWeatherAtTimestamp(-10, 20, weather.Store.Timestamps.First()).Swell.Height, 3);
        }

        /// <summary>
        /// Renders the adorner alone on a 400 x 400 view of 10W..10E, 10S..10N.
        /// </summary>
        private static SKBitmap Render(Func<GlobePresenter, AdornerBase> adorner, out GlobePresenter presenter)
        {
            var viewer = new TestGlobeViewer(400, 400);
            presenter = viewer.GlobeController.GlobePresenter;
            viewer.GlobeController.SetView(new GlobeData.Bounds(-10f, 10f, 10f, -10f));
            ((GlobeCanvas)viewer.Canvas).Adorners.Add(adorner(presenter));
            presenter.RefreshLayers();
            var info = new SKImageInfo(400, 400, SKColorType.Rgba8888, SKAlphaType.Premul);
            using var surface = SKSurface.Create(info);
            // Wait blocks until the frame is drawn, so the snapshot holds it; the surface is
            // disposed here, and the caller disposes the returned bitmap.
            viewer.Canvas.Render(surface, info).Wait();
            return SKBitmap.FromImage(surface.Snapshot());
        }

        [Fact]
        public void WeatherAdorner_JoinedAsMainControlJoinsIt_DrawsTheIsobarsOfWorldGrbInTheWorkingFolder()
        {
            // pressure rising 100 Pa a degree eastwards: the 101200 Pa isobar runs along 3.5E
            float[] pressure = Enumerable.Range(0, 360 * 171).Select(i => 100850f + 100 * (i % 360 - 180)).ToArray();
            // Column c holds longitude c − 180, so the value is 100850 + 100 × longitude: 101200
            // Pa at 3.5E and 101000 Pa at 1.5E.
            string path = GribTestFiles.Write("World.Grb", GribTestFiles.Grib2(3, 1, 0, 360, 171, -85, -180, 1, 0x40, pressure, 0, surface: 101));
            WorldWeather.WorkingFolder = Path.GetDirectoryName(path);
            // Store is cleared so the singleton loads World.Grb from WorkingFolder; the
            // SelectedForecast initializer reads Store.ForecastTimes and depends on getting a
            // store back rather than null.
            WorldWeather.Singleton.Store = null;
            // Isobars come out as opaque blue three-pixel strokes, which the alpha checks below
            // rely on.
            AdornerHelper.BrushProvider = (symbol, transparency) => new SKPaint { Color = SKColors.Blue, StrokeWidth = 3 };

            // the settings' pressure layer on, the others off (MainControl.CreateLayerProviders)
            using var bitmap = Render(p => new WeatherAdorner(p)
            {
                WorkingFolder = WorldWeather.WorkingFolder,
                IsShowing = true,
                DisplayPressureLayer = true,
                OnGetPixelPoint = point => p.GetPixelPoint(new GPoint(point.X, point.Y)),
                SelectedForecast = WorldWeather.Singleton.Store.ForecastTimes?.FirstOrDefault() as Tortedex.GribCS.Grib2.Grib2Record,
            }, out var presenter);

            var on = presenter.GetPixelPoint(new GPoint(3.5, 0));
            var off = presenter.GetPixelPoint(new GPoint(1.5, 0));
            Assert.NotEqual(0, bitmap.GetPixel((int)Math.Round(on.X), (int)Math.Round(on.Y)).Alpha);
            // 1.5E, two degrees west of the isobar, must stay transparent, so the adorner paints
            // the line without filling the area around it.
            Assert.Equal(0, bitmap.GetPixel((int)Math.Round(off.X), (int)Math.Round(off.Y)).Alpha);
        }

        [Fact]
        public void StormWarningsAdorder_DrawsTheStormsNameUnderItsMarker()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // One storm, ALPHA, with a single observed position at 0N 0E at the current local time
            // and an empty forecast track; the s format writes the time as a sortable date-time
            // string.
            File.WriteAllText(file, $"[{{\"storm_name\":\"ALPHA\",\"observed_track\":[{{\"lat\":0,\"lon\":0,\"time\":\"{DateTime.Now:s}\"}}],\"forecast_track\":[]}}]");
            WorldWeather.Singleton.StormsStore = new StormsStore(file);

            using var bitmap = Render(p => new StormWarningsAdorder(p) { Display = true }, out var presenter);

            // the name stands centred under the (blank) marker, clear of the track's dot
            var at = presenter.GetPixelPoint(new GPoint(0, 0));
            // Range(-20, 40) spans dx -20..19 and Range(15, 30) spans dy 15..44, a box starting 15
            // pixels below the marker; any painted pixel in it is taken as the name.
            Assert.Contains(Enumerable.Range(-20, 40), dx => Enumerable.Range(15, 30)
                .Any(dy => bitmap.GetPixel((int)at.X + dx, (int)at.Y + dy).Alpha != 0));
        }

        [Fact]
        public void StormWarningsAdorder_JoinedAsMainControlJoinsIt_DrawsTheTrackAndTheNameAtTheWeathersTime()
        {
            // observed two days and one day ago at 6W and 2W, forecast three hours on at 4E
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "storm_warnings.json"), $"[{{\"storm_name\":\"BRAVO\",\"observed_track\":["
                + $"{{\"lat\":0,\"lon\":-6,\"time\":\"{DateTime.Now.AddDays(-2):s}\"}},{{\"lat\":0,\"lon\":-2,\"time\":\"{DateTime.Now.AddDays(-1):s}\"}}],"
                + $"\"forecast_track\":[{{\"lat\":0,\"lon\":4,\"forecast_time\":\"{DateTime.Now.AddHours(3):s}\"}}]}}]");
            // With Store and StormsStore both cleared and WorkingFolder set here,
            // storm_warnings.json in this folder is the only storm source left for the adorner.
            WorldWeather.WorkingFolder = folder;
            WorldWeather.Singleton.Store = null;
            WorldWeather.Singleton.StormsStore = null;

            // MainControl.CreateLayerProviders
            using var bitmap = Render(p =>
            {
                var storms = new StormWarningsAdorder(p) { Display = true };
                // The singleton's Timestamp is passed in before drawing; that time decides which
                // track position the name is put under.
                storms.HandleCurrentTimestampChange(WorldWeather.Singleton.Timestamp);
                return storms;
            }, out var presenter);

            bool Drawn(double lon, double lat) => presenter.GetPixelPoint(new GPoint(lon, lat)) is var at
                && bitmap.GetPixel((int)Math.Round(at.X), (int)Math.Round(at.Y)).Alpha != 0;
            bool NameUnder(double lon) => presenter.GetPixelPoint(new GPoint(lon, 0)) is var at
                && Enumerable.Range(-20, 40).Any(dx => Enumerable.Range(15, 30).Any(dy => bitmap.GetPixel((int)at.X + dx, (int)at.Y + dy).Alpha != 0));
            // -4 lies between the observed positions at 6W and 2W, so a drawn track line crosses
            // it, while 3N above it must stay blank.
            Assert.True(Drawn(-4, 0));
            Assert.False(Drawn(-4, 3));
            // the name stands under the forecast position nearest the weather's time, not under the last observed one
            Assert.True(NameUnder(4));
            Assert.False(NameUnder(-2));
        }
    }
}
