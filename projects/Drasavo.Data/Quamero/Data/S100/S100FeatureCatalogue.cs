/*
 * Reads a feature catalogue XML file into one dictionary per kind of catalogue item, plus a set of
 * header strings. LoadFromFile parses the document and maps all three namespace prefixes to the
 * root element's namespace. It then runs the Decode methods in a fixed order. Each Decode method
 * scans the whole document for one element name, builds FC_ objects with the shared Get helpers
 * (definition references, attribute bindings, multiplicities, listed values, constraints) and adds
 * them keyed by code, or by id for definition sources. Cross-references between items are stored
 * as ref strings and are not resolved here. Errors are handed to ExceptionHandler, either per item
 * or for the whole remaining load, depending on the method.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Drasavo.Data.General;

#endregion
namespace Quamero.Data.S100 
{
	/// <summary>
	/// One instance holds one parsed catalogue. The dictionaries are filled only by the Decode
	/// methods and emptied only by Initialise, so loading twice without Initialise meets codes that
	/// are already present.
	/// </summary>
	public class S100FeatureCatalogue
	{
		/// <summary>
		/// Directory that LoadFromFile() combines with fileName. It is null after the parameterless
		/// constructor until LoadFromFile(string) sets it.
		/// </summary>
		string installationPath;
		/// <summary>
		/// Filled by DecodeInformationAssociations, keyed by each association's code text. Because
		/// it has a setter, a caller can swap in another dictionary, and Initialise and later loads
		/// then act on that one.
		/// </summary>
		public Dictionary<string, FC_InformationAssociation> InformationAssociations { get; set; } = new Dictionary<string, FC_InformationAssociation>();
        #region Private Variables
        /// <summary>
        /// File name used when only a directory is known, as with the path constructor.
        /// LoadFromFile(string) replaces it with the name of the given file.
        /// </summary>
        string fileName= "FeatureCatalog.xml";
        Dictionary<string, FC_DefinitionSource>        definitionSource = new Dictionary<string, FC_DefinitionSource>();//String is id, i.e.{#S100TruncatedDate}
        /// <summary>
        /// Keyed by the text of each simple attribute's code element, so codes must be unique
        /// across the file.
        /// </summary>
        Dictionary<string,FC_SimpleAttribute>            simpleAttributes = new Dictionary<string, FC_SimpleAttribute>();
        /// <summary>
        /// Feature types keyed by code and exposed as FeatureTypes. The values carry their bindings
        /// to attributes, information types and other features as ref strings.
        /// </summary>
        Dictionary<string, FC_FeatureTypeInfo>             features = new Dictionary<string, FC_FeatureTypeInfo>();
        Dictionary<string, FC_FeatureAssociation>            featureAssociations = new Dictionary<string, FC_FeatureAssociation>();
        Dictionary<string, FC_Role>           roles = new Dictionary<string, FC_Role>();
        Dictionary<string, FC_InformationType>                informationTypes = new Dictionary<string, FC_InformationType>();
        Dictionary<string, FC_InformationAssociation>          informationAssociation = new Dictionary<string, FC_InformationAssociation>();
        Dictionary<string, FC_ComplexAttribute>                 complexAttributes = new Dictionary<string, FC_ComplexAttribute>();

        #endregion
        #region Constructor Housekeeping
        /// <summary>
        /// Gives an empty catalogue with no path. LoadFromFile(string) must be used to read a file,
        /// because LoadFromFile() needs installationPath.
        /// </summary>
        public S100FeatureCatalogue()
        {
	        Initialise();
        }

        #endregion
        /// <summary>
        /// Reads the fixed file name from the given directory straight away. A missing file leaves
        /// an empty catalogue rather than throwing.
        /// </summary>
        public S100FeatureCatalogue(string installationPath)
        {
	        this.installationPath = installationPath;
	        Initialise();
	        LoadFromFile();
        }
        /// <summary>
        /// Empties every exposed dictionary, but leaves the header strings, installationPath and
        /// fileName as they are. LoadFromFile does not call this itself, so reloading into a used
        /// instance needs a call here first, or Dictionary.Add throws on codes already present.
        /// </summary>
        public void Initialise()
        {
	        DefinitionSource.Clear();
            SimpleAttributes.Clear();
            FeatureTypes.Clear();
            FeatureAssociations.Clear();
            Roles.Clear();
            InformationTypes.Clear();
            InformationAssociations.Clear();
            ComplexAttributes.Clear();
        }
        #region Public Properties
        /// <summary>
        /// The header strings are set by DecodeHeader from the root element's direct children.
        /// Classification stays null when its optional element is absent.
        /// </summary>
        public string Name { get; set; }

        public string Scope { get; set; }
        public string FieldOfApplication { get; set; }
        public string VersionNumber { get; set; }
        public string VersionDate { get; set; }
        public string ProductId { get; set; }
        public string Classification { get; set; }
        public string ProducerInfo { get; set; }
        /// <summary>
        /// Each dictionary getter returns the same instance the decoders fill. Callers can add or
        /// remove entries, but cannot replace the dictionary itself.
        /// </summary>
        public Dictionary<string, FC_DefinitionSource> DefinitionSource
        {
	        get
	        {
		        return this.definitionSource;
	        }
        }
        public Dictionary<string, FC_SimpleAttribute> SimpleAttributes
        {
	        get
	        {
		        return this.simpleAttributes;
	        }
        }

        public Dictionary<string, FC_FeatureTypeInfo> FeatureTypes
        {
            get
            {
                return this.features;
            }
        }
        public Dictionary<string, FC_FeatureAssociation> FeatureAssociations
        {
            get
            {
                return this.featureAssociations;
            }
        }
     
        public Dictionary<string, FC_Role> Roles
        {
            get
            {
                return this.roles;
            }
        }

        public Dictionary<string, FC_InformationType> InformationTypes
        {
            get
            {
                return this.informationTypes;
            }

        }

        public Dictionary<string, FC_ComplexAttribute> ComplexAttributes
        {
            get
            {
                return this.complexAttributes;
            }

        }
        #endregion
        #region Decode XML
        /// <summary>
        /// Builds the full catalogue from installationPath plus fileName. The decoders run in
        /// sequence against one XmlDocument and one namespace manager, and each adds to its own
        /// dictionary.
        /// </summary>
        public void LoadFromFile()
        {
	        // Needs installationPath to be non-null. Path.Combine throws ArgumentNullException on
	        // null, and this line sits outside the try below.
	        string featureCataloguePath = Path.Combine(installationPath, fileName);
	        // A missing file is not an error: the method returns and the dictionaries keep
	        // whatever they held before.
	        if (!File.Exists(featureCataloguePath))
	        {
		        return;
	        }
            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external DTDs and entities named in the file are not fetched
                // while loading.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(featureCataloguePath);
                String strXpath = string.Empty;
                //create namespace for Xpath queries
                //xmlns:S100FC ="http://www.iho.int/S100FC/2.0"  xmlns:S100Base="http://www.iho.int/S100Base/2.0"
                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);
                // All three prefixes map to the root element's namespace URI. XPath such as
                // "S100FC:code" or "S100Base:lower" therefore matches elements in that one
                // namespace, whatever prefix the file itself uses.
                xmlnsManager.AddNamespace("S100FC", xmlDocument.DocumentElement.NamespaceURI);
                xmlnsManager.AddNamespace("S100Base", xmlDocument.DocumentElement.NamespaceURI);
                xmlnsManager.AddNamespace("S100CD", xmlDocument.DocumentElement.NamespaceURI);


                // Each decoder reads independently from the document, so this order does not feed
                // data between them. However, DecodeDefinitionSource, DecodeRoles,
                // DecodeInformationAssociations and DecodeInformationTypes have no per-item catch.
                // A throw in any of them skips every decoder after it.
                DecodeHeader(xmlDocument, xmlnsManager);

                DecodeDefinitionSource(ref strXpath, xmlDocument, xmlnsManager);
              
                DecodeSimpleAttributes(ref strXpath, xmlDocument, xmlnsManager);
           
                DecodeComplexAttributes(ref strXpath, xmlDocument, xmlnsManager);

                DecodeRoles(ref strXpath, xmlDocument, xmlnsManager);
               
                DecodeInformationAssociations(ref strXpath, xmlDocument, xmlnsManager);

                DecodeInformationTypes(ref strXpath, xmlDocument, xmlnsManager);
          
                DecodeFeatureTypes(ref strXpath, xmlDocument, xmlnsManager);
           
                DecodeFeatureAssociations(ref strXpath, xmlDocument, xmlnsManager);

            }
            catch (Exception ex)
            {
                // Whatever went wrong, the exception goes to ExceptionHandler and the method
                // returns normally. Items already decoded stay in their dictionaries.
                _ = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Splits the path into directory and name, then loads as usual. FileInfo resolves a
        /// relative path against the current directory, so "data/fc.xml" gives installationPath as
        /// the full path of "data" and fileName "fc.xml". Later calls to LoadFromFile() reuse that
        /// file.
        /// </summary>
        public void LoadFromFile(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            installationPath = file.DirectoryName;
            fileName = file.Name;
            LoadFromFile();
        }
        /// <summary>
        /// Reads the header elements that are direct children of the root. The first missing
        /// required element throws; properties set before it keep their values, later ones stay
        /// unset, and the catch stops the exception from reaching LoadFromFile.
        /// </summary>
        private void DecodeHeader(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            try
            {
                string strXpath = "S100FC:name";
                // A relative XPath from DocumentElement matches only the root's direct children,
                // so header-like elements nested deeper are not picked up.
                Name = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:scope";
                Scope = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:fieldOfApplication";
                FieldOfApplication = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:versionNumber";
                VersionNumber = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:versionDate";
                VersionDate = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager).InnerText;


                strXpath = "S100FC:productId";
                ProductId = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:classification";
                XmlNode childNode = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager);
                if (childNode != null)
                {
                    //optional element
                    Classification = childNode.InnerText;
                }

                strXpath = "S100FC:producer";
                XmlNode prodNode = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager);
                // Unlike classification, producer is read without a null check. If it is absent,
                // NullReferenceException is thrown and handled by the catch below.
                ProducerInfo = prodNode.InnerText;

            }
            catch (Exception ex)
            {
                _ = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Records each definition source by its id attribute, with the text of its source child.
        /// GetDefinitionReference stores refs to these ids as plain strings without looking them up
        /// here.
        /// </summary>
        private XmlNodeList DecodeDefinitionSource(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            // GetElementsByTagName matches the qualified name exactly as written in the file,
            // across the whole document. Elements written with a different prefix are not found,
            // even in the right namespace.
            XmlNodeList nodes;
            //FC_DefinitionSource
            nodes = xmlDocument.GetElementsByTagName("S100FC:FC_DefinitionSource");
            foreach (XmlNode node in nodes)
            {
                FC_DefinitionSource fc_definitionSource = new FC_DefinitionSource();
                // The id attribute is required: without it Attributes["id"] is null and reading
                // Value throws. That throw escapes to LoadFromFile's catch and ends the load.
                fc_definitionSource.ID = node.Attributes["id"].Value;
                // The entry is added before its source is read. If the source child is missing,
                // the entry stays in the dictionary with Source unset while the exception ends the
                // load.
                DefinitionSource.Add(fc_definitionSource.ID, fc_definitionSource);

                strXpath = "S100FC:source";
                XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                fc_definitionSource.Source = node2.InnerText;
            }

            return nodes;
        }

        /// <summary>
        /// Builds one FC_SimpleAttribute per element that has a code child. Elements without a code
        /// are skipped. The try inside the loop means one faulty attribute is reported and the rest
        /// are still read.
        /// </summary>
        private XmlNodeList DecodeSimpleAttributes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string id;
            // Matched by literal prefix and local name as in DecodeDefinitionSource, so every
            // simple attribute anywhere in the document is visited in document order.
            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_SimpleAttribute");

            foreach (XmlNode node in nodes)
            {
                try
                {
                    strXpath = "S100FC:code";
                    XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);

                    //exit out of of empty elements
                    if (node2 != null)
                    {
                        FC_SimpleAttribute simpleAttribute1 = new FC_SimpleAttribute();
                        simpleAttribute1.Code = node2.InnerText;
                        // The attribute is registered before its other fields are read. A later
                        // failure leaves a partly filled entry in the dictionary. A repeated code
                        // makes Add throw, so only the first element with that code is kept.
                        SimpleAttributes.Add(simpleAttribute1.Code, simpleAttribute1);

                        strXpath = "S100FC:name";
                        // Name and definition are required; a missing one throws and the catch
                        // below moves on to the next attribute.
                        simpleAttribute1.Name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:definition";
                        simpleAttribute1.Definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:remarks";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional element
                            simpleAttribute1.Remarks = node2.InnerText;
                        }

                        strXpath = "S100FC:alias";
                        // Every alias element is kept, in document order. This differs from
                        // DecodeFeatureTypes, which keeps only the first alias.
                        foreach (XmlNode node1 in node.SelectNodes(strXpath, xmlnsManager))
                        {//optional

                            id = node1.InnerText;
                            simpleAttribute1.Alias.Add(id);
                        }

                        strXpath = "S100FC:definitionReference";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional
                            simpleAttribute1.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                        }

                        // Always assigns a dictionary, empty when there are no listedValues
                        // elements. Listed values are keyed by their integer code as text.
                        simpleAttribute1.ListedValues = GetListedValues(xmlnsManager, node);

                        strXpath = "S100FC:valueType";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional
                            simpleAttribute1.ValueType = node2.InnerText;
                        }

                        strXpath = "S100FC:uom";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional
                            simpleAttribute1.UnitOfMeasure = GetOum(node2, xmlnsManager);
                        }
                        strXpath = "S100FC:quantitySpecification";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional
                            simpleAttribute1.QuantitySpecification = node2.InnerText;
                        }

                        //Constraints
                        strXpath = "S100FC:constraints";
                        // Each constraints element becomes one FC_Constraint. Because
                        // GetConstraint swallows its own errors, a faulty constraint still adds an
                        // object with whatever fields it reached.
                        foreach (XmlNode node1 in node.SelectNodes(strXpath, xmlnsManager))
                        {
                            FC_Constraint constraint = GetConstraint(node1, xmlnsManager);
                            simpleAttribute1.Constraints.Add(constraint);
                        }

                    }
                }
                catch (Exception ex)
                {
                    _ = new ExceptionHandler(ex);
                }
            }

            return nodes;
         
        }

        /// <summary>
        /// Same pattern as DecodeSimpleAttributes, keyed by code with a per-element catch. It also
        /// collects the sub-attribute bindings, each pointing at another attribute by its ref
        /// string.
        /// </summary>
        private XmlNodeList DecodeComplexAttributes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            string id;
            bool isBool;
            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_ComplexAttribute");

            foreach (XmlNode node in nodes)
            {
                try
                {
                    strXpath = "S100FC:code";
                    XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    //exit out of of empty elements
                    if (node2 != null)
                    {
                        FC_ComplexAttribute complexAttribute1 = new FC_ComplexAttribute();
                        complexAttribute1.Code = node2.InnerText;
                        ComplexAttributes.Add(complexAttribute1.Code, complexAttribute1);

                        strXpath = "S100FC:name";
                        complexAttribute1.Name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:definition";
                        complexAttribute1.Definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:remarks";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional element
                            complexAttribute1.Remarks = node2.InnerText;
                        }

                        strXpath = "S100FC:alias";
                        foreach (XmlNode node1 in node.SelectNodes(strXpath, xmlnsManager))
                        {//optional
                            id = node1.InnerText;
                            complexAttribute1.Alias.Add(id);
                        }

                        strXpath = "S100FC:definitionReference";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {//optional
                            complexAttribute1.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                        }

                        strXpath = "S100FC:subAttributeBinding";
                        foreach (XmlNode node1 in node.SelectNodes(strXpath, xmlnsManager))
                        {
                            // A missing sequential attribute yields null, which TryParse rejects,
                            // so IsSequential is false. TryParse ignores case and surrounding
                            // spaces, so " True " gives true, while "1" gives false.
                            string boolString = node1.Attributes["sequential"]?.Value;
                            isBool = false;
                            bool.TryParse(boolString, out isBool);
                            FC_SubAttributeBinding subAttributeBinding = new FC_SubAttributeBinding();
                            subAttributeBinding.IsSequential = isBool;
                            subAttributeBinding.Multiplicity = GetMultiplicity(node1, xmlnsManager);

                            strXpath = "S100FC:permittedValues";
                            XmlNode node3 = node1.SelectSingleNode(strXpath, xmlnsManager);
                            if (node3 != null)
                            {//optional
                                // Each child's text that parses as an int is kept and anything
                                // else is dropped. For children with text "1", "2" and "x",
                                // PermittedValues becomes 1, 2.
                                foreach (XmlNode node4 in node3.ChildNodes)
                                {
                                    if (int.TryParse(node4.InnerText, out int code))
                                    {
                                        subAttributeBinding.PermittedValues.Add(code);
                                    }
                                }
                            }
                            strXpath = "S100FC:attribute";
                            XmlNode node5 = node1.SelectSingleNode(strXpath, xmlnsManager);
                            // Each binding must have an attribute child with a ref attribute.
                            // Otherwise the throw abandons the rest of this complex attribute, and
                            // bindings already added stay on it.
                            subAttributeBinding.Attribute = node5.Attributes["ref"].Value;
                            complexAttribute1.SubAttributeBindings.Add(subAttributeBinding);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _ = new ExceptionHandler(ex);
                }
            }

            return nodes;
         
        }
        /// <summary>
        /// Reads every role's code, name and definition, keyed by code. There is no per-role catch,
        /// so one bad role ends this method and skips all later decoders through LoadFromFile's
        /// catch.
        /// </summary>
        private XmlNodeList DecodeRoles(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
           
            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_Role");

            foreach (XmlNode node in nodes)
            {
               
                strXpath = "S100FC:code";
                // Code, name and definition are all required here. A missing element gives a null
                // node, and reading InnerText throws.
                string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:name";
                string roleName = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:definition";
                string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;


                FC_Role fC_Role = new FC_Role();
                fC_Role.Code = code;
                fC_Role.Name = roleName;
                fC_Role.Definition = definition;

                strXpath = "S100FC:definitionReference";
                XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                if (node2 != null)
                {//optional
                    fC_Role.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                }

                // Unlike the other decoders, the role is added only after its definition reference
                // is read, so a failed role never appears half filled. A repeated code still
                // throws on Add.
                Roles.Add(fC_Role.Code, fC_Role);
            }
            return nodes;
           
        }

        /// <summary>
        /// Keyed by code, with the ref of each role child collected as text. Like DecodeRoles, it
        /// has no per-item catch, so a failure here also stops the information type, feature type
        /// and feature association decoding.
        /// </summary>
        private XmlNodeList DecodeInformationAssociations(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {

            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_InformationAssociation");

            foreach (XmlNode node in nodes)
            {
             
                strXpath = "S100FC:code";
                string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:name";
                string informationAssociationName = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:definition";
                string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;


                FC_InformationAssociation informationAssociation1 = new FC_InformationAssociation();
                informationAssociation1.Code = code;
                informationAssociation1.Name = informationAssociationName;
                informationAssociation1.Definition = definition;
                // Added before the definition reference and roles are read, so an entry can remain
                // with those parts missing after a throw.
                InformationAssociations.Add(informationAssociation1.Code, informationAssociation1);
                
                strXpath = "S100FC:definitionReference";
                XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                if (node2 != null)
                {//optional
                    informationAssociation1.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                }

                strXpath = "S100FC:role";
                // Each role child must carry a ref attribute. The role codes are stored in
                // document order, and they are not checked against Roles.
                foreach (XmlNode node1 in node.SelectNodes(strXpath, xmlnsManager))
                {//24/1-24/6 repeated
                    string roleCode = node1.Attributes["ref"].Value;
                    informationAssociation1.Roles.Add(roleCode);
                }
            }
            return nodes;
           
        }

        /// <summary>
        /// Keyed by code, with attribute bindings taken from direct attributeBinding children.
        /// There is no per-item catch, so a failure here skips the feature type and feature
        /// association decoding.
        /// </summary>
        private XmlNodeList DecodeInformationTypes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
           
            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_InformationType");

            foreach (XmlNode node in nodes)
            {

                strXpath = "S100FC:code";
                string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:name";
                string informationTypeName = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:definition";
                string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;


                FC_InformationType informationType1 = new FC_InformationType();
                informationType1.Code = code;
                informationType1.Name = informationTypeName;
                informationType1.Definition = definition;
                InformationTypes.Add(informationType1.Code, informationType1);

                strXpath = "S100FC:definitionReference";
                XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                if (node2 != null)
                {//optional
                    informationType1.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                }
                // Returns an empty list when there are no bindings, so AddRange always has a list
                // to append.
                List<FC_AttributeBinding> bindings = GetAttributeBindings(xmlnsManager, node);
                informationType1.AttributeBindings.AddRange(bindings);
            }

            
            return nodes;    
        }

        /// <summary>
        /// Builds the feature types with their attribute, information and feature bindings. The
        /// catch inside the loop reports a faulty feature and carries on with the next one.
        /// </summary>
        private XmlNodeList DecodeFeatureTypes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            bool isAbstract;
            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_FeatureType");

            foreach (XmlNode node in nodes)
            {
                try
                {
                    strXpath = "S100FC:code";
                    string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    // The isAbstract attribute is required. Without it, Value is read from a null
                    // reference and this feature is skipped entirely, before it is added.
                    string isAbs = node.Attributes["isAbstract"].Value;

                    strXpath = "S100FC:name";
                    string featureName = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:definition";
                    string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:remarks";
                    XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    string remarks = string.Empty;
                    if (node2 != null)
                    {
                        remarks = node2.InnerText;
                    }

                    strXpath = "S100FC:alias";
                    // Only the first alias element is read and stored as a single string. An
                    // absent alias gives an empty string, not null.
                    XmlNode node1 = node.SelectSingleNode(strXpath, xmlnsManager);
                    string alias = string.Empty;
                    if (node1 != null)
                    {
                        alias = node1.InnerText;
                    }

                    strXpath = "S100FC:featureUseType";

                    XmlNode node3 = node.SelectSingleNode(strXpath, xmlnsManager);
                    string featureUse = string.Empty;
                    if (node3 != null)
                    {
                        featureUse = node3.InnerText;
                    }

                    FC_FeatureTypeInfo fc_Feature = new FC_FeatureTypeInfo()
                    {
                        Code = code,
                        Name = featureName,
                        Definition = definition,          
                        Alias = alias,                       
                        FeatureUse = featureUse,
                        Remarks = remarks
                    };

                    isAbstract = false;
                    // IsAbstract is set only when the text parses, such as "true" or "False". Any
                    // other text leaves the property at whatever FC_FeatureTypeInfo gives it by
                    // default.
                    if (bool.TryParse(isAbs, out isAbstract))
                    {
                        fc_Feature.IsAbstract = isAbstract;
                    }

                    // Registered before definition reference, primitives and bindings are read. A
                    // failure in any of those leaves this feature in FeatureTypes with only the
                    // bindings read so far.
                    FeatureTypes.Add(fc_Feature.Code, fc_Feature);

                    strXpath = "S100FC:definitionReference";
                    XmlNode node4 = node.SelectSingleNode(strXpath, xmlnsManager);
                    if (node4 != null)
                    {//optional
                        fc_Feature.DefinitionReference = GetDefinitionReference(node4, xmlnsManager);
                    }

                    strXpath = "S100FC:permittedPrimitives";
                    // Each permittedPrimitives element adds its text as one entry, in document
                    // order.
                    foreach (XmlNode node5 in node.SelectNodes(strXpath, xmlnsManager))
                    {
                        string permittedPrimitives = node5.InnerText;
                        fc_Feature.PermittedPrimitives.Add(permittedPrimitives);
                    }
                    List<FC_AttributeBinding> bindings = GetAttributeBindings(xmlnsManager, node);
                    fc_Feature.AttributeBindings.AddRange(bindings);

                    strXpath = "S100FC:informationBinding";
                    // Each informationBinding needs a multiplicity child, a roleType attribute,
                    // and association, role and informationType children with ref attributes. Any
                    // one missing throws and abandons the rest of this feature.
                    foreach (XmlNode node6 in node.SelectNodes(strXpath, xmlnsManager))
                    {
                        FC_InformationBinding ba = new FC_InformationBinding();
                        ba.Multiplicity = GetMultiplicity(node6, xmlnsManager);


                        // The roleType attribute is kept as raw text, without validation.
                        ba.RoleType = node6.Attributes["roleType"].Value;


                        strXpath = "S100FC:association";
                        ba.Association = node6.SelectSingleNode(strXpath, xmlnsManager).Attributes["ref"].Value;

                        strXpath = "S100FC:role";
                        ba.Role = node6.SelectSingleNode(strXpath, xmlnsManager).Attributes["ref"].Value;

                        strXpath = "S100FC:informationType";
                        // The reference is the ref attribute string only; it is not resolved
                        // against InformationTypes.
                        ba.InfomrationType = node6.SelectSingleNode(strXpath, xmlnsManager).Attributes["ref"].Value;
             
                        fc_Feature.InformationBindings.Add(ba);
                    }
                    strXpath = "S100FC:featureBinding";
                    // Same layout as information bindings, except the last child is featureType,
                    // whose ref names another feature type by code.
                    foreach (XmlNode node6 in node.SelectNodes(strXpath, xmlnsManager))
                    {
                        FC_FeatureBinding fc_FeatureBinding = new FC_FeatureBinding();
                        fc_FeatureBinding.Multiplicity = GetMultiplicity(node6, xmlnsManager);

                        fc_FeatureBinding.RoleType = node6.Attributes["roleType"].Value;


                        strXpath = "S100FC:association";
                        XmlNode node7 = node6.SelectSingleNode(strXpath, xmlnsManager);
                        fc_FeatureBinding.Association = node7.Attributes["ref"].Value;

                        strXpath = "S100FC:role";
                        node7 = node6.SelectSingleNode(strXpath, xmlnsManager);
                        fc_FeatureBinding.Role = node7.Attributes["ref"].Value;

                        strXpath = "S100FC:featureType";
                        node7 = node6.SelectSingleNode(strXpath, xmlnsManager);
                        fc_FeatureBinding.FeatureType = node7.Attributes["ref"].Value;

                        fc_Feature.FeatureBindings.Add(fc_FeatureBinding);
                    }
                }
                catch (Exception ex)
                {
                    _ = new ExceptionHandler(ex);
                }
               
            }

            return nodes;

        }

        /// <summary>
        /// Keyed by code, with the ref of each role child collected. The per-item catch lets one
        /// faulty association be skipped while the rest load.
        /// </summary>
        private XmlNodeList DecodeFeatureAssociations(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {

            XmlNodeList nodes = xmlDocument.GetElementsByTagName("S100FC:S100_FC_FeatureAssociation");

            foreach (XmlNode node in nodes)
            {
                try
                {

                   strXpath = "S100FC:code";
                    string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:name";
                    string featureAssocName = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:definition";
                    string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    FC_FeatureAssociation fc_FeatureAssociation = new FC_FeatureAssociation()
                    {
                        Name = featureAssocName,
                        Code = code,
                        Definition = definition
                       
                    };
                    // A repeated code throws here and is caught, so the first association with
                    // that code is kept.
                    FeatureAssociations.Add(fc_FeatureAssociation.Code, fc_FeatureAssociation);

                    strXpath = "S100FC:definitionReference";
                    XmlNode node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    if (node2 != null)
                    {//optional
                        fc_FeatureAssociation.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                    }

                    strXpath = "S100FC:role";
                    // Each role child must carry a ref attribute. Refs read before a failing one
                    // stay on the association.
                    foreach (XmlNode node5 in node.SelectNodes(strXpath, xmlnsManager))
                    {
                        string roleCode = node5.Attributes["ref"].Value;
                        fc_FeatureAssociation.Roles.Add(roleCode);
                    }
                }
                catch (Exception ex)
                {
                    _ = new ExceptionHandler(ex);
                }
               
            }

            return nodes;
           

        }
        /// <summary>
        /// Turns each direct attributeBinding child of the node into an FC_AttributeBinding, in
        /// document order. Information types and feature types both use it.
        /// </summary>
        private List<FC_AttributeBinding> GetAttributeBindings(XmlNamespaceManager xmlnsManager, XmlNode node)
        {
            List<FC_AttributeBinding> bindings = new List<FC_AttributeBinding>();
            string strXpath = "S100FC:attributeBinding";
            // SelectNodes runs once, before the loop starts. Reassigning strXpath inside the loop
            // does not change which nodes are visited.
            foreach (XmlNode permittedNode in node.SelectNodes(strXpath, xmlnsManager))
            {
                // A missing or unparsable sequential attribute leaves IsSequential false, as in
                // DecodeComplexAttributes.
                string boolString = permittedNode.Attributes["sequential"]?.Value;
                bool isBool = false;
                bool.TryParse(boolString, out isBool);
                FC_AttributeBinding fc_attributeBinding = new FC_AttributeBinding();
                fc_attributeBinding.Multiplicity = GetMultiplicity(permittedNode, xmlnsManager);
                fc_attributeBinding.IsSequential = isBool;
                strXpath = "S100FC:attribute";
                XmlNode attrNode = permittedNode.SelectSingleNode(strXpath, xmlnsManager);
                fc_attributeBinding.Attribute = attrNode.Attributes["ref"].Value;
         
                strXpath = "S100FC:permittedValues";
                XmlNode node5 = permittedNode.SelectSingleNode(strXpath, xmlnsManager);

                //optional
                if (node5 != null)
                {
                    // Only children whose text parses as an int become permitted values. Empty or
                    // non-numeric children are skipped without error.
                    foreach (XmlNode node4 in node5.ChildNodes)
                    {
                        if (int.TryParse(node4.InnerText, out int code))
                        {
                            fc_attributeBinding.PermittedValues.Add(code);
                        }
                    }
                }
                bindings.Add(fc_attributeBinding);
            }
            return bindings;
        }

        /// <summary>
        /// Needs both a sourceIdentifier child and a definitionSource child carrying a ref
        /// attribute. If either is missing, the method throws into the caller's exception handling.
        /// </summary>
        private FC_DefinitionReference GetDefinitionReference(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
           
            FC_DefinitionReference fc_definitionReference = new FC_DefinitionReference();
            string strXpath = "S100FC:sourceIdentifier";
            fc_definitionReference.SourceIdentifier = node2.SelectSingleNode(strXpath, xmlnsManager).InnerText;
            strXpath = "S100FC:definitionSource";
            // Stores the ref text as given, with no lookup in DefinitionSource.
            fc_definitionReference.DefinitionSource = node2.SelectSingleNode(strXpath, xmlnsManager).Attributes["ref"].Value;
            return fc_definitionReference;
        }
        
        /// <summary>
        /// Fills name, definition and symbol by comparing each child's qualified Name with literal
        /// strings. This needs the file to use the S100Base prefix itself, since namespace URIs are
        /// not consulted. A repeated child overwrites the earlier value, and other children are
        /// ignored.
        /// </summary>
        private FC_Oum GetOum(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            FC_Oum fc_oum = new FC_Oum();
            foreach (XmlNode node3 in node2.ChildNodes)
            {//UnitOfMeasure
                String strXpath = "S100Base:name";
                // The comparison is exact and case-sensitive against the prefixed name.
                if (node3.Name == strXpath)
                {
                    fc_oum.Name = node3.InnerText;
                }

                strXpath = "S100Base:definition";
                if (node3.Name == strXpath)
                {
                    fc_oum.Definition = node3.InnerText;
                }

                strXpath = "S100Base:symbol";
                if (node3.Name == strXpath)
                {
                    fc_oum.Symbol = node3.InnerText;
                }
            }
            return fc_oum;
        }
       
        /// <summary>
        /// Collects the bounds and closure of a range by the same prefixed-name matching as GetOum.
        /// Any exception is reported with the message "Error parsing Range" and the range is
        /// returned as far as it got.
        /// </summary>
        private FC_Range GetRange(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            FC_Range fc_range = new FC_Range();
            try
            {
                foreach (XmlNode node3 in node2.ChildNodes)
                {//16/4 Range
                    String strXpath = "S100Base:lowerBound";
                    if (node3.Name == strXpath)
                    {
                        // Bounds and closure are kept as strings without numeric parsing, so "0"
                        // and "0.0" stay distinct.
                        fc_range.LowerBound = node3.InnerText;
                    }

                    strXpath = "S100Base:upperBound";
                    if (node3.Name == strXpath)
                    {
                        fc_range.UpperBound = node3.InnerText;
                    }

                    strXpath = "S100Base:closure";
                    if (node3.Name == strXpath)
                    {
                        fc_range.Closure = node3.InnerText;
                    }
                }
            }
            catch (Exception ex)
            {
                _ = new ExceptionHandler(ex, "Error parsing Range");
            }
            return fc_range;
        }

        /// <summary>
        /// Reads one constraints element: range, text pattern, precision and string length, each
        /// matched by its S100CD-prefixed name. The empty catch means any failure returns the
        /// constraint as far as it was filled, with no report. Children with other names are
        /// ignored.
        /// </summary>
        public FC_Constraint GetConstraint(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            FC_Constraint fc_constraint = new FC_Constraint();
            try
            {
                foreach (XmlNode node3 in node2.ChildNodes)
                {
                    String strXpath = "S100CD:range";
                    if (node3.Name == strXpath)
                    {
                        fc_constraint.Range = GetRange(node3, xmlnsManager);
                    }

                    strXpath = "S100CD:textPattern";
                    if (node3.Name == strXpath)
                    {
                        fc_constraint.TextPattern = node3.InnerText;
                    }

                    strXpath = "S100CD:precision";
                    if (node3.Name == strXpath)
                    {
                        string precisionString = node3.InnerText;
                        // Precision is set only when the text parses as an Int32. For "3" it is 3;
                        // for "three" or a value beyond Int32's range it stays at its default.
                        if (Int32.TryParse(precisionString, out int precision))
                        {
                            fc_constraint.Precision = precision;
                        }
                    }

                    // Like the other names compared here, this one starts with a lowercase letter,
                    // and the comparison is case-sensitive.
                    strXpath = "S100CD:stringLength";
                    if (node3.Name == strXpath)
                    {
                        string strLengthString = node3.InnerText;
                        if (Int32.TryParse(strLengthString, out int strLength))
                        {
                            fc_constraint.StringLength = strLength;
                        }
                    }

                }

            }
            catch { }
            return fc_constraint;
        }

        /// <summary>
        /// Each child of every listedValues element becomes one FC_ListedValue, keyed by its code
        /// as text. The catch covers a whole listedValues group, so a failure drops the rest of
        /// that group but not later groups.
        /// </summary>
        private Dictionary<string, FC_ListedValue> GetListedValues(XmlNamespaceManager xmlnsManager, XmlNode node)
        {
            Dictionary<string, FC_ListedValue> listedValues = new Dictionary<string, FC_ListedValue>();
            string strXpath = "S100FC:listedValues";
            foreach (XmlNode node4 in node.SelectNodes(strXpath, xmlnsManager))
            {
                try
                {
                    // Every child node counts as a listed value. A child without a code element
                    // throws on the next lines and ends the group.
                    foreach (XmlNode node5 in node4.ChildNodes)
                    {
                        FC_ListedValue fc_listedValue = new FC_ListedValue();
                        strXpath = "S100FC:code";
                        // A code that fails to parse leaves code as 0, because TryParse sets its
                        // output to zero on failure. So "abc" is stored with Code 0.
                        int.TryParse(node5.SelectSingleNode(strXpath, xmlnsManager).InnerText, out int code);
                        fc_listedValue.Code = code;

                        strXpath = "S100FC:label";
                        fc_listedValue.Label = node5.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:remarks";
                        XmlNode node6 = node5.SelectSingleNode(strXpath, xmlnsManager);
                        if (node6 != null)
                        {//Optional
                            fc_listedValue.Remarks = node6.InnerText;
                        }
                        strXpath = "S100FC:alias";
                        foreach (XmlNode node7 in node5.SelectNodes(strXpath, xmlnsManager))
                        {//Optional
                            string id = node7.InnerText;
                            fc_listedValue.Alias.Add(id);
                        }
                        // The key is the int's text, as in "7". Two values that both fall back to
                        // 0, or that repeat a code, make Add throw; the second value and the rest
                        // of its group are then lost.
                        listedValues.Add(fc_listedValue.Code.ToString(), fc_listedValue);

                        strXpath = "S100FC:definitionReference";
                        node6 = node5.SelectSingleNode(strXpath, xmlnsManager);
                        if (node6 != null)
                        {//Optional
                            fc_listedValue.DefinitionReference = GetDefinitionReference(node6, xmlnsManager);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _ = new ExceptionHandler(ex);
                }
            }
            return listedValues;
        }

        /// <summary>
        /// Reads the multiplicity child's lower and upper bounds plus the nil and infinite flags on
        /// upper. A missing multiplicity, lower or upper element gives a null node and throws into
        /// the caller.
        /// </summary>
        private FC_Multiplicity GetMultiplicity(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            string strXpath = "S100FC:multiplicity";
            XmlNode node3 = node2.SelectSingleNode(strXpath, xmlnsManager);
            FC_Multiplicity fc_multiplicity = new FC_Multiplicity();

            strXpath = "S100Base:lower";
            // The XmlNode indexer returns the first child element whose qualified name is exactly
            // "S100Base:lower". This depends on the file's prefix, not on the namespace manager.
            // Text that does not parse as an int gives 0.
            Int32.TryParse(node3[strXpath].InnerText, out int lower);

            strXpath = "S100Base:upper";
            XmlElement node5 = node3[strXpath];
            // An empty upper, as written for an unbounded multiplicity, fails to parse and leaves
            // Upper at 0. Callers tell this apart through IsInfinite and IsNil.
            Int32.TryParse(node5.InnerText, out int upper);
            string isNilString = node5.Attributes["xsi:nil"]?.Value;
            string isInfString = node5.Attributes["infinite"]?.Value;

            fc_multiplicity.Lower = lower;
            fc_multiplicity.Upper = upper;
            // Only the exact lowercase text "true" sets a flag. For an upper element with no text
            // and both xsi:nil and infinite set to "true", and lower "1", the result is Lower 1,
            // Upper 0, IsNil true, IsInfinite true.
            fc_multiplicity.IsInfinite = isInfString != null && isInfString.Equals("true");
            fc_multiplicity.IsNil = isNilString != null && isNilString.Equals("true");
            return fc_multiplicity;
        }

        #endregion
    }
}
