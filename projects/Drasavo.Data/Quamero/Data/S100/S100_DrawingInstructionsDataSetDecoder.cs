/*
 * Parses a drawing-instructions XML file into an S100_DrawingInstructionsDataSet. Decode creates a
 * fresh data set in a field, loads the document without an XML resolver, and then runs the point,
 * line and text passes in turn. Each pass makes one instruction per matching element anywhere in
 * the document. DecodeBase fills the common fields and adds the instruction to the data set, after
 * which the pass sets the kind-specific fields on that same object. A missing file yields an empty
 * data set.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Quamero.Data.S100
{
    public class S100_DrawingInstructionsDataSetDecoder
    {
        /// <summary>
        /// Shared by every pass and replaced on each Decode call; the property exposes the last
        /// result.
        /// </summary>
        private S100_DrawingInstructionsDataSet s100_DrawingInstructionsDataSet;
        public S100_DrawingInstructionsDataSet Decode(string fileName)
        {
            s100_DrawingInstructionsDataSet = new S100_DrawingInstructionsDataSet();
            if (File.Exists(fileName))
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external resources the file refers to are not fetched.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(fileName);
                // No prefixes are registered and the XPaths use none, so they match only elements
                // in no namespace.
                XmlNamespaceManager xmlnsManager = new XmlNamespaceManager(xmlDocument.NameTable);
                DecodePointInstructions(xmlDocument, xmlnsManager);
                DecodeLineInstructions(xmlDocument, xmlnsManager);
                DecodeTextInstructions(xmlDocument, xmlnsManager);
            }
            return s100_DrawingInstructionsDataSet;
        }

        private void DecodePointInstructions(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            var pointInstructionsXPath = "//pointInstruction";
            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(pointInstructionsXPath, xmlnsManager))
            {
                var instruction = new S100_PointInstruction();
                // DecodeBase has already added the instruction, so Symbol is set on the object the
                // data set holds.
                DecodeBase(node, instruction);
                // Symbol stays null when there is no direct symbol child.
                instruction.Symbol = node.SelectSingleNode("symbol")?.Attributes["reference"].Value;
            }
        }

        private void DecodeLineInstructions(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            var lineInstructionsXPath = "//lineInstruction";
            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(lineInstructionsXPath, xmlnsManager))
            {
                var instruction = new S100_LineInstruction();
                DecodeBase(node, instruction);
                instruction.LineStyle = DecodeLineStyle(node);
                // A reference is read only when there is no inline lineStyle child.
                if (instruction.LineStyle == null)
                    instruction.LineStyleReference = node.SelectSingleNode("lineStyleReference ")?.Attributes["reference"]?.Value;
            }
        }

        private void DecodeTextInstructions(XmlDocument xmlDocument, XmlNamespaceManager xmlnsManager)
        {
            var textInstructionsXPath = "//textInstruction";
            foreach (XmlNode node in xmlDocument.DocumentElement.SelectNodes(textInstructionsXPath, xmlnsManager))
            {
                var instruction = new S100_TextInstruction();
                DecodeBase(node, instruction);
                instruction.TextPoint = DecodeTextPoint(node);
            }
        }

        /// <summary>
        /// The only place instructions enter the data set, so each decoded element is added exactly
        /// once, keyed by the featureReference read here.
        /// </summary>
        private void DecodeBase(XmlNode node, S100_DrawingInstruction instruction)
        {
            instruction.FeatureReference = node.SelectSingleNode("featureReference")?.InnerText;
            instruction.ViewingGroup = node.SelectSingleNode("viewingGroup")?.InnerText;
            instruction.DisplayPlane = node.SelectSingleNode("displayPlane")?.InnerText;
            instruction.DrawingPriority = node.SelectSingleNode("drawingPriority")?.InnerText;
            s100_DrawingInstructionsDataSet.Add(instruction);
        }
        /// <summary>
        /// Returns an empty text point when no textPoint descendant exists. Any exception is
        /// swallowed, and the fields filled so far are returned.
        /// </summary>
        private S100_TextPoint DecodeTextPoint(XmlNode node)
        {
            var textPoint = new S100_TextPoint();
            try
            {
                // ".//" searches all descendants, so the first textPoint at any depth is used.
                var xpath = ".//textPoint ";
                node = node.SelectSingleNode(xpath);
                if (node == null)
                    return textPoint;
                textPoint.Text = node.SelectSingleNode(".//text")?.InnerText;
                // Whole numbers only; a missing or unparsable bodySize leaves 0.
                if (int.TryParse(node.SelectSingleNode(".//bodySize")?.InnerText, out int bodySize))
                    textPoint.BodySize = bodySize;
                foreach (XmlNode flag in node.SelectNodes(".//flag"))
                {
                    textPoint.Flags.Add(flag.InnerText);
                }
                var foregroundNode = node.SelectSingleNode(".//foreground");
                // A missing colour node yields an empty colour object, not null, keeping
                // ForeGround and BackGround non-null.
                textPoint.ForeGround = DecodeTextColour(foregroundNode);
                var backgroundNode = node.SelectSingleNode(".//background");
                textPoint.BackGround = DecodeTextColour(backgroundNode);
                var fontReferenceNode = node.SelectSingleNode(".//fontReference");
                textPoint.S100_TextFont = DecodeTextFont(fontReferenceNode);
                // Offsets are parsed with the invariant culture, so "1.5" gives 1.5 on any locale;
                // a missing or bad value leaves 0.
                if (float.TryParse(node.SelectSingleNode(".//startOffset")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float startOffset))
                {
                    textPoint.StartOffset = startOffset;
                }
                if (float.TryParse(node.SelectSingleNode(".//endOffset")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float endOffset))
                {
                    textPoint.EndOffset = endOffset;
                }
                textPoint.PlacementMode = node.SelectSingleNode(".//placementMode")?.InnerText;
            }
            catch { }
            return textPoint;
        }

        /// <summary>
        /// The colour is the element's text and the transparency comes from an attribute; for
        /// example, transparency="0.5" gives 0.5f, and an unparsable value leaves 0.
        /// </summary>
        private S100_TextColour DecodeTextColour(XmlNode node)
        {
            var textColour = new S100_TextColour();
            if (node != null)
            {
                // Parsed with the invariant culture, so the decimal separator does not depend on the
                // machine locale.
                if (float.TryParse(node.Attributes["transparency"]?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float transparency))
                {
                    textColour.Transparency = transparency;
                }
                textColour.Color = node?.InnerText;
            }
            return textColour;
        }

        private S100_TextFont DecodeTextFont(XmlNode node)
        {
            var textFont = new S100_TextFont();
            if (node != null)
            {
                textFont.Reference = node.Attributes["reference"]?.Value;
                // The search is limited to this font node; a missing element leaves the value null.
                textFont.Weight = node.SelectSingleNode(".//weight")?.InnerText;
                textFont.Slant = node.SelectSingleNode(".//slant")?.InnerText;
            }
            return textFont;
        }

        /// <summary>
        /// Returns null when there is no direct lineStyle child, which is how
        /// DecodeLineInstructions decides to read a lineStyleReference instead.
        /// </summary>
        private S100_LineStyle DecodeLineStyle(XmlNode node)
        {
            S100_LineStyle s100_LineStyle = null;
            var nodeLineStyle = node.SelectSingleNode("lineStyle");
            if (nodeLineStyle != null)
            {
                s100_LineStyle = new S100_LineStyle();
                s100_LineStyle.IntervalLength = nodeLineStyle.SelectSingleNode("intervalLength")?.InnerText;
                // Pen and dash are found from the instruction node through the lineStyle path, so
                // only direct children of lineStyle count.
                s100_LineStyle.Pen = DecodePen(node.SelectSingleNode("lineStyle/pen"));
                s100_LineStyle.Dash = DecodeDash(node.SelectSingleNode("lineStyle/dash"));
            }
            return s100_LineStyle;
        }
        /// <summary>
        /// Returns null without a pen node. Width comes from an attribute and colour from the first
        /// descendant color element's text.
        /// </summary>
        private S100_Pen DecodePen(XmlNode node)
        {
            S100_Pen reuslt = null;
            if (node != null)
            {
                reuslt = new S100_Pen();
                reuslt.Colour = node.SelectSingleNode(".//color")?.InnerText;
                if (float.TryParse(node.Attributes["width"]?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float width))
                {
                    reuslt.Width = width;
                }
            }
            return reuslt;
        }
        /// <summary>
        /// Returns null without a dash node. Start and length come from descendant element text,
        /// and missing or unparsable values leave 0.
        /// </summary>
        private S100_Dash DecodeDash(XmlNode node)
        {
            S100_Dash result = null;
            if (node != null)
            {
                result = new S100_Dash();
                if (float.TryParse(node.SelectSingleNode(".//start")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float start))
                {
                    result.Start = start;
                }
                if (float.TryParse(node.SelectSingleNode(".//length")?.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out float length))
                {
                    result.Length = length;
                }

            }
            return result;
        }

        /// <summary>
        /// Null until Decode first runs; afterwards it holds the most recent result.
        /// </summary>
        public S100_DrawingInstructionsDataSet S100_DrawingInstructionsDataSet { get => s100_DrawingInstructionsDataSet; }
    }
}
