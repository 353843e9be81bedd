/*
 * Walks a stream message by message: it finds each "GRIB" marker, reads the indicator, product
 * definition and optional grid definition sections, and lists a Grib1Record or, on request, a
 * Grib1Product for each edition 1 message. Each entry holds the offset where the message's
 * remaining sections begin and the offset where it ends. Messages of other editions are stepped
 * over by their stated length. setFilename replaces the stream and clears both lists and the
 * stored edition, and closeFile disposes the stream.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Tortedex.GribCS.Grib2;

namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// Indexes a GRIB 1 file: scan walks every message and lists a Grib1Record (or Grib1Product)
    /// for each. Messages of another edition are skipped. Edition can be read before any scan, to
    /// tell a GRIB 1 file from a GRIB 2 one.
    /// </summary>
    public class Grib1Input : IGrib1Input
    {
        private Stream raf;
        private readonly ArrayList records = new ArrayList();
        private readonly ArrayList products = new ArrayList();
        private int edition;

        public Grib1Input(Stream raf)
        {
            this.raf = raf;
        }

        // --- lists

        public ArrayList Records => records;

        public ArrayList Products => products;

        public int ProductsCount => products.Count;

        public int RecordsCount => records.Count;

        public IGrib1Record GetRecord(int idx) => (IGrib1Record)records[idx];

        public IGrib1Product GetProduct(int idx) => (IGrib1Product)products[idx];

        /// <summary>
        /// Edition of the first message of the file (0 when there is none).
        /// </summary>
        public int Edition
        {
            get
            {
                // Zero means unknown, so the stream is asked again on each read until it answers
                // with a nonzero edition; scan also stores 1 when it meets an edition 1 message.
                if (edition == 0 && raf != null)
                    edition = Grib2Input.ReadEdition(raf);
                return edition;
            }
        }

        public float MissingValue => GribNumbers.UNDEFINED;

        // --- scanning

        public void scan(bool getProducts, bool oneRecord)
        {
            long pos = 0;
            while (pos < raf.Length)
            {
                raf.Seek(pos, SeekOrigin.Begin);
                if (!GribNumbers.seekGrib(raf))
                    break;
                long msgStart = raf.Position;
                string header = ReadHeader(pos, msgStart);

                Grib1IndicatorSection indicator = new Grib1IndicatorSection(raf);
                // Math.Max keeps the scan moving: a stated length of 0 still advances 8 octets
                // past the marker, so the next search cannot land on the same marker.
                long msgEnd = msgStart + Math.Max(indicator.GribLength, indicator.Length);
                if (indicator.GribEdition != 1)
                {
                    pos = msgEnd;
                    continue;
                }
                edition = 1;
                // A message cut off by the end of the stream is not listed, and the scan ends
                // there.
                if (msgEnd > raf.Length)
                    break;

                Grib1ProductDefinitionSection pds = new Grib1ProductDefinitionSection(raf);
                Grib1GridDefinitionSection gds = null;
                if (pds.GdsExists)
                    gds = new Grib1GridDefinitionSection(raf);
                long dataOffset = raf.Position;

                if (getProducts)
                {
                    // Messages that share a grid get the same key. For example, type 0 with 360 by
                    // 181 points from (-90, 0) in 1 degree steps gives "0_360_181_-90_0_1_1".
                    // Without a grid section the predefined grid number is used instead.
                    string gdsKey = gds == null ? "grid" + pds.Grid_Id : $"{gds.Type}_{gds.Nx}_{gds.Ny}_{gds.La1}_{gds.Lo1}_{gds.Dx}_{gds.Dy}";
                    products.Add(new Grib1Product(header, pds, gdsKey, dataOffset, msgEnd));
                }
                else
                {
                    records.Add(new Grib1Record(header, indicator, pds, gds, dataOffset, msgEnd));
                }
                if (oneRecord)
                    return;
                pos = msgEnd;
            }
        }

        /// <summary>
        /// Text between the end of the previous message and "GRIB" (a bulletin header), or "GRIB1".
        /// </summary>
        private string ReadHeader(long from, long to)
        {
            // Only a gap of 1 to 200 bytes is read, and the stream is put back on the marker so
            // the indicator section can be read next. Bytes outside printable ASCII, such as line
            // ends, are dropped, and an empty result falls back to "GRIB1".
            if (to - from > 0 && to - from <= 200)
            {
                byte[] bytes = new byte[to - from];
                raf.Seek(from, SeekOrigin.Begin);
                raf.ReadExactly(bytes, 0, bytes.Length);
                raf.Seek(to, SeekOrigin.Begin);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in bytes)
                    if (b >= 32 && b < 127)
                        sb.Append((char)b);
                string text = sb.ToString().Trim();
                if (text.Length > 0)
                    return text;
            }
            return "GRIB1";
        }

        // --- file

        public void setFilename(string filename)
        {
            closeFile();
            raf = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            records.Clear();
            products.Clear();
            edition = 0;
        }

        public void closeFile()
        {
            raf?.Dispose();
            raf = null;
        }
    }
}
