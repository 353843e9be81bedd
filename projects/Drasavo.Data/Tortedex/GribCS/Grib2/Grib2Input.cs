/*
 * Finds every GRIB message in a seekable stream and parses the sections of each edition 2 message
 * in order. Each time a data section (section 7) is reached, it adds one Grib2Record or
 * Grib2Product built from the section objects last seen in that message. A message that repeats
 * sections 4 to 7 therefore gives several entries that share its earlier sections. Messages of
 * other editions are skipped by their declared length. setFilename opens a stream and clears the
 * lists, scan needs an open stream, and closeFile releases it.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Indexes a GRIB 2 file: scan walks every message and lists one Grib2Record (or Grib2Product)
    /// per data section, with the offsets that Grib2Data.getData reads the values from. Messages of
    /// another edition are skipped.
    /// </summary>
    public class Grib2Input : IGrib2Input
    {
        /// <summary>
        /// Set by the constructor or setFilename, and null after closeFile.
        /// </summary>
        private Stream raf;
        private readonly ArrayList records = new ArrayList();
        private readonly ArrayList products = new ArrayList();
        /// <summary>
        /// Stays 0 until scan meets an edition 2 message or Edition reads it from the stream.
        /// </summary>
        private int edition;

        public Grib2Input(Stream raf)
        {
            this.raf = raf;
        }

        // --- lists

        /// <summary>
        /// The Grib2Record of every field, in file order (filled by scan(false, ...)).
        /// </summary>
        public ArrayList Records => records;

        /// <summary>
        /// The Grib2Product of every field, in file order (filled by scan(true, ...)).
        /// </summary>
        public ArrayList Products => products;

        public int ProductsCount => products.Count;

        public int RecordsCount => records.Count;

        public IGrib2Record GetRecord(int idx) => (IGrib2Record)records[idx];

        public IGrib2Product GetProduct(int idx) => (IGrib2Product)products[idx];

        /// <summary>
        /// Edition of the first message of the file (0 when there is none); read from the file when
        /// no scan has found it yet.
        /// </summary>
        public int Edition
        {
            get
            {
                // Once a nonzero edition is found it is cached; a stream with no GRIB keeps
                // returning 0 and is searched again on each get.
                if (edition == 0 && raf != null)
                    edition = ReadEdition(raf);
                return edition;
            }
        }

        /// <summary>
        /// Edition octet of the first "GRIB" in the stream; the stream position is kept.
        /// </summary>
        internal static int ReadEdition(Stream s)
        {
            long keep = s.Position;
            try
            {
                s.Seek(0, SeekOrigin.Begin);
                if (!GribNumbers.seekGrib(s))
                    return 0;
                // seekGrib leaves the stream at the "G", so skipping 7 octets ("GRIB" and 3 more)
                // lands on octet 8, the edition.
                s.Seek(7, SeekOrigin.Current);
                return s.ReadByte() is int e && e > 0 ? e : 0;
            }
            finally
            {
                // The position is restored even if the seek or read throws.
                s.Seek(keep, SeekOrigin.Begin);
            }
        }

        // --- scanning

        public bool scan(bool getProductsOnly, bool oneRecord)
        {
            long pos = 0;
            while (pos < raf.Length)
            {
                raf.Seek(pos, SeekOrigin.Begin);
                if (!GribNumbers.seekGrib(raf))
                    break;
                long msgStart = raf.Position;
                // ReadHeader seeks back to msgStart, so the indicator reads from "GRIB".
                string header = ReadHeader(pos, msgStart);

                Grib2IndicatorSection indicator = new Grib2IndicatorSection(raf);
                // Math.Max ensures the loop moves forward even when the declared length is 0 or
                // too small: with GribLength 0, edition 2 gives msgEnd = msgStart + 16.
                long msgEnd = msgStart + Math.Max(indicator.GribLength, indicator.Length);
                if (indicator.GribEdition != 2)
                {
                    pos = msgEnd;
                    continue;
                }
                edition = 2;
                // A truncated final message ends the scan; entries already listed are kept.
                if (msgEnd > raf.Length)
                    break;

                Grib2IdentificationSection id = null;
                Grib2GridDefinitionSection gds = null;
                Grib2ProductDefinitionSection pds = null;
                Grib2DataRepresentationSection drs = null;
                long gdsOffset = 0, pdsOffset = 0;

                // The +4 leaves out the 4-octet "7777" end marker: when Position equals msgEnd -
                // 4, the condition is false and the message is done.
                while (raf.Position + 4 < msgEnd)
                {
                    long secStart = raf.Position;
                    long length = GribNumbers.uint4(raf);
                    int section = GribNumbers.read(raf);
                    // A length under 5 cannot hold its own length and number and would keep the
                    // loop from moving on.
                    if (length < 5)
                        throw new InvalidDataException("GRIB2: bad section length at " + secStart);
                    // Each section constructor reads its own length and number, so the stream goes
                    // back to the start of the section.
                    raf.Seek(secStart, SeekOrigin.Begin);

                    switch (section)
                    {
                        case 1:
                            id = new Grib2IdentificationSection(raf);
                            break;
                        case 2:
                            new Grib2LocalUseSection(raf);
                            break;
                        case 3:
                            // The offset stored is where the section starts, at its length octets.
                            gdsOffset = secStart;
                            gds = new Grib2GridDefinitionSection(raf);
                            break;
                        case 4:
                            pdsOffset = secStart;
                            pds = new Grib2ProductDefinitionSection(raf);
                            break;
                        case 5:
                            drs = new Grib2DataRepresentationSection(raf);
                            break;
                        case 6:
                            break;
                        case 7:
                            if (getProductsOnly)
                            {
                                // Sections on the same grid template, size, first point and
                                // increments get equal keys.
                                string gdsKey = $"{gds.Gdtn}_{gds.Nx}_{gds.Ny}_{gds.La1}_{gds.Lo1}_{gds.Dx}_{gds.Dy}";
                                products.Add(new Grib2Product(header, indicator, id, pds, gdsKey, gdsOffset, pdsOffset));
                            }
                            else
                            {
                                records.Add(new Grib2Record(header, indicator, id, gds, pds, drs, gdsOffset, pdsOffset));
                            }
                            // Returns as soon as the first entry is added, leaving the stream
                            // inside the message.
                            if (oneRecord)
                                return true;
                            break;
                        default:
                            throw new InvalidDataException("GRIB2: unknown section " + section + " at " + secStart);
                    }
                    // Moves to the next section by its declared length, whatever the constructor
                    // read; for section 6 and section 7 this skips the bitmap and packed values.
                    raf.Seek(secStart + length, SeekOrigin.Begin);
                }
                pos = msgEnd;
            }
            return true;
        }

        /// <summary>
        /// Text between the end of the previous message and "GRIB" (a bulletin header), or "GRIB2".
        /// </summary>
        private string ReadHeader(long from, long to)
        {
            // Only gaps of 1 to 200 octets are taken as a header; anything longer or empty gives
            // "GRIB2".
            if (to - from > 0 && to - from <= 200)
            {
                byte[] bytes = new byte[to - from];
                raf.Seek(from, SeekOrigin.Begin);
                raf.ReadExactly(bytes, 0, bytes.Length);
                raf.Seek(to, SeekOrigin.Begin);
                StringBuilder sb = new StringBuilder();
                // Only printable ASCII is kept, so "\r\r\nABC\r\r\n" becomes "ABC".
                foreach (byte b in bytes)
                    if (b >= 32 && b < 127)
                        sb.Append((char)b);
                string text = sb.ToString().Trim();
                if (text.Length > 0)
                    return text;
            }
            return "GRIB2";
        }

        // --- file

        public void setFilename(string filename)
        {
            // Offsets in the old lists refer to the previous file, so the lists are cleared and
            // the edition reset here.
            closeFile();
            raf = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            records.Clear();
            products.Clear();
            edition = 0;
        }

        public void closeFile()
        {
            // The null check means repeated calls do nothing.
            raf?.Dispose();
            raf = null;
        }
    }
}
