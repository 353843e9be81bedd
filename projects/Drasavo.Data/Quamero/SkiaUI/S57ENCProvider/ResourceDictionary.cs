/*
 * Builds a string-keyed dictionary of SkiaSharp drawing objects from an embedded XAML resource.
 * Pens become stroke SKPaint objects, DrawingBrush elements become DrawingBrushInfo records of
 * paths and rectangles, and DynamicResourceExtension elements add second keys for objects already
 * loaded. ENCPatternFactory.Load reads the text through ResHelper, parses it with LINQ to XML and
 * then makes three passes over the document in a fixed order: pens, then brushes, then aliases.
 * The order matters because a brush key containing "penpattern" looks up a pen, and an alias
 * resolves only to a key already present. Caught errors are passed to ExceptionHandler, and Load
 * then returns the dictionary as filled up to that point.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Drasavo.Data.General;
using Drasavo.Data.S52;
using SkiaSharp;
using System.Xml.Linq;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// <summary>
    /// Maps resource keys to loaded objects; Load stores SKPaint pens and DrawingBrushInfo records
    /// here, and an alias key holds the very same object as its target.
    /// </summary>
    public class ResourceDictionary : Dictionary<string, object>
    {
        public ResourceDictionary() : base()
        {
            MergedDictionaries = new List<ResourceDictionary>();
        }

        /// <summary>
        /// Starts as an empty list; Load in this file never adds to it.
        /// </summary>
        public List<ResourceDictionary> MergedDictionaries { get; set; }
    }


    /// <summary>
    /// Has no fields, so each Load call parses its resource from scratch and shares nothing with
    /// earlier calls.
    /// </summary>
    public class ENCPatternFactory
    {
        public ENCPatternFactory()
        {

        }



        /// <summary>
        /// fileName is the middle part of the embedded resource name: "Pens" reads
        /// "Quamero.SkiaUI.S57ENCProvider.Themes.Common.Pens.xamlres".
        /// </summary>
        public ResourceDictionary Load(string fileName)
        {
            ResourceDictionary rd = new ResourceDictionary();

            try
            {
                string sFileContent = ResHelper.ReadResource("Quamero.SkiaUI.S57ENCProvider.Themes.Common." + fileName + ".xamlres");
                XDocument document;
                // The text is written into a memory stream and rewound so XDocument.Load reads
                // from its start; without the Position reset Load would see only the end of the
                // stream.
                using (MemoryStream stream = new MemoryStream())
                {
                    var sw = new StreamWriter(stream);
                    sw.Write(sFileContent);
                    sw.Flush();
                    stream.Position = 0;
                    document = XDocument.Load(stream);
                }

                // Element lookups below use this namespace, so only Pen, DrawingBrush and similar
                // elements declared in it are found.
                XNamespace ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

                IEnumerable<XElement> penElements = document.Descendants(ns + "Pen");
                int i = 0;
                foreach (XElement penElement in penElements)
                {
                    i++;

                    // Key is matched by local name, so an x:Key attribute is found whatever its
                    // prefix.
                    XAttribute key = penElement.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");

                    if (key != null)
                    {
                        string sKey = key.Value;
                        SKPaint skPen = new SKPaint();
                        skPen.Style = SKPaintStyle.Stroke;
                        // The pen is stored before its properties are set, so the later steps
                        // change the stored object. A duplicate key makes Add throw; this pass has
                        // no inner catch, so the outer catch ends all loading and later pens,
                        // brushes and aliases are missing.
                        rd.Add(sKey, skPen);
                        penElement.Attributes();

                        // Comparing with a plain string matches only attributes without a
                        // namespace, unlike the Key lookup above.
                        XAttribute xAttr = penElement.Attributes().FirstOrDefault(a => a.Name == "Thickness");

                        float fThickness = 1f;
                        if (xAttr != null)
                        {
                            // Only when Thickness is present is the stroke width set: the value is
                            // parsed with invariant culture, passed through
                            // ENCTheme.ScaleMMToPixel and multiplied by
                            // MediaConverter.PenWidthScaleFactor.
                            fThickness = Convert.ToSingle(xAttr.Value, CultureInfo.InvariantCulture);
                            fThickness = (float)ENCTheme.ScaleMMToPixel(fThickness) * MediaConverter.PenWidthScaleFactor;
                            skPen.StrokeWidth = fThickness;
                        }
                        
                        xAttr = penElement.Attributes().FirstOrDefault(a => a.Name == "MiterLimit");

                        if (xAttr != null)
                        {
                            var fValue = Convert.ToSingle(xAttr.Value, CultureInfo.InvariantCulture);
                            skPen.StrokeMiter = fValue;
                        }

                        xAttr = penElement.Attributes().FirstOrDefault(a => a.Name == "DashOffset");

                        float fDashOffset = 0;

                        if (xAttr != null)
                        {
                            // The offset is scaled the same way as the dash lengths so both are in
                            // the same units when the dash effect is built.
                            fDashOffset = (float)ENCTheme.ScaleMMToPixel(Convert.ToSingle(xAttr.Value, CultureInfo.InvariantCulture));
                        }

                        string sPropertyName = "StartLineCap";
                        // SKPaint has a single StrokeCap, so these three calls write the same
                        // property and the last attribute present wins: a pen with
                        // StartLineCap="Round" and DashCap="Flat" ends up with Butt caps.
                        SetPenCapStyleProperty(penElement, skPen, sPropertyName);

                        sPropertyName = "EndLineCap";
                        SetPenCapStyleProperty(penElement, skPen, sPropertyName);

                        sPropertyName = "DashCap";
                        SetPenCapStyleProperty(penElement, skPen, sPropertyName);

                        sPropertyName = "LineJoin";
                        SetPenLineJoinProperty(penElement, skPen, sPropertyName);

                        // Whether a DashStyle is applied depends on the key alone: a key
                        // containing neither "DASH" nor "DOTT" (case-sensitive) keeps a solid
                        // stroke even if it has a DashStyle child.
                        bool bSegmentedLine = false;
                        if (sKey.Contains("DASH"))
                            bSegmentedLine = true;

                        bool bDotted = false;
                        if (sKey.Contains("DOTT"))
                            bDotted = true;

                        XElement dashStyleElement = penElement.Descendants().FirstOrDefault(a => a.Name.LocalName == "DashStyle");

                        if (dashStyleElement != null)
                        {

                            List<float> dashes = new List<float>();
                            xAttr = dashStyleElement.Attributes().FirstOrDefault(a => a.Name == "Dashes");

                            if (xAttr != null)
                            {
                                // Splitting on both comma and space accepts "4,2", "4 2" and "4,
                                // 2" alike; empty pieces are dropped.
                                string[] values = xAttr.Value.Split(", ".ToArray(), StringSplitOptions.RemoveEmptyEntries);
                                for (int j = 0; j < values.Count(); j++)
                                {
                                    float dash;
                                    // Entries that do not parse as numbers are skipped, so the
                                    // list may be shorter than the attribute text suggests.
                                    if (float.TryParse(values[j], NumberStyles.Number, CultureInfo.InvariantCulture, out dash))
                                    {
                                        dashes.Add((float)ENCTheme.ScaleMMToPixel(dash));
                                    }
                                }
                            }

                            // An odd dash list is repeated once so on and off lengths pair up.
                            if (dashes.Count % 2 != 0)
                                dashes.AddRange(dashes.ToArray());

                            // A key matching both "DASH" and "DOTT" gets the same dash effect
                            // twice, the second replacing the first. Example: Dashes="4 2 1" gives
                            // three scaled lengths, which the doubling above turns into six: 4, 2,
                            // 1, 4, 2, 1.
                            if (bSegmentedLine)
                            {
                                skPen.PathEffect = SKPathEffect.CreateDash(dashes.ToArray(), fDashOffset);
                            }

                            if (bDotted)
                            {
                                skPen.PathEffect = SKPathEffect.CreateDash(dashes.ToArray(), fDashOffset);
                            }
                        }
                    }
                }

                i = 0;
                // Each brush has its own try, so one bad brush is reported and skipped while the
                // rest still load.
                IEnumerable<XElement> drawingBrushElements = document.Descendants(ns + "DrawingBrush");
                foreach (XElement drawingBrushElement in drawingBrushElements)
                {
                    try
                    {

                        XAttribute key = drawingBrushElement.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");

                        if (key != null)
                        {
                            string sKey = key.Value;

                            // Pens were all loaded in the pass above, so a key such as
                            // "X-penpattern" looks up "X-pen"; a missing or non-pen entry throws
                            // and the catch below drops this brush.
                            if (sKey.Contains("penpattern"))
                            {
                                string sPenKey = sKey.Replace("penpattern", "pen");
                                SKPaint skPen = (SKPaint)rd[sPenKey];
                            }

                            // Viewbox becomes the brush's SourceRect and Viewport its
                            // DestinationRect.
                            SKRect viewPort = ResourceBuilder.ReadRect(drawingBrushElement.Attributes().FirstOrDefault(a => a.Name == "Viewport"));
                            SKRect viewbox = ResourceBuilder.ReadRect(drawingBrushElement.Attributes().FirstOrDefault(a => a.Name == "Viewbox"));
                            XAttribute tileMode = drawingBrushElement.Attributes().FirstOrDefault(a => a.Name == "TileMode");

                            List<SKPath> skPaths = new List<SKPath>();

                            var geometryDrawings = drawingBrushElement.Descendants(ns + "GeometryDrawing");

                            foreach (XElement geometryDrawing in geometryDrawings)
                            {
                                // An inline Geometry attribute is parsed as SVG path data and
                                // added as one path.
                                XAttribute geometry = geometryDrawing.Attributes().FirstOrDefault(a => a.Name == "Geometry");

                                if (geometry != null)
                                {
                                    string s = Convert.ToString(geometry.Value);
                                    SKPath path = new SKPath();
                                    SKPath skPath = SKPath.ParseSvgPathData(s);
                                    skPaths.Add(skPath);
                                }

                                // This query starts from the whole brush element, not from the
                                // current GeometryDrawing, so it returns every
                                // GeometryDrawing.Geometry property element in the brush each time
                                // the outer loop runs.
                                var geometries = drawingBrushElement.Descendants(ns + "GeometryDrawing.Geometry");

                                foreach (XElement geometryDrawingGeometry in geometries)
                                {
                                    ResourceBuilder builder = new ResourceBuilder();
                                    // Descendants visits nested elements at every depth, so the
                                    // children of a GeometryGroup are also met and converted on
                                    // their own.
                                    var skGeometries = geometryDrawingGeometry.Descendants();

                                    foreach (XElement skGeometry in skGeometries)
                                    {
                                        object skPath = null;

                                        try
                                        {

                                            // Element names are matched without regard to case;
                                            // any other element leaves skPath null and adds
                                            // nothing.
                                            if (string.Equals(skGeometry.Name.LocalName, "LineGeometry", StringComparison.OrdinalIgnoreCase))
                                            {
                                                skPath = builder.AcceptLine(skGeometry);
                                            }
                                            else if (string.Equals(skGeometry.Name.LocalName, "EllipseGeometry", StringComparison.OrdinalIgnoreCase))
                                            {
                                                skPath = builder.AcceptEllipse(skGeometry);
                                            }
                                            else if (string.Equals(skGeometry.Name.LocalName, "RectangleGeometry", StringComparison.OrdinalIgnoreCase))
                                            {
                                                skPath = builder.AcceptRectangle(skGeometry);
                                            }
                                            else if (string.Equals(skGeometry.Name.LocalName, "PathGeometry", StringComparison.OrdinalIgnoreCase))
                                            {
                                                skPath = builder.AcceptPath(skGeometry);
                                            }
                                            else if (string.Equals(skGeometry.Name.LocalName, "GeometryGroup", StringComparison.OrdinalIgnoreCase))
                                            {
                                                skPath = builder.AcceptGeometryGroup(skGeometry);
                                            }
                                        }
                                        catch { }

                                        // A builder result is either a single path or a list of
                                        // paths; a list is flattened into the brush's path list in
                                        // order.
                                        if (skPath is SKPath)
                                        {
                                            skPaths.Add((SKPath)skPath);
                                        }
                                        else if (skPath is List<SKPath>)
                                        {
                                            List<SKPath> skPathGroup = skPath as List<SKPath>;

                                            for (int j = 0; j < skPathGroup.Count; j++)
                                            {
                                                SKPath skp = skPathGroup[j];
                                                skPaths.Add(skp);
                                            }
                                        }
                                    }
                                }
                            }

                            DrawingBrushInfo info = new DrawingBrushInfo();
                            info.Drawing = skPaths;
                            info.SourceRect = viewbox;
                            info.DestinationRect = viewPort;
                            // TileMode is true only for the exact text "Tile"; a brush with no
                            // TileMode attribute throws here and is reported and skipped by the
                            // catch below.
                            info.TileMode = tileMode.Value.Equals("Tile") ? true : false;

                            // A key already present, for example a duplicate brush, makes Add
                            // throw and the brush is reported and left out.
                            rd.Add(sKey, info);
                        }
                    }
                    catch (Exception ex)
                    {
                        new ExceptionHandler(ex, "Error parsing DrawingBrush.");
                    }

                    i++;
                }

                i = 0;
                // Aliases run last so they can point at pens or brushes. An alias resolves only if
                // its ResourceKey is already present; an alias naming another alias works only
                // when that one comes earlier in the document. The indexer overwrites an existing
                // key instead of throwing.
                IEnumerable<XElement> dynamicResourceElements = document.Descendants(ns + "DynamicResourceExtension");

                foreach (XElement dynamicResourceElement in dynamicResourceElements)
                {
                    XAttribute key = dynamicResourceElement.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");

                    if (key != null)
                    {
                        string sKey = key.Value;

                        XAttribute targetKey = dynamicResourceElement.Attributes().FirstOrDefault(a => a.Name.LocalName == "ResourceKey");

                        if (targetKey != null)
                        {
                            string sTargetKey = targetKey.Value;

                            if (rd.ContainsKey(sTargetKey))
                            {
                                rd[sKey] = rd[sTargetKey];
                            }
                        }
                    }

                    i++;
                }
            }
            catch (Exception ex)
            {
                // Reached by errors from reading, XML parsing or the pen pass; the dictionary
                // keeps what was added before the failure.
                new ExceptionHandler(ex);
            }

            return rd;
        }

        private char[] Delims => ",".ToCharArray();

        /// <summary>
        /// Maps XAML cap names to SKStrokeCap: "Flat" becomes Butt, "Square" and "Round" map
        /// directly; any other value or a missing attribute leaves the cap unchanged.
        /// </summary>
        private void SetPenCapStyleProperty(XElement element, SKPaint pen, string propertyName)
        {
            XAttribute xAttr = element.Attributes().FirstOrDefault(a => a.Name == propertyName);

            if (xAttr != null)
            {
                PropertyInfo property = typeof(SKPaint).GetProperty(propertyName);

                string sValue = xAttr.Value;

                switch (sValue)
                {
                    case "Flat":
                        pen.StrokeCap = SKStrokeCap.Butt;
                        break;
                    case "Square":
                        pen.StrokeCap = SKStrokeCap.Square;
                        break;
                    case "Round":
                        pen.StrokeCap = SKStrokeCap.Round;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps "Bevel", "Miter" and "Round" to the matching SKStrokeJoin; other values or a
        /// missing attribute leave the join unchanged.
        /// </summary>
        private void SetPenLineJoinProperty(XElement element, SKPaint pen, string propertyName)
        {
            XAttribute xAttr = element.Attributes().FirstOrDefault(a => a.Name == propertyName);

            if (xAttr != null)
            {
                PropertyInfo property = typeof(SKPaint).GetProperty(propertyName);

                string sValue = xAttr.Value;

                switch (sValue)
                {
                    case "Bevel":
                        pen.StrokeJoin = SKStrokeJoin.Bevel;
                        break;
                    case "Miter":
                        pen.StrokeJoin = SKStrokeJoin.Miter;
                        break;
                    case "Round":
                        pen.StrokeJoin = SKStrokeJoin.Round;
                        break;
                }
            }
        }

        private void SetPenDashStyleProperty(XElement element, SKPaint pen, string propertyName)
        {
            XAttribute xAttr = element.Attributes().FirstOrDefault(a => a.Name == propertyName);

            if (xAttr != null)
            {
                PropertyInfo property = typeof(SKPaint).GetProperty(propertyName);

                string sValue = xAttr.Value;

            }
        }


    }
}
