using Quamero.Data.CM93.Data;
using Quamero.Data.CM93.Fields;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Data;

namespace Quamero.Data.CM93.Records
{
    public class DataSetGeographicReferenceRecord
    {
        /// <summary>
        /// This is equal to "450" times the south geodetic latitude in degrees for cell south
        /// edge within CATALOG.031 (set west edge, S=0 N=1) or equal to "-450" times the
        /// north latitude in degrees if the south edge is in the North hemisphere.
        /// </summary>
        /// <remarks>
        /// See DAIWG new catalogue S3. Replaces DMIR1.
        /// </remarks>
        public int SouthernmostLatitude { get; set; }

        /// <summary>
        /// Same units as SouthernmostLatitude, 450 per degree; for example 27000 is 60 degrees.
        /// </summary>
        public int WesternmostLongitude { get; set; }
        public int NorthernmostLatitude { get; set; }
        public int EasternmostLongitude { get; set; }

        public DataSetGeographicReferenceRecord(uint rcid = 2u)
        {
            // Default record id 2 and the trailing 0x02 distinguish this from the general
            // information record.
            RecordDetails = new VectorRecordID(RecordName.DataSetGeographicReference, rcid, 0, 0, UpdateInstruction.Insert, 0x02);
        }
        public VectorRecordID RecordDetails { get; set; }
        public MARSYS SystemOfNavigationMarks { get; set; }
        public DataSetParameterField DataSetParameterField { get; set; } = new DataSetParameterField();

        /// <summary>
        /// Coordinate units for the cell, initialised empty so callers can fill it in place.
        /// </summary>
        public DataSetCoordinateUnits DSCU { get; set; } = new DataSetCoordinateUnits();
    }
}
