/*
 * Writes a Layer holding one styled line and one closed polygon to a temporary KML file with
 * KMLLayerWriter, then reads it back with LINQ to XML. The coordinates come out as
 * longitude,latitude pairs, the closed polygon repeats its first point at the end, and the line's
 * brush colour string is carried unchanged into its style.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;
using Xunit;
using static Quamero.GlobeViewer.GlobeView.GlobeData;

namespace Drasavo.Data.Tests.Part026
{
    public class KMLLayerWriterTests
    {
        [Fact]
        public void LayerIsWrittenAsKmlPlacemarksWithLongitudeFirst()
        {
            var layer = new Layer("Harbour");
            var line = new LineBuilder();
            // AddPoint takes latitude first: (50.5, -1.25) is written as "-1.25,50.5".
            line.AddPoint(50.5, -1.25);
            line.AddPoint(51.0, -1.0);
            layer.AddLine(line.ToPolyline(), new GlobeObjectPresenter(new BrushInfo("ff0000ff")));
            var area = new LineBuilder();
            area.AddPoint(50.0, 0.0);
            area.AddPoint(50.0, 1.0);
            area.AddPoint(49.0, 1.0);
            layer.AddPolygon(new Polygon(area.ToClosedPolyline()));

            string file = Path.Combine(Path.GetTempPath(), "drasavo026-" + Guid.NewGuid().ToString("N") + ".kml");
            new KMLLayerWriter(layer).Write(file);

            XNamespace kml = "http://www.opengis.net/kml/2.2";
            var doc = XDocument.Load(file);
            var coordinates = doc.Descendants(kml + "coordinates").Select(c => c.Value.Trim()).ToList();
            Assert.Contains("-1.25,50.5 -1,51", coordinates);
            Assert.Contains("0,50 1,50 1,49 0,50", coordinates);
            // The first line added gets the style id line_0_Style.
            var lineStyle = doc.Descendants(kml + "Style").Single(s => (string)s.Attribute("id") == "line_0_Style");
            Assert.Equal("ff0000ff", lineStyle.Descendants(kml + "color").Single().Value);
        }
    }
}
