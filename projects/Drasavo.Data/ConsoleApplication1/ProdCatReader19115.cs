/*
 * Loads an ISO 19115/19139 product catalogue from a fixed XML path and walks each gmd:composedOf →
 * DS_DataSet → has → MD_Metadata branch under the root. For each metadata record it reads the cell
 * name, alternate title, edition, spatial resolution, extent polygons, transfer size and online
 * URL into locals. The whole document is held in memory as an XElement tree before any of it is
 * walked. Read returns nothing and keeps no fields, so each call re-reads the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ConsoleApplication1
{
    public class ProdCatReader19115
    {
        public void Read()
        {
            XElement xml;
            // FileMode.Open throws if the file is absent. Setting XmlResolver to null means no DTD
            // or other external reference in the file is fetched while parsing.
            using (var stream = new FileStream("C:\\VesselData\\ENCProdCat_19115.xml", FileMode.Open, FileAccess.Read))
            using (var reader = new XmlTextReader(stream) { XmlResolver = null })
            {
                // The tree is loaded inside the using blocks, so the file is closed before the
                // walk starts.
                xml = XElement.Load(reader);
            }

            // Element names must carry these namespaces; a local name without the matching
            // namespace finds nothing.
            XNamespace gmdNS = "http://www.isotc211.org/2005/gmd";
            XNamespace gcoNS = "http://www.isotc211.org/2005/gco";
            XNamespace gmlNS = "http://www.opengis.net/gml/3.2";

            // Elements returns only direct children of the root and is lazily evaluated, so it is
            // enumerated again by the Count call at the end.
            var elements = xml.Elements(gmdNS + "composedOf");

            foreach (XElement e in elements)
            {
                var e1 = e.Elements(gmdNS + "DS_DataSet");
                foreach (var e2 in e1)
                {
                    var e3 = e2.Elements(gmdNS + "has");
                    foreach (var e4 in e3)
                    {
                        var e5 = e4.Elements(gmdNS + "MD_Metadata");

                        foreach (var e6 in e5)
                        {
                            // Element returns the first matching child or null, which is why
                            // identificationInfo is checked before use.
                            var e7 = e6.Element(gmdNS + "identificationInfo");
                            if (e7 != null)
                            {
                                var e8 = e7.Element(gmdNS + "MD_DataIdentification");
                                // Chained Element calls throw NullReferenceException if any
                                // element on the path is missing; identificationInfo, extent,
                                // distributionInfo and the optional elements below are null-checked.
                                var e9 = e8.Element(gmdNS + "citation").Element(gmdNS + "CI_Citation");
                                var e10 = e9.Element(gmdNS + "title");
                                var e11 = e9.Element(gmdNS + "alternateTitle");
                                // A sequence of every date child, which may be empty.
                                var e12 = e9.Elements(gmdNS + "date");
                                var e13 = e9.Element(gmdNS + "edition");

                                // Value joins all descendant text, so the gco:CharacterString
                                // wrapper inside title is read through; Trim strips the
                                // indentation whitespace around it.
                                string cellName = e10.Value.Trim();
                                string title = e11 != null ? e11.Value.Trim() : null;
                                string edition = e13.Value.Trim();
                                var e14 = e8.Element(gmdNS + "spatialResolution");
                                // Left null if spatialResolution is missing.
                                string srs = e14 != null ? e14.Value.Trim() : null;

                                // string.Format renders a null argument as empty, so a missing
                                // alternateTitle gives "Title = " with nothing after it.
                                string s = string.Format("Cell Name = {0}  Title = {1}   Edition = {2} ", cellName, title, edition);

                                XElement extent = e8.Element(gmdNS + "extent");
                                if (extent != null)
                                {
                                    var extents = extent.Elements(gmdNS + "EX_Extent");
                                    foreach (var x in extents)
                                    {
                                        var d = x.Element(gmdNS + "description");
                                        // Elements on a sequence flattens each level, so a missing
                                        // element anywhere along this path yields an empty
                                        // sequence and FirstOrDefault returns null rather than
                                        // throwing.
                                        var r = x.Elements(gmdNS + "geographicElement").Elements(gmdNS + "EX_BoundingPolygon").Elements(gmdNS + "polygon").Elements(gmlNS + "Polygon").Elements(gmlNS + "exterior").Elements(gmlNS + "LinearRing").FirstOrDefault();
                                    }
                                }
                            }

                            var e19 = e6.Element(gmdNS + "distributionInfo");
                            if (e19 != null)
                            {
                                var x1 = e19.Element(gmdNS + "MD_Distribution").Element(gmdNS + "transferOptions").Element(gmdNS + "MD_DigitalTransferOptions");
                                var x2 = x1.Element(gmdNS + "transferSize");
                                // Same flattened walk as the extent polygon, giving the first
                                // linkage URL or null.
                                var x3 = x1.Elements(gmdNS + "onLine").Elements(gmdNS + "CI_OnlineResource").Elements(gmdNS + "linkage").Elements(gmdNS + "URL").FirstOrDefault();

                                string size = x2.Value.Trim();
                            }
                        }
                    }
                }
            }

            // Counts the composedOf children of the root by enumerating the query again.
            int i = elements.Count<XElement>();

        }
    }
}
