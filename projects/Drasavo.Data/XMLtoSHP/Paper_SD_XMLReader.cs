/*
 * Selects the Paper/SailingDirections products for the shared base reader, leaving the short
 * product code empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class Paper_SD_XMLReader : AbstractXMLCatalogueReader
    {
        public Paper_SD_XMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Paper/SailingDirections";
        }
    }
}
