/*
 * Selects the Digital/ARCS products for the shared base reader, leaving the short product code
 * empty.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class ARCSXMLReader : AbstractXMLCatalogueReader
    {
        public ARCSXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Digital/ARCS";
        }
    }
}
