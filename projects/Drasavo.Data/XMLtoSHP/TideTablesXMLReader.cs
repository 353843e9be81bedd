/*
 * Selects the Paper/TideTables products for the shared base reader, leaving the short product code
 * empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class TideTablesXMLReader : AbstractXMLCatalogueReader
    {
        public TideTablesXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Paper/TideTables";
        }
    }
}
