namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// One field of a GRIB 1 file: its sections and the offset where its bitmap (if any) and data
    /// sections begin, which Grib1Data.getData reads.
    /// </summary>
    public class Grib1Record : IGrib1Record
    {
        public Grib1Record(string header, Grib1IndicatorSection indicator, Grib1ProductDefinitionSection pds,
            Grib1GridDefinitionSection gds, long dataOffset, long endRecordOffset)
        {
            Header = header;
            Is = indicator;
            PDS = pds;
            GDS = gds;
            DataOffset = dataOffset;
            EndRecordOffset = endRecordOffset;
        }

        public string Header { get; }

        public Grib1IndicatorSection Is { get; }

        public Grib1ProductDefinitionSection PDS { get; }

        /// <summary>
        /// The grid, or null when the message names a predefined grid only.
        /// </summary>
        public Grib1GridDefinitionSection GDS { get; }

        public long DataOffset { get; }

        public long EndRecordOffset { get; }

        // --- IGrib1Record

        IGrib1IndicatorSection IGrib1Record.Is => Is;

        IGrib1ProductDefinitionSection IGrib1Record.PDS => PDS;

        IGrib1GridDefinitionSection IGrib1Record.GDS => GDS;
    }
}
