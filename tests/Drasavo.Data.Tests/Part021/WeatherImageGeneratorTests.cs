/*
 * Writes a World.Grb holding wind, rain, temperature and swell records for the analysis and the
 * six-hour forecast. WeatherImageGenerator runs over its folder. An image must then exist under
 * Images for each layer and hour, and none may be wholly transparent.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.Tests.Part035;
using Quamero.GFS.SkiaUI;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part021
{
    public class WeatherImageGeneratorTests
    {
        [Fact]
        public async Task GenerateWeatherOverlays_AsTheStartRunsIt_WritesEachLayersImageForEachForecastHour()
        {
            // wind, rain, temperature and swell on an 11 x 11 one-degree grid round 0N 0E, at +0 h and +6 h
            float[] Grid(float value) => Enumerable.Repeat(value, 121).ToArray();
            byte[][] Hour(int hours) => new[]
            {
                GribTestFiles.Grib2(2, 2, hours, 11, 11, -5, -5, 1, 0x40, Grid(10), 0),
                GribTestFiles.Grib2(2, 3, hours, 11, 11, -5, -5, 1, 0x40, Grid(10), 0),
                GribTestFiles.Grib2(1, 7, hours, 11, 11, -5, -5, 1, 0x40, Grid(5), 0, surface: 1),
                GribTestFiles.Grib2(0, 0, hours, 11, 11, -5, -5, 1, 0x40, Grid(300), 0),
                GribTestFiles.Grib2(0, 3, hours, 11, 11, -5, -5, 1, 0x40, Grid(3), 0),
            };
            // All ten records go into one file, and that file's folder is both the generator's
            // input and the parent of its Images output.
            string folder = Path.GetDirectoryName(GribTestFiles.Write("World.Grb", Hour(0).Concat(Hour(6)).ToArray()));

            // MainControl: once World.Grb stands in the weather folder
            await new WeatherImageGenerator(folder).GenerateWeatherOverlays();

            // Four layers over two hours give eight names of the form layer_hour.webp; each name
            // is the assertion message, so a failure says which image is missing or empty.
            foreach (string image in new[] { 0, 6 }.SelectMany(hour => new[] { "rain", "temperature", "swell", "wind" }.Select(layer => $"{layer}_{hour}.webp")))
            {
                Assert.True(File.Exists(Path.Combine(folder, "Images", image)), image);
                using var bitmap = SKBitmap.Decode(Path.Combine(folder, "Images", image));
                Assert.True(bitmap.Pixels.Any(p => p.Alpha != 0), image);
            }
        }
    }
}
