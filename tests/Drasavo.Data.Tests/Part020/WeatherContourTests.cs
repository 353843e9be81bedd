/*
 * Turns a GRIB2 pressure record into isobars with WeatherContourFactory and reads the saved .jwf
 * file back with ContourReader. The output name comes from the input path with its extension
 * dropped, so a file without an extension gets its isobars beside it. ContourWriter and
 * ContourReader must round-trip a contour's value and positions in order.
 */
using System.IO;
using System.Linq;
using Drasavo.Data.Tests.Part035;
using Drasavo.GFS;
using Xunit;

namespace Drasavo.Data.Tests.Part020
{
    public class WeatherContourTests
    {
        [Fact]
        public void Process_PressureGrid_SavesIsobarsThatReadBack()
        {
            // 5 x 3 grid from 50N 0E, 1 degree: pressure rises 300 Pa a degree eastwards
            float[] pressure = Enumerable.Range(0, 15).Select(i => 101000f + 300 * (i % 5)).ToArray();
            string path = GribTestFiles.Write("pressure.grb2", GribTestFiles.Grib2(3, 1, 6, 5, 3, 50, 0, 1, 0x40, pressure, 3));

            var names = new WeatherContourFactory().Process(path);

            string name = Assert.Single(names);
            Assert.EndsWith("pressure2024030506Pressure.jwf", name);
            var contours = new ContourReader().Read(name);
            // The columns hold 101000, 101300, 101600, 101900 and 102200 Pa at 0E to 4E. 101200
            // falls 200/300 = 0.67 of the way from 0E, rounded to 0.7. 101600 sits on 2E. 102000
            // falls 100/300 past 3E, giving 3.3.
            Assert.Equal(new[] { 101200.0, 101600, 102000 }, contours.Select(c => c.Value).Distinct().OrderBy(v => v));
            // each isobar runs north-south where the pressure crosses it, rounded to 0.1 degree
            foreach (var (level, longitude) in new[] { (101200.0, 0.7), (101600.0, 2.0), (102000.0, 3.3) })
                Assert.All(contours.Where(c => c.Value == level).SelectMany(c => c.Positions), p => Assert.Equal(longitude, p.Longitude, 6));
        }

        [Fact]
        public void Process_GribFileWithoutExtension_SavesIsobarsBesideIt()
        {
            float[] pressure = Enumerable.Range(0, 15).Select(i => 101000f + 300 * (i % 5)).ToArray();
            string path = GribTestFiles.Write("pressure", GribTestFiles.Grib2(3, 1, 6, 5, 3, 50, 0, 1, 0x40, pressure, 3));

            var names = new WeatherContourFactory().Process(path);

            // With no extension to drop, the whole path is kept and the suffix is appended
            // directly, which puts the output in the input's folder.
            Assert.Equal(path + "2024030506Pressure.jwf", Assert.Single(names));
            Assert.NotEmpty(new ContourReader().Read(path + "2024030506Pressure.jwf"));
        }

        [Fact]
        public void ContourWriter_SavesWhatContourReaderReads()
        {
            var contour = new WeatherContour(100400);
            contour.Positions.Add(new Drasavo.Data.Navigation.GeogPosition(50.5, -3.25, true));
            contour.Positions.Add(new Drasavo.Data.Navigation.GeogPosition(51, -2, true));
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            new ContourWriter().Save(new() { contour }, file);
            // Assert.Single also proves the writer stored exactly one contour for the one-item
            // list it was given.
            var read = Assert.Single(new ContourReader().Read(file));

            Assert.Equal(100400, read.Value);
            Assert.Equal(new[] { (50.5, -3.25), (51.0, -2.0) }, read.Positions.Select(p => (p.Latitude, p.Longitude)));
        }
    }
}
