/*
 * Streams an AVCS catalogue with a forward-only XmlTextReader rather than loading it whole.
 * loadMetadata scans once for the catalogue timestamp and, when asked, counts the run of ENC
 * elements. EnumerateENCShapes calls loadMetadata first, then reopens the file, walks each ENC,
 * turns its Polygon into a Shape tagged with a ShapeMeta, and hands batches of shapes to the
 * caller's callback. All three scanning loops share one pattern: after Skip or
 * ReadElementContentAs*, the reader already sits on the following node, so an "advanced" flag
 * stops the loop from calling Read again and losing that node.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using System.Globalization;

namespace XMLtoSHP
{
    public class AVCSXMLReaderSlim
    {
        /// <summary>
        /// Set as Shape.Tag on each polygon; it holds the name, title and bounds values that were
        /// current when the Polygon element was reached.
        /// </summary>
        public class ShapeMeta
        {
            public string       Name        { get; set; }
            public string       Title       { get; set; }
            public GBounds      Bounds      { get; set; }
        }

        /// <summary>
        /// One batch handed to the callback. Shapes is the reader's working list, which is cleared
        /// right after a non-final callback returns, so a callback that keeps shapes must copy
        /// them.
        /// </summary>
        public class EnumerationProgress
        {
            public List<Shape>  Shapes      { get; set; }
            public bool         FinalCall   { get; set; }
        }
        
        // constants
        private const string    cMetaData   = "BaseFileMetadata";
        private const string    cENC        = "ENC";

        public AVCSXMLReaderSlim() { }

        /// <summary>
        /// Loads only the timestamp; CellCount stays 0 until EnumerateENCShapes runs.
        /// </summary>
        public AVCSXMLReaderSlim(string fileName)
        {
            loadMetadata(fileName, needCellCount: false);
        }

        // properties
        public int      CellCount           { get; private set; }

        public DateTime CatalogueTimeStamp  { get; private set; }


        /// <summary>
        /// Returns without calling back if progress is null or the file does not exist. A batch is
        /// flushed at an &lt;/ENC&gt; once the list holds callbackInterval shapes; with 100, the
        /// callback fires when the ENC holding the 100th shape closes. With 0 or less, the callback
        /// fires at every &lt;/ENC&gt;, even with an empty list.
        /// </summary>
        public void EnumerateENCShapes(string fileName, Action<EnumerationProgress> progress, int callbackInterval)
        {
            if (progress == null)           return;
            if (File.Exists(fileName) == false)    return;

            // Makes a full pass over the file so CellCount and CatalogueTimeStamp are set before
            // the first callback.
            loadMetadata(fileName, needCellCount: true);

            using (Stream stream = File.OpenRead(fileName))
            {
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    // Moves to the first ENC element; if there is none, the reader hits end of
                    // file and the main loop ends at once.
                    while (reader.Read())
                        if (reader.NodeType == XmlNodeType.Element)
                            if (reader.Name == cENC)
                                break;

                    List<Shape>     encOutline  = new List<Shape>();
                    Shape           shape       = null;
                    // name, title and bounds are declared once, outside the loop, and are never
                    // reset between ENCs, so an ENC that lacks one of these elements carries the
                    // previous ENC's value.
                    string          name        = "";
                    string          title       = "";
                    GBounds         bounds      = GBounds.Empty;
                    bool            running     = true;
                    bool            advanced    = false;

                    // When advanced is true, the reader already stands on an unprocessed node, so
                    // Read is skipped for that turn.
                    while (running && (advanced || reader.Read()))
                    {
                        advanced = false;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                // Container elements fall through to the next Read, which descends
                                // into their children instead of skipping them.
                                case cENC: continue; // <ENC>id</ENC>
                                case "Metadata": continue; // <Metadata>...</Metadata>
                                case "GeographicLimit": continue; // <GeographicLimit>...</GeographicLimit>
                                case "BoundingBox": continue; // <BoundingBox>...</BoundingBox>
                                // ReadElementContentAsString consumes through the end tag and
                                // leaves the reader on the next node, hence advanced.
                                case "ShortName": name = reader.ReadElementContentAsString().Trim(); advanced = true; continue; // <ShortName>...</ShortName>
                                case "DatasetTitle": title = reader.ReadElementContentAsString().Trim(); advanced = true; continue; // <DatasetTitle>...</DatasetTitle>
                                // ReadElementContentAsDouble parses with XML number rules, so the
                                // decimal point does not depend on the machine's culture.
                                case "NorthLimit": bounds.top = reader.ReadElementContentAsDouble(); advanced = true; continue; // <NorthLimit>latitude</NorthLimit>
                                case "SouthLimit": bounds.bottom = reader.ReadElementContentAsDouble(); advanced = true; continue; // <SouthLimit>latitude</SouthLimit>
                                case "EastLimit": bounds.right = reader.ReadElementContentAsDouble(); advanced = true; continue; // <EastLimit>longitude</EastLimit>
                                case "WestLimit": bounds.left = reader.ReadElementContentAsDouble(); advanced = true; continue; // <WestLimit>longitude</WestLimit>
                                // ReadShape consumes up to </Polygon>, and advanced stays false so
                                // the next Read steps past that end tag. The meta captured here is
                                // only right if ShortName, DatasetTitle and the limits come before
                                // the Polygon.
                                case "Polygon":
                                    shape = ReadShape(reader);
                                    shape.CalcExtents();
                                    shape.Tag = new ShapeMeta() { Name = name, Title = title, Bounds = bounds };

                                    encOutline.Add(shape);
                                    continue; // <Polygon>...</Polygon>

                                // Any other element is skipped along with its whole subtree; Skip
                                // leaves the reader past its end tag.
                                default: reader.Skip(); advanced = true; continue;
                            }
                        }
                        
                        if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            switch (reader.Name)
                            {
                                case cENC:
                                    // Batches are only ever flushed at an ENC boundary, so a batch
                                    // can exceed callbackInterval when one ENC holds several
                                    // polygons.
                                    if (encOutline.Count >= callbackInterval)
                                    {
                                        progress(new EnumerationProgress() { Shapes = encOutline, FinalCall = false });
                                        encOutline.Clear();
                                    }
                                    continue; // </ENC> 
                                // Enumeration stops at </Digital>; shapes left in the list are
                                // sent after the loop.
                                case "Digital": running = false; continue; // </Digital>
                            }
                        }
                    }

                    // If the last </ENC> flush emptied the list, no call with FinalCall true is
                    // ever made.
                    if (encOutline.Count > 0)
                    {
                        progress(new EnumerationProgress() { Shapes = encOutline, FinalCall = true });
                    }
                }
            }
        }


        /// <summary>
        /// Reads the timestamp from the first MD_DateStamp among the BaseFileMetadata children,
        /// then, if needCellCount is set, counts ENC elements. A missing file leaves both
        /// properties unchanged.
        /// </summary>
        private void loadMetadata(string fileName, bool needCellCount)
        {
            if (File.Exists(fileName) == false) return;

            using (Stream stream = File.OpenRead(fileName))
            {
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    while (reader.Read())
                        if (reader.NodeType == XmlNodeType.Element)
                            if (reader.Name == cMetaData)
                                break;

                    bool getTimeStamp = false;
                    bool advanced     = false;

                    // The loop ends at </BaseFileMetadata> or once the stamp is read; Read runs
                    // before the getTimeStamp test, so one more node is consumed after the stamp.
                    while ((advanced || reader.Read()) && !getTimeStamp)
                    {
                        advanced = false;
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == cMetaData)
                            break;

                        // The else belongs to the MD_DateStamp test, so every other child element
                        // is skipped whole. An MD_DateStamp nested deeper inside another child is
                        // never found.
                        if (reader.NodeType == XmlNodeType.Element)
                            if (reader.Name == "MD_DateStamp")
                            {
                                reader.MoveToContent();
                                CatalogueTimeStamp  = reader.ReadElementContentAsDateTime();
                                getTimeStamp        = true;
                            }
                            else
                            {
                                reader.Skip();
                                advanced = true;
                            }
                    }

                    // Without needCellCount, CellCount keeps whatever value it already had.
                    if (!needCellCount) return;

                    // Finds the first ENC, counts it as 1 and skips its subtree; if there is no
                    // ENC, CellCount is never reset.
                    while (reader.Read())
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == cENC)
                        {
                            CellCount = 1;

                            reader.Skip();  // the outline is skipped here, it is read by EnumerateENCShapes()
                            advanced = true;
                            break;
                        }

                    bool counting = true;

                    // Whitespace and end tags do not stop the count; the first element other than
                    // ENC does. For example, ENC, ENC, ENC followed by any other element gives 3.
                    while (counting && (advanced || reader.Read()))
                    {
                        advanced = false;
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == cENC)
                            {
                                CellCount++;

                                reader.Skip();  // the outline is skipped here, it is read by EnumerateENCShapes()
                                advanced = true;
                            }
                            else
                                counting = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects every Position inside the Polygon until &lt;/Polygon&gt; and returns a
        /// single-ring polygon with longitude as x and latitude as y. Values are parsed in the
        /// invariant culture, so "51.5" reads the same under every locale. A missing attribute
        /// makes double.Parse throw, and the exception leaves EnumerateENCShapes.
        /// </summary>
        private Shape ReadShape(XmlTextReader reader)
        {
            List<GPoint>    gPoints     = new List<GPoint>();

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Polygon")
                    break;

                if (reader.NodeType == XmlNodeType.Element)
                if (reader.Name == "Position")
                {
                    string  lat         = reader.GetAttribute("latitude");
                    string  lon         = reader.GetAttribute("longitude");

                    gPoints.Add(new GPoint() { x = double.Parse(lon, CultureInfo.InvariantCulture), y = double.Parse(lat, CultureInfo.InvariantCulture) });
                }
            }

            return new Shape(ShapeType.Polygon, new GPoint[][] { gPoints.ToArray() });
        }
    }
}
