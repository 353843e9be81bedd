/*
 * Turns decoded S-124 navigation warnings into XML elements held by the S100GMLDataSet base, and
 * keeps each warning in a dictionary so its geometries can be found again later.
 * AddNavigationWarning writes one Feature element per warning, then walks every part. Each point,
 * curve or surface is built by a base-class Create*Element helper and appended to the matching
 * shared container (PointsElement, CurvesElement or SurfacesElements). A NavwarnPart element
 * placed under the Feature references that primitive. A part's area-affected entries are written
 * after its geometries. The Get*Geometry methods read only the dictionary, not the XML, so they
 * see whatever AddNavigationWarning stored.
 */
using System.Collections.Generic;
using System.Xml;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100.S124
{
    /// <summary>
    /// Navigation warning elements dataset.
    /// </summary>
    public class S124DataSet : S100GMLDataSet
    {
        /// <summary>
        /// Keyed by dataset title. Adding a second warning with the same title replaces the stored
        /// object, while the XML written for the earlier one stays in the document.
        /// </summary>
        private Dictionary<string, S124NavigationWarning> warnings = new();

        public S124DataSet()
        {
        }
        
        /// <summary>
        /// Add navigation warning to GML dataset.
        /// </summary>
        public void AddNavigationWarning(S124NavigationWarning warning)
        {
            // The title is both the dictionary key and the id attribute of the Feature and of
            // every NavwarnPart and area-affected element built for this warning. A null
            // identification block makes this line throw NullReferenceException, and a null title
            // makes the dictionary assignment below throw ArgumentNullException.
            string datasetName = warning.S100_DatasetIdentificationInformation.DatasetTitle;            
            warnings[datasetName] = warning;       // keep into dictionary
            string strFeatureID = datasetName;

            // One Feature element per warning is appended under the base FeaturesElement before
            // any of its parts are processed, so the part elements built below become its
            // children.
            XmlElement featureElement = DocElement.CreateElement("Feature");
            featureElement.SetAttribute("id", strFeatureID);
            FeaturesElement.AppendChild(featureElement);
            foreach (NavWarningPart part in warning.NavWarningParts.Values)
            {
                // Records whether at least one geometry of this part produced an element, which
                // gates the area-affected output after the inner loop.
                bool geometryExported = false;
                foreach (string key in part.Geometries.Keys)
                {
                    XmlElement geomElement = null;
                    IGM_Object geometry = part.Geometries[key];
                    // Dispatch on the runtime geometry type. Composite curves and any unlisted
                    // type leave geomElement null, so nothing is appended for them and they do not
                    // set geometryExported.
                    if (geometry is GM_Point point)
                    {
                        // <S101:Point id="Point1"> <S101:pos> 30.333333 -81.1666683 </S101:pos></S101:Point>
                        XmlElement pointElement = CreatePointElement(point);
                        // The point primitive goes into the shared points container, and the
                        // returned NavwarnPart element references it by its id attribute.
                        geomElement = CreateFeatureNavwarningPointElement(pointElement, strFeatureID, part);
                    }
                    else if (geometry is GM_Curve curve)
                    {
                        XmlElement curveElement = CreateCurveElement(curve);
                        geomElement = CreateFeatureNavwarningCurveElement(curveElement, strFeatureID, part);
                    }
                    else if (geometry is GM_CompositeCurve)
                    {
                        // composite curves are not exported
                    }
                    else if (geometry is GM_Surface surface)
                    {
                        XmlElement surfaceElement = CreateSurfaceElement(surface);
                        geomElement = CreateFeatureNavwarningSurfaceElement(surfaceElement, strFeatureID, part);
                    }
                    if (geomElement != null)
                    {
                        featureElement.AppendChild(geomElement);
                        // The area-affected elements are appended once per part, after all of its
                        // geometries have been exported.
                        geometryExported = true;
                    }
                }
                // A part whose geometries were all skipped, or which has none, gets no
                // area-affected elements. For example, a part holding only a composite curve
                // writes nothing here even if its Impacts has entries.
                if (geometryExported)
                {
                    AddNavareaAffectedElement(strFeatureID, part, featureElement);
                }
                // The base AddFeature call is made for every part, whether or not any XML was
                // written for it.
                AddFeature(part);
                foreach (NavwarnAreaAffected item in part.Impacts.Values)
                {
                    AddFeature(part);
                }
            }
        }

        /// <summary>
        /// Get point geometry from warning feature by warning GML ID and geometry ID
        /// </summary>
        /// <param name="featureID">warning GML ID</param>
        /// <param name="geometryKey">Geometry GML ID</param>
        /// <returns>GMML point geometry</returns>
        public IGM_Object GetPointGeometry(string featureID, string geometryKey)
        {
            // Searches the stored warning's parts in dictionary order and returns the first
            // geometry under geometryKey that is a GM_Point. TryGetValue leaves geom null on a
            // miss, so the type test simply fails. If key "G1" maps to a curve in the first part
            // and a point in the second, the point is returned. An unknown title or no matching
            // point gives null.
            if (Warnings.TryGetValue(featureID, out S124NavigationWarning warning))
            {
                foreach (NavWarningPart part in warning.NavWarningParts.Values)
                {
                    part.Geometries.TryGetValue(geometryKey, out IGM_Object geom);
                    if (geom is GM_Point geomPoint)
                    {
                        return geomPoint;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get curve geometry from warning feature by warning GML ID and geometry ID
        /// </summary>
        /// <param name="featureID">warning GML ID</param>
        /// <param name="geometryKey">Geometry GML ID</param>
        /// <returns>GMML curve geometry</returns>
        public IGM_Object GetCurveGeometry(string featureID, string geometryKey)
        {
            // Same search as GetPointGeometry, but only a GM_Curve is accepted. Returns null when
            // the title is unknown or no part holds a curve under that key.
            if (Warnings.TryGetValue(featureID, out S124NavigationWarning warning))
            {
                foreach (NavWarningPart part in warning.NavWarningParts.Values)
                {
                    part.Geometries.TryGetValue(geometryKey, out IGM_Object geom);
                    if (geom is GM_Curve geomCurve)
                    {
                        return geomCurve;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get suface geometry from warning feature by warning GML ID and geometry ID
        /// </summary>
        /// <param name="featureID">warning GML ID</param>
        /// <param name="geometryKey">Geometry GML ID</param>
        /// <returns>GMML surface geometry</returns>
        public IGM_Object GetSurfaceGeometry(string featureID, string geometryKey)
        {
            // Same search again, accepting only a GM_Surface and otherwise returning null.
            if (Warnings.TryGetValue(featureID, out S124NavigationWarning warning))
            {
                foreach (NavWarningPart part in warning.NavWarningParts.Values)
                {
                    part.Geometries.TryGetValue(geometryKey, out IGM_Object geom);
                    if (geom is GM_Surface geomSurface)
                    {
                        return geomSurface;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes made through it affect the Get*Geometry
        /// lookups but not the XML already written.
        /// </summary>
        public Dictionary<string, S124NavigationWarning> Warnings 
        {
            get => warnings;
        }

        // GM_Point (Feature) 
        private XmlElement CreateFeatureNavwarningPointElement(XmlElement pointElement, string strFeatureID, NavWarningPart navWarnPart)
        {
            // The primitive is appended to PointsElement before the reference to it is built.
            PointsElement.AppendChild(pointElement);
            XmlElement navWarnElement = DocElement.CreateElement("NavwarnPart");
            // The id is the warning title, not the part's own GMLID, so all parts of one warning
            // carry the same id value.
            navWarnElement.SetAttribute("id", strFeatureID);
            navWarnElement.SetAttribute("primitive", "Point");
            XmlElement ptRefElement = DocElement.CreateElement("Point");
            // The reference uses the primitive's id attribute. If the element from
            // CreatePointElement has none, the indexer returns null and this line throws
            // NullReferenceException.
            ptRefElement.SetAttribute("ref", pointElement.Attributes["id"].Value);
            navWarnElement.AppendChild(ptRefElement);

            // The restriction child, when there is one, follows the geometry reference.
            AddRestriction(navWarnPart, navWarnElement);
            return navWarnElement;
        }

        /// <summary>
        /// Create navwarning representation in GML.
        /// <S124:TextPlacement xmlns:gml="http://www.opengis.net/gml/3.2" xmlns:S124="http://www.iho.int/S124/gml/1.0" gml:id="0">
        ///     <S124:text>Raised casio</S124:text>
        ///         <S124:position>
        ///             <gml:Point xmlns:gml="http://www.opengis.net/gml/3.2" gml:id="d1e629">
        ///                 <gml:pos>38.9860000000023 -76.4900000000112</gml:pos>
        ///             </gml:Point>
        ///     </S124:position>
        /// </S124:TextPlacement>
        /// </summary>
        /// <param name="pointElement">XML element of navwarning</param>
        /// <param name="strFeatureID">warning id</param>
        /// <param name="navWarnPart">warning feature</param>
        /// <returns>XML element of warning text</returns>
        private XmlElement CreateFeatureNavwarningElement(XmlElement pointElement, string strFeatureID, NavWarningPart navWarnPart)
        {
            PointsElement.AppendChild(pointElement);
            XmlElement navWarnElement = DocElement.CreateElement("TextPlacement");
            navWarnElement.SetAttribute("id", strFeatureID);
            navWarnElement.SetAttribute("primitive", "Point");
            XmlElement ptTextElement = DocElement.CreateElement("text");
            ptTextElement.InnerText = navWarnPart.WarningInformation.Information.Text;
            navWarnElement.AppendChild(ptTextElement);
            return navWarnElement;
        }

        // GM_Curve
        private XmlElement CreateFeatureNavwarningCurveElement(XmlElement curveElement, string strFeatureID, NavWarningPart navWarnPart)
        {
            // Curve counterpart of the point builder: the primitive goes into CurvesElement, and a
            // NavwarnPart with primitive="Curve" references it by id.
            CurvesElement.AppendChild(curveElement);
            XmlElement navWarnElement = DocElement.CreateElement("NavwarnPart");
            navWarnElement.SetAttribute("id", strFeatureID);
            navWarnElement.SetAttribute("primitive", "Curve");
            XmlElement curveRefElement = DocElement.CreateElement("Curve");
            curveRefElement.SetAttribute("ref", curveElement.Attributes["id"].Value);
            navWarnElement.AppendChild(curveRefElement);

            AddRestriction(navWarnPart, navWarnElement);
            return navWarnElement;
        }

        // GM_Surface
        private XmlElement CreateFeatureNavwarningSurfaceElement(XmlElement geomElement, string strFeatureID, NavWarningPart navWarnPart)
        {
            // Surface counterpart: the primitive goes into SurfacesElements and is referenced
            // through a child element named Surface.
            SurfacesElements.AppendChild(geomElement);
            XmlElement navWarnElement = DocElement.CreateElement("NavwarnPart");
            navWarnElement.SetAttribute("id", strFeatureID);
            navWarnElement.SetAttribute("primitive", "Surface");
            XmlElement surfaceRefElement = DocElement.CreateElement("Surface");
            surfaceRefElement.SetAttribute("ref", geomElement.Attributes["id"].Value);
            navWarnElement.AppendChild(surfaceRefElement);

            AddRestriction(navWarnPart, navWarnElement);
            return navWarnElement;
        }

        /// <summary>
        /// Writes only the numeric restriction code as element text; the restriction's Text is not
        /// exported. No element is added when the part has no restriction.
        /// </summary>
        private void AddRestriction(NavWarningPart navWarnPart, XmlElement navWarnElement)
        {
            if (navWarnPart.Restriction != null)
            {
                XmlElement navRestrElement = DocElement.CreateElement("restriction");
                navRestrElement.InnerText = navWarnPart.Restriction.Code.ToString();
                navWarnElement.AppendChild(navRestrElement);
            }
        }

        /// <summary>
        /// navWarnElement here receives the warning's Feature element, so area-affected elements
        /// become siblings of the NavwarnPart elements. Only point and surface geometries are
        /// written; curves and other types inside an impact are skipped.
        /// </summary>
        private void AddNavareaAffectedElement(string strFeatureID, NavWarningPart navWarnPart, XmlElement navWarnElement)
        {
            foreach (NavwarnAreaAffected areaAffected in navWarnPart.Impacts.Values)
            {
                // The id joins the warning title and the impact's GMLID: title "NW1" and GMLID
                // "A7" give "NW1_Impact_A7". Every geometry of the same impact gets an element
                // with this same id.
                string strFeatureAreaAffectedID = strFeatureID + "_Impact_" + areaAffected.GMLID;
                foreach (IGM_Object geometry in areaAffected.Geometries.Values)
                {
                    if (geometry is GM_Point point)
                    {
                        
                        XmlElement pointElement = CreatePointElement(point);
                        XmlElement geomElement = CreateNavwarningAreaAffectedPointElement(pointElement, strFeatureAreaAffectedID);
                        navWarnElement.AppendChild(geomElement);
                    }
                    else if (geometry is GM_Surface surface)
                    {
                        XmlElement surfaceElement = CreateSurfaceElement(surface);
                        XmlElement geomElement = CreateNavwarningAreaAffectedSurfaceElement(surfaceElement, strFeatureAreaAffectedID);
                        navWarnElement.AppendChild(geomElement);
                    }                
                }
            }
        }

        // GM_Point
        private XmlElement CreateNavwarningAreaAffectedPointElement(XmlElement pointElement, string strFeatureID)
        {
            // Unlike the NavwarnPart builders, no restriction child is added to area-affected
            // elements.
            PointsElement.AppendChild(pointElement);
            XmlElement navWarnElement = DocElement.CreateElement("NavwarnAreaAffected");
            navWarnElement.SetAttribute("id", strFeatureID);
            navWarnElement.SetAttribute("primitive", "Point");
            XmlElement ptRefElement = DocElement.CreateElement("Point");
            ptRefElement.SetAttribute("ref", pointElement.Attributes["id"].Value);
            navWarnElement.AppendChild(ptRefElement);
            return navWarnElement;
        }

        // GM_Surface
        private XmlElement CreateNavwarningAreaAffectedSurfaceElement(XmlElement geomElement, string strFeatureID)
        {
            // Surface variant: the primitive goes into SurfacesElements and is referenced by its
            // id attribute.
            SurfacesElements.AppendChild(geomElement);
            XmlElement navWarnElement = DocElement.CreateElement("NavwarnAreaAffected");
            navWarnElement.SetAttribute("id", strFeatureID);
            navWarnElement.SetAttribute("primitive", "Surface");
            XmlElement surfaceRefElement = DocElement.CreateElement("Surface");
            surfaceRefElement.SetAttribute("ref", geomElement.Attributes["id"].Value);
            navWarnElement.AppendChild(surfaceRefElement);
            return navWarnElement;
        }
    }
}
