/*
 * Selects the Paper/RadioSignals products for the shared base reader, leaving the short product
 * code empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class Paper_RS_XMLReader : AbstractXMLCatalogueReader
    {
        public Paper_RS_XMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Paper/RadioSignals";
        }
    }
}
