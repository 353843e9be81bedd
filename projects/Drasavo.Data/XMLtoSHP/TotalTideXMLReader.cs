/*
 * Selects the Digital/TotalTide products for the shared base reader and tags records with the ADTT
 * short code.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class TotalTideXMLReader : AbstractXMLCatalogueReader
    {
        public TotalTideXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Digital/TotalTide";
            productCatalogueReferenceShort = "ADTT";
        }
    }
}
