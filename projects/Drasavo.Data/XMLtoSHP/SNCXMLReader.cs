/*
 * Selects the Paper/StandardNavigationChart products for the shared base reader, leaving the short
 * product code empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class SNCXMLReader : AbstractXMLCatalogueReader
    {
        public SNCXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Paper/StandardNavigationChart";
        }
    }
}
