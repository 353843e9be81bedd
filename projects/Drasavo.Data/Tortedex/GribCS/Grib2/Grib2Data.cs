/*
 * Reads one field of a GRIB 2 message from a stream, given two offsets: the grid definition
 * section, and the product definition section that the data representation, bitmap and data
 * sections follow in turn. The data section is unpacked according to the representation template,
 * then spread over the grid by a bitmap from this message. For latitude/longitude and Gaussian
 * templates the values are then reordered into rows that start in the south-west. Any exception
 * along the way is passed to ExceptionHandler and yields null. setFilename replaces the stream and
 * closeFile disposes it.
 */
using System;
using System.IO;
using Drasavo.Data.General;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Reads the values of one GRIB 2 field. Simple packing (template 5.0), complex packing (5.2)
    /// and complex packing with spatial differencing of order 1 or 2 (5.3) are unpacked; a bitmap
    /// spreads the values over the grid, points without a value get GribNumbers.UNDEFINED.
    /// For latitude/longitude grids the values come row by row from the south-west corner (see
    /// Grib2GridDefinitionSection).
    /// </summary>
    public class Grib2Data : IGrib2Data
    {
        private Stream raf;

        public Grib2Data(Stream raf)
        {
            this.raf = raf;
        }

        // --- reading a field

        public float[] getData(long GdsOffset, long PdsOffset)
        {
            try
            {
                raf.Seek(GdsOffset, SeekOrigin.Begin);
                Grib2GridDefinitionSection gds = new Grib2GridDefinitionSection(raf);

                raf.Seek(PdsOffset, SeekOrigin.Begin);
                // The product definition section is built only to read past it; its contents are
                // not used, and the next section is read from the position it leaves.
                new Grib2ProductDefinitionSection(raf);
                Grib2DataRepresentationSection drs = new Grib2DataRepresentationSection(raf);
                Grib2BitMapSection bms = new Grib2BitMapSection(raf, gds.NumberPoints);
                bool[] bitmap = bms.Bitmap;
                // An indicator of 254 reuses a bitmap defined earlier in the same message, which
                // is looked up between the two offsets.
                if (bms.BitMapIndicator == 254)
                    bitmap = FindEarlierBitmap(GdsOffset, PdsOffset, gds.NumberPoints);

                long dsStart = raf.Position;
                int length = (int)GribNumbers.uint4(raf);
                int section = GribNumbers.read(raf);
                if (section != 7)
                    throw new InvalidDataException("GRIB2: section 7 expected at " + dsStart + ", found " + section);
                // The 5 octets already read (4 of length, 1 of section number) are excluded; a
                // stated length below 5 gives a negative array size, which fails into the catch
                // below.
                byte[] buffer = new byte[length - 5];
                raf.ReadExactly(buffer, 0, buffer.Length);

                float[] values;
                switch (drs.DataTemplate)
                {
                    case 0:
                        values = SimpleUnpacking(buffer, drs);
                        break;
                    case 2:
                    case 3:
                        values = ComplexUnpacking(buffer, drs);
                        break;
                    default:
                        // Any other template, for example 5.40, ends in the catch below and the
                        // method returns null.
                        throw new NotSupportedException("GRIB2: data representation template 5." + drs.DataTemplate + " is not supported");
                }

                if (bitmap != null)
                    values = ApplyBitmap(values, bitmap);

                return Reorder(values, gds);
            }
            catch (Exception ex)
            {
                // Every exception from seeking, parsing or unpacking ends here, so callers get
                // null instead of an exception.
                new ExceptionHandler(ex, "GRIB2: cannot read the data of the record at " + PdsOffset);
                return null;
            }
        }

        // --- unpacking

        /// <summary>
        /// Template 5.0: every value is NumberOfBits wide, Y = (R + X * 2^E) / 10^D.
        /// </summary>
        private static float[] SimpleUnpacking(byte[] buffer, Grib2DataRepresentationSection drs)
        {
            // Example: R = 100, E = 1, D = 1 and a packed X of 5 give (100 + 5 * 2) * 0.1 = 11.
            // The result has DataPoints entries, and with a bitmap ApplyBitmap spreads them over
            // the grid.
            int n = drs.DataPoints;
            float[] values = new float[n];
            double bscale = Math.Pow(2, drs.BinaryScaleFactor);
            double dscale = Math.Pow(10, -drs.DecimalScaleFactor);
            BitReader br = new BitReader(buffer);
            for (int i = 0; i < n; i++)
                values[i] = (float)((drs.ReferenceValue + br.bits2UInt(drs.NumberOfBits) * bscale) * dscale);
            return values;
        }

        /// <summary>
        /// Templates 5.2 and 5.3: the extra descriptors of spatial differencing, then the group
        /// reference values, widths and lengths (each block starting on an octet), then the values
        /// of each group; the differences are summed back before scaling.
        /// </summary>
        private static float[] ComplexUnpacking(byte[] buffer, Grib2DataRepresentationSection drs)
        {
            BitReader br = new BitReader(buffer);
            int ival1 = 0, ival2 = 0, minsd = 0;
            // Spatial differencing applies only to template 5.3. Each extra descriptor is
            // DescriptorSpatial octets in sign-and-magnitude form: first the first value, for
            // order 2 the second value, then the minimum of the differences.
            int order = drs.DataTemplate == 3 ? drs.OrderSpatial : 0;
            if (order > 0)
            {
                int nb = drs.DescriptorSpatial * 8;
                ival1 = SignMagnitude(br.bits2UInt(nb), nb);
                if (order == 2)
                    ival2 = SignMagnitude(br.bits2UInt(nb), nb);
                minsd = SignMagnitude(br.bits2UInt(nb), nb);
            }

            int ng = drs.NumberOfGroups;
            long[] groupRef = new long[ng];
            for (int g = 0; g < ng; g++)
                groupRef[g] = br.bits2UInt(drs.NumberOfBits);
            // Each of the three group blocks starts on an octet boundary, so the padding bits
            // after a block are skipped before the next block is read.
            br.alignToByte();
            int[] groupWidth = new int[ng];
            for (int g = 0; g < ng; g++)
                groupWidth[g] = (int)br.bits2UInt(drs.BitsGroupWidths) + drs.ReferenceGroupWidths;
            br.alignToByte();
            int[] groupLength = new int[ng];
            for (int g = 0; g < ng; g++)
                groupLength[g] = (int)br.bits2UInt(drs.BitsScaledGroupLength) * drs.LengthIncrement + drs.ReferenceGroupLength;
            br.alignToByte();
            if (ng > 0)
                groupLength[ng - 1] = drs.LengthLastGroup;

            int n = drs.DataPoints;
            long[] ifld = new long[n];
            bool[] missing = new bool[n];
            int mvm = drs.MissingValueManagement;
            // With missing-value management 1, an all-ones reference or value marks a missing
            // point; with 2, all-ones minus one does as well. For example, a group width of 3
            // reserves 7 and 6. A group of width 0 stores no bits, so all its points take the
            // group reference.
            long refMissing1 = (1L << drs.NumberOfBits) - 1;
            long refMissing2 = refMissing1 - 1;
            int k = 0;
            for (int g = 0; g < ng && k < n; g++)
            {
                int w = groupWidth[g];
                long missing1 = (1L << w) - 1;
                long missing2 = missing1 - 1;
                for (int j = 0; j < groupLength[g] && k < n; j++, k++)
                {
                    if (w == 0)
                    {
                        if ((mvm >= 1 && groupRef[g] == refMissing1) || (mvm == 2 && groupRef[g] == refMissing2))
                            missing[k] = true;
                        else
                            ifld[k] = groupRef[g];
                    }
                    else
                    {
                        long x = br.bits2UInt(w);
                        if ((mvm >= 1 && x == missing1) || (mvm == 2 && x == missing2))
                            missing[k] = true;
                        else
                            ifld[k] = groupRef[g] + x;
                    }
                }
            }

            if (order > 0)
            {
                // sum the differences back over the points that have values
                int seen = 0;
                // Missing points are skipped without updating prev1 and prev2, so the differences
                // chain across gaps. Example for order 1 with ival1 = 10 and minsd = -2: the first
                // point becomes 10, and a next packed value of 3 gives 3 - 2 + 10 = 11.
                long prev1 = 0, prev2 = 0;
                for (int i = 0; i < n; i++)
                {
                    if (missing[i])
                        continue;
                    long v;
                    if (seen == 0)
                        v = ival1;
                    else if (order == 2 && seen == 1)
                        v = ival2;
                    else if (order == 1)
                        v = ifld[i] + minsd + prev1;
                    else
                        v = ifld[i] + minsd + 2 * prev1 - prev2;
                    ifld[i] = v;
                    prev2 = prev1;
                    prev1 = v;
                    seen++;
                }
            }

            float[] values = new float[n];
            double bscale = Math.Pow(2, drs.BinaryScaleFactor);
            double dscale = Math.Pow(10, -drs.DecimalScaleFactor);
            for (int i = 0; i < n; i++)
                values[i] = missing[i] ? GribNumbers.UNDEFINED : (float)((drs.ReferenceValue + ifld[i] * bscale) * dscale);
            return values;
        }

        /// <summary>
        /// The top bit of the field is the sign: with 8 bits, 0x85 gives -5 and 0x05 gives 5.
        /// </summary>
        private static int SignMagnitude(long value, int bits)
        {
            long sign = 1L << (bits - 1);
            return (value & sign) != 0 ? -(int)(value & (sign - 1)) : (int)value;
        }

        // --- bitmap and grid order

        private static float[] ApplyBitmap(float[] packed, bool[] bitmap)
        {
            float[] values = new float[bitmap.Length];
            int k = 0;
            // Each set bit takes the next packed value in order. Clear bits, and set bits after
            // the packed values run out, get UNDEFINED. The result has one entry per bitmap entry.
            for (int i = 0; i < bitmap.Length; i++)
                values[i] = bitmap[i] && k < packed.Length ? packed[k++] : GribNumbers.UNDEFINED;
            return values;
        }

        /// <summary>
        /// The bitmap that an indicator of 254 refers to: the last section 6 with a bitmap between
        /// the grid definition and the product definition of the field.
        /// </summary>
        private bool[] FindEarlierBitmap(long gdsOffset, long pdsOffset, int numberPoints)
        {
            long bitmapOffset = -1;
            long pos = gdsOffset;
            // Steps section by section from the grid definition, using each section's 4-octet
            // length, and remembers the last section 6 whose indicator octet is 0.
            while (pos < pdsOffset)
            {
                raf.Seek(pos, SeekOrigin.Begin);
                long length = GribNumbers.uint4(raf);
                int section = GribNumbers.read(raf);
                if (section == 6 && GribNumbers.read(raf) == 0)
                    bitmapOffset = pos;
                // A length under 5 would not move past the section header, so the walk stops here
                // instead of looping.
                if (length < 5)
                    break;
                pos += length;
            }
            if (bitmapOffset < 0)
                throw new InvalidDataException("GRIB2: no earlier bitmap for the record at " + pdsOffset);
            raf.Seek(bitmapOffset, SeekOrigin.Begin);
            return new Grib2BitMapSection(raf, numberPoints).Bitmap;
        }

        /// <summary>
        /// Puts the values of a latitude/longitude grid row by row from the south-west corner,
        /// following the scanning mode flags (table 3.4).
        /// </summary>
        internal static float[] Reorder(float[] values, int nx, int ny, int scanMode)
        {
            // Values are returned unchanged when the grid size does not match their count, for
            // example 100 values on a 10 by 11 grid.
            if (nx <= 0 || ny <= 0 || (long)nx * ny != values.Length)
                return values;

            float[] grid = new float[values.Length];
            for (int r = 0; r < ny; r++)
            {
                for (int c = 0; c < nx; c++)
                {
                    // position of point (c, r) in the file's order
                    int cc = c, rr = r;
                    // Flag 0x10 reverses every odd row of the file, and 0x20 means the file runs
                    // column by column. Flag 0x80 puts the file's first column in the east, and a
                    // clear 0x40 puts its first row in the north. Example with scan mode 0, nx =
                    // ny = 2 and file values a, b, c, d: a and b land on the top row, giving c, d,
                    // a, b.
                    if ((scanMode & 0x10) != 0 && (rr & 1) == 1)
                        cc = nx - 1 - cc;
                    int source = (scanMode & 0x20) != 0 ? cc * ny + rr : rr * nx + cc;
                    // where it stands from the south-west
                    int x = (scanMode & 0x80) != 0 ? nx - 1 - c : c;
                    int y = (scanMode & 0x40) == 0 ? ny - 1 - r : r;
                    grid[y * nx + x] = values[source];
                }
            }
            return grid;
        }

        private static float[] Reorder(float[] values, Grib2GridDefinitionSection gds)
        {
            // Only templates 0, 1, 40 and 41 are reordered; all other grids keep the file's order.
            if (gds.Gdtn != 0 && gds.Gdtn != 1 && gds.Gdtn != 40 && gds.Gdtn != 41)
                return values;
            return Reorder(values, gds.Nx, gds.Ny, gds.ScanMode);
        }

        // --- file

        public void setFilename(string filename)
        {
            // Closing first disposes the stream held so far, so the same Grib2Data can be pointed
            // at one file after another.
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
