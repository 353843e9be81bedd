/*
 * Reads the Digital/ElectronicPublications products through the shared base reader, tagging
 * records with the ENP product code.
 */
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;


namespace XMLtoSHP
{
    public class ENPXMLReader : AbstractXMLCatalogueReader
    {
        public ENPXMLReader(string fileName)
            : base(fileName)
        {
            productCatalogueReference = "Digital/ElectronicPublications";
            productCatalogueReferenceShort = "ENP";
        }
    }
}
