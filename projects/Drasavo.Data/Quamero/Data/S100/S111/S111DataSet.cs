/*
 * Builds an XML dataset of surface-current readings. The Dataset root declares the xsi and s100
 * prefixes and holds a Features element with id FTS1. Under Features there is one SurfaceCurrent
 * coverage element per reading, giving its direction and speed as text. All building happens in
 * the constructor, and CreateXMLDoc and the properties only hand back what was built.
 */
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using Drasavo;
using Quamero.Data.S111;

namespace Quamero.Data.S100.S111 
{
    public class S111DataSet
    {
        XmlDocument doc;

        XmlElement dataset;

        /// <summary>
        /// The readings are fetched and written once here, so a new instance is needed to reflect
        /// other time stamps.
        /// </summary>
        public S111DataSet(SurfaceCurrentGrid surfaceCurrentGrid, int timeStamp = 1)
        {
            this.surfaceCurrentGrid = surfaceCurrentGrid;

            var xsi = (XNamespace)"http://www.w3.org/2001/XMLSchema-instance";
            var s100 = (XNamespace)"http://www.iho.int/S100BaseModel";

            doc = new XmlDocument();

            // The declaration is appended before the root element because it must be the
            // document's first node.
            XmlDeclaration DocumentDeclaration = DocElement.CreateXmlDeclaration("1.0", "utf-8", "yes");
            DocElement.AppendChild(DocumentDeclaration);

            dataset = doc.CreateElement("Dataset");
            // The prefixes are declared as plain attributes, and the elements created below carry
            // no namespace.
            dataset.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            dataset.SetAttribute("xmlns:s100", "http://www.iho.int/S100BaseModel");
            DocElement.AppendChild(dataset);

            featuresElement = DocElement.CreateElement("Features");
            featuresElement.SetAttribute("id", "FTS1");

            dataset.AppendChild(featuresElement);

            var readings = surfaceCurrentGrid.GetReadings(timeStamp);
            // Ids start at 1, so three readings give ids 1, 2 and 3; with no readings, Features
            // stays empty.
            var i = 0;
            foreach (var reading in readings)
            {
                i++;
                XmlElement surfaceCurrentElement = doc.CreateElement("SurfaceCurrent");
                surfaceCurrentElement.SetAttribute("id", i.ToString());
                surfaceCurrentElement.SetAttribute("primitive", "Coverage");
                FeaturesElement.AppendChild(surfaceCurrentElement);

                var surfaceCurrentDirectionElement = doc.CreateElement("surfaceCurrentDirection");
                // Invariant culture writes 12.5 rather than 12,5 under comma-decimal cultures.
                surfaceCurrentDirectionElement.InnerText = reading.surfaceCurrentDirection.ToString(CultureInfo.InvariantCulture);
                surfaceCurrentElement.AppendChild(surfaceCurrentDirectionElement);

                var surfaceCurrentSpeedElement = doc.CreateElement("surfaceCurrentSpeed");
                surfaceCurrentSpeedElement.InnerText = reading.surfaceCurrentSpeed.ToString(CultureInfo.InvariantCulture);
                surfaceCurrentElement.AppendChild(surfaceCurrentSpeedElement);
            }
        }

        XmlElement featuresElement;

        SurfaceCurrentGrid surfaceCurrentGrid;

        /// <summary>
        /// Returns the same XmlDocument instance each call, not a copy.
        /// </summary>
        public XmlDocument CreateXMLDoc()
        {
            return DocElement;
        }

        public XmlDocument DocElement { get => doc; }
        public XmlElement FeaturesElement { get => featuresElement; }
        public SurfaceCurrentGrid SurfaceCurrentGrid { get => surfaceCurrentGrid; }
    }
}
