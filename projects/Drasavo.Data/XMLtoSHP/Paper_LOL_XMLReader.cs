/*
 * Selects the Paper/ListOfLights products for the shared base reader, leaving the short product
 * code empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class Paper_LOL_XMLReader : AbstractXMLCatalogueReader
    {
        public Paper_LOL_XMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Paper/ListOfLights";
        }
    }
}
