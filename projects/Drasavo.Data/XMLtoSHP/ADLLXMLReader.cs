/*
 * Reads the Digital/ListOfLights products through the shared base reader and tags each record with
 * the ADLL product code.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class ADLLXMLReader : AbstractXMLCatalogueReader
    {
        public ADLLXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Digital/ListOfLights";
            productCatalogueReferenceShort = "ADLL";
        }
    }
}
