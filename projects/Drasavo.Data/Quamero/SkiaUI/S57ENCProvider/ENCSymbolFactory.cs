/*
 * Loads a named embedded resource of XAML geometry markup and turns keyed elements into lists of
 * SkiaSharp paths, stored in a ResourceDictionary under each key. Load reads the text through
 * ResHelper and parses it with XDocument. It then hands each geometry element to ResourceBuilder,
 * which builds lines, ellipses, rectangles, SVG-style paths or flattened groups. Elements that
 * refer to another key are resolved twice: first in document order, when only earlier entries
 * exist, and again after all elements are read. Failures inside a single element are caught, so
 * the remaining elements still load.
 */
using SkiaSharp;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Quamero.SkiaUI.S57ENCProvider
{
    /// ENC符号工厂: http://www.iho.int/iho_pubs/standard/S-52/TOC_2.2_12Feb2015.htm#_16_7_6__Line_Styles_and%20_Line_Types
    public class ENCSymbolFactory
    {
        // 构造函数
        public ENCSymbolFactory() {
        }

        // 方法
        // -------------------------------------------------------------------
        // 加载
        public ResourceDictionary Load(string fileName) {
            // Each call builds a fresh dictionary, so nothing carries over between loads.
            var resourceDictionary = new ResourceDictionary();
            var resourceBuilder = new ResourceBuilder();
            // 读取资源
            var code = ResHelper.ReadResource("Quamero.SkiaUI.S57ENCProvider.Themes.Common." + fileName + ".xamlres");
            XDocument xDocument;
            // 资源流
            using (var stream = new MemoryStream()) {
                // The text is written back into a memory stream so XDocument.Load can read it as a
                // stream. StreamWriter encodes it as UTF-8 by default, and Flush pushes the
                // buffered characters into the stream before it is read.
                var streamWriter = new StreamWriter(stream);
                streamWriter.Write(code);
                streamWriter.Flush();
                // Rewinding is required: after writing, the position sits at the end, and loading
                // from there would find no document.
                stream.Position = 0;

                // 加载成XML文档
                xDocument = XDocument.Load(stream);
            }
            // Only the second pass uses this namespace, so it sees DynamicResourceExtension
            // elements in the WPF presentation namespace alone. The first pass matches the element
            // name in any namespace and any letter case.
            XNamespace xNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

            // 子元素
            var descendants = xDocument.Descendants();
            var i = 0;
            // Descendants walks every element in document order, including those nested inside a
            // GeometryGroup. A nested geometry that carries its own Key is therefore also stored
            // separately.
            foreach (var element in descendants) {
                try {
                    // Matching by local name accepts the key in any namespace, such as an x:Key
                    // attribute.
                    var keyAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");
                    if (keyAttribute != null) {
                        // An element with a Key but none of the names below keeps an empty list
                        // and is still stored under that key.
                        var key = keyAttribute.Value;
                        // 资源定义
                        var result = new List<SKPath>();
                        // ---------------------------------------------
                        if (String.Equals(element.Name.LocalName, "LineGeometry", StringComparison.OrdinalIgnoreCase))
                            result.Add(resourceBuilder.AcceptLine(element));
                        else if (String.Equals(element.Name.LocalName, "EllipseGeometry", StringComparison.OrdinalIgnoreCase))
                            result.Add(resourceBuilder.AcceptEllipse(element));
                        else if (String.Equals(element.Name.LocalName, "RectangleGeometry", StringComparison.OrdinalIgnoreCase))
                            result.Add(resourceBuilder.AcceptRectangle(element));
                        else if (String.Equals(element.Name.LocalName, "PathGeometry", StringComparison.OrdinalIgnoreCase))
                            result.Add(resourceBuilder.AcceptPath(element));
                        else if (String.Equals(element.Name.LocalName, "GeometryGroup", StringComparison.OrdinalIgnoreCase))
                            result = resourceBuilder.AcceptGeometryGroup(element);
                        else if (String.Equals(element.Name.LocalName, "DynamicResourceExtension", StringComparison.OrdinalIgnoreCase))
                            result.AddRange(resourceBuilder.AcceptDynamicResourceExtension(element, resourceDictionary));
                        // 资源词典
                        if (result != null)
                            resourceDictionary.Add(key, result);
                    }
                    i++;
                }
                catch (Exception ex) {
                    // Any failure in the element, such as a missing attribute or an unparsable
                    // number, is handed to ExceptionHandler, and only that element is skipped.
                    // This also covers a DynamicResourceExtension whose target is not stored yet,
                    // since AddRange then receives null and throws.
                    new Drasavo.Data.General.ExceptionHandler(ex);
                }
            }

            // 动态资源
            foreach (var element in xDocument.Descendants(xNamespace + "DynamicResourceExtension")) {
                var keyAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");
                if (keyAttribute != null) {
                    var key = keyAttribute.Value;
                    var resourceKeyAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "ResourceKey");
                    if (resourceKeyAttribute != null) {
                        var resourceKey = resourceKeyAttribute.Value;
                        object value;
                        // A lookup that still fails leaves the first-pass entry, if any, as it
                        // was.
                        if (resourceDictionary.TryGetValue(resourceKey, out value))
                            resourceDictionary[key] = value;
                    }
                }
            }

            return resourceDictionary;
        }
    }

    /// 资源构建器
    public class ResourceBuilder
    {
        // 构造函数
        public ResourceBuilder() {
        }

        // 本地方法
        // -------------------------------------------------------------------
        public static SKRect ReadRect(XAttribute attribute) {
            // This empty rectangle at the origin is the result when the attribute is missing or
            // cannot be read.
            var rect = new SKRect(0, 0, 0, 0);
            if (attribute != null) {
                try {
                    // Splitting on both comma and space, with empty entries removed, accepts
                    // "1,2,3,4" and "1, 2, 3, 4" alike. Fewer than four numbers throw and fall to
                    // the empty catch.
                    var valueArray = attribute.Value.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    var x = Convert.ToSingle(valueArray[0], CultureInfo.InvariantCulture);
                    var y = Convert.ToSingle(valueArray[1], CultureInfo.InvariantCulture);
                    var width = Convert.ToSingle(valueArray[2], CultureInfo.InvariantCulture);
                    var height = Convert.ToSingle(valueArray[3], CultureInfo.InvariantCulture);
                    // SKRect.Create turns position and size into edges: "2,3,4,5" gives left 2,
                    // top 3, right 6 and bottom 8.
                    rect = SKRect.Create(x, y, width, height);
                }
                catch { }
            }
            return rect;
        }

        // 方法
        // -------------------------------------------------------------------
        public SKPath AcceptLine(XElement element) {
            SKPath path = null;
            // LineGeometry
            if (String.Equals(element.Name.LocalName, "LineGeometry", StringComparison.OrdinalIgnoreCase)) {
                // Attribute names are compared against an XName in no namespace, so only an
                // unprefixed StartPoint matches, and if it is absent, Value throws for the
                // caller's catch. Coordinates are split on commas only, and Convert.ToSingle
                // tolerates the spaces left around each number.
                var valueArray1 = Convert.ToString(element.Attributes().FirstOrDefault(a => a.Name == "StartPoint").Value).Split(Delims);
                var x1 = Convert.ToSingle(valueArray1[0], CultureInfo.InvariantCulture);
                var y1 = Convert.ToSingle(valueArray1[1], CultureInfo.InvariantCulture);
                var startPoint = new SKPoint(x1, y1);

                var valueArray2 = Convert.ToString(element.Attributes().FirstOrDefault(a => a.Name == "EndPoint").Value).Split(Delims);
                var x2 = Convert.ToSingle(valueArray2[0], CultureInfo.InvariantCulture);
                var y2 = Convert.ToSingle(valueArray2[1], CultureInfo.InvariantCulture);
                var endPoint = new SKPoint(x2, y2);

                // 构造路径
                path = new SKPath();
                path.MoveTo(startPoint);
                path.LineTo(endPoint);
            }
            return path;
        }
        public SKPath AcceptRectangle(XElement element) {
            SKPath path = null;
            // RectangleGeometry
            if (String.Equals(element.Name.LocalName, "RectangleGeometry", StringComparison.OrdinalIgnoreCase)) {
                // Reading through ReadRect means a missing or malformed Rect gives an empty
                // rectangle path instead of an exception.
                var rectValue = ReadRect(element.Attributes().FirstOrDefault(a => a.Name == "Rect"));
                // 构造路径
                path = new SKPath();
                path.AddRect(rectValue);
            }
            return path;
        }
        public SKPath AcceptEllipse(XElement element) {
            SKPath path = null;
            // EllipseGeometry
            if (String.Equals(element.Name.LocalName, "EllipseGeometry", StringComparison.OrdinalIgnoreCase)) {
                // Center must be present and written as x,y. Both radius attributes must also
                // exist, or reading Value throws.
                var centerValue = element.Attributes().FirstOrDefault(a => a.Name == "Center").Value.Split(Delims);
                var x = Convert.ToSingle(centerValue[0], CultureInfo.InvariantCulture);
                var y = Convert.ToSingle(centerValue[1], CultureInfo.InvariantCulture);
                var center = new SKPoint(x, y);

                var radiusXAttribute = element.Attributes().FirstOrDefault(a => a.Name == "RadiusX");
                var radiusYAttribute = element.Attributes().FirstOrDefault(a => a.Name == "RadiusY");
                var radiusX = Convert.ToSingle(radiusXAttribute.Value, CultureInfo.InvariantCulture);
                var radiusY = Convert.ToSingle(radiusYAttribute.Value, CultureInfo.InvariantCulture);

                // The bounding box spans one radius on each side of the centre. Centre 5,5 with
                // RadiusX 2 and RadiusY 1 yields left 3, top 4, width 4 and height 2.
                var size = new SKSize(radiusX * 2, radiusY * 2);
                var location = new SKPoint(center.X - radiusX, center.Y - radiusY);
                var rect = new SKRect {
                    Location = location,
                    Size = size
                };

                // 构造路径
                path = new SKPath();
                // AddOval inscribes the ellipse in that box.
                path.AddOval(rect);
            }
            return path;
        }
        public SKPath AcceptPath(XElement element) {
            SKPath path = null;
            // PathGeometry
            if (String.Equals(element.Name.LocalName, "PathGeometry", StringComparison.OrdinalIgnoreCase)) {
                // The Figures text is parsed as SVG path data, so it must use SVG command syntax.
                // No other attribute of the element is read.
                path = SKPath.ParseSvgPathData(Convert.ToString(element.Attributes().FirstOrDefault(a => a.Name == "Figures").Value));
            }
            return path;
        }

        public List<SKPath> AcceptGeometryGroup(XElement element) {
            // Always returns a list, which is empty when the element is not a GeometryGroup or has
            // no recognised children.
            var paths = new List<SKPath>();
            // GeometryGroup
            if (String.Equals(element.Name.LocalName, "GeometryGroup", StringComparison.OrdinalIgnoreCase)) {
                // Descendants also reaches the children of nested groups, so nested GeometryGroups
                // are flattened into this one list. The nested group elements themselves match no
                // branch.
                var descendants = element.Descendants();
                foreach (var i in descendants) {
                    // A child that fails to build is dropped silently and later children are still
                    // added, so the list can be shorter than the number of geometry children.
                    try {
                        // LineGeometry
                        if (String.Equals(i.Name.LocalName, "LineGeometry", StringComparison.OrdinalIgnoreCase)) {
                            paths.Add(AcceptLine(i));
                        }
                        // EllipseGeometry
                        else if (String.Equals(i.Name.LocalName, "EllipseGeometry", StringComparison.OrdinalIgnoreCase)) {
                            paths.Add(AcceptEllipse(i));
                        }
                        // RectangleGeometry
                        else if (String.Equals(i.Name.LocalName, "RectangleGeometry", StringComparison.OrdinalIgnoreCase)) {
                            paths.Add(AcceptRectangle(i));
                        }
                        // PathGeometry
                        else if (String.Equals(i.Name.LocalName, "PathGeometry", StringComparison.OrdinalIgnoreCase)) {
                            paths.Add(AcceptPath(i));
                        }
                    }
                    catch { }
                }
            }
            return paths;
        }
        public List<SKPath> AcceptDynamicResourceExtension(XElement element, ResourceDictionary resourceDictionary) {
            // The result is null when either attribute is missing or the target key has not been
            // stored yet. Load's first pass can therefore only resolve references to entries
            // defined earlier in the document.
            List<SKPath> result = null;
            string keyValue = String.Empty;
            // 键
            var keyAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "Key");
            // 资源
            var resourceKeyAttribute = element.Attributes().FirstOrDefault(a => a.Name.LocalName == "ResourceKey");
            if (keyAttribute != null && resourceKeyAttribute != null) {
                keyValue = resourceKeyAttribute.Value;
                // 符号落地
                object value;
                if (resourceDictionary.TryGetValue(keyValue, out value)) {
                    // The cast holds for entries made by Load, which stores only path lists. It
                    // would throw for a value of another type in a dictionary built elsewhere.
                    result = (List<SKPath>)value;
                }
            }
            return result;
        }
        // 属性
        // -------------------------------------------------------------------
        char[] Delims { get { return ",".ToCharArray(); } }
    }

    /// 资源助手
    public class ResHelper
    {
        // 读取资源
        public static string ReadResource(String fileName) {
            string result;
            // The name is looked up in the assembly that defines ResHelper. An unknown name gives
            // a null stream, which StreamReader rejects with an ArgumentNullException.
            using (var stream = typeof(ResHelper).GetTypeInfo().Assembly.GetManifestResourceStream(fileName)) {
                using (var reader = new StreamReader(stream)) {
                    result = reader.ReadToEnd();
                }
            }
            return result;
        }
        // 读取资源方法
        public static async System.Threading.Tasks.Task<string> ReadResourceAsync(String fileName) {
            var resAssembly = typeof(ResHelper).GetTypeInfo();
            // This is the same lookup as ReadResource. Awaiting inside both using blocks keeps the
            // stream open until the asynchronous read has finished.
            using (var stream = resAssembly.Assembly.GetManifestResourceStream(fileName)) {
                using (var reader = new StreamReader(stream)) {
                    return await reader.ReadToEndAsync();
                }
            }
        }
    }
}
