/*
 * Loads an S-100 style feature catalogue from a file named FeatureCatalog.xml in an installation
 * folder and builds in-memory dictionaries of definition sources, simple and complex attributes,
 * roles, information associations, information types, feature types and feature associations. Each
 * dictionary is keyed by the entry's code, or by its id for definition sources. The constructor
 * stores the folder and calls Initialise, which empties the catalogue dictionaries and then runs
 * LoadFromFile. LoadFromFile parses the document once, reads the header into string properties,
 * and then calls one Decode method per kind of element in a fixed order, each filling its own
 * dictionary. Shared helpers read the pieces several element kinds have in common: definition
 * references, attribute bindings, multiplicities, listed values, units, ranges and constraints.
 * References between entries are kept as raw ref strings and are never resolved against the other
 * dictionaries.
 */
using Drasavo.Data.General;
using Quamero.Data.S100;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Quamero.Data.S101
{
    /// <summary>
    /// Holds one parsed catalogue. All content is loaded during construction, and Initialise can be
    /// called again to reload from the same folder.
    /// </summary>
    public class S101FeatureCatalogue
    {
        #region Private fields
        /// <summary>
        /// Folder that LoadFromFile combines with the fixed file name FeatureCatalog.xml. It is set
        /// once, by the constructor.
        /// </summary>
        string installationPath;
        /// <summary>
        /// Public field rather than a property. Initialise clears it, and
        /// DecodeInformationAssoications fills it with entries keyed by association code.
        /// </summary>
        public Dictionary<string, FC_InformationAssociation> InformationAssociations = new Dictionary<string, FC_InformationAssociation>();
        /// <summary>
        /// Dictionary.Add throws on a repeated key, so a duplicate code or id in the file makes
        /// that entry fail instead of replacing the earlier one.
        /// </summary>
        Dictionary<string, FC_DefinitionSource> definitionSource = new Dictionary<string, FC_DefinitionSource>();
        Dictionary<string, FC_SimpleAttribute> simpleAttributes = new Dictionary<string, FC_SimpleAttribute>();
        Dictionary<string, FC_FeatureTypeInfo> features = new Dictionary<string, FC_FeatureTypeInfo>();
        Dictionary<string, FC_FeatureAssociation> featureAssociations = new Dictionary<string, FC_FeatureAssociation>();
        Dictionary<string, FC_Role> roles = new Dictionary<string, FC_Role>();
        Dictionary<string, FC_InformationType> informationTypes = new Dictionary<string, FC_InformationType>();
        Dictionary<string, FC_InformationAssociation> informationAssociation = new Dictionary<string, FC_InformationAssociation>();
        Dictionary<string, FC_ComplexAttribute> complexAttributes = new Dictionary<string, FC_ComplexAttribute>();



        #endregion Private fields

        #region Constructor
        /// <summary>
        /// Instantiates the class.
        /// </summary>
        public S101FeatureCatalogue(string installationPath)
        {
            // Must be assigned before Initialise runs, because LoadFromFile builds the file path
            // from it.
            this.installationPath = installationPath;
            Initialise();
        }
        #endregion Constructor

        #region Public Methods
        /// <summary>
        /// Empties the dictionaries first, so entries from an earlier load cannot collide with the
        /// new ones under Dictionary.Add. Only the dictionaries are cleared. Header properties such
        /// as Name keep their earlier values if the file is now absent or its header cannot be
        /// read.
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
            // Runs after the clearing, so decoding always starts from empty collections.
            LoadFromFile();
        }

        #endregion Public Methods

        #region Public properties

        /// <summary>
        /// Header values are filled by DecodeHeader from direct children of the root element. They
        /// stay null until a load reads them.
        /// </summary>
        public string Name { get; set; }

        public string Scope { get; set; }

        public string FieldOfApplication { get; set; }

        public string VersionNumber { get; set; }

        public string VersionDate { get; set; }

        public string ProductId { get; set; }

        /// <summary>
        /// Set only when a classification element exists. Every other header element is read
        /// without a null check.
        /// </summary>
        public string Classification { get; set; }


        public string ProducerInfo { get; set; }

        /// <summary>
        /// These properties return the same dictionary instances the decoders fill. Changes made
        /// through them affect the catalogue and are thrown away by the next Initialise.
        /// </summary>
        public Dictionary<string, FC_DefinitionSource> DefinitionSource => definitionSource;

        public Dictionary<string, FC_SimpleAttribute> SimpleAttributes => simpleAttributes;

        public Dictionary<string, FC_FeatureTypeInfo> FeatureTypes => features;

        public Dictionary<string, FC_FeatureAssociation> FeatureAssociations => featureAssociations;

        public Dictionary<string, FC_Role> Roles => roles;

        public Dictionary<string, FC_InformationType> InformationTypes => informationTypes;

        public Dictionary<string, FC_ComplexAttribute> ComplexAttributes => complexAttributes;

        #endregion Public properties

        #region Private Methods

        /// <summary>
        /// Parses the whole file in one XmlDocument, then hands the same document and namespace
        /// manager to DecodeHeader and to each element decoder in turn.
        /// </summary>
        private void LoadFromFile()
        {

            // A missing file is not treated as an error. The method returns, leaving the
            // collections empty and the header properties as they were.
            string path = Path.Combine(installationPath, "FeatureCatalog.xml");
            if (!File.Exists(path)) { return; }

            try
            {
                var xmlDocument = new XmlDocument();             //Create and load the FC in XMLDocument.
                // With no resolver set, loading does not fetch external DTDs or entities the file
                // refers to.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(path);

                // Scratch XPath string passed by reference to each decoder. Every decoder
                // overwrites it before using it, so its value between calls carries no meaning.
                var strXpath = string.Empty;

                var xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);                       //Create XmlNamespaceManager to look in correct namespaces
                // All three prefixes are bound to the root element's namespace URI. XPath queries
                // using S100Base or S100CD therefore match only elements in that same namespace.
                // For example, if the root is in namespace X, "S100Base:lower" means lower in X,
                // whatever prefix the file itself uses.
                xmlnsManager.AddNamespace("S100FC", xmlDocument.DocumentElement.NamespaceURI);
                xmlnsManager.AddNamespace("S100Base", xmlDocument.DocumentElement.NamespaceURI);
                xmlnsManager.AddNamespace("S100CD", xmlDocument.DocumentElement.NamespaceURI);

                #region Header data

                // DecodeHeader catches its own exceptions, so a broken header never stops the
                // element decoders that follow.
                DecodeHeader(xmlDocument, xmlnsManager);

                #endregion Header data


                // The decoders only store ref strings, so none of them needs data produced by an
                // earlier one. The order still matters, though. DecodeDefinitionSource,
                // DecodeRoles, DecodeInformationAssoications and DecodeInformationTypes have no
                // per-element catch, so an exception in one of them jumps to the catch below and
                // skips every decoder after it.
                DecodeDefinitionSource(ref strXpath, xmlDocument, xmlnsManager);
                DecodeSimpleAttributes(ref strXpath, xmlDocument, xmlnsManager);
                DecodeComplexAttributes(ref strXpath, xmlDocument, xmlnsManager);
                DecodeRoles(ref strXpath, xmlDocument, xmlnsManager);
                DecodeInformationAssoications(ref strXpath, xmlDocument, xmlnsManager);
                DecodeInformationTypes(ref strXpath, xmlDocument, xmlnsManager);
                DecodeFeatureTypes(ref strXpath, xmlDocument, xmlnsManager);
                DecodeFeatureAssoications(ref strXpath, xmlDocument, xmlnsManager);
            }
            catch (Exception exception)
            {
                // Any failure while loading or decoding is passed to ExceptionHandler. Entries
                // added to the dictionaries before the failure remain.
                new ExceptionHandler(exception);
            }
        }

        /// <summary>
        /// Reads the header from direct children of the root element. Name, scope,
        /// fieldOfApplication, versionNumber, versionDate, productId and producer are read without
        /// null checks. If one is missing, the access throws, the catch below takes it, and the
        /// header fields after it stay unset. For example, with no versionDate element, Name,
        /// Scope, FieldOfApplication and VersionNumber are set, while VersionDate, ProductId,
        /// Classification and ProducerInfo are not.
        /// </summary>
        private void DecodeHeader(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            try
            {
                var strXpath = "S100FC:name";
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
                var node = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager);
                if (node != null)
                {
                    Classification = node.InnerText;
                }

                strXpath = "S100FC:producer";
                var node2 = xmlDocument.DocumentElement.SelectSingleNode(strXpath, xmlnsManager);
                ProducerInfo = node2.InnerText;
            }
            catch (Exception exception)
            {
                // The exception is handled here, so LoadFromFile goes on to the element decoders.
                new ExceptionHandler(exception);
            }
        }

        #region Private Methods

        /// <summary>
        /// GetElementsByTagName matches the qualified name as written in the file, not the
        /// namespace. A file that writes another prefix for the same namespace therefore yields no
        /// definition sources. Each element needs an id attribute and a source child.
        /// </summary>
        private XmlNodeList DecodeDefinitionSource(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            var nodeList = xmlDocument.GetElementsByTagName("S100FC:FC_DefinitionSource");
            foreach (XmlNode node in nodeList)
            {
                var definitionSource = new FC_DefinitionSource();
                definitionSource.ID = node.Attributes["id"].Value;
                // The entry is added before its source is read. If the source child is missing,
                // the entry stays in the dictionary with no Source, and the exception skips all
                // the decoders that follow.
                DefinitionSource.Add(definitionSource.ID, definitionSource);

                strXpath = "S100FC:source";
                var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                definitionSource.Source = node2.InnerText;
            }

            return nodeList;
        }

        /// <summary>
        /// Each S100_FC_SimpleAttribute element is decoded inside its own try block, so a failing
        /// element is reported and the loop moves on to the next one. Elements with no code child
        /// are skipped without any report.
        /// </summary>
        private XmlNodeList DecodeSimpleAttributes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_SimpleAttribute");
            foreach (XmlNode node in nodeList)
            {
                try
                {
                    strXpath = "S100FC:code";
                    var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    if (node2 != null)
                    {
                        var simpleAttribute = new FC_SimpleAttribute();
                        simpleAttribute.Code = node2.InnerText;
                        // The attribute is added as soon as its code is known. If a required child
                        // read later, such as name or definition, is missing, a partly filled
                        // attribute stays in the dictionary.
                        SimpleAttributes.Add(simpleAttribute.Code, simpleAttribute);

                        strXpath = "S100FC:name";
                        simpleAttribute.Name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:definition";
                        simpleAttribute.Definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:remarks";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {
                            simpleAttribute.Remarks = node2.InnerText;
                        }

                        strXpath = "S100FC:alias";
                        // Every alias child is kept, in document order.
                        var nodeList2 = node.SelectNodes(strXpath, xmlnsManager);
                        foreach (XmlNode node4 in nodeList2)
                        {
                            simpleAttribute.Alias.Add(node4.InnerText);
                        }

                        strXpath = "S100FC:definitionReference";
                        var node3 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node3 != null)
                        {
                            simpleAttribute.DefinitionReference = GetDefinitionReference(node3, xmlnsManager);
                        }

                        // Listed values go into a new dictionary keyed by the numeric code
                        // converted back to text.
                        simpleAttribute.ListedValues = GetListedValues(xmlnsManager, node);

                        strXpath = "S100FC:valueType";
                        var node5 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node5 != null)
                        {
                            simpleAttribute.ValueType = node5.InnerText;
                        }

                        strXpath = "S100FC:uom";
                        var node6 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node6 != null)
                        {
                            // The unit is read by comparing child element names; a uom element
                            // without those children gives an FC_Oum with empty fields.
                            simpleAttribute.UnitOfMeasure = GetOum(node6, xmlnsManager);
                        }

                        strXpath = "S100FC:quantitySpecification";
                        var node7 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node7 != null)
                        {
                            simpleAttribute.QuantitySpecification = node7.InnerText;
                        }

                        strXpath = "S100FC:constraints";
                        var nodeList5 = node.SelectNodes(strXpath, xmlnsManager);
                        // Each constraints element becomes one FC_Constraint. GetConstraint
                        // swallows its own errors, so a malformed element still adds a partly
                        // filled constraint.
                        foreach (var node8 in nodeList5)
                        {
                            FC_Constraint constraint = GetConstraint((XmlNode)node8, xmlnsManager);
                            simpleAttribute.Constraints.Add(constraint);
                        }
                    }
                }
                catch (Exception exception)
                {
                    new ExceptionHandler(exception);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Follows the same steps as DecodeSimpleAttributes for S100_FC_ComplexAttribute elements,
        /// then reads each subAttributeBinding in document order.
        /// </summary>
        private XmlNodeList DecodeComplexAttributes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_ComplexAttribute");
            foreach (XmlNode node in nodeList)
            {
                try
                {
                    strXpath = "S100FC:code";
                    var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    if (node2 != null)
                    {
                        var complexAttribute = new FC_ComplexAttribute();
                        complexAttribute.Code = node2.InnerText;
                        // Added before the rest is read, so a failure in a later child or binding
                        // leaves the complex attribute registered with whatever bindings were read
                        // before it.
                        ComplexAttributes.Add(complexAttribute.Code, complexAttribute);

                        strXpath = "S100FC:name";
                        complexAttribute.Name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:definition";
                        complexAttribute.Definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:remarks";
                        node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node2 != null)
                        {
                            complexAttribute.Remarks = node2.InnerText;
                        }

                        strXpath = "S100FC:alias";
                        var nodeList2 = node.SelectNodes(strXpath, xmlnsManager);
                        foreach (XmlNode node4 in nodeList2)
                        {
                            complexAttribute.Alias.Add(node4.InnerText);
                        }

                        strXpath = "S100FC:definitionReference";
                        var node3 = node.SelectSingleNode(strXpath, xmlnsManager);
                        if (node3 != null)
                        {
                            complexAttribute.DefinitionReference = GetDefinitionReference(node3, xmlnsManager);
                        }

                        strXpath = "S100FC:subAttributeBinding";
                        var nodeList4 = node.SelectNodes(strXpath, xmlnsManager);
                        foreach (var node5 in nodeList4)
                        {
                            // A missing sequential attribute yields null, which bool.TryParse
                            // rejects, leaving isSequential false. The texts "true" and "True"
                            // both parse as true.
                            var sequential = ((XmlNode)node5).Attributes["sequential"]?.Value;
                            bool isSequential = false;
                            bool.TryParse(sequential, out isSequential);

                            var subAttributeBinding = new FC_SubAttributeBinding();
                            subAttributeBinding.IsSequential = isSequential;
                            subAttributeBinding.Multiplicity = GetMultiplicity((XmlNode)node5, xmlnsManager);
                            strXpath = "S100FC:permittedValues";
                            var node6 = ((XmlNode)node5).SelectSingleNode(strXpath, xmlnsManager);
                            if (node6 != null)
                            {
                                // Each child of permittedValues whose text parses as an integer is
                                // kept in order, and the rest are skipped. For example, children
                                // with text 1, x and 3 give permitted values 1 and 3.
                                foreach (XmlNode node7 in node6.ChildNodes)
                                {
                                    var value = 0;
                                    if (int.TryParse(node7.InnerText, out value))
                                    {
                                        subAttributeBinding.PermittedValues.Add(value);
                                    }
                                }
                            }

                            strXpath = "S100FC:attribute";
                            var node8 = ((XmlNode)node5).SelectSingleNode(strXpath, xmlnsManager);
                            // The attribute child and its ref attribute are required. If either is
                            // missing, the exception abandons this complex attribute's remaining
                            // bindings, but the attribute itself is already in the dictionary.
                            subAttributeBinding.Attribute = node8.Attributes["ref"].Value;

                            complexAttribute.SubAttributeBindings.Add(subAttributeBinding);
                        }
                    }
                }
                catch (Exception exception)
                {
                    new ExceptionHandler(exception);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// There is no per-element try here. A role missing code, name or definition, or reusing a
        /// code, throws out to LoadFromFile and stops all later decoding. Unlike the other
        /// decoders, this one adds the role only after its definition reference has been read.
        /// </summary>
        private XmlNodeList DecodeRoles(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_Role");
            foreach (XmlNode node in nodeList)
            {
                strXpath = "S100FC:code";
                string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:name";
                string name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:definition";
                string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                var role = new FC_Role();
                role.Code = code;
                role.Name = name;
                role.Definition = definition;

                strXpath = "S100FC:definitionReference";
                var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                if (node2 != null)
                {
                    role.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                }

                Roles.Add(role.Code, role);
            }

            return nodeList;
        }

        /// <summary>
        /// Reads code, name and definition, adds the association, then keeps the ref attribute of
        /// each role child as a plain string. Nothing checks that the role exists in Roles.
        /// </summary>
        private XmlNodeList DecodeInformationAssoications(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_InformationAssociation");
            foreach (XmlNode node in nodeList)
            {
                strXpath = "S100FC:code";
                string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:name";
                string name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                strXpath = "S100FC:definition";
                string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                var informationAssociation = new FC_InformationAssociation();
                informationAssociation.Code = code;
                informationAssociation.Name = name;
                informationAssociation.Definition = definition;
                // Added before the definition reference and roles are read. A failure there leaves
                // this entry partly filled and, with no per-element catch, ends the load.
                InformationAssociations.Add(informationAssociation.Code, informationAssociation);

                strXpath = "S100FC:definitionReference";
                var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                if (node2 != null)
                {
                    informationAssociation.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                }
                strXpath = "S100FC:role";
                var nodeList2 = node.SelectNodes(strXpath, xmlnsManager);
                foreach (var node3 in nodeList2)
                {
                    string reference = ((XmlNode)node3).Attributes["ref"].Value;
                    informationAssociation.Roles.Add(reference);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Information types are added before their definition reference and attribute bindings are
        /// read, with no per-element try. A failure in either leaves a partly filled entry and
        /// skips the feature decoders.
        /// </summary>
        private XmlNodeList DecodeInformationTypes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_InformationType");
            foreach (XmlNode node in nodeList)
            {
                strXpath = "S100FC:code";
                string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;
                strXpath = "S100FC:name";
                string name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;
                strXpath = "S100FC:definition";
                string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                var infoType = new FC_InformationType();
                infoType.Code = code;
                infoType.Name = name;
                infoType.Definition = definition;

                InformationTypes.Add(infoType.Code, infoType);

                strXpath = "S100FC:definitionReference";
                var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                if (node2 != null)
                {
                    infoType.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                }

                // Uses the same binding helper as DecodeFeatureTypes, and appends its freshly
                // built list to the type's own AttributeBindings.
                List<FC_AttributeBinding> attributeBindings = GetAttributeBindings(xmlnsManager, node);
                infoType.AttributeBindings.AddRange(attributeBindings);
            }

            return nodeList;
        }

        /// <summary>
        /// Feature types need code, name, definition and an isAbstract attribute. Remarks, alias
        /// and featureUseType fall back to empty strings when absent. Each element has its own try,
        /// so a failure skips only the rest of that feature.
        /// </summary>
        private XmlNodeList DecodeFeatureTypes(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_FeatureType");
            foreach (XmlNode node in nodeList)
            {
                try
                {
                    strXpath = "S100FC:code";
                    string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    // The Attributes indexer returns null when isAbstract is absent, so reading
                    // Value throws and this feature is skipped before anything is added.
                    string isAbstract = node.Attributes["isAbstract"].Value;

                    strXpath = "S100FC:name";
                    string name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:definition";
                    string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:remarks";
                    var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    string remarks = string.Empty;
                    if (node2 != null)
                    {
                        remarks = node2.InnerText;
                    }

                    strXpath = "S100FC:alias";
                    // Only the first alias element is kept here, whereas the attribute decoders
                    // keep every alias.
                    var node3 = node.SelectSingleNode(strXpath, xmlnsManager);
                    string alias = string.Empty;
                    if (node3 != null)
                    {
                        alias = node3.InnerText;
                    }

                    strXpath = "S100FC:featureUseType";
                    var node4 = node.SelectSingleNode(strXpath, xmlnsManager);
                    string featureUse = string.Empty;
                    if (node4 != null)
                    {
                        featureUse = node4.InnerText;
                    }

                    var feature = new FC_FeatureTypeInfo();
                    feature.Code = code;
                    feature.Name = name;
                    feature.Definition = definition;
                    feature.Alias = alias;
                    feature.FeatureUse = featureUse;
                    feature.Remarks = remarks;

                    bool result = false;
                    // A value bool.TryParse rejects leaves IsAbstract unchanged. The comparison
                    // ignores case, so "True" counts as true.
                    if (bool.TryParse(isAbstract, out result))
                    {
                        feature.IsAbstract = result;
                    }
                    // Added before the bindings are read. A failure in a binding leaves the
                    // feature registered with the bindings read so far.
                    FeatureTypes.Add(feature.Code, feature);

                    strXpath = "S100FC:definitionReference";
                    var node5 = node.SelectSingleNode(strXpath, xmlnsManager);
                    if (node5 != null)
                    {
                        feature.DefinitionReference = GetDefinitionReference(node5, xmlnsManager);
                    }
                    strXpath = "S100FC:permittedPrimitives";
                    var nodeList3 = node.SelectNodes(strXpath, xmlnsManager);
                    // Each permittedPrimitives element contributes its text as one entry, in
                    // document order.
                    foreach (var node6 in nodeList3)
                    {
                        string item = ((XmlNode)node6).InnerText;
                        feature.PermittedPrimitives.Add(item);
                    }

                    List<FC_AttributeBinding> complexAttributes = GetAttributeBindings(xmlnsManager, node);
                    feature.AttributeBindings.AddRange(complexAttributes);

                    strXpath = "S100FC:informationBinding";
                    var nodeList4 = node.SelectNodes(strXpath, xmlnsManager);
                    // Each informationBinding needs a multiplicity, a roleType attribute, and
                    // association, role and informationType children with ref attributes. Any
                    // missing piece throws and ends this feature's remaining bindings.
                    foreach (var node7 in nodeList4)
                    {
                        var informationBinding = new FC_InformationBinding();
                        informationBinding.Multiplicity = GetMultiplicity((XmlNode)node7, xmlnsManager);
                        informationBinding.RoleType = ((XmlNode)node7).Attributes["roleType"].Value;

                        strXpath = "S100FC:association";
                        var node8f = ((XmlNode)node7).SelectSingleNode(strXpath, xmlnsManager);
                        informationBinding.Association = node8f.Attributes["ref"].Value;

                        strXpath = "S100FC:role";
                        node8f = ((XmlNode)node7).SelectSingleNode(strXpath, xmlnsManager);
                        informationBinding.Role = node8f.Attributes["ref"].Value;

                        strXpath = "S100FC:informationType";
                        node8f = ((XmlNode)node7).SelectSingleNode(strXpath, xmlnsManager);
                        // The ref is stored as a plain string in the property as it is named,
                        // without checking that InformationTypes holds it.
                        informationBinding.InfomrationType = node8f.Attributes["ref"].Value;

                        feature.InformationBindings.Add(informationBinding);
                    }

                    strXpath = "S100FC:featureBinding";
                    var nodeList5 = node.SelectNodes(strXpath, xmlnsManager);
                    // Feature bindings follow the same pattern as information bindings, with a
                    // featureType child in place of informationType.
                    foreach (var node9 in nodeList5)
                    {
                        var featureBinding = new FC_FeatureBinding();
                        featureBinding.Multiplicity = GetMultiplicity((XmlNode)node9, xmlnsManager);
                        featureBinding.RoleType = ((XmlNode)node9).Attributes["roleType"].Value;

                        strXpath = "S100FC:association";
                        var node10 = ((XmlNode)node9).SelectSingleNode(strXpath, xmlnsManager);
                        featureBinding.Association = node10.Attributes["ref"].Value;

                        strXpath = "S100FC:role";
                        node10 = ((XmlNode)node9).SelectSingleNode(strXpath, xmlnsManager);
                        featureBinding.Role = node10.Attributes["ref"].Value;

                        strXpath = "S100FC:featureType";
                        node10 = ((XmlNode)node9).SelectSingleNode(strXpath, xmlnsManager);
                        featureBinding.FeatureType = node10.Attributes["ref"].Value;

                        feature.FeatureBindings.Add(featureBinding);
                    }
                }
                catch (Exception exception)
                {
                    new ExceptionHandler(exception);
                }
            }

            return nodeList;
        }

        /// <summary>
        /// Same steps as information associations, but each element has its own try, so a bad
        /// association is reported and the rest still load.
        /// </summary>
        private XmlNodeList DecodeFeatureAssoications(ref string strXpath, XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("S100FC:S100_FC_FeatureAssociation");
            foreach (XmlNode node in nodeList)
            {
                try
                {
                    strXpath = "S100FC:code";
                    string code = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:name";
                    string name = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    strXpath = "S100FC:definition";
                    string definition = node.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                    var featureAssociation = new FC_FeatureAssociation();
                    featureAssociation.Name = name;
                    featureAssociation.Code = code;
                    featureAssociation.Definition = definition;
                    // Added before roles are read; a role child without a ref attribute leaves the
                    // association registered with the roles read so far.
                    FeatureAssociations.Add(featureAssociation.Code, featureAssociation);

                    strXpath = "S100FC:definitionReference";
                    var node2 = node.SelectSingleNode(strXpath, xmlnsManager);
                    if (node2 != null)
                    {
                        featureAssociation.DefinitionReference = GetDefinitionReference(node2, xmlnsManager);
                    }

                    strXpath = "S100FC:role";
                    var nodeList2 = node.SelectNodes(strXpath, xmlnsManager);
                    foreach (var node3 in nodeList2)
                    {
                        string reference = ((XmlNode)node3).Attributes["ref"].Value;
                        featureAssociation.Roles.Add(reference);
                    }


                }
                catch (Exception exception)
                {
                    new ExceptionHandler(exception);
                }
            }

            return nodeList;
        }


        /// <summary>
        /// Builds a new list on every call from the attributeBinding children of the given node, in
        /// document order. A missing multiplicity, attribute child or ref attribute throws out of
        /// this method, and the caller's own exception handling applies.
        /// </summary>
        private List<FC_AttributeBinding> GetAttributeBindings(XmlNamespaceManager xmlnsManager, XmlNode node)
        {
            List<FC_AttributeBinding> attributeBindings = new List<FC_AttributeBinding>();

            #region Attribute Bindings

            string strExpath = "S100FC:attributeBinding";
            var nodeList3 = node.SelectNodes(strExpath, xmlnsManager);
            foreach (var node3 in nodeList3)
            {
                // Same sequential rule as for sub-attribute bindings: absent or unparsable text
                // gives false.
                var sequential = ((XmlNode)node3).Attributes["sequential"]?.Value;
                bool isSequential = false;
                bool.TryParse(sequential, out isSequential);

                var attributeBinding = new FC_AttributeBinding();
                attributeBinding.Multiplicity = GetMultiplicity((XmlNode)node3, xmlnsManager);
                attributeBinding.IsSequential = isSequential;

                strExpath = "S100FC:attribute";
                var node4 = ((XmlNode)node3).SelectSingleNode(strExpath, xmlnsManager);
                // The attribute code is kept as the ref string and is not looked up in
                // SimpleAttributes or ComplexAttributes.
                attributeBinding.Attribute = node4.Attributes["ref"].Value;

                strExpath = "S100FC:permittedValues";
                var node6 = ((XmlNode)node3).SelectSingleNode(strExpath, xmlnsManager);
                if (node6 != null)
                {
                    // Only children whose text parses as an integer are kept. For example, texts 5
                    // and abc give a single permitted value, 5.
                    foreach (XmlNode node5 in node6.ChildNodes)
                    {
                        int value = 0;
                        if (int.TryParse(node5.InnerText, out value))
                        {
                            attributeBinding.PermittedValues.Add(value);
                        }

                    }
                }

                attributeBindings.Add(attributeBinding);
            }

            #endregion Attribute Bindings

            return attributeBindings;
        }

        /// <summary>
        /// Both children are required. sourceIdentifier supplies text, and definitionSource
        /// supplies only its ref attribute, which is kept as the id string and not looked up in
        /// DefinitionSource.
        /// </summary>
        private FC_DefinitionReference GetDefinitionReference(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            var definitionReference = new FC_DefinitionReference();

            string strXpath = "S100FC:sourceIdentifier";
            definitionReference.SourceIdentifier = node2.SelectSingleNode(strXpath, xmlnsManager).InnerText;

            strXpath = "S100FC:definitionSource";
            definitionReference.DefinitionSource = node2.SelectSingleNode(strXpath, xmlnsManager).Attributes["ref"].Value;
            return definitionReference;
        }

        /// <summary>
        /// Scans direct children by qualified name rather than by XPath, so only children written
        /// exactly as S100Base:name, S100Base:definition or S100Base:symbol are read. Other
        /// children are ignored, and if a name appears twice, the later one wins.
        /// </summary>
        private FC_Oum GetOum(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            var oum = new FC_Oum();

            foreach (XmlNode n in node2.ChildNodes)
            {
                var str = "S100Base:name";
                if (n.Name == str)
                {
                    oum.Name = n.InnerText;
                }
                str = "S100Base:definition";
                if (n.Name == str)
                {
                    oum.Definition = n.InnerText;
                }
                str = "S100Base:symbol";
                if (n.Name == str)
                {
                    oum.Symbol = n.InnerText;
                }
            }

            return oum;
        }

        /// <summary>
        /// Scans children the same way as GetOum, for lowerBound, upperBound and closure. The
        /// bounds stay as text with no numeric conversion. Any error is swallowed and the partly
        /// filled range is returned.
        /// </summary>
        private FC_Range GetRange(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            var range = new FC_Range();

            try
            {
                foreach (XmlNode n in node2.ChildNodes)
                {
                    var str = "S100Base:lowerBound";
                    if (n.Name == str)
                    {
                        range.LowerBound = n.InnerText;
                    }
                    str = "S100Base:upperBound";
                    if (n.Name == str)
                    {
                        range.UpperBound = n.InnerText;
                    }
                    str = "S100Base:closure";
                    if (n.Name == str)
                    {
                        range.Closure = n.InnerText;
                    }
                }
            }
            catch
            {
            }



            return range;
        }

        /// <summary>
        /// Reads a constraints element by comparing each child's qualified name with
        /// S100CD-prefixed names. range goes through GetRange, textPattern is kept as text, and
        /// precision and string length are set only when their text parses as an integer. Errors
        /// are swallowed, so the caller always receives an object.
        /// </summary>
        public FC_Constraint GetConstraint(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            var constraint = new FC_Constraint();
            try
            {
                foreach (XmlNode n in node2.ChildNodes)
                {
                    var str = "S100CD:range";
                    if (n.Name == str)
                    {
                        constraint.Range = GetRange(n, xmlnsManager);
                    }
                    str = "S100CD:textPattern";
                    if (n.Name == str)
                    {
                        constraint.TextPattern = n.InnerText;
                    }
                    str = "S100CD:precision";
                    if (n.Name == str)
                    {
                        var text = n.InnerText;
                        var value = 0;
                        // Text that does not parse, such as "2.5", leaves Precision at its
                        // existing value.
                        if (int.TryParse(text, out value))
                        {
                            constraint.Precision = value;
                        }

                    }
                    // The name is compared case-sensitively; an element spelt
                    // "S100CD:stringLength" or "S100CD:StringLength" sets StringLength.
                    str = "S100CD:StringLength";
                    if (n.Name == str || n.Name == "S100CD:stringLength")
                    {
                        var text = n.InnerText;
                        var value = 0;
                        if (int.TryParse(text, out value))
                        {
                            constraint.StringLength = value;
                        }

                    }
                }
            }
            catch
            {
            }



            return constraint;
        }

        /// <summary>
        /// Each child node of every listedValues element is read as one listed value with a
        /// required code and label. A code that does not parse becomes 0, and the key is the code
        /// as text. Two unparsable codes, or the same code twice, therefore make Add throw. The
        /// catch then abandons the remaining values of that listedValues element but keeps those
        /// already added. For example, codes 1, 2, 2 give keys "1" and "2", then the exception.
        /// </summary>
        private Dictionary<string, FC_ListedValue> GetListedValues(XmlNamespaceManager xmlnsManager, XmlNode node)
        {
            var listedValues = new Dictionary<string, FC_ListedValue>();
            string strXpath = "S100FC:listedValues";
            var nodeList3 = node.SelectNodes(strXpath, xmlnsManager);
            foreach (XmlNode listedNode in nodeList3)
            {
                try
                {
                    foreach (XmlNode listedValueNode in listedNode.ChildNodes)
                    {
                        var listedValue = new FC_ListedValue();

                        strXpath = "S100FC:code";
                        var code = 0;
                        int.TryParse(listedValueNode.SelectSingleNode(strXpath, xmlnsManager).InnerText, out code);
                        listedValue.Code = code;

                        strXpath = "S100FC:label";
                        listedValue.Label = listedValueNode.SelectSingleNode(strXpath, xmlnsManager).InnerText;

                        strXpath = "S100FC:remarks";
                        var remarksNode = listedValueNode.SelectSingleNode(strXpath, xmlnsManager);
                        if (remarksNode != null)
                        {
                            listedValue.Remarks = remarksNode.InnerText;
                        }

                        strXpath = "S100FC:alias";
                        var aliasNodeList = listedValueNode.SelectNodes(strXpath, xmlnsManager);
                        foreach (XmlNode alias in aliasNodeList)
                        {
                            listedValue.Alias.Add(alias.InnerText);
                        }

                        // Added before the definition reference is read, so a failure there leaves
                        // this value in the dictionary without its reference.
                        listedValues.Add(listedValue.Code.ToString(), listedValue);

                        strXpath = "S100FC:definitionReference";
                        var definitionReferenceNode = listedValueNode.SelectSingleNode(strXpath, xmlnsManager);
                        if (definitionReferenceNode != null)
                        {
                            listedValue.DefinitionReference = GetDefinitionReference(definitionReferenceNode, xmlnsManager);
                        }

                    }
                }
                catch (Exception exception)
                {
                    new ExceptionHandler(exception);
                }
            }

            return listedValues;
        }

        /// <summary>
        /// Reads the multiplicity child of the binding node. lower and upper are found with the
        /// XmlNode indexer, which returns the first child element whose qualified name is exactly
        /// S100Base:lower or S100Base:upper, and both must exist. Text that does not parse gives 0.
        /// For example, lower 1 with an empty upper carrying xsi:nil="true" and infinite="true"
        /// gives Lower 1, Upper 0, IsInfinite true and IsNil true.
        /// </summary>
        private FC_Multiplicity GetMultiplicity(XmlNode node2, XmlNamespaceManager xmlnsManager)
        {
            string strXpath = "S100FC:multiplicity";
            var multiplicityNode = node2.SelectSingleNode(strXpath, xmlnsManager);

            var multiplicity = new FC_Multiplicity();
            strXpath = "S100Base:lower";
            int.TryParse(multiplicityNode[strXpath].InnerText, out var lower);

            strXpath = "S100Base:upper";
            var upperNode = multiplicityNode[strXpath];
            int.TryParse(upperNode.InnerText, out var upper);

            var xsiNil = upperNode.Attributes["xsi:nil"]?.Value;
            var infinite = upperNode.Attributes["infinite"]?.Value;
            multiplicity.Lower = lower;
            multiplicity.Upper = upper;
            // Unlike the bool.TryParse used for sequential, these flags need the exact lowercase
            // text "true". "True" leaves them false.
            multiplicity.IsInfinite = infinite != null && infinite.Equals("true");
            multiplicity.IsNil = xsiNil != null && xsiNil.Equals("true");

            return multiplicity;
        }
        #endregion Private Methods


        #endregion Private Methods
    }
}
