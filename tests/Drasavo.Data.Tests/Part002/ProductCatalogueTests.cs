/*
 * Writes small product catalogues as XML strings and checks the two readers that parse them.
 * BELRITIAProductCatalogueManager loads a catalogue from a Catalogues subfolder and finds the
 * publications a route line crosses, including across the date line. AVCSXMLReaderSlim streams a
 * catalogue written with no whitespace between elements into shapes whose Tag carries each cell's
 * name and bounds.
 */
using System.IO;
using System.Linq;
using Drasavo.IO.Spatial;
using XMLtoSHP;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ProductCatalogueTests
    {
        /// <summary>
        /// A publication whose GeographicLimit is a closed five-position rectangle (the first
        /// position repeated last). The order is south-west, north-west, north-east, south-east.
        /// </summary>
        static string Publication(string name, double south, double west, double north, double east) =>
            $@"<ElectronicPublications><ShortName>{name}</ShortName><Metadata><DatasetTitle>{name} title</DatasetTitle>
               <GeographicLimit><Polygon>
                 <Position latitude=""{south}"" longitude=""{west}""/><Position latitude=""{north}"" longitude=""{west}""/>
                 <Position latitude=""{north}"" longitude=""{east}""/><Position latitude=""{south}"" longitude=""{east}""/>
                 <Position latitude=""{south}"" longitude=""{west}""/>
               </Polygon></GeographicLimit><EditionNumber>2</EditionNumber></Metadata></ElectronicPublications>";

        [Fact]
        public void FindsThePublicationsARouteCrossesIncludingOverTheDateline()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(root, "Catalogues"));
            // NP300 runs up to longitude 179.9, just short of the date line. NP400 lies at
            // longitude 0 to 1 in the same latitude band, so it would be hit only by a route that
            // went the long way round.
            File.WriteAllText(Path.Combine(root, "Catalogues", "enp_catalogue.xml"),
                "<BELRITIACatalogueFile><Products><Digital>" +
                Publication("NP100", 50, -2, 51, -1) + Publication("NP200", 10, 20, 11, 21) + Publication("NP300", -20, 178, -18, 179.9) + Publication("NP400", -20, 0, -18, 1) +
                "</Digital></Products></BELRITIACatalogueFile>");

            var manager = new BELRITIAProductCatalogueManager(root);

            Assert.Equal(4, manager.FilteredPublications.Count);
            // At latitude 50.5, the line from -3 to 0 crosses NP100's longitude range of -2 to -1.
            // Distinct collapses repeat hits on the same publication.
            Assert.Equal(new[] { "NP100" }, manager.IntersectsLine(new[] { new GPoint(-3, 50.5), new GPoint(0, 50.5) }).Select(p => p.ShortName).Distinct());
            // From 177 to -178 at latitude -19, the short way goes east over the date line and
            // meets NP300. Going west instead would pass longitude 0 and also meet NP400, which
            // the expected single result rules out.
            Assert.Equal(new[] { "NP300" }, manager.IntersectsLine(new[] { new GPoint(177, -19), new GPoint(-178, -19) }).Select(p => p.ShortName).Distinct());
        }

        // An AVCS catalogue written without whitespace between its elements.
        [Fact]
        public void ReadsEveryCellOfACompactAVCSCatalogue()
        {
            // A cell element with both a BoundingBox and a three-position polygon, all on one line
            // so the reader cannot depend on whitespace nodes.
            static string Cell(string name, double south, double west, double north, double east) =>
                $"<ENC><ShortName>{name}</ShortName><Metadata><DatasetTitle>{name} title</DatasetTitle><GeographicLimit><BoundingBox>" +
                $"<NorthLimit>{north}</NorthLimit><SouthLimit>{south}</SouthLimit><EastLimit>{east}</EastLimit><WestLimit>{west}</WestLimit></BoundingBox>" +
                $"<EditionNumber>3</EditionNumber><Polygon><Position latitude=\"{south}\" longitude=\"{west}\"/><Position latitude=\"{north}\" longitude=\"{east}\"/>" +
                $"<Position latitude=\"{south}\" longitude=\"{west}\"/></Polygon></GeographicLimit></Metadata></ENC>";
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "avcs_catalogue.xml");
            File.WriteAllText(file, "<UKHO_Catalogue><BaseFileMetadata><MD_FileIdentifier>avcs</MD_FileIdentifier><MD_DateStamp>2024-01-05</MD_DateStamp></BaseFileMetadata>" +
                "<Products><Digital>" + Cell("GB5X01NE", 50, -2, 51, -1) + Cell("GB5X01SW", 49, -3, 50, -2) + "</Digital></Products></UKHO_Catalogue>");

            var reader = new AVCSXMLReaderSlim();
            var shapes = new System.Collections.Generic.List<Drasavo.IO.SHP.Shape>();
            // The callback may run more than once, so shapes are gathered from every progress
            // report.
            reader.EnumerateENCShapes(file, progress => shapes.AddRange(progress.Shapes), 100);

            Assert.Equal(2, reader.CellCount);
            // The timestamp comes from MD_DateStamp in BaseFileMetadata.
            Assert.Equal(new System.DateTime(2024, 1, 5), reader.CatalogueTimeStamp.Date);
            var cells = shapes.Select(s => (AVCSXMLReaderSlim.ShapeMeta)s.Tag).ToList();
            Assert.Equal(new[] { "GB5X01NE", "GB5X01SW" }, cells.Select(c => c.Name));
            // The bounds are west, south, east, north of GB5X01SW's limits: -3, 49, -2, 50.
            Assert.Equal(new GBounds(-3, 49, -2, 50), cells[1].Bounds);
        }
    }
}
