/*
 * Reads an S-124 GML file into an S124NavigationWarning model. Decode loads the whole file into an
 * XmlDocument and binds the S124, S100 and gml prefixes. It then fills the model in a fixed
 * sequence: dataset identification through the base-class DecodeDataInformation, then the
 * preamble, the parts and the references. Preamble and part elements are found by a
 * case-insensitive local-name match that ignores namespace, while their contents are found through
 * the bound S124 prefix. Most absent or unparsable numbers, dates and flags leave the field at its
 * default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100.S124
{
    /// <summary>
    /// The simple GML decoder for the S-124 Navigation warning data set.
    /// </summary>
    public class S124GMLDecoder : S100GMLDecoder
    {
        #region Public methods

        /// <summary>
        /// Read the S-124 GML document and return the Navigation warning object.
        /// </summary>
        /// <param name="fileName">Input S-124 GML document file name</param>
        /// <returns>The Navigation warning object.</returns>
        public S124NavigationWarning Decode(string fileName)
        {
            // A missing file returns null rather than an empty warning. A file that exists but is
            // malformed makes XmlDocument.Load throw.
            S124NavigationWarning navWarning = null;
            if (File.Exists(fileName))
            {
                navWarning = new S124NavigationWarning();
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(fileName);
                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);
                // GetNamespaceOfPrefix returns an empty string when the root does not declare the
                // prefix. The file's own namespace URI is therefore preferred, and the built-in
                // default is bound only as a fallback. This lets S124: queries match files whose
                // root declares a different S124 namespace URI.
                string strS124Namespace = xmlDocument.DocumentElement.GetNamespaceOfPrefix("S124");
                if (!string.IsNullOrEmpty(strS124Namespace))
                {
                    xmlnsManager.AddNamespace("S124", strS124Namespace);
                }
                else
                {
                    xmlnsManager.AddNamespace("S124", "http://www.iho.int/S124/gml/2.0");
                }

                // Same fallback rule for the S100 prefix.
                string strS100Namespace = xmlDocument.DocumentElement.GetNamespaceOfPrefix("S100");
                if (!string.IsNullOrEmpty(strS100Namespace))
                {
                    xmlnsManager.AddNamespace("S100", strS100Namespace);
                }
                else
                {
                    xmlnsManager.AddNamespace("S100", "http://www.iho.int/s100gml/5.0");
                }

                // Same fallback rule for the gml prefix.
                string strGMLNamespace = xmlDocument.DocumentElement.GetNamespaceOfPrefix("gml");
                if (!string.IsNullOrEmpty(strGMLNamespace))
                {
                    xmlnsManager.AddNamespace("gml", strGMLNamespace);
                }
                else
                {
                    xmlnsManager.AddNamespace("gml", "http://www.opengis.net/gml/3.2");
                }

                // Decode common data set information.
                navWarning.S100_DatasetIdentificationInformation = DecodeDataInformation(xmlDocument, xmlnsManager);

                // Decode preamble part.
                navWarning.NavWarningPreamble = DecodeNAVWARNPreamble(xmlDocument, xmlnsManager);

                // Decode NAVWARN parts.
                var parts = DecodeNAVWARNParts(xmlDocument, xmlnsManager);
                // Parts are stored under their GMLID. When two parts share an id, the one
                // enumerated later replaces the earlier one.
                foreach (var part in parts)
                {
                    navWarning.NavWarningParts[part.GMLID] = part;
                }

                // Decode reference parts.
                navWarning.References = DecodeReferences(xmlDocument, xmlnsManager);
            }
            return navWarning;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Decode the NAVWARNPreamble GML elements
        /// </summary>
        /// <param name="xmlDocument">GML document</param>
        /// <param name="xmlnsManager">NS manager</param>
        /// <returns>NAVWARN preamble object</returns>
        private NavWarningPreamble DecodeNAVWARNPreamble(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            // Find NAVWARNPreamble (s124:navWarnPreamble)
            string strLinqFind = "//*[translate(local-name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'navwarnpreamble']";
            // translate lower-cases the local name, so the preamble matches however its name is
            // cased and whatever prefix it carries. Only the first match in document order is
            // used.
            XmlNode preamble = xmlDocument.DocumentElement.SelectSingleNode(strLinqFind, xmlnsManager);
            NavWarningPreamble navWarnPreamble = new();
            // When no preamble element exists, preamble is null and an empty preamble is
            // returned.
            if (preamble == null)
            {
                // An absent preamble still yields a non-null object with default fields, so Decode
                // always assigns a non-null NavWarningPreamble.
                return navWarnPreamble;
            }
            navWarnPreamble.GMLID = GetGMLID(preamble);

            strLinqFind = "//S124:generalArea";
            // Each generalArea becomes one GeneralArea. Its LocationName is null when the element
            // has no child.
            foreach (XmlNode node in preamble.SelectNodes(strLinqFind, xmlnsManager))
            {
                GeneralArea generalArea = new();
                generalArea.LocationName = DecodeLocation(node, xmlnsManager);
                navWarnPreamble.GeneralAreas.Add(generalArea);
            }

            strLinqFind = "//S124:locality";
            var localityNode = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            // Locality stays null unless a locality element is found.
            if (localityNode != null)
            {
                navWarnPreamble.Locality = new();
                navWarnPreamble.Locality.LocationName = DecodeLocation(localityNode, xmlnsManager);
            }

            // Relative path, so only descendants of the preamble are searched. The identifier's
            // fields are then read from its direct children.
            strLinqFind = ".//S124:messageSeriesIdentifier";
            var nodeMessageSeries = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            if (nodeMessageSeries != null)
            {
                navWarnPreamble.MessageSeriesIdentifier = DecodeMessageSeriesIdentifier(nodeMessageSeries, xmlnsManager);
            }

            strLinqFind = "//S124:intService";
            var service = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            // Only the exact text "true" sets the flag. "True", "1", an empty element or a missing
            // one all give false.
            if (service?.InnerText == "true")
            {
                navWarnPreamble.IntService = true;
            }
            else
            {
                navWarnPreamble.IntService = false;
            }
            strLinqFind = "//S124:navwarnTypeGeneral";
            var nNavTypeGeneral = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            if (nNavTypeGeneral != null)
            {
                // The type code is read from the attribute named by csCode, not from the element
                // text. A missing attribute or a non-integer value leaves 0.
                if (int.TryParse(nNavTypeGeneral.Attributes[csCode]?.Value, out int iCode))
                {
                    navWarnPreamble.NavWarningTypeGeneral = iCode;
                }
            }

            strLinqFind = "//S124:publicationTime";
            var nodeTime = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            if (nodeTime != null)
            {
                // DateTime.TryParse uses the current culture. On failure PublicationTime keeps
                // default(DateTime).
                if (DateTime.TryParse(nodeTime?.InnerText, out DateTime dt))
                {
                    navWarnPreamble.PublicationTime = dt;
                }
            }

            strLinqFind = "//S124:theReferences";
            var nodeRef = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            if (nodeRef != null)
            {
                // Stores the raw link value of the cshref attribute; it is not resolved to an
                // object here.
                navWarnPreamble.TheReferences = nodeRef.Attributes[cshref]?.Value;
            }

            strLinqFind = "//S124:theWarningPart";
            nodeRef = preamble.SelectSingleNode(strLinqFind, xmlnsManager);
            if (nodeRef != null)
            {
                navWarnPreamble.TheWarningPart = nodeRef.Attributes[cshref]?.Value;
            }

            return navWarnPreamble;
        }

        /// <summary>
        /// Expects the language and text elements one level down, under the node's first child.
        /// ChildNodes[0] is null for a childless node, in which case null is returned instead of an
        /// empty LocationName.
        /// </summary>
        private LocationName DecodeLocation(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            LocationName location = null;
            node = node.ChildNodes[0];
            if (node != null)
            {
                location = new LocationName();
                location.Language = node.SelectSingleNode("S124:language", xmlnsManager)?.InnerText;
                location.Text = node.SelectSingleNode("S124:text", xmlnsManager)?.InnerText;
            }
            return location;
        }

        /// <summary>
        /// Fills each field from a direct child. Missing text gives null strings, and missing or
        /// unparsable numbers leave 0. The warning type, like the other codes, comes from an
        /// attribute rather than from element text.
        /// </summary>
        private MessageSeriesIdentifier DecodeMessageSeriesIdentifier(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            var messageSeriesIdentifier = new MessageSeriesIdentifier();
            
            messageSeriesIdentifier.AgencyResponsibleForProduction 
                = node.SelectSingleNode("S124:agencyResponsibleForProduction", xmlnsManager)?.InnerText; 
            messageSeriesIdentifier.NameOfSeries 
                = node.SelectSingleNode("S124:nameOfSeries", xmlnsManager)?.InnerText;
            if (int.TryParse(node.SelectSingleNode("S124:warningNumber", xmlnsManager)?.InnerText, out int warningNumber))
            {
                messageSeriesIdentifier.WarningNumber = warningNumber;
            }
            var warningTypeNode = node.SelectSingleNode("S124:warningType", xmlnsManager);
            if (warningTypeNode != null)
            {
                if (int.TryParse(warningTypeNode.Attributes [csCode]?.Value, out int warningType))
                {
                    messageSeriesIdentifier.WarningType = warningType;
                }
            }
            if (int.TryParse(node.SelectSingleNode("S124:year", xmlnsManager)?.InnerText, out int year))
            {
                messageSeriesIdentifier.Year = year;
            }
            return messageSeriesIdentifier;
        }

        /// <summary>
        /// Decode multiply NAVWARN parts.
        /// </summary>
        /// <param name="xmlDocument"></param>
        /// <param name="xmlnsManager"></param>
        /// <returns></returns>
        private HashSet<NavWarningPart> DecodeNAVWARNParts(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            // NavWarningPart does not override equality, so every decoded element becomes a
            // distinct entry in this set even when two carry the same GMLID.
            HashSet<NavWarningPart> parts = new();
            // Case-insensitive local-name match anywhere in the document, as for the preamble.
            string strLinqFind = "//*[translate(local-name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'navwarnpart']";
            XmlNodeList partsNote = xmlDocument.DocumentElement.SelectNodes(strLinqFind, xmlnsManager);
            foreach (XmlElement item in partsNote)
            {
                NavWarningPart part = new()
                {
                    GMLID = GetGMLID(item),
                    // S124:navwarnPart/S124:fixedDateRange
                    FixedDateRanges = DecodeFixedDateRange(item, xmlnsManager),
                    WarningInformation = DecodeWarningInformation(item, xmlnsManager),
                };

                // S124:navwarnPart/S124:restriction
                strLinqFind = ".//S124:restriction";
                // The descendant search takes the first restriction anywhere under the part,
                // including one nested in a deeper child element.
                XmlNode restriction = item.SelectSingleNode(strLinqFind, xmlnsManager);
                if (restriction != null)
                {
                    Restriction r = new();
                    // A restriction without a parsable code keeps Code 0, and that value is still
                    // written out by the dataset's AddRestriction.
                    if (int.TryParse(restriction.Attributes[csCode]?.Value, out int iCode))
                    {
                        r.Code = iCode;
                    }
                    r.Text = restriction?.InnerText;
                    part.Restriction = r;
                }

                // S124:NavwarnAreaAffected
                foreach (var areaAffected in DecodeNavareaAffected(item, xmlnsManager))
                {
                    // Area-affected entries are keyed by GMLID, so a repeated id keeps only the
                    // last one decoded.
                    part.Impacts[areaAffected.GMLID] = areaAffected;
                }

                // S124:navwarnPart/S124:featureName
                strLinqFind = ".//S124:featureName";
                XmlNode feature = item.SelectSingleNode(strLinqFind, xmlnsManager);
                // Only the first featureName is kept, and NameUsage is never set here.
                if (feature != null)
                {
                    FeatureName f = new();
                    f.Language = feature.SelectSingleNode("S124:language", xmlnsManager)?.InnerText;
                    // This searches for "name", while the location decoder
                    // searches for "text".
                    f.Text = feature.SelectSingleNode("S124:name", xmlnsManager)?.InnerText;
                    part.FeatureName = f;
                }

                // Geometries
                foreach (var node in DecodeGeometryNodes(item, xmlnsManager))
                {
                    // Geometries returned by the base-class DecodeGeometryNodes are keyed by their
                    // GMLID. These keys are what S124DataSet's Get*Geometry methods take as
                    // geometryKey.
                    part.Geometries[node.GMLID] = node;
                }
                parts.Add(part);
            }
            return parts;
        }

        /// <summary>
        /// Each fixedDateRange element becomes one FixedDateRange. Date and time of day are parsed
        /// separately and then combined: a dateStart gives midnight of that day, and a
        /// timeOfDayStart of 14:30 then adds 14.5 hours. If the date is missing or unparsable, the
        /// time is added to DateTime.MinValue.
        /// </summary>
        private HashSet<FixedDateRange> DecodeFixedDateRange(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            HashSet<FixedDateRange> fixedDates = new();
            string strLinqFind = ".//*[translate(local-name(), 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') = 'fixeddaterange']";
            XmlNodeList datesNote = node.SelectNodes(strLinqFind, xmlnsManager);
            foreach (XmlElement item in datesNote)
            {
                FixedDateRange f = new();
                if (DateTime.TryParse(item.SelectSingleNode("S124:dateStart", xmlnsManager)?.InnerText, out DateTime dates))
                {
                    f.StartDate = dates;
                }
                if (DateTime.TryParse(item.SelectSingleNode("S124:timeOfDayStart", xmlnsManager)?.InnerText, out DateTime datet))
                {
                    // Only the TimeOfDay of the parsed value is used. The date that TryParse fills
                    // in for a bare time string is discarded.
                    f.StartDate = f.StartDate.Add(datet.TimeOfDay);
                }
                if (DateTime.TryParse(item.SelectSingleNode("S124:dateEnd", xmlnsManager)?.InnerText, out DateTime datee))
                {
                    f.EndDate = datee;
                }
                if (DateTime.TryParse(item.SelectSingleNode("S124:timeOfDayEnd", xmlnsManager)?.InnerText, out DateTime timee))
                {
                    f.EndDate = f.EndDate.Add(timee.TimeOfDay);
                }
                fixedDates.Add(f);
            }
            return fixedDates;
        }

        private HashSet<NavwarnAreaAffected> DecodeNavareaAffected(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            HashSet<NavwarnAreaAffected> areaAffects = new();
            // Unlike parts, area-affected elements are matched with exact case through the S124
            // prefix.
            string strLinqFind = ".//S124:NavwarnAreaAffected";
            XmlNodeList areasNote = node.SelectNodes(strLinqFind, xmlnsManager);
            foreach (XmlElement item in areasNote)
            {
                NavwarnAreaAffected navArea = new();
                if (item != null)
                {
                    // reference impacts
                    navArea.Impacts = item.SelectSingleNode(".//S124:impacts", xmlnsManager)?.Attributes [cshref].Value;

                    // Geometries under the area-affected element are collected into its own map,
                    // separate from the part's geometry map.
                    navArea.GMLID = GetGMLID(item);
                                                     
                    foreach (var nestedNode in DecodeGeometryNodes(item, xmlnsManager))
                    {
                        navArea.Geometries[nestedNode.GMLID] = nestedNode;
                    }
                    areaAffects.Add(navArea);
                }
            }
            return areaAffects;
        }

        private WarningInformation DecodeWarningInformation(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            WarningInformation warningInformation = null;
            string strLinqFind = ".//S124:warningInformation";
            // warningInformation is optional. Without it the part's WarningInformation stays null.
            var warningNode = node.SelectSingleNode(strLinqFind, xmlnsManager);
            if (warningNode != null)
            {
                warningInformation = new WarningInformation();
                warningInformation.Information = DecodeInformation(warningNode, xmlnsManager);
                strLinqFind = ".//S124:navwarnTypeDetails";
                // navwarnTypeDetails is searched under the whole part node, not only under
                // warningInformation. It is read only when warningInformation exists.
                warningNode = node.SelectSingleNode(strLinqFind, xmlnsManager);
                if (warningNode != null)
                {
                    if (int.TryParse(warningNode.Attributes [csCode]?.Value, out int iCode))
                    {
                        warningInformation.NavwarnTypeDetails = iCode;
                    }
                }
            }
            
            return warningInformation;
        }

        private Information DecodeInformation(XmlNode node, XmlNamespaceManager xmlnsManager)
        {
            // Always returns an object. When no information element is present, its Language and
            // Text stay null.
            Information information = new();
            string strLinqFind = ".//S124:information";
            var infoNode = node.SelectSingleNode(strLinqFind, xmlnsManager);
            if (infoNode != null)
            {
                information.Language = infoNode.SelectSingleNode("S124:language", xmlnsManager)?.InnerText;
                information.Text = infoNode.SelectSingleNode("S124:text", xmlnsManager)?.InnerText;
            }
            return information;
        }

        private HashSet<Reference> DecodeReferences(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            HashSet<Reference> parts = new();
            // References elements are matched with exact case under the S124 prefix, anywhere in
            // the document.
            string strLinqFind = "//S124:References";
            XmlNodeList nodeReferences = xmlDocument.DocumentElement.SelectNodes(strLinqFind, xmlnsManager);
            foreach (XmlNode node in nodeReferences)
            {
                if (node != null)
                {
                    Reference reference = new();
                    reference.GMLID = GetGMLID(node);

                    strLinqFind = "S124:messageSeriesIdentifier";
                    // Each direct messageSeriesIdentifier child adds one identifier, decoded the
                    // same way as the preamble's.
                    foreach (XmlNode identNode in node.SelectNodes(strLinqFind, xmlnsManager))
                    {
                        if (identNode != null)
                        {
                            var ident = DecodeMessageSeriesIdentifier(identNode, xmlnsManager);
                            reference.MessageSeriesIdentifiers.Add(ident);
                        }
                    }

                    strLinqFind = "S124:noMessageOnHand";
                    // Lower-casing makes the comparison case-insensitive, so "True" counts. A
                    // missing element gives null and therefore false.
                    reference.NoMessageOnHand = node.SelectSingleNode(strLinqFind, xmlnsManager)?.InnerText.ToLower() == "true" ? true : false;

                    strLinqFind = "S124:referenceCategory";
                    // referenceCategory is not null-checked. When it is absent, SelectSingleNode
                    // returns null and the Attributes access throws NullReferenceException, so the
                    // whole Decode call fails.
                    if (int.TryParse(node.SelectSingleNode(strLinqFind, xmlnsManager).Attributes[csCode]?.Value, out int iValue))
                    {
                        reference.ReferenceCategory = iValue;
                    }

                    strLinqFind = "S124:theWarning";
                    var refNode = node.SelectSingleNode(strLinqFind, xmlnsManager);
                    if (refNode != null)
                    {
                        // Raw link value, kept unresolved like the preamble's links.
                        reference.theWarning = refNode.Attributes[cshref]?.Value;
                    }

                    parts.Add(reference);
                }
            }
            return parts;
        }
        #endregion
    }
}
