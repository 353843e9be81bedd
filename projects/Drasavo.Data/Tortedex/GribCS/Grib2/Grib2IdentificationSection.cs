/*
 * Reads section 1 of a GRIB 2 message into read-only properties: centre and subcentre ids, table
 * versions, the significance of the reference time, the reference time as a UTC DateTime, and the
 * product status and type. The constructor reads the fixed-order octets and then seeks to the
 * section's declared end, so any extra trailing octets are skipped. The *Name properties turn each
 * code into text through Grib2Tables.
 */
using System;
using System.Globalization;
using System.IO;
using Tortedex.GribCS.Grib2.Common;

namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// Section 1 of a GRIB 2 message: originating centre, table versions and reference time.
    /// </summary>
    public class Grib2IdentificationSection : IGrib2IdentificationSection
    {
        // --- reading

        /// <summary>
        /// Reads the section at the stream position and leaves the stream at its end.
        /// </summary>
        public Grib2IdentificationSection(Stream s)
        {
            // The start is kept so that the final seek can rely on the declared length rather than
            // on how many octets were read.
            long start = s.Position;
            Length = (int)GribNumbers.uint4(s);
            int section = GribNumbers.read(s);
            if (section != 1)
                throw new InvalidDataException("GRIB2: section 1 expected, found " + section);

            Center_id = GribNumbers.uint2(s);
            Subcenter_id = GribNumbers.uint2(s);
            Master_table_version = GribNumbers.read(s);
            Local_table_version = GribNumbers.read(s);
            SignificanceOfRT = GribNumbers.read(s);
            int year = GribNumbers.uint2(s);
            int month = GribNumbers.read(s);
            int day = GribNumbers.read(s);
            int hour = GribNumbers.read(s);
            int minute = GribNumbers.read(s);
            int second = GribNumbers.read(s);
            // The DateTime constructor throws ArgumentOutOfRangeException for an impossible time
            // in the file, such as month 0 or hour 24.
            RefTime = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc);
            ProductStatus = GribNumbers.read(s);
            ProductType = GribNumbers.read(s);

            // If a section is longer than the octets read, the seek skips the rest, so the next
            // section starts at the right place.
            s.Seek(start + Length, SeekOrigin.Begin);
        }

        // --- properties

        public int Length { get; }

        public int Center_id { get; }

        public string Center_idName => Grib2Tables.getCenterName(Center_id);

        public int Subcenter_id { get; }

        public int Master_table_version { get; }

        public int Local_table_version { get; }

        public DateTime RefTime { get; }

        /// <summary>
        /// Invariant-culture ISO form with a literal T and Z; RefTime is always UTC, so the Z is
        /// correct.
        /// </summary>
        public string ReferenceTime => RefTime.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

        public int SignificanceOfRT { get; }

        public string SignificanceOfRTName => Grib2Tables.getSignificanceOfRTName(SignificanceOfRT);

        public int ProductStatus { get; }

        public string ProductStatusName => Grib2Tables.getProductStatusName(ProductStatus);

        public int ProductType { get; }

        public string ProductTypeName => Grib2Tables.getProductTypeName(ProductType);
    }
}
