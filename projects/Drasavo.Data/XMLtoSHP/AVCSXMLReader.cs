/*
 * Selects the Digital/AVCS products for the shared base reader, leaving the short product code
 * empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class AVCSXMLReader : AbstractXMLCatalogueReader
    {
        public AVCSXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Digital/AVCS";
        }
    }
}
