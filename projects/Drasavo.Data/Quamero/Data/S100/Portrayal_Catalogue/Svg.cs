/*
 * Parses one SVG file into plain shape records when constructed. Read takes the viewBox from the
 * root, then walks every element in document order and turns path, circle and rect elements into
 * records; a rect goes into both Rects and GeometriesOrdered as the same instance. Number converts
 * attribute text with a fallback, and StrokeWidth looks in both the attribute and the style.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Drasavo.Data.General;

namespace Quamero.Data.S100.Portrayal_Catalogue
{
    /// <summary>
    /// The parts of an S-100 SVG symbol a renderer draws: the view box, the layout rectangles, and
    /// the paths, circles and rectangles in document order. A missing or unreadable file leaves
    /// everything empty and ViewBox null.
    /// </summary>
    public class Svg
    {
        public Svg(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(filePath);
                    Read(doc.DocumentElement);
                }
            }
            catch (System.Exception e)
            {
                // Anything Read added before the exception is kept.
                new ExceptionHandler(e);
            }
        }

        public ViewBox ViewBox { get; private set; }

        public List<Rect> Rects { get; } = new List<Rect>();

        public List<object> GeometriesOrdered { get; } = new List<object>();

        // --- reading
        private void Read(XmlElement root)
        {
            // Spaces and commas both separate, so "0 0 10 10" and "0,0,10,10" each give four
            // parts; any other count leaves ViewBox null.
            string[] box = root.GetAttribute("viewBox").Split(new[] { ' ', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (box.Length == 4)
            {
                ViewBox = new ViewBox { x = Number(box[0]), y = Number(box[1]), width = Number(box[2]), height = Number(box[3]) };
            }
            foreach (XmlNode node in root.SelectNodes("//*"))
            {
                XmlElement e = node as XmlElement;
                switch (e.LocalName)
                {
                    case "path":
                        // FillOpacity falls back to 1, fully opaque, when fill-opacity is missing
                        // or unparseable; the other numbers fall back to 0.
                        GeometriesOrdered.Add(new SymbolPath { d = e.GetAttribute("d"), Class = e.GetAttribute("class"), FillRule = e.GetAttribute("fill-rule"), FillOpacity = Number(e.GetAttribute("fill-opacity"), 1), StrokeWidth = StrokeWidth(e) });
                        break;
                    case "circle":
                        GeometriesOrdered.Add(new Circle { cx = Number(e.GetAttribute("cx")), cy = Number(e.GetAttribute("cy")), r = Number(e.GetAttribute("r")), Class = e.GetAttribute("class"), FillOpacity = Number(e.GetAttribute("fill-opacity"), 1), StrokeWidth = StrokeWidth(e) });
                        break;
                    case "rect":
                        Rect rect = new Rect { x = Number(e.GetAttribute("x")), y = Number(e.GetAttribute("y")), width = Number(e.GetAttribute("width")), height = Number(e.GetAttribute("height")), Class = e.GetAttribute("class"), FillOpacity = Number(e.GetAttribute("fill-opacity"), 1), StrokeWidth = StrokeWidth(e) };
                        Rects.Add(rect);
                        GeometriesOrdered.Add(rect);
                        break;
                }
            }
        }

        /// <summary>
        /// stroke-width as an attribute or inside the style attribute; 0 when neither gives it.
        /// </summary>
        private static float StrokeWidth(XmlElement e)
        {
            string value = e.GetAttribute("stroke-width");
            // A style entry overrides the attribute, and the last one in the style wins:
            // stroke-width="1" with style="stroke-width:0.32" gives 0.32.
            foreach (string part in e.GetAttribute("style").Split(';'))
            {
                string[] pair = part.Split(':');
                if (pair.Length == 2 && pair[0].Trim() == "stroke-width")
                {
                    value = pair[1];
                }
            }
            return Number(value);
        }

        private static float Number(string value, float fallback = 0)
        {
            float result;
            // InvariantCulture keeps "0.5" a half on machines whose culture uses a decimal comma;
            // a value with a unit such as "0.32px" does not parse and gives the fallback.
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : fallback;
        }
    }
}
