using System.Collections.Generic;
using System.IO;
using Drasavo.Data.Tests.Part016;
using Drasavo.Data.Tests.Part026;
using PureHDF;
using Quamero.Data.S100;
using Quamero.Data.S102;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.S100;
using Quamero.SkiaUI.Utils.S100.S102;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part028
{
    /// <summary>
    /// An S-102 file the test writes goes through S102LayerProvider.CreateS102Images: the base
    /// image shades each grid cell with the depth colour of its band (S102DisplaySettings 5/10/30 m)
    /// from the portrayal catalogue's colour profile, and the no-go image marks the shoal.
    /// </summary>
    // S101SkiaExtension.OnGetColourFromToken is static: the last SkiaHelperExtensions built sets it.
    [Collection("S101SkiaExtension colours")]
    public class S102ImageTests
    {
        struct Depth { public float depth; public float uncertainty; }

        [Fact]
        public void BathymetryGridIsShadedByDepthBand()
        {
            var setup = new S101CatalogueTests();
            try
            {
                string folder = Path.Combine(setup.work, "S100", "S-101", "PortrayalCatalogue");
                string catalogue = File.ReadAllText(Path.Combine(folder, "portrayal_catalogue.xml"));
                File.WriteAllText(Path.Combine(folder, "portrayal_catalogue.xml"), catalogue.Replace("</portrayalCatalog>",
                    "<colorProfiles><colorProfile id='colorProfile'><description><name>c</name></description><fileName>colorProfile.xml</fileName></colorProfile></colorProfiles></portrayalCatalog>"));
                var tokens = new[] { "DEPVS", "DEPMS", "DEPMD", "DEPDW", "CHRED" };
                string items = "";
                for (int i = 0; i < tokens.Length; i++)
                    items += "<item token='" + tokens[i] + "'><cie><xyL><x>0.3</x><y>0.3</y><L>50</L></xyL></cie><srgb><red>" + (10 * i + 10) + "</red><green>" + (20 * i) + "</green><blue>200</blue></srgb></item>";
                Directory.CreateDirectory(Path.Combine(folder, "ColorProfiles"));
                File.WriteAllText(Path.Combine(folder, "ColorProfiles", "colorProfile.xml"), "<colorProfile><palette name='Day'>" + items + "</palette></colorProfile>");

                // Two rows of four depths, one in each band; the south-east cell holds no data.
                var values = new Depth[2, 4];
                float[] depths = { 3, 8, 20, 50 };
                for (int x = 0; x < 4; x++)
                    values[0, x] = values[1, x] = new Depth { depth = depths[x], uncertainty = 1 };
                values[0, 3].depth = 1000000;
                string cellPath = Path.Combine(setup.work, "S102", "raw", "102TEST.h5");
                Directory.CreateDirectory(Path.GetDirectoryName(cellPath));
                new H5File
                {
                    ["BathymetryCoverage"] = new H5Group
                    {
                        ["BathymetryCoverage.01"] = new H5Group
                        {
                            Attributes = new Dictionary<string, object>
                            {
                                ["gridOriginLatitude"] = 50.0, ["gridOriginLongitude"] = -1.0,
                                ["gridSpacingLatitudinal"] = 0.01, ["gridSpacingLongitudinal"] = 0.01,
                                ["numPointsLatitudinal"] = 2, ["numPointsLongitudinal"] = 4
                            },
                            ["Group_001"] = new H5Group { ["values"] = values }
                        }
                    }
                }.Write(cellPath);

                var controller = new TestGlobeViewer(400, 400).GlobeController;
                var cells = new S100CellManager(controller, new S101ENCManager(controller, new S100_DatabaseManager(setup.work), null));
                // Nothing hands GlobeViewer.S100AppSettings on to the cell manager yet: set what it would.
                cells.AppSettings = new S100AppSettings(setup.work);
                cells.S102DisplaySettings = cells.AppSettings.S102DisplaySettings;
                var cell = new S102CellInfo(cellPath);
                cells.S102LayerProvider.CreateS102Images(cell).Wait();

                var meta = new S102ImageMeta(cell.BasePath);
                Assert.True(File.Exists(meta.GetFilePathForType("_base")));
                using var bitmap = SKBitmap.FromImage(S102Cache.S102Images[meta.GetFilePathForType("_base")]);
                // Image rows run north to south.
                for (int x = 0; x < 4; x++)
                    Assert.Equal(new SKColor((byte)(10 * x + 10), (byte)(20 * x), 200), bitmap.GetPixel(x, 0));
                Assert.Equal(0, bitmap.GetPixel(3, 1).Alpha);
                // No-go (6 m and shallower) in the catalogue's red, part transparent; deep water clear.
                using var noGo = SKBitmap.FromImage(S102Cache.S102Images[meta.GetFilePathForType("_nogo")]);
                Assert.Equal(new SKColor(50, 80, 200), noGo.GetPixel(0, 1).WithAlpha(255));
                Assert.Equal(0, noGo.GetPixel(3, 0).Alpha);
            }
            finally
            {
                setup.Dispose();
            }
        }
    }
}
