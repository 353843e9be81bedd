using GeoObjectLabel = Quamero.Data.IHO.GeoObjectLabel;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Names of the AIO overlay feature types, as their GeoObjectLabel codes.
    /// </summary>
    public static class DataElement
    {
        public static class FeatureTypeCode
        {
            // --- No-information notice areas
            public const GeoObjectLabel AIO_AREA = GeoObjectLabel.A_NINF;
            // --- ENC preliminary notice areas
            public const GeoObjectLabel AIO_ENC_PRELIM_AREA = GeoObjectLabel.A_EPRL;
            // --- Preliminary notice areas
            public const GeoObjectLabel AIO_PRELIM_AREA = GeoObjectLabel.A_PREL;
            // --- Temporary notice areas
            public const GeoObjectLabel AIO_TEMP_AREA = GeoObjectLabel.A_TEMP;
        }
    }
}
