using System.IO;
using System.Linq;
using Drasavo.IO.NMEA.Instruments;
using Quamero.GlobeViewer.GlobeView;
using Xunit;

namespace Drasavo.Data.Tests.Part007
{
    public class NavWarningsKmlTests
    {
        // A NAVWARN/MODU file as the vessel data server sends it: KML 2.2, placemarks in folders,
        // coordinates "lon,lat[,alt]".
        const string Kml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<kml xmlns=""http://www.opengis.net/kml/2.2""><Document><name>NAVAREA I</name>
<Folder><name>In force</name>
 <Placemark><name>NW 101</name><description>Buoy adrift</description><Point><coordinates>-4.5,50.25,0</coordinates></Point></Placemark>
 <Placemark><name>NW 102</name><description>Cable laying</description><LineString><coordinates>-4,50 -3,50.5</coordinates></LineString></Placemark>
 <Placemark><name>NW 103</name><description>Firing area</description><Polygon><outerBoundaryIs><LinearRing><coordinates>1,51 2,51 2,52 1,51</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark>
</Folder>
<Placemark><name>RIG 7</name><Point><coordinates>2.5,56.1</coordinates></Point></Placemark>
</Document></kml>";

        static string WriteKml(string text)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".kml");
            File.WriteAllText(file, text);
            return file;
        }

        // MSILayerProvider loads the nav warnings file through MSIFile: points, lines and closed
        // areas keyed by name, latitude and longitude taken from KML's lon,lat order.
        [Fact]
        public void MsiFileReadsWarningsAsPointsLinesAndAreas()
        {
            var msi = new MSIFile();
            msi.LoadFromFile(WriteKml(Kml));

            IMsiPoint point = msi.Points["NW 101"];
            Assert.Equal(50.25, point.Position.Latitude, 6);
            Assert.Equal(-4.5, point.Position.Longitude, 6);
            Assert.Equal("Buoy adrift", point.Msg);
            Assert.Equal(2, msi.Lines["NW 102"].Positions.Count);
            Assert.True(msi.Areas["NW 103"].IsCLosed);
            Assert.Equal(4, msi.Areas["NW 103"].Positions.Count);
            Assert.Contains("RIG 7", msi.Points.Keys);
        }

        // The drill-rig (MODU) layer: every placemark drawn on the provider's globe layer, folders
        // kept for the search panel; placemarks outside a folder go to the document's folder.
        [Fact]
        public void KmlLayerProviderDrawsPlacemarksAndKeepsFolders()
        {
            var globe = new GlobeData();
            var provider = new KMLLayerProvider(globe);
            provider.LoadFromFile(WriteKml(Kml));

            Assert.Same(provider.Layer, globe.GetLayerByName(provider.Layer.Name));
            Assert.Equal(2, provider.Layer.PointCount);
            Assert.Equal(1, provider.Layer.LineCount);
            Assert.Equal(1, provider.Layer.PolygonCount);
            Assert.Equal(new[] { "In force", "NAVAREA I" }, provider.FoldersDictionary.Keys.OrderBy(k => k));
            Assert.Equal(56.1, provider.FoldersDictionary["NAVAREA I"].PlaceMarkDictionary["RIG 7"].Points[0].Y, 6);
        }

        // A file that is not KML is reported, not thrown, and leaves the layer as it was.
        [Fact]
        public void KmlLayerProviderKeepsLayerOnBadFile()
        {
            var provider = new KMLLayerProvider(new GlobeData());
            provider.LoadFromFile(WriteKml(Kml));
            provider.LoadFromFile(WriteKml("not xml"));

            Assert.Equal(2, provider.Layer.PointCount);
        }
    }
}
