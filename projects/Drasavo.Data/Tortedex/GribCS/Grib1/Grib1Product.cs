namespace Tortedex.GribCS.Grib1
{
    /// <summary>
    /// A product of a GRIB 1 file, as listed by Grib1Input.scan(true, ...). GRIB 1 has no
    /// discipline or category: they are 0 (meteorological) and the parameter table version.
    /// </summary>
    public class Grib1Product : IGrib1Product
    {
        public Grib1Product(string header, Grib1ProductDefinitionSection pds, string gdsKey, long dataOffset, long endRecordOffset)
        {
            Header = header;
            PDS = pds;
            GDSkey = gdsKey;
            DataOffset = dataOffset;
            EndRecordOffset = endRecordOffset;
        }

        public string Header { get; }

        public int Discipline => 0;

        public int Category => PDS.TableVersion;

        public long DataOffset { get; }

        public long EndRecordOffset { get; }

        public string GDSkey { get; set; }

        public Grib1ProductDefinitionSection PDS { get; }

        IGrib1ProductDefinitionSection IGrib1Product.PDS => PDS;
    }
}
