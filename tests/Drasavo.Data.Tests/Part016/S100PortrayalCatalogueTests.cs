/*
 * Writes a small portrayal catalogue to a temporary folder, loads it with S100PortrayalCatalogue,
 * and checks what each part turns into. The constructor writes an index file whose entries name
 * each file, and places each file in a subfolder for its kind. The catalogue is loaded from that
 * folder. Symbols are read lazily, only when LoadFromFile is called. Dispose removes the folder,
 * and a second test shows that a folder with no catalogue gives empty results.
 */
using System;
using System.IO;
using Quamero.Data.S100.Portrayal_Catalogue;
using Xunit;

namespace Drasavo.Data.Tests.Part016
{
    /// <summary>
    /// Writes the smallest portrayal catalogue (one colour profile, symbol, line style, area fill
    /// and rule) and loads it as S100CatalogueManager does for a product.
    /// </summary>
    public class S100PortrayalCatalogueTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance gives each test its own folder. xUnit creates a new class
        /// instance for every test, so the tests do not share files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "s100pc-" + Guid.NewGuid().ToString("N"));

        public S100PortrayalCatalogueTests()
        {
            // The index lists one entry per kind. The loader finds each file by the fileName given
            // here, under the subfolder the constructor writes it to.
            Write("portrayal_catalogue.xml",
                "<portrayalCatalog productId='S-102' version='1.0.0'>" +
                Item("colorProfiles", "colorProfile", "colorProfile", "colorProfile.xml") +
                Item("symbols", "symbol", "DANGER01", "DANGER01.svg") +
                Item("lineStyles", "lineStyle", "DASH01", "DASH01.xml") +
                Item("areaFills", "areaFill", "DIAMOND1", "DIAMOND1.xml") +
                "<rules><ruleFile id='main'><description><name>main</name></description><fileName>main.lua</fileName><ruleType>TopLevelTemplate</ruleType></ruleFile></rules>" +
                "</portrayalCatalog>");
            // The colour profile defines token DEPDW and gives it sRGB 201, 237, 255 in the "Day"
            // palette.
            Write("ColorProfiles/colorProfile.xml",
                "<colorProfile><colors><color token='DEPDW' name='deep water'><description>deep</description></color></colors>" +
                "<palette name='Day'><item token='DEPDW'><cie><xyL><x>0.3</x><y>0.3</y><L>90</L></xyL></cie><srgb><red>201</red><green>237</green><blue>255</blue></srgb></item></palette></colorProfile>");
            // The SVG has three shapes in order: a rect, a path with its own stroke width, and a
            // circle.
            Write("Symbols/DANGER01.svg",
                "<svg xmlns='http://www.w3.org/2000/svg' viewBox='-5 -5 10 10'><rect class='symbolBox layout' x='-5' y='-5' width='10' height='10'/>" +
                "<path d='M 0,0 L 1,1' class='sl f0 sCHBLK' style='stroke-width: 0.32'/><circle cx='0' cy='0' r='1.5' class='sCHMGD'/></svg>");
            Write("LineStyles/DASH01.xml",
                "<lineStyle><intervalLength>5.4</intervalLength><pen width='0.32'><color>CHMGD</color></pen><dash><start>0</start><length>3.6</length></dash><symbol reference='DANGER01'><position>4.5</position></symbol></lineStyle>");
            Write("AreaFills/DIAMOND1.xml",
                "<symbolFill><areaCRS>GlobalGeometry</areaCRS><symbol reference='DANGER01'/><v1><x>10</x><y>0</y></v1><v2><x>0</x><y>10</y></v2></symbolFill>");
            // The rule file uses two forms of require: a single-quoted name with no parentheses,
            // and a double-quoted name in parentheses.
            Write("Rules/main.lua", "require 'PortrayalModel'\nrequire(\"S100Scripting\")\nfunction PortrayalMain() end");
        }

        /// <summary>
        /// Wraps one entry in its list element, using the id as both the element id and its name.
        /// </summary>
        static string Item(string list, string element, string id, string file)
        {
            return "<" + list + "><" + element + " id='" + id + "'><description><name>" + id + "</name></description><fileName>" + file + "</fileName></" + element + "></" + list + ">";
        }

        /// <summary>
        /// Creates any missing subfolders before writing, since the catalogue spreads files over
        /// several of them.
        /// </summary>
        void Write(string relative, string text)
        {
            string path = Path.Combine(folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public void Dispose()
        {
            // Deletes recursively, because the folder holds subfolders.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LoadsColoursStylesFillsRulesAndSymbols()
        {
            var catalogue = new S100PortrayalCatalogue(folder);

            Assert.Equal("S-102", catalogue.ProductID);
            // Indexed by profile id, then palette name, then colour token.
            SRGB day = catalogue.ColourProfiles["colorProfile"].Pallets["Day"].Items["DEPDW"].SRGB;
            Assert.Equal(new byte[] { 201, 237, 255 }, new[] { day.Red, day.Green, day.Blue });

            LineStyle dash = catalogue.LineStyles["DASH01"];
            Assert.Equal(5.4f, dash.IntervalLength);
            Assert.Equal("CHMGD", dash.Stroke.Colour);
            Assert.Equal("DANGER01", Assert.Single(dash.SymbolReferences).Reference);

            Assert.Equal(10f, catalogue.AreaFills["DIAMOND1"].SymbolFill.V1.x);

            Rule rule = catalogue.Rules["main"];
            Assert.Equal("TopLevelTemplate", rule.RuleType);
            // GetRequires returns the names from both forms of require, in file order.
            Assert.Equal(new[] { "PortrayalModel", "S100Scripting" }, rule.GetRequires());

            Symbol symbol = catalogue.Symbols["DANGER01"];
            // Svg stays null until LoadFromFile reads the file.
            Assert.Null(symbol.Svg);
            symbol.LoadFromFile();
            Assert.Equal(10f, symbol.Svg.ViewBox.width);
            Assert.Equal("symbolBox layout", Assert.Single(symbol.Svg.Rects).Class);
            // Geometries keep document order, so index 1 is the path that carries stroke-width
            // 0.32.
            Assert.Equal(3, symbol.Svg.GeometriesOrdered.Count);
            Assert.Equal(0.32f, Assert.IsType<SymbolPath>(symbol.Svg.GeometriesOrdered[1]).StrokeWidth);
        }

        [Fact]
        public void MissingCatalogueLeavesEverythingEmpty()
        {
            // A folder that does not exist does not throw: the product id stays null and the
            // collections are empty.
            var catalogue = new S100PortrayalCatalogue(Path.Combine(folder, "absent"));
            Assert.Null(catalogue.ProductID);
            Assert.Empty(catalogue.Symbols);
            Assert.Empty(catalogue.Rules);
        }
    }
}
