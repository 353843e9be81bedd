using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using Drasavo.IO.Spatial;
using Drasavo.IO.SHP;
using Drasavo.Data.Navigation;
using Quamero.Data.S101;
using Drasavo.Data.IHO;
using System.IO.Compression;
using Quamero.Data.IHO.Model;

namespace Quamero.Data.S100
{
    /// <summary>
    /// Represents an S-100 data set in the S-100 Geography Markup Language (GML).
    /// </summary>
    public class S100GMLDataSet: ICellDataModel
    {
        /// <summary>
        /// The XML document that represents the S-100 data set.
        /// </summary>
        XmlDocument doc;


        /// <summary>
        /// The element representing the S-100 Data Set.
        /// </summary>
        XmlElement dataset;

        /// <summary>
        /// The element representing the points in the data set.
        /// </summary>
        XmlElement pointsElement;

        /// <summary>
        /// The element representing the curves in the data set.
        /// </summary>
        XmlElement curvesElement;

        /// <summary>
        /// The element representing the composite curves in the data set.
        /// </summary>
        XmlElement compCurvesElement;

        /// <summary>
        /// The element representing the surfaces in the data set.
        /// </summary>
        XmlElement surfacesElement;

        /// <summary>
        /// The element representing the features in the data set.
        /// </summary>
        XmlElement featuresElement;

        /// <summary>
        /// The features in the data set.
        /// </summary>
        public HashSet<IGMLFeature> Features = new HashSet<IGMLFeature>();

        /// <summary>
        /// Initializes a new instance of the S100DataSet class.
        /// </summary>
        public S100GMLDataSet()
        {
            // The document is created once and every element below is created from it, so all
            // nodes belong to the same owner document.
            doc = new System.Xml.XmlDocument();

            // The declaration is appended first so that it stays ahead of the Dataset root element
            // in the saved output.
            XmlDeclaration xmldecl = DocElement.CreateXmlDeclaration("1.0", "utf-8", "yes");
            DocElement.AppendChild(xmldecl);

            dataset = doc.CreateElement("Dataset");

            dataset.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            dataset.SetAttribute("xmlns:s100", "http://www.iho.int/S100BaseModel");

            DocElement.AppendChild(dataset);

            // The container order (Points, Curves, CompositeCurves, Surfaces, Features) is fixed
            // by the append order in this constructor.
            pointsElement = DocElement.CreateElement("Points");

            pointsElement.SetAttribute("id", "PS1");

            dataset.AppendChild(pointsElement);

            curvesElement = DocElement.CreateElement("Curves");

            curvesElement.SetAttribute("id", "CS1");

            dataset.AppendChild(curvesElement);

            compCurvesElement = DocElement.CreateElement("CompositeCurves");

            compCurvesElement.SetAttribute("id", "CCS1");

            dataset.AppendChild(compCurvesElement);

            surfacesElement = doc.CreateElement("Surfaces");

            surfacesElement.SetAttribute("id", "SS01");

            dataset.AppendChild(surfacesElement);

            featuresElement = DocElement.CreateElement("Features");

            featuresElement.SetAttribute("id", "FTS1");

            dataset.AppendChild(featuresElement);
        }

        /// <summary>
        /// Only the children of each container are removed. The containers stay attached to
        /// Dataset, so the ID counters restart at 1 after a clear.
        /// </summary>
        public void Clear()
        {
            PointsElement.RemoveAll();
            CurvesElement.RemoveAll();
            CompCurvesElement.RemoveAll();
            // RemoveAll also strips the container's own "id" attribute, so a cleared container
            // loses its PS1/CS1/CCS1/SS01/FTS1 id.
            SurfacesElements.RemoveAll();
            FeaturesElement.RemoveAll();
            Features.Clear();
        }
        
        /// <summary>
        /// Returns the S-100 Dataset as an S-100 XML Document.
        /// </summary>
        /// <returns></returns>
        public XmlDocument CreateXMLDoc()
        {
            // Returns the live document, not a copy. Later calls that append elements change what
            // the caller holds.
            return DocElement;
        }

        /// <summary>
        /// Method to create the xml element for a point. This will be added to the dataset element..
        /// </summary>
        /// <param name="gM_Point">The point object. This contains the x,y coordinates and a unique id.</param>
        /// <returns>XmlElement</returns>
        public XmlElement CreatePointElement(GM_Point gM_Point)
        {
            XmlElement e = DocElement.CreateElement("Point");

            e.SetAttribute("id", gM_Point.GMLID);

            return e;
        }

        /// <summary>
        /// Method to create the xml element for a curve. This will be added to the dataset element.
        /// </summary>
        /// <param name="gM_Curve"></param>
        /// <returns></returns>
        public XmlElement CreateCurveElement(GM_Curve gM_Curve)
        {
            XmlElement e = DocElement.CreateElement("Curve");

            e.SetAttribute("id", gM_Curve.GMLID);

            return e;
        }

        /// <summary>
        /// Method for creating a curve element from an id.
        /// </summary>
        /// <param name="gmlID"></param>
        /// <returns></returns>
        public XmlElement CreateCurveElement(string gmlID)
        {
            XmlElement e = DocElement.CreateElement("Curve");
            e.SetAttribute("id", gmlID);
            return e;
        }

        /// <summary>
        /// Method to create the xml element for a surface. This will be added to the dataset element.
        /// </summary>
        /// <param name="gM_Surface"></param>
        /// <returns></returns>
        public XmlElement CreateSurfaceElement(GM_Surface gM_Surface)
        {
            XmlElement e = DocElement.CreateElement("Surface");

            e.SetAttribute("id", gM_Surface.GMLID);

            return e;
        }

        /// <summary>
        /// Method to create a point element with x,y coordinates. This will be added to the dataset element.
        /// </summary>
        /// <param name="x">The x attribute.</param>
        /// <param name="y">The y attribute.</param>
        /// <returns>XmlElement</returns>
        public XmlElement CreatePointElement(string x, string y)
        {
            XmlElement pt = DocElement.CreateElement("Point");

            pt.SetAttribute("id", GetNextPointID());

            XmlElement coordinate = DocElement.CreateElement("Coordinate2D");

            XmlElement abscissa = DocElement.CreateElement("x");
            abscissa.InnerText = x;

            XmlElement ordinate = DocElement.CreateElement("y");
            ordinate.InnerText = y;

            coordinate.AppendChild(abscissa);
            coordinate.AppendChild(ordinate);

            pt.AppendChild(coordinate);

            return pt;
        }

        /// <summary>
        /// Method to create a control point element with x,y coordinates. This will be added to a curve element.
        /// </summary>
        /// <param name="x">The x attribute.</param>
        /// <param name="y">The y attribute.</param>
        /// <returns>XmlElement</returns>
        private XmlElement CreateControlPointElement(string x, string y)
        {
            XmlElement cp = DocElement.CreateElement("ControlPoint");

            XmlElement abscissa = DocElement.CreateElement("x");
            abscissa.InnerText = x;

            XmlElement ordinate = DocElement.CreateElement("y");
            ordinate.InnerText = y;

            cp.AppendChild(abscissa);
            cp.AppendChild(ordinate);

            return cp;
        }

       


        /// <summary>
        /// Method to create an S-100 curve.
        /// </summary>
        /// <param name="controlPoints"></param>
        /// <returns></returns>
        public XmlElement CreateCurveElement((string, string)[] controlPoints)
        {
            // The element is returned unattached. It must be appended to Curves before the next
            // call, or the curve id will repeat.
            XmlElement curve = DocElement.CreateElement("Curve");

            curve.SetAttribute("id", GetNextCurveID());

            XmlElement segment = DocElement.CreateElement("Segment");

            // Every segment is written with Loxodromic interpolation. Control points are emitted
            // in input order, and an empty array gives an empty Segment.
            segment.SetAttribute("interpolation", "Loxodromic");

            foreach ((string, string) cp in controlPoints)
            {
                XmlElement cpElement = CreateControlPointElement(cp.Item1, cp.Item2);

                segment.AppendChild(cpElement);
            }

            curve.AppendChild(segment);

            return curve;
        }

        /// <summary>
        /// Method to create an S-100 curve.
        /// </summary>
        /// <param name="controlPoints"></param>
        /// <returns></returns>
        public XmlElement CreateCurveElement(IEnumerable<GM_Point> controlPoints)
        {
            XmlElement curve = DocElement.CreateElement("Curve");

            curve.SetAttribute("id", GetNextCurveID());

            XmlElement segment = DocElement.CreateElement("Segment");

            segment.SetAttribute("interpolation", "Loxodromic");

            foreach (GM_Point cp in controlPoints)
            {
                // X and Y are formatted with the invariant culture, so the decimal separator is
                // always a period.
                XmlElement cpElement = CreateControlPointElement(cp.X.ToString(CultureInfo.InvariantCulture), cp.Y.ToString(CultureInfo.InvariantCulture));

                segment.AppendChild(cpElement);
            }

            curve.AppendChild(segment);

            return curve;
        }

        /// <summary>
        /// Method to create an S-100 composite curve.
        /// </summary>
        /// <param name="curveRefs"></param>
        /// <returns></returns>
        public XmlElement CreateCompositeCurve(XmlElement[] curveRefs)
        {
            XmlElement compCurve = DocElement.CreateElement("CompositeCurve");

            compCurve.SetAttribute("id", GetNextComCurveID());

            foreach (XmlElement xmlElement in curveRefs)
            {
                XmlElement element = DocElement.CreateElement("CurveRef");

                element.SetAttribute("ref", xmlElement.Attributes["id"].Value);

                compCurve.AppendChild(element);
            }

            return compCurve;
        }

        /// <summary>
        /// Method to create an S-100 surface element.
        /// </summary>
        /// <param name="exteriorRingRef">XmlElement containing the exterior ring</param>
        /// <param name="interiorRingRefs">XmlElement[] containing the interior rings to be referenced</param>
        /// <returns></returns>
        public XmlElement CreateSurfaceElement(XmlElement exteriorRingRef, XmlElement[] interiorRingRefs = null)
        {
            XmlElement surface = DocElement.CreateElement("Surface");

            surface.SetAttribute("id", GetNextSurfaceID());

            // The exterior ring element is moved into the surface as a child. Interior rings are
            // only referenced by their "id" attribute.
            surface.AppendChild(exteriorRingRef);

            if (interiorRingRefs != null)
            {
                foreach (XmlElement ringRef in interiorRingRefs)
                {
                    XmlElement element = DocElement.CreateElement("InteriorRing");

                    element.SetAttribute("ref", ringRef.Attributes["id"].Value);

                    surface.AppendChild(element);
                }
            }

            return surface;
        }

        /// <summary>
        /// Method to create an S-100 ring element.
        /// </summary>
        /// <param name="curveRefs">XmlElement[] containing the XmlElements created from CreateCurve</param>
        /// <param name="usageIndicator">String containing whether exterior or interior ring</param>
        /// <param name="orientation">String containing the orientation Of the ring - counterClockwise or clockwise</param>
        /// <returns></returns>
        public XmlElement CreateRing(XmlElement[] curveRefs, string usageIndicator, string orientation)
        {
            XmlElement ring = DocElement.CreateElement("Ring");

            // The curve elements themselves are moved into the ring, which detaches them from any
            // parent they already had.
            foreach (XmlElement curve in curveRefs)
            {
                ring.AppendChild(curve);
            }
            ring.SetAttribute("usageIndicator", usageIndicator);
            ring.SetAttribute("orientation", orientation);

            return ring;
        }

        /// <summary>
        /// Builds a Feature element that refers to geometry by id. The result is not appended to
        /// Features.
        /// </summary>
        public XmlElement CreateFeature(string primitiveType, string geometryRef)
        {
            XmlElement featureElement = DocElement.CreateElement("Feature");

            featureElement.SetAttribute("id",GetNextFeatureID());

            featureElement.SetAttribute("primitive", primitiveType);

            XmlElement geomRefElement = DocElement.CreateElement("GeometryRef");

            geomRefElement.SetAttribute("ref", geometryRef);

            featureElement.AppendChild(geomRefElement);

            return featureElement;
        }

        /// <summary>
        /// The XML document that represents the S-100 data set.
        /// </summary>
        public XmlDocument DocElement
        {
            get { return doc; }
        }

        /// <summary>
        /// The XmlElement representing the points in the data set.
        /// </summary>
        public XmlElement PointsElement
        {
            get { return pointsElement; }
        }

        /// <summary>
        /// The XmlElement representing the curves in the data set.
        /// </summary>
        public XmlElement CurvesElement
        {
            get { return curvesElement; }
        }

        /// <summary>
        /// The XmlElement representing the composite curves in the data set.
        /// </summary>
        public XmlElement CompCurvesElement
        {
            get { return compCurvesElement; }
        }

        /// <summary>
        /// The XmlElement representing the surfaces in the data set.
        /// </summary>
        public XmlElement SurfacesElements
        {
            get { return surfacesElement; }
        }

        /// <summary>
        /// The XmlElement representing the features in the data set.
        /// </summary>
        public XmlElement FeaturesElement
        {
            get { return featuresElement; }
        }

        /// <summary>
        /// The XmlElement representing the dataset in the data set.
        /// </summary>
        public XmlElement DatasetElement
        {
            get { return dataset; }
        }

        /// <summary>
        /// Method to return the next Featuire id.
        /// </summary>
        /// <returns></returns>
        public string GetNextFeatureID()
        {
            // IDs come from child count plus one. For example, with 3 features present the next id
            // is "Feature_4". Removing a child can make the counter reuse an existing id.
            int featureCount = FeaturesElement.ChildNodes.Count + 1;

            return string.Format("Feature_{0}", featureCount);
        }

        public string GetNextPointID()
        {
            int pointCount = PointsElement.ChildNodes.Count + 1;

            // Point, curve, composite curve and surface ids are bare numbers, so the same number
            // can appear in different containers.
            return string.Format("{0}",pointCount);
        }

        public string GetNextCurveID()
        {
            int curveCount = CurvesElement.ChildNodes.Count + 1;

            return $"{curveCount}";
        }

        public string GetNextComCurveID()
        {
            int componentCurveCount = CompCurvesElement.ChildNodes.Count + 1;

            return $"{componentCurveCount}";
        }

        public string GetNextSurfaceID()
        {
            int surfaceCount = SurfacesElements.ChildNodes.Count + 1;
            return $"{surfaceCount}";
        }


        /// <summary>
        /// Only the "Point" primitive is resolved. Any other primitive returns null.
        /// </summary>
        public IGM_Object GetGeometry(XmlElement f)
        {
            string geometryID = GetFeatureGeometryID(f);
            
            if (GetPrimitive(f) == ("Point"))
            {
                return Get_GMPoint(geometryID);
            }

            return null;


        }
        /// <summary>
        /// Method to return the primitive attribute of a feature element, or else of its first child.
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        public string GetPrimitive(XmlElement f)
        {
            // A feature built by CreateFeature carries the primitive itself; otherwise it is read
            // from the feature's first child. It returns null if that child lacks the attribute,
            // and an empty string if there is no child.
            string primitiveType = string.Empty;

            XmlNode attChild = f.HasAttribute("primitive") ? f : f.FirstChild;

            if(attChild != null)
            {
                primitiveType = attChild.Attributes["primitive"]?.Value;
            }

            return primitiveType;
                
        }

        /// <summary>
        /// Method to receive the feature id.
        /// </summary>
        /// <param name="featureElement"></param>
        /// <returns></returns>
        public string GetFeatureID(XmlElement featureElement)
        {
            string featureID = string.Empty;

            if (featureElement == null)
            {
                // A null element gives null. An element without an "id" attribute throws on the
                // Value access.
                return null;
            }

            XmlNode featureAttributes = featureElement.Attributes["id"];

            featureID = featureAttributes.Value;

            return featureID;
        }

        /// <summary>
        /// Method to receive the feature geometry-id.
        /// </summary>
        /// <param name="featureElement"></param>
        /// <returns></returns>
        public string GetFeatureGeometryID(XmlElement featureElement)
        {
            string featureGeometryID = string.Empty;

            // The value from the last child wins. It is read from the child's own child, or from
            // the child itself when it has none, as the GeometryRef of CreateFeature.
            foreach (var child in featureElement.ChildNodes)
            {
                featureGeometryID = (((XmlNode)child).FirstChild ?? (XmlNode)child).Attributes["ref"]?.Value;
            }

            return featureGeometryID;
        }

        /// <summary>
        /// Method to retrieve the point in the Points Element by matching an gmlID.
        /// </summary>
        /// <returns></returns>
        public GM_Point Get_GMPoint(string key)
        {
            foreach (XmlNode n in PointsElement.ChildNodes)
            {
                // The first point with a matching id is returned. A point without an "id"
                // attribute throws here.
                if (n.Attributes["id"].Value == key)
                {
                    double x = 0;
                    double y = 0;

                    // A missing or unparsable coordinate becomes 0 rather than failing.
                    double.TryParse(n.FirstChild.SelectSingleNode("x")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                    double.TryParse(n.FirstChild.SelectSingleNode("y")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                    
                    return new GM_Point(x, y);
                }
            }

            return null;
        }

        /// <summary>
        /// Method to add a feature.
        /// </summary>
        /// <param name="gMLFeature"></param>
        public void AddFeature(IGMLFeature gMLFeature)
        {
            Features.Add(gMLFeature);
        }

    }
}
