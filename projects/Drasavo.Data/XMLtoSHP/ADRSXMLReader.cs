/*
 * Reads the Digital/RadioSignals products through the shared base reader and tags each record with
 * the ADRS product code.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class ADRSXMLReader : AbstractXMLCatalogueReader
    {
        public ADRSXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Digital/RadioSignals";
            productCatalogueReferenceShort = "ADRS";
        }
    }
}
