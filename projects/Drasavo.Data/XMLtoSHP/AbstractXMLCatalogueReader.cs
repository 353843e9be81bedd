/*
 * Loads a whole catalogue XML file into an XmlDocument and turns its product nodes into
 * Publication objects and fixed-width DBase records. Subclasses set productCatalogueReference, the
 * XPath tail below Products, and an optional short product code. Publications are parsed lazily on
 * first access, which matters because derived constructors assign the reference only after this
 * base constructor has run. ParseUnitOfSales must be called explicitly to fill UnitsOfSale. In
 * both parsers, a node that throws is passed to ExceptionHandler and left out of the results.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;
using Drasavo.IO.DBF;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;

namespace XMLtoSHP
{
    public abstract class AbstractXMLCatalogueReader : IDisposable
    {
        private XmlDocument doc;
        /// <summary>
        /// The first get parses with the current productCatalogueReference and caches the list;
        /// changing the reference later has no effect. Parsing also clears and refills
        /// CatalogueSpatialDbase records.
        /// </summary>
        public List<Publication> Publications
        {
            get
            {
                if (publications == null)
                {
                    publications = ParsePublications(productCatalogueReference);
                }
                return publications;
            }
        }

        /// <summary>
        /// Both DBase holders are created on first access through their properties.
        /// </summary>
        private CatalogueSpatialDbase catalogueSpatialDbase;
        private CatalogueUnitOfSaleDbase catalogueUnitOfSaleDbase;
        protected string productCatalogueReference;
        private List<Publication> publications;

        /// <summary>
        /// Drops only the document reference; after this, Doc is null and any later parse throws,
        /// so read Publications and units of sale before disposing.
        /// </summary>
        public void Dispose()
        {
            doc = null;
        }

        public DBase CatalogueSpatialDbase
        {
            get
            {
                if (catalogueSpatialDbase == null)
                {
                    catalogueSpatialDbase = new CatalogueSpatialDbase();
                }
                return catalogueSpatialDbase;
            }
        }

        public DBase CatalogueUnitOfSaleDbase
        {
            get
            {
                if (catalogueUnitOfSaleDbase == null)
                {
                    catalogueUnitOfSaleDbase = new CatalogueUnitOfSaleDbase();
                }
                return catalogueUnitOfSaleDbase;
            }
        }

        public List<UnitOfSale> UnitsOfSale
        {
            get { return unitsOfSale; }
        }


        private List<UnitOfSale> unitsOfSale = new List<UnitOfSale>();

        /// <summary>
        /// Nothing here reads productCatalogueReference, which is still unset at this point. If the
        /// file is missing, the document stays empty, the XPath queries match nothing, and both
        /// result lists come out empty.
        /// </summary>
        public AbstractXMLCatalogueReader(string fileName)
        {
            doc = new XmlDocument();   
            LoadFromFile(fileName);
            UnitsOfSale.Clear();
        }

        private void LoadFromFile(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                doc.Load(fileName);
            }
        }
        
        /// <summary>
        /// Empty unless a subclass sets it; it fills the product code field and is appended to
        /// catalogue numbers.
        /// </summary>
        protected string productCatalogueReferenceShort = String.Empty;
        public XmlDocument Doc
        {
            get { return doc;}
        }
       
        protected XmlNodeList GetCatalogueNodes()
        {
            // Example: "Digital/AVCS" selects //BELRITIACatalogueFile/Products/Digital/AVCS.
            string selection = string.Format("//BELRITIACatalogueFile/Products/{0}", productCatalogueReference);
            return Doc.SelectNodes(selection);
        }

        /// <summary>
        /// Does not use productCatalogueReference, so every subclass receives all UnitOfSale nodes
        /// in the catalogue.
        /// </summary>
        protected XmlNodeList GetUnitOfSaleNodes()
        {
            string selection = "//BELRITIACatalogueFile/Products/UnitOfSale";
            return Doc.SelectNodes(selection);
        }

        /// <summary>
        /// Builds each record's fields in a fixed order and width: product code 30, short name 20,
        /// title 255, catalogue number 50, edition number 20, edition date 20, file name 20.
        /// PadRight only widens, so longer values keep their full length.
        /// </summary>
        private List<Publication> ParsePublications(string productCatalogueReference)
        {
            this.productCatalogueReference = productCatalogueReference;
            this.CatalogueSpatialDbase.Records.Clear();

            List<Publication> result = new List<Publication>();

            foreach (XmlNode xmlNode in GetCatalogueNodes())
            {
                try
                {
                    DBaseRecord rec = new DBaseRecord();
                    string productCode = productCatalogueReferenceShort;
                    rec.FieldValues.Add(productCode.PadRight(30));
                    string shortName = xmlNode.SelectSingleNode("ShortName")?.InnerText ?? String.Empty;
                    rec.FieldValues.Add(shortName.PadRight(20));
                    string title = xmlNode.SelectSingleNode("Metadata/DatasetTitle")?.InnerText ?? String.Empty;
                    rec.FieldValues.Add(title.PadRight(255));

                    // Each Polygon becomes its own Shape, but all of a node's shapes share the
                    // same DBaseRecord.
                    XmlNodeList positions = xmlNode.SelectNodes("Metadata/GeographicLimit/Polygon");
                    List<Shape> shapes = new List<Shape>();
                    foreach (XmlNode node in positions)
                    {
                        XmlNodeList coords = node.SelectNodes("Position");
                        List<GPoint> gPoints = new List<GPoint>();
                        foreach (XmlNode xmlCoord in coords)
                        {
                            // A Position without a latitude or longitude attribute throws here,
                            // and the whole product node is dropped.
                            double latitude = Convert.ToDouble(xmlCoord.Attributes["latitude"].Value, System.Globalization.CultureInfo.InvariantCulture);
                            // Clamps latitude to the range -85 to 85; for example, 89.2 becomes 85
                            // and -90 becomes -85. Longitude is left unclamped.
                            latitude = latitude < 0 ? Math.Max(latitude, -85) : Math.Min(latitude, 85);
                            double longitude = Convert.ToDouble(xmlCoord.Attributes["longitude"].Value, System.Globalization.CultureInfo.InvariantCulture);
                            GPoint pt = new GPoint() { y = latitude, x = longitude };
                            gPoints.Add(pt);
                        }
                        var shape = new Shape(ShapeType.Polygon, RecordCount: 0)
                        {
                            DbaseRecord = rec
                        };

                        // A Polygon with no Position is still kept, but without points and without
                        // computed extents.
                        if (gPoints.Count > 0)
                        {
                            shape.Points = gPoints.ToArray();
                            shape.CalcExtents();
                        }

                        shapes.Add(shape);
                    }

                    // apply the folio filter to the shapes, if any
                    string filter = xmlNode.SelectSingleNode("Metadata/Folio")?.InnerText;
                    if (filter != null)
                    {
                        foreach (Shape s in shapes)
                        {
                            s.Filter = filter;
                        }
                    }

                    // The short code is appended to the number, so "1234" with "ADLL" gives
                    // "1234ADLL"; with an empty short code, the number is unchanged, and a missing
                    // element gives an empty string.
                    string catalogueNumber = xmlNode.SelectSingleNode("Metadata/CatalogueNumber")?.InnerText != null ? xmlNode.SelectSingleNode("Metadata/CatalogueNumber").InnerText + productCatalogueReferenceShort : string.Empty;
                    rec.FieldValues.Add(catalogueNumber.PadRight(50));

                    string editionNumber = xmlNode.SelectSingleNode("Metadata/EditionNumber")?.InnerText ?? String.Empty;
                    rec.FieldValues.Add(editionNumber.PadRight(20));

                    string editionDate = xmlNode.SelectSingleNode("Metadata/EditionDate")?.InnerText ?? String.Empty;
                    rec.FieldValues.Add(editionDate.PadRight(20));

                    string publicationFileName = xmlNode.SelectSingleNode("Metadata/PublicationFileName")?.InnerText ?? String.Empty;
                    rec.FieldValues.Add(publicationFileName.PadRight(20));

                    // The record joins the spatial DBase before the Publication is built, so the
                    // two lists grow together only when the constructor succeeds.
                    this.CatalogueSpatialDbase.Records.Add(rec);
                        var publication = new Publication(productCode, shortName, title, editionNumber, editionDate,
                                shapes, publicationFileName);
                        result.Add(publication);
                }
                catch (Exception ex)
                {
                    new Drasavo.Data.General.ExceptionHandler(ex);
                }
            }
            return result;
        }

        /// <summary>
        /// Clears and rebuilds UnitsOfSale and the unit-of-sale records on every call. The product
        /// is the full reference path, such as "Digital/AVCS", not the short code. A missing
        /// CatalogueNumber, Title, Usage or UnitType throws, and that unit is skipped.
        /// </summary>
        public void ParseUnitOfSales()
        {
            XmlNodeList unitOfSaleList = GetUnitOfSaleNodes();
            UnitsOfSale.Clear();
            this.CatalogueUnitOfSaleDbase.Records.Clear();
            foreach (XmlNode xmlNode in unitOfSaleList)
            {
                try
                {
                    UnitOfSale unitOfsale = new UnitOfSale();
                    unitOfsale.product = productCatalogueReference;

                    Drasavo.IO.DBF.DBaseRecord rec = new Drasavo.IO.DBF.DBaseRecord();

                    string productCode = productCatalogueReference;
                    rec.FieldValues.Add(productCode.PadRight(30));

                    string CatalogueNumber = xmlNode.SelectSingleNode("CatalogueNumber").InnerText;
                    unitOfsale.shortName = CatalogueNumber;
                    unitOfsale.catalogueNumber = CatalogueNumber;
                    rec.FieldValues.Add(CatalogueNumber.PadRight(20));

                    string title = xmlNode.SelectSingleNode("Title").InnerText;
                    unitOfsale.title = title;
                    rec.FieldValues.Add(title.PadRight(255));

                    string usage = xmlNode.SelectSingleNode("Usage").InnerText;
                    unitOfsale.usage = usage;

                    string unitType = xmlNode.SelectSingleNode("UnitType").InnerText;
                    unitOfsale.unitType = unitType;

                    XmlNodeList positions = xmlNode.SelectNodes("GeographicLimit/Polygon");
                    // Every branch sets wkt to empty; the branches differ only in whether the
                    // record joins CatalogueUnitOfSaleDbase, which happens when there is a polygon
                    // with positions or a bounding box. The UnitOfSale itself is added either way.
                    if (positions.Count > 0 && positions[0].SelectNodes("Position").Count > 0)
                    {
                        this.CatalogueUnitOfSaleDbase.Records.Add(rec);
                        unitOfsale.wkt = String.Empty;
                    }
                    else if (xmlNode.SelectNodes("GeographicLimit/BoundingBox").Count > 0)
                    {
                        this.CatalogueUnitOfSaleDbase.Records.Add(rec);
                        unitOfsale.wkt = String.Empty;
                    }
                    else
                    {
                        unitOfsale.wkt = String.Empty;
                    }

                    StringBuilder sb = new StringBuilder();
                    foreach (XmlNode node in xmlNode.SelectNodes("Duration"))
                    {
                        sb.Append(node.OuterXml);
                        sb.Append(Environment.NewLine);
                    }

                    // Without Duration elements, pricing holds "P. O. A.". LookUpPriceList then
                    // parses "<Root>P. O. A.</Root>", finds no NumberOfMonths, and returns an
                    // empty map.
                    if (String.IsNullOrEmpty(sb.ToString()))
                    {
                        unitOfsale.pricing = "P. O. A.";
                    }
                    else
                    {
                        // Stored as concatenated Duration XML fragments; BELRITIAPriceList wraps them
                        // in a root element to parse.
                        unitOfsale.pricing = sb.ToString();
                    }

                    UnitsOfSale.Add(unitOfsale);

                }
                catch (Exception ex)
                {
                    string message = String.Format("Error parsing units of sale for {0} - ERROR : {1}", productCatalogueReference, ex.Message);
                   new Drasavo.Data.General.ExceptionHandler(ex);
                    continue;
                }
            }
        }
    }
}
