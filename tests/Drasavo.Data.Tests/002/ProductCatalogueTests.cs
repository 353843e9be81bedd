using System.IO;
using System.Linq;
using Drasavo.IO.Spatial;
using XMLtoSHP;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ProductCatalogueTests
    {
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
            File.WriteAllText(Path.Combine(root, "Catalogues", "enp_catalogue.xml"),
                "<BELRITIACatalogueFile><Products><Digital>" +
                Publication("NP100", 50, -2, 51, -1) + Publication("NP200", 10, 20, 11, 21) + Publication("NP300", -20, 178, -18, 179.9) + Publication("NP400", -20, 0, -18, 1) +
                "</Digital></Products></BELRITIACatalogueFile>");

            var manager = new BELRITIAProductCatalogueManager(root);

            Assert.Equal(4, manager.FilteredPublications.Count);
            Assert.Equal(new[] { "NP100" }, manager.IntersectsLine(new[] { new GPoint(-3, 50.5), new GPoint(0, 50.5) }).Select(p => p.ShortName).Distinct());
            Assert.Equal(new[] { "NP300" }, manager.IntersectsLine(new[] { new GPoint(177, -19), new GPoint(-178, -19) }).Select(p => p.ShortName).Distinct());
        }
    }
}
