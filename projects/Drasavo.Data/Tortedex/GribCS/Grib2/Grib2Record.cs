namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// One field of a GRIB 2 file: the sections that describe it and the offsets of its grid and
    /// product definitions, which Grib2Data.getData takes to read its values.
    /// </summary>
    public class Grib2Record : IGrib2Record
    {
        private readonly long gdsOffset;
        private readonly long pdsOffset;

        public Grib2Record(string header, Grib2IndicatorSection indicator, Grib2IdentificationSection id,
            Grib2GridDefinitionSection gds, Grib2ProductDefinitionSection pds, Grib2DataRepresentationSection drs,
            long gdsOffset, long pdsOffset)
        {
            Header = header;
            Is = indicator;
            ID = id;
            GDS = gds;
            PDS = pds;
            DRS = drs;
            this.gdsOffset = gdsOffset;
            this.pdsOffset = pdsOffset;
        }

        // --- sections

        public string Header { get; }

        public Grib2IndicatorSection Is { get; }

        public Grib2IdentificationSection ID { get; }

        public Grib2GridDefinitionSection GDS { get; }

        public Grib2ProductDefinitionSection PDS { get; }

        public Grib2DataRepresentationSection DRS { get; }

        public long getGdsOffset() => gdsOffset;

        public long getPdsOffset() => pdsOffset;

        // --- IGrib2Record

        IGrib2IndicatorSection IGrib2Record.Is => Is;

        IGrib2IdentificationSection IGrib2Record.ID => ID;

        IGrib2GridDefinitionSection IGrib2Record.GDS => GDS;

        IGrib2ProductDefinitionSection IGrib2Record.PDS => PDS;

        IGrib2DataRepresentationSection IGrib2Record.DRS => DRS;
    }
}
