/*
 * Reads an S-128 product catalogue XML file into electronic product records, and saves or restores
 * a set of such records as a binary stream. S128_ProductCatalogue.Import loads the XML and
 * registers the S128, S100 and gml prefixes. It reads the dataset identification, and only when
 * the product identifier contains "S-128" does it decode each root-level members element's
 * ElectronicProduct descendants. Helper decoders build each product from its classification,
 * format, specification and geometry, and the result is stored in s128_Products keyed by dataset
 * name. S128DataSet and CatalogeClassification write their fields in a fixed order that their Read
 * methods consume in the same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using Drasavo.Data.General;

namespace Quamero.Data.S100.S128
{
    /// <summary>
    /// CATALOGUE.XML
    /// </summary>
    public class S128DataSet : IDBItem
    {
        /// <summary>
        /// products of electronic product
        /// </summary>
        public Dictionary<string, S128_ElectronicProduct> Products = new Dictionary<string, S128_ElectronicProduct>();

        /// <inheritdoc/>
        public Action OnUpdate { get; set; }

        /// <inheritdoc/>
        public void Write(BinaryWriter w)
        {
            // The count goes first so that Read knows how many products follow, and Read must take
            // fields in exactly this order.
            w.Write(Products.Count);
            foreach(S128_ElectronicProduct p in Products.Values)
            {
                p.Write(w);
            }
        }

        /// <inheritdoc/>
        public void Read(BinaryReader r)
        {
            // Read adds to the existing Products without clearing them. A dataset name that is
            // already present, or that repeats in the stream, makes Dictionary.Add throw: for
            // example, a count of 2 with both products named "X" fails on the second Add.
            int Count = r.ReadInt32();
            for(int i = 0; i < Count; i++)
            {
                S128_ElectronicProduct p = new S128_ElectronicProduct();
                p.Read(r);
                Products.Add(p.DatasetName, p);
            }
        }

        /// <inheritdoc/>
        public void DoUpdate()
        {
            // The null-conditional call makes DoUpdate do nothing when no handler is set.
            OnUpdate?.Invoke();
        }
    }

    public class S128_ProductCatalogue
    {
        /// <summary>
        /// Import a product catalogue file
        /// </summary>
        /// <param name="fileName">catalogue file</param>
        /// <returns>true if the file is an S-128 catalogue</returns>
        public async Task<bool> Import(string fileName)
        {
            // LoadFile runs synchronously, so the task returned by Import has already completed.
            return LoadFile(fileName);
        }

        private bool LoadFile(string filePath)
        {
            bool loadS128 = false;
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // A null resolver stops Load from fetching external DTDs or entities that the file
                // references.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(filePath);

                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);
                // XPath queries match elements by these namespace URIs, not by the prefixes
                // written in the file, so a file using other URIs yields no matches.
                xmlnsManager.AddNamespace("S128", "http://www.iho.int/S128/2.0");
                xmlnsManager.AddNamespace("S100", "http://www.iho.int/s100gml/5.0");
                xmlnsManager.AddNamespace("gml", "http://www.opengis.net/gml/3.2");

                //some info about the s128
                DecodeDatasetIdentification(xmlDocument, xmlnsManager);

                // ProductIdentifier is set only by DecodeDatasetIdentification. If no
                // productIdentifier was found it is still null, Contains throws, and the catch
                // turns that into a false result. The test is a substring match.
                loadS128 = ProductIdentifier.Contains("S-128");
                if(loadS128)
                {
                    DecodeMembers(xmlDocument, xmlnsManager);
                }
            }
            catch (Exception e)
            {
                // The exception is passed to ExceptionHandler and not rethrown, so the caller sees
                // a bool and no exception. A failure after loadS128 was set still returns true.
                new ExceptionHandler(e);
            }

            return loadS128;
        }

        /// <summary>
        /// Name of product
        /// </summary>
        public string ProductIdentifier { get; set; }

        /// <summary>
        /// Edition number
        /// </summary>
        public string ProductEdition { get; set; }

        /// <summary>
        /// fixed
        /// </summary>
        public int ApplicationProfile { get; set; }

        /// <summary>
        /// Identification in the exchange set
        /// </summary>
        public string DatasetFileIdentifier { get; set; }

        /// <summary>
        /// The file's name without extention
        /// </summary>
        public string DataSetTitle { get; set; }

        /// <summary>
        /// Date of last update
        /// </summary>
        public DateTime DatasetReferenceDate { get; set; }

        /// <summary>
        /// Members
        /// </summary>
        private void DecodeMembers(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            // Only members elements that are direct children of the root are visited.
            string xpath = $"S128:members";
            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(xpath, xmlnsManager))
            {
                DecodeElectronicProduct(node, xmlnsManager);
            }
        }

        /// <summary>
        /// Decode Dataset Identification Information
        /// </summary>
        private void DecodeDatasetIdentification(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            try
            {
                string xpath = "S100:DatasetIdentificationInformation";
                XmlNode node = xmlDocument.DocumentElement.SelectSingleNode(xpath, xmlnsManager);

                if (node != null)
                {
                    // A path that starts with // searches from the document root, not under node,
                    // so the first productIdentifier anywhere in the file is taken. The same holds
                    // for the lookups below.
                    XmlNode subNode = node.SelectSingleNode("//S100:productIdentifier", xmlnsManager);
                    if (subNode != null)
                        ProductIdentifier = subNode.InnerText;

                    subNode = node.SelectSingleNode("//S100:productEdition", xmlnsManager);
                    if (subNode != null)
                        ProductEdition = subNode.InnerText;

                    subNode = node.SelectSingleNode("//S100:applicationProfile", xmlnsManager);
                    // int.Parse throws on non-integer text, and the catch then ends the method, so
                    // later fields keep their previous values. For example, an applicationProfile
                    // of "A" leaves DatasetFileIdentifier, DataSetTitle and DatasetReferenceDate
                    // unset.
                    if (subNode != null)
                        ApplicationProfile = int.Parse(subNode.InnerText);

                    subNode = node.SelectSingleNode("//S100:datasetFileIdentifier", xmlnsManager);
                    if (subNode != null)
                        DatasetFileIdentifier = subNode.InnerText;

                    subNode = node.SelectSingleNode("//S100:datasetTitle", xmlnsManager);
                    if (subNode != null)
                        DataSetTitle = subNode.InnerText;

                    subNode = node.SelectSingleNode("//S100:datasetReferenceDate", xmlnsManager);
                    // Parsing with the invariant culture makes the result independent of the
                    // machine's regional settings.
                    if (subNode != null)
                        DatasetReferenceDate = DateTime.Parse(subNode.InnerText, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                // Errors are handled here, so LoadFile still goes on to the S-128 check with
                // whatever fields were set.
                new ExceptionHandler(e);
            }
        }

        /// <summary>
        /// Electronic product section
        /// </summary>
        private void DecodeElectronicProduct(XmlNode memeberNode, XmlNamespaceManager xmlnsManager)
        {
            // The .// prefix searches at any depth below the members node.
            string xpath = $".//S128:ElectronicProduct";
            foreach (XmlNode node in memeberNode.SelectNodes(xpath, xmlnsManager))
            {
                // Each element gets a new product. If any step in the try throws, that product is
                // never stored and the loop moves on to the next element.
                S128_ElectronicProduct product = new S128_ElectronicProduct();
                try
                {
                     //CatalogeClassification
                    product.CatalogeClassification= DecodeCatalogeClassification(node, xmlnsManager);
                    
                    XmlNode subNode = node.SelectSingleNode(".//S128:editionNumber", xmlnsManager);
                    if (subNode != null)
                        product.EditionNumber = int.Parse(subNode.InnerText);

                    subNode = node.SelectSingleNode(".//S128:datasetName", xmlnsManager);
                    if (subNode != null)
                        product.DatasetName = subNode.InnerText;

                    subNode = node.SelectSingleNode(".//S128:issueDate", xmlnsManager);
                    if (subNode != null)
                        product.IssueDate = DateTime.Parse(subNode.InnerText, CultureInfo.InvariantCulture);

                    //typeOfProductFormat 
                    product.TypeOfProductFormat = DecodeTypeOfProductFormat(node, xmlnsManager);

                    //productSpecification
                    product.ProductSpecification = DecodeProductSpecification(node, xmlnsManager);

                    //geometry
                    product.Geometry = DecodeGeometry(node, xmlnsManager);

                    // The indexer replaces any earlier product that has the same DatasetName. A
                    // product without a datasetName has a null key, which throws and is dropped in
                    // the catch.
                    this.s128_Products[product.DatasetName] = product;  
                }
                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }
            }
        }

        /// <summary>
        /// 产品位置和范围
        /// </summary>
        /// <param name="node"></param>
        /// <param name="xmlnsManager"></param>
        /// <returns></returns>
        public CatalogeClassification DecodeCatalogeClassification(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            // The method never returns null: when the element is missing, Description stays an
            // empty string and Code stays 0.
            CatalogeClassification catalogeClassification = new CatalogeClassification();

            //catalogeClassification
            XmlNode subNode = node.SelectSingleNode(".//S128:catalogueElementClassification", xmlnsManager);
            if (subNode != null)
            {
                catalogeClassification.Description = subNode.InnerText;
                catalogeClassification.Code = S100GMLDecoder.GetCode(subNode);
            }
            return catalogeClassification;
        }

        public TypeOfProductFormat DecodeTypeOfProductFormat(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            // As with the classification, a missing element gives an object whose fields are left
            // at their defaults, not null.
            TypeOfProductFormat typeOfProductFormat = new TypeOfProductFormat();

            //typeOfProductFormat
            XmlNode subNode = node.SelectSingleNode(".//S128:typeOfProductFormat", xmlnsManager);
            if (subNode != null)
            {
                typeOfProductFormat.Description = subNode.InnerText;
                typeOfProductFormat.Code = S100GMLDecoder.GetCode(subNode);
            }
            return typeOfProductFormat;
        }

        public ProductSpecification DecodeProductSpecification(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            ProductSpecification productSpecification = new ProductSpecification();
            //productSpecification
            XmlNode subNode = node.SelectSingleNode(".//S128:productSpecification", xmlnsManager);
            if (subNode != null)
            {
                // Lookups here are relative to the productSpecification element, so an editionDate
                // elsewhere in the product is ignored.
                XmlNode childNode = subNode.SelectSingleNode(".//S128:editionDate", xmlnsManager);
                if (childNode != null)
                    productSpecification.EditionDate = DateTime.Parse(childNode.InnerText, CultureInfo.InvariantCulture);

                childNode = subNode.SelectSingleNode(".//S128:name", xmlnsManager);
                if (childNode != null)
                    productSpecification.ProductIdentifier = childNode.InnerText;

                childNode = subNode.SelectSingleNode(".//S128:version", xmlnsManager);
                if (childNode != null)
                    productSpecification.Version = childNode.InnerText;
            }

            return productSpecification;
        }

        public IGM_Object DecodeGeometry(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            XmlNode subNode = node.SelectSingleNode(".//S128:geometry", xmlnsManager);
            if (subNode != null)
            {
                return S100GMLDecoder.DecodeGeometryNode(subNode, xmlnsManager);
            }
            // Unlike the other decoders, this one returns null when there is no geometry element,
            // so product.Geometry may be null.
            return null;
        }

        /// <summary>
        /// DecodeElectronicProduct fills this dictionary and nothing here clears it. Importing
        /// several files with one instance collects all their products, and a later product
        /// replaces an earlier one with the same dataset name.
        /// </summary>
        public Dictionary<string, S128_ElectronicProduct> s128_Products = new Dictionary<string, S128_ElectronicProduct>();
    }

    /// <summary>
    /// Catalogue element classification
    /// </summary>
    public class CatalogeClassification : IDBItem
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// 代码 2-成员, 3-系列产品
        /// </summary>
        public int Code { get; set; }

        /// <inheritdoc/>
        public Action OnUpdate { get; set; }

        /// <inheritdoc/>
        public void DoUpdate()
        {
            OnUpdate?.Invoke();
        }

        /// <inheritdoc/>
        public void Read(BinaryReader r)
        {
            // This reads the layout that Write produces: Code as an Int32, then Description as a
            // length-prefixed string.
            Code = r.ReadInt32();
            Description = r.ReadString();
        }

        /// <inheritdoc/>
        public void Write(BinaryWriter w)
        {
            w.Write(Code);
            // BinaryWriter.Write(string) throws on null. Description starts as an empty string, so
            // it is null only if a caller assigns null.
            w.Write(Description);
        }
    }
}
