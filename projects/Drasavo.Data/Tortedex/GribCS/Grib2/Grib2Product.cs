namespace Tortedex.GribCS.Grib2
{
    /// <summary>
    /// A product of a GRIB 2 file, as listed by Grib2Input.scan(true, ...): its discipline and
    /// category, its grid key and the offsets of its definitions.
    /// </summary>
    public class Grib2Product : IGrib2Product
    {
        private readonly long gdsOffset;
        private readonly long pdsOffset;

        public Grib2Product(string header, Grib2IndicatorSection indicator, Grib2IdentificationSection id,
            Grib2ProductDefinitionSection pds, string gdsKey, long gdsOffset, long pdsOffset)
        {
            Header = header;
            Discipline = indicator.Discipline;
            ID = id;
            PDS = pds;
            Category = pds.ParameterCategory;
            GDSkey = gdsKey;
            this.gdsOffset = gdsOffset;
            this.pdsOffset = pdsOffset;
        }

        public string Header { get; }

        public int Discipline { get; }

        public int Category { get; }

        public string GDSkey { get; }

        public Grib2IdentificationSection ID { get; }

        public Grib2ProductDefinitionSection PDS { get; }

        public long getGdsOffset() => gdsOffset;

        public long getPdsOffset() => pdsOffset;
    }
}
