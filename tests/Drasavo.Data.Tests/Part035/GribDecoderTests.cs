/*
 * Builds small GRIB 1 and GRIB 2 files with GribTestFiles and reads them back. An Input object
 * scans the stream for records, and a Data object decodes one record's values from the same
 * stream. The tests check the header fields each record reports and the decoded values. They cover
 * simple packing with and without a bitmap, complex packing with first- and second-order spatial
 * differencing, a section offset that misses section 4, and a file holding both editions with text
 * between them.
 */
using System.IO;
using System.Linq;
using Tortedex.GribCS.Grib1;
using Tortedex.GribCS.Grib2;
using Xunit;

namespace Drasavo.Data.Tests.Part035
{
    public class GribDecoderTests
    {
        // 4 x 3 grid as the file holds it, first row in the north
        private static readonly float[] FileValues = { 1.5f, 2.0f, -3.1f, 4.4f, 5.0f, 6.6f, 7.2f, 8.0f, 9.9f, 10.1f, -11.3f, 12.0f };

        /// <summary>
        /// The grid as the decoder hands it on: rows from the south.
        /// </summary>
        private static float[] FromSouth(float[] fileValues, int nx, int ny) =>
            Enumerable.Range(0, nx * ny).Select(i => fileValues[(ny - 1 - i / nx) * nx + i % nx]).ToArray();

        [Fact]
        public void Grib2SimplePacking_WithBitmap_DecodesToTheGridFromTheSouth()
        {
            // Every point is present except index 5, the 6.6 in the second file row.
            bool[] bitmap = FileValues.Select((v, i) => i != 5).ToArray();
            // The message has category 2, number 2, 6 h ahead, and 4 × 3 points from 52° N, 10° E
            // with 1° steps. With scan mode 0, the last row lies at 50° N.
            string path = GribTestFiles.Write("simple.grb2",
                GribTestFiles.Grib2(2, 2, 6, 4, 3, 52, 10, 1, 0, FileValues, packing: 0, bitmap: bitmap));

            using var fs = File.OpenRead(path);
            // The edition byte is read before any scan, here from the GRIB 2 file.
            Assert.Equal(2, new Grib1Input(fs).Edition);
            var input = new Grib2Input(fs);
            input.scan(false, false);
            var record = Assert.IsType<Grib2Record>(Assert.Single(input.Records.Cast<object>()));
            // Surface type 103 and surface value 10 are the writer's defaults.
            Assert.Equal((2, 2, 6, 103, 10f), (record.PDS.ParameterCategory, record.PDS.ParameterNumber, record.PDS.ForecastTime,
                record.PDS.TypeFirstFixedSurface, record.PDS.ValueFirstFixedSurface));
            Assert.Equal(GribTestFiles.RefTime, record.ID.RefTime);
            // La1 is reported as 50, the southern row, although the file starts at 52.
            Assert.Equal((4, 3, 50f, 10f, 1f, 1f), (record.GDS.Nx, record.GDS.Ny, record.GDS.La1, record.GDS.Lo1, record.GDS.Dx, record.GDS.Dy));

            float[] data = new Grib2Data(fs).getData(record.getGdsOffset(), record.getPdsOffset());

            // The missing point becomes -9999 and the rows are then reversed, so FromSouth with 4
            // × 3 puts 9.9, 10.1, -11.3 and 12.0 first.
            float[] expected = FromSouth(FileValues.Select((v, i) => bitmap[i] ? v : -9999f).ToArray(), 4, 3);
            // Values carry one decimal and are packed as tenths, so a small float error is
            // allowed.
            Assert.Equal(expected, data, (a, b) => System.Math.Abs(a - b) < 1e-4);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Grib2ComplexPackingWithSpatialDifferencing_DecodesToTheGrid(int order)
        {
            // The second field has a wider range and more negative values.
            float[] second = FileValues.Select(v => v * 3 - 20).ToArray();
            // Scan mode 0x40 lays the rows out from the south, starting at 50°, so the values are
            // expected back in file order.
            string path = GribTestFiles.Write("complex.grb2",
                GribTestFiles.Grib2(3, 1, 0, 4, 3, 50, 350, 0.5, 0x40, FileValues, packing: 3, order: order),
                GribTestFiles.Grib2(3, 1, 3, 4, 3, 50, 350, 0.5, 0x40, second, packing: 3, order: order));

            using var fs = File.OpenRead(path);
            var input = new Grib2Input(fs);
            input.scan(false, false);
            var data = new Grib2Data(fs);

            Assert.Equal(2, input.RecordsCount);
            var records = input.Records.Cast<Grib2Record>().ToList();
            // Both messages are found, in file order.
            Assert.Equal(new[] { 0, 3 }, records.Select(r => r.PDS.ForecastTime));
            Assert.Equal(FileValues, data.getData(records[0].getGdsOffset(), records[0].getPdsOffset()), (a, b) => System.Math.Abs(a - b) < 1e-4);
            Assert.Equal(second, data.getData(records[1].getGdsOffset(), records[1].getPdsOffset()), (a, b) => System.Math.Abs(a - b) < 1e-4);
        }

        [Fact]
        public void Grib2Data_UnsupportedPackingOrTruncatedFile_GivesNull()
        {
            // This is a simple-packed GRIB 2 message with no bitmap. Its length gives the offset
            // 20 bytes before its end.
            byte[] message = GribTestFiles.Grib2(0, 0, 0, 4, 3, 50, 0, 1, 0x40, FileValues, packing: 0);
            string path = GribTestFiles.Write("cut.grb2", message);
            using var fs = File.OpenRead(path);
            var input = new Grib2Input(fs);
            input.scan(false, false);
            var record = (Grib2Record)input.Records[0];

            // PDS offset pointing at the data section: no section 4 there
            Assert.Null(new Grib2Data(fs).getData(record.getGdsOffset(), message.Length - 20));
        }

        [Fact]
        public void Grib1SimplePacking_DecodesToTheGridFromTheSouth()
        {
            // The values are raised by 100, so the packed tenths lie around 1000.
            float[] second = FileValues.Select(v => v + 100).ToArray();
            string path = GribTestFiles.Write("simple.grb",
                GribTestFiles.Grib1(33, 0, 4, 3, 52, 10, 1, 0, FileValues),
                GribTestFiles.Grib1(33, 6, 4, 3, 52, 10, 1, 0, second));

            using var fs = File.OpenRead(path);
            var input = new Grib1Input(fs);
            Assert.Equal(1, input.Edition);
            input.scan(false, false);
            var records = input.Records.Cast<Grib1Record>().ToList();
            Assert.Equal(new[] { 0, 6 }, records.Select(r => r.PDS.ForecastTime));
            Assert.Equal(GribTestFiles.RefTime, records[1].PDS.BaseTime);
            // The south row is reported first, as La1 50 and La2 52, although the file has them
            // the other way round.
            Assert.Equal((50f, 52f), (records[0].GDS.La1, records[0].GDS.La2));

            var data = new Grib1Data(fs);
            Assert.Equal(FromSouth(FileValues, 4, 3), data.getData(records[0]), (a, b) => System.Math.Abs(a - b) < 1e-4);
            // The larger values get a looser tolerance.
            Assert.Equal(FromSouth(second, 4, 3), data.getData(records[1]), (a, b) => System.Math.Abs(a - b) < 1e-3);
        }

        [Fact]
        public void MixedEditions_EachInputListsOnlyItsOwnMessages()
        {
            // The file holds a GRIB 1 message, a line of text, then a GRIB 2 message.
            string path = GribTestFiles.Write("mixed.grb",
                GribTestFiles.Grib1(33, 0, 4, 3, 52, 10, 1, 0, FileValues),
                System.Text.Encoding.ASCII.GetBytes("HTUS41 KWBC 050600\r\n"),
                GribTestFiles.Grib2(2, 2, 6, 4, 3, 52, 10, 1, 0, FileValues, packing: 0));

            using var fs = File.OpenRead(path);
            var grib1 = new Grib1Input(fs);
            grib1.scan(false, false);
            var grib2 = new Grib2Input(fs);
            grib2.scan(false, false);

            // Each input picks from the same file only the messages of its own edition.
            Assert.Equal(33, Assert.Single(grib1.Records.Cast<Grib1Record>()).PDS.ParameterNumber);
            // The GRIB 2 record keeps the text line before it as its Header, without the CR LF.
            Assert.Equal("HTUS41 KWBC 050600", Assert.Single(grib2.Records.Cast<Grib2Record>()).Header);
        }
    }
}
