/*
 * Reads S-100 GML with XPath queries through a caller-supplied namespace manager, which must map
 * the S100, S124 and gml prefixes used below. DecodeGeometryNodes finds every S124:geometry
 * element under a node and passes each to DecodeGeometryNode. That method tries point, then curve,
 * then surface decoding and returns the first result that is not null. A surface takes its outer
 * boundary from a gml:exterior element or, failing that, a gml:LinearRing, and an exterior may
 * also carry a circle-by-centre-point segment. Coordinates come from element inner text through
 * GM_Point.CreatePointsFromLineString, and the class keeps no state between calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Drasavo.IO.Spatial;
using Quamero.Data.S101;

namespace Quamero.Data.S100;

/// <summary>
/// A class for decoding S-100 XML files.
/// </summary>
public class S100GMLDecoder
{
    /// <summary>
    /// Attributes are looked up by qualified name, so the file must use exactly these prefixes for
    /// the lookup to succeed.
    /// </summary>
    public const string cshref = "xlink:href";
    public const string csgmlID = "gml:id";
    public const string csCode = "code";

    /// <summary>
    /// Returns the data corresponding to the DatasetIdentificationInformation component as per S-100.
    /// </summary>
    /// <param name="xmlDocument"></param>
    /// <param name="xmlnsManager"></param>
    /// <returns></returns>
    public static S100_DatasetIdentificationInformation DecodeDataInformation(XmlDocument xmlDocument,
        XmlNamespaceManager xmlnsManager)
    {
        var result = new S100_DatasetIdentificationInformation();
        var dii = "//S100:DatasetIdentificationInformation";
        // The document must contain a DatasetIdentificationInformation element, because the result
        // is dereferenced on the following lines.
        var nodeDII = xmlDocument.DocumentElement.SelectSingleNode(dii, xmlnsManager);
        // A path that starts with "//" is absolute, so each search covers the whole document
        // rather than only nodeDII, and the first match in document order is taken; a missing
        // element leaves the property null.
        result.DatasetFileIdentifier = nodeDII.SelectSingleNode("//S100:datasetFileIdentifier", xmlnsManager)?.InnerText;
        result.DatasetTitle = nodeDII.SelectSingleNode("//S100:datasetTitle", xmlnsManager)?.InnerText;
        result.DatasetPurpose = nodeDII.SelectSingleNode("//S100:datasetPurpose", xmlnsManager)?.InnerText;
        return result;
    }

    /// <summary>
    /// Returns the ID of the XML node
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    public static string GetGMLID(XmlNode node)
    {
        // Attributes is null for nodes that are not elements, so a null node, a non-element node
        // and an element without gml:id all yield an empty string.
        if (node != null && node.Attributes != null)
        {
            XmlAttribute a = node.Attributes[S100GMLDecoder.csgmlID];
            if (a != null)
            {
                return a.Value;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the Code of the XML node
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    public static int GetCode(XmlNode node)
    {
        int code;
        // TryParse fails on a null value, so a missing node, a missing code attribute or
        // non-numeric text all give -1; for example, code="12" gives 12 and code="x" gives -1.
        if (node != null && node.Attributes != null && int.TryParse(node.Attributes[S100GMLDecoder.csCode]?.Value, out code))
        {
            return code;
        }

        return -1;
    }

    /// <summary>
    /// Decodes the GML nodes for the geometry.
    /// </summary>
    /// <param name="node"></param>
    /// <param name="xmlnsManager"></param>
    /// <returns></returns>
    public static HashSet<IGM_Object> DecodeGeometryNodes(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        // A geometry element that matches none of the three shapes adds null, which the set keeps
        // at most once.
        HashSet<IGM_Object> features = new HashSet<IGM_Object>();

        // ".//" selects descendants at any depth, so geometry elements nested inside other
        // elements are included too.
        var xpath = ".//S124:geometry";
        var geometryNodes = node.SelectNodes(xpath, xmlnsManager);
        foreach (XmlNode geometryNode in geometryNodes)
        {
            var feature = DecodeGeometryNode(geometryNode, xmlnsManager);
            features.Add(feature);
        }

        return features;
    }

    /// <summary>
    /// Decodes the GML nodes for the geometry.
    /// </summary>
    /// <param name="node"></param>
    /// <param name="xmlnsManager"></param>
    /// <returns></returns>
    public static IGM_Object DecodeGeometryNode(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        // Each Try method searches all descendants of the node, so the order of the calls matters:
        // a geometry that holds both a point and a curve property returns the point.
        IGM_Object result;

        result = TryDecodePointProperty(node, xmlnsManager);
        if (result != null)
        {
            return result;
        }

        result = TryDecodeCurveProperty(node, xmlnsManager);
        if (result != null)
        {
            return result;
        }

        result = TryDecodeSurfaceProperty(node, xmlnsManager);
        if (result != null)
        {
            return result;
        }


        return null;
    }

    private static IGM_Object TryDecodePointProperty(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        // Only the first pointProperty and the first Point under it are used.
        var xpath = ".//S100:pointProperty";
        var pointPropertyNode = node.SelectSingleNode(xpath, xmlnsManager);
        if (pointPropertyNode != null)
        {
            var pointNode = pointPropertyNode.SelectSingleNode(".//S100:Point", xmlnsManager);
            if (pointNode != null)
            {
                // Only the first point parsed from the text is returned, and any further points
                // are dropped.
                var point = GM_Point.CreatePointsFromLineString(pointNode.InnerText).FirstOrDefault();
                point.GMLID = GetGMLID(pointNode);
                return point;
            }
        }

        return null;
    }


    /// <summary>
    /// Builds a curve from the first Curve under the first curveProperty; all points parsed from
    /// its inner text, which joins the text of every descendant, become the boundary in order.
    /// </summary>
    private static IGM_Object TryDecodeCurveProperty(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        var xpath = ".//S100:curveProperty";
        var curveProperty = node.SelectSingleNode(xpath, xmlnsManager);

        if (curveProperty != null)
        {
            var curveNode = curveProperty.SelectSingleNode(".//S100:Curve", xmlnsManager);
            if (curveNode != null)
            {
                var gmCurve = new GM_Curve();
                gmCurve.GMLID = GetGMLID(curveNode);
                var curveLineString = curveNode.InnerText;
                gmCurve.Boundary = GM_Point.CreatePointsFromLineString(curveLineString).ToList();

                return gmCurve;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns a surface whenever an S100:Surface element exists, even if neither an exterior nor a
    /// linear ring is found; in that case no curve is added to the exterior.
    /// </summary>
    private static IGM_Object TryDecodeSurfaceProperty(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        GM_Surface result = null;

        var xpath = ".//S100:surfaceProperty";
        var surfaceProperty = node.SelectSingleNode(xpath, xmlnsManager);
        if (surfaceProperty != null)
        {
            var s100SurfacePatch = surfaceProperty.SelectSingleNode(".//S100:Surface", xmlnsManager);
            if (s100SurfacePatch != null)
            {
                result = new GM_Surface();
                result.GMLID = GetGMLID(s100SurfacePatch);
                // The exterior search is passed the geometry node, not the Surface element, so it
                // finds the first exterior anywhere under that geometry.
                var exterior = TryDecodeExterior(node, xmlnsManager);
                if (exterior != null)
                {
                    result.Exterior.Curves.Add(exterior);
                }
                else
                {
                    // The linear-ring fallback is also searched from the geometry node, not from
                    // the Surface element.
                    exterior = TryDecodeLinerRing(node, xmlnsManager);
                    if (exterior != null)
                    {
                        result.Exterior.Curves.Add(exterior);
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a curve from the first gml:exterior under the node, with its gml:id, its boundary
    /// points, and a circle segment when one is present.
    /// </summary>
    private static GM_Curve TryDecodeExterior(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        GM_Curve result = null;

        // Get the exterior boundary
        var xpath = ".//gml:exterior";
        var exteriorNode = node.SelectSingleNode(xpath, xmlnsManager);
        if (exteriorNode != null)
        {
            result = new GM_Curve();
            result.GMLID = GetGMLID(exteriorNode);
            // Boundary points come from the inner text of the exterior element only.
            var spatialPointCollection = GM_Point.CreatePointsFromLineString(exteriorNode.InnerText);
            result.Boundary = spatialPointCollection;

            GM_Curve_Segment curve_Segment = TryDecodeCurveSegment(exteriorNode, xmlnsManager);
            if (curve_Segment != null)
            {
                result.Curve_Segment = curve_Segment;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns null when no gml:LinearRing exists; the ring's own gml:id is not read.
    /// </summary>
    private static GM_Curve TryDecodeLinerRing(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        GM_Curve result = null;

        // Get the exterior boundary
        var xpath = ".//gml:LinearRing";
        var exteriorNode = node.SelectSingleNode(xpath, xmlnsManager);
        if (exteriorNode != null)
        {
            result = new GM_Curve();
            // Points are parsed from the inner text of the node passed in, which is the whole
            // geometry element, not only the LinearRing element that was found.
            var spatialPointCollection = GM_Point.CreatePointsFromLineString(node.InnerText);
            result.Boundary = spatialPointCollection;
        }

        return result;
    }

    /// <summary>
    /// Reads the first S100_CircleByCenterPoint under the exterior node; the centre is the first
    /// point parsed from the exterior's inner text, so that text must yield at least one point.
    /// </summary>
    private static GM_Curve_Segment TryDecodeCurveSegment(XmlNode node, XmlNamespaceManager xmlnsManager)
    {
        GM_Curve_Segment result = null;

        var xpath = ".//S100:S100_CircleByCenterPoint";
        var circleByCenterPoint = node.SelectSingleNode(xpath, xmlnsManager);
        if (circleByCenterPoint != null)
        {
            var gmCircleByCenterPoint = new GM_CircleByCenterPoint();
            var spatialPointCollection = GM_Point.CreatePointsFromLineString(node.InnerText);
            // The centre is stored as the single control point under BeginingAndEnd.
            gmCircleByCenterPoint.ControlPoints.Add(TopologyIndicator.BeginingAndEnd,
                spatialPointCollection[0]);

            // A missing radius, start angle or angular distance becomes 0. float.Parse uses the
            // invariant culture, so a value such as "1.5" is read the same in every locale.
            gmCircleByCenterPoint.Radius = float.Parse(circleByCenterPoint.SelectSingleNode("S100:radius", xmlnsManager)?.InnerText ?? "0", CultureInfo.InvariantCulture);
            gmCircleByCenterPoint.StartAngle =
                float.Parse(circleByCenterPoint.SelectSingleNode("S100:startAngle", xmlnsManager)?.InnerText ?? "0", CultureInfo.InvariantCulture);
            gmCircleByCenterPoint.AngularDistance = float.Parse(circleByCenterPoint.SelectSingleNode("S100:angularDistance", xmlnsManager)?.InnerText ?? "0", CultureInfo.InvariantCulture);
            result = gmCircleByCenterPoint;
        }

        return result;
    }
}
