/*
 * Decodes the values of one GRIB 1 record from a stream. It seeks to the record's data, reads the
 * optional bitmap section into per-point flags, then reads the binary data section header and
 * unpacks nbits-wide integers with BitReader. Each integer is scaled into a float, the floats are
 * spread over the grid through the bitmap, and rows are reordered by scan mode for grid types 0, 4
 * and 10. The stream comes from the constructor or setFilename, and closeFile disposes it. Any
 * failure is reported and gives null.
 */
using System;
using System.IO;
using Drasavo.Data.General;
using Tortedex.GribCS.Grib2;

namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// Reads the values of one GRIB 1 field: grid point data with simple packing,
    /// Y = (R + X * 2^E) / 10^D, spread over the grid by the bitmap (points without a value get
    /// GribNumbers.UNDEFINED). Values of a latitude/longitude or Gaussian grid come row by row
    /// from the south-west corner (see Grib1GridDefinitionSection).
    /// </summary>
    public class Grib1Data
    {
        /// <summary>
        /// closeFile disposes whichever stream is held, including one passed to the constructor.
        /// </summary>
        private Stream raf;

        public Grib1Data(Stream raf)
        {
            this.raf = raf;
        }

        // --- reading a field

        /// <summary>
        /// The values of the record, or null when they cannot be read.
        /// </summary>
        public float[] getData(Grib1Record record)
        {
            try
            {
                raf.Seek(record.DataOffset, SeekOrigin.Begin);
                Grib1GridDefinitionSection gds = record.GDS;
                // Zero without a GDS, which leaves the bitmap and value counts uncapped.
                int numberPoints = gds != null ? gds.Nx * gds.Ny : 0;

                bool[] bitmap = null;
                if (record.PDS.BmsExists)
                {
                    long bmsStart = raf.Position;
                    int bmsLength = GribNumbers.uint3(raf);
                    int unusedBits = GribNumbers.read(raf);
                    int table = GribNumbers.uint2(raf);
                    if (table != 0)
                        throw new NotSupportedException("GRIB1: predefined bitmap " + table + " is not supported");
                    // The bits after the 6-byte header, less the unused trailing bits. For
                    // example, length 131 gives 125 bytes, or 1000 bits; with 4 unused that leaves
                    // 996, then capped at the number of grid points.
                    int count = (bmsLength - 6) * 8 - unusedBits;
                    if (numberPoints > 0)
                        count = Math.Min(count, numberPoints);
                    byte[] bytes = new byte[bmsLength - 6];
                    raf.ReadExactly(bytes, 0, bytes.Length);
                    bitmap = new bool[count];
                    for (int i = 0; i < count; i++)
                        bitmap[i] = (bytes[i >> 3] & (0x80 >> (i & 7))) != 0;
                    // Seeks by the declared length, so any padding after the bits is skipped.
                    raf.Seek(bmsStart + bmsLength, SeekOrigin.Begin);
                }

                // binary data section
                int length = GribNumbers.uint3(raf);
                int flags = GribNumbers.read(raf);
                // The top two flag bits mark spherical harmonic data and complex packing; only
                // both clear is decoded. The low four bits count the unused bits at the end.
                if ((flags & 0xC0) != 0)
                    throw new NotSupportedException("GRIB1: only grid point data with simple packing is supported");
                int unused = flags & 0x0F;
                int binaryScale = GribNumbers.int2(raf);
                float reference = GribNumbers.ibmFloat(raf);
                int nbits = GribNumbers.read(raf);
                // The header takes 11 octets: length 3, flags 1, binary scale 2, reference 4 and
                // bit width 1.
                byte[] buffer = new byte[length - 11];
                raf.ReadExactly(buffer, 0, buffer.Length);

                int packedCount;
                if (bitmap != null)
                {
                    packedCount = 0;
                    foreach (bool b in bitmap)
                        if (b) packedCount++;
                }
                else if (nbits > 0)
                {
                    // Without a bitmap the count comes from the bits present. For example, 100
                    // bytes with 0 unused and 12-bit values give 800 / 12 = 66.
                    packedCount = (buffer.Length * 8 - unused) / nbits;
                    if (numberPoints > 0)
                        packedCount = Math.Min(packedCount, numberPoints);
                }
                else
                {
                    // With zero bits every value equals the reference; bits2UInt(0) returns 0
                    // without reading.
                    packedCount = numberPoints;
                }

                double bscale = Math.Pow(2, binaryScale);
                double dscale = Math.Pow(10, -record.PDS.DecimalScale);
                BitReader br = new BitReader(buffer);
                float[] packed = new float[packedCount];
                for (int i = 0; i < packedCount; i++)
                    packed[i] = (float)((reference + br.bits2UInt(nbits) * bscale) * dscale);

                float[] values = packed;
                if (bitmap != null)
                {
                    // The result has one entry per bitmap bit, and points without a bit get
                    // UNDEFINED.
                    values = new float[bitmap.Length];
                    int k = 0;
                    for (int i = 0; i < bitmap.Length; i++)
                        values[i] = bitmap[i] ? packed[k++] : GribNumbers.UNDEFINED;
                }

                if (gds != null && (gds.Type == 0 || gds.Type == 4 || gds.Type == 10))
                    values = Grib2Data.Reorder(values, gds.Nx, gds.Ny, gds.ScanMode);
                return values;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "GRIB1: cannot read the data of the record at " + record.DataOffset);
                return null;
            }
        }

        // --- file

        public void setFilename(string filename)
        {
            // Any stream already held is closed before the file is opened.
            closeFile();
            raf = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public void closeFile()
        {
            raf?.Dispose();
            raf = null;
        }
    }
}
