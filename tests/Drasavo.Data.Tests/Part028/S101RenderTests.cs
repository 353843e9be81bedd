using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.ENC;
using Drasavo.Data.Tests.Part016;
using Drasavo.Data.Tests.Part026;
using Quamero.Data.S100;
using Quamero.Data.S100.Common;
using Quamero.Data.S101;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.S100;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part028
{
    /// <summary>
    /// An encoded S-101 cell goes through the Lua portrayal rule of its catalogue; the text
    /// instruction it emits is drawn (on the empty, transparent view) at the buoy.
    /// </summary>
    // S101SkiaExtension.OnGetColourFromToken is static: the last SkiaHelperExtensions built sets it.
    [Collection("S101SkiaExtension colours")]
    public class S101RenderTests
    {
        // The chart's polygon of an S-101 area holds the curves S100ShapeBuilder (feature.Shape,
        // which AcceptFeature tests) holds: S-101 curves are loxodromic.
        [Fact]
        public void LoxodromicDepthAreaIsAFilledPolygon()
        {
            var setup = new S101CatalogueTests();
            try
            {
                S101ENCDataSet ds = new S101Decoder().Decode(new MemoryStream(S101DecoderTests.EncodeCell(depthArea: true)));
                S101Feature area = new S101ENCBuilder(ds, new S101CatalogueManager(setup.work)).CreateENC().Features.Values.Single(f => f.FeatureCatalogueCode == "DepthArea");

                var polygon = Assert.IsType<ENCPolygon>(S101ENCShapeBuilder.GetENCShape(area));
                Assert.Equal(4, polygon.Perimeter.PointCount);
                Assert.Equal(4, area.Shape.Points.Length);
            }
            finally
            {
                setup.Dispose();
            }
        }

        // After a restart a cell is read from its compiled copy (the SENC that LuaProcessor saves
        // and S101Cache loads): a line on a composite curve has the points of both its curves.
        [Fact]
        public void CompositeCurveReadFromTheCompiledCopyKeepsAllItsPoints()
        {
            var setup = new S101CatalogueTests();
            try
            {
                var catalogue = new S101CatalogueManager(setup.work);
                S101ENCDataSet ds = new S101Decoder().Decode(new MemoryStream(S101DecoderTests.EncodeCell(coastline: true)));
                string senc = Path.Combine(setup.work, "101TEST0001.senc");
                S100_DatabaseReadWriter.Save(new S101ENCBuilder(ds, catalogue).CreateENC(), senc);
                var model = new S101ENCDataModel(catalogue.S101FeatureCatalouge);
                Assert.True(S100_DatabaseReadWriter.TryLoad(senc, model));

                S101Feature coast = model.Features.Values.Single(f => f.FeatureCatalogueCode == "Coastline");
                var line = Assert.IsType<ENCLine>(S101ENCShapeBuilder.GetENCShape(coast));
                Assert.Equal(6, line.PointCount);
            }
            finally
            {
                setup.Dispose();
            }
        }

        // The S-100 database as GlobeViewer.InitialiseSupportS101 opens it.
        static async Task<S100_DatabaseManager> OpenS100Database(string work)
        {
            var db = new S100_DatabaseManager(work);
            db.AddSegment(new DatabaseSegment(new S100_DatabaseReadWriter(S100Paths.DbPath(work)), null, S100Paths.S100Products));
            await db.Load();
            return db;
        }

        // An S-101 dataset saved in S100/S100.db by an earlier run is known at the next start and,
        // with S101AutoLoad handed to the S-100 cell manager (as MainControl does), is the band
        // provider's cell in the next frame.
        [Fact]
        public async Task DatasetOfAnEarlierRunIsAutoLoaded()
        {
            var setup = new S101CatalogueTests();
            try
            {
                var earlier = await OpenS100Database(setup.work);
                var ds = earlier.GetOrCreate("101AAAA4TEST.000", "S-101");
                var extent = S100_Extent.Create(new Drasavo.IO.Spatial.GBounds(-1.5, 50.0, -1.0, 51.0));
                ds.Purpose = "";
                ds.DataCoverage = new S100_DataCoverage { Bounds = extent, LineString = extent.GetLineString(), MinimumDisplayScale = 10000000, MaximumDisplayScale = 1000 };
                File.WriteAllBytes(earlier.GetBaseFilePath(ds), S101DecoderTests.EncodeCell());
                earlier.Save();

                var viewer = new TestGlobeViewer(400, 400);
                var manager = new S101ENCManager(viewer.GlobeController, await OpenS100Database(setup.work), null);
                new S100CellManager(viewer.GlobeController, manager).AppSettings = new S100AppSettings(setup.work) { S101AutoLoad = true };
                viewer.GlobeController.SetView(new GlobeData.Bounds(-1.3f, 50.55f, -1.2f, 50.45f));
                viewer.GlobeController.GlobePresenter.RefreshLayers();

                Assert.Equal("101AAAA4TEST", Assert.Single(manager.LayerProviders[UsageBand.Approach].Cells).Name);
            }
            finally
            {
                setup.Dispose();
            }
        }

        [Fact]
        public void LuaDrawingInstructionsOfACellAreDrawnToPng()
        {
            var setup = new S101CatalogueTests();
            try
            {
                string folder = Path.Combine(setup.work, "S100", "S-101", "PortrayalCatalogue");
                string catalogue = File.ReadAllText(Path.Combine(folder, "portrayal_catalogue.xml"));
                File.WriteAllText(Path.Combine(folder, "portrayal_catalogue.xml"), catalogue.Replace("</portrayalCatalog>",
                    "<rules><ruleFile id='main'><description><name>main</name></description><fileName>main.lua</fileName><ruleType>TopLevelTemplate</ruleType></ruleFile></rules></portrayalCatalog>"));
                File.WriteAllText(Path.Combine(folder, "Rules", "main.lua"),
                    "function GetUnknownAttributeString() return 'UNKNOWN' end\n" +
                    "function PortrayalCreateContextParameter(name, type, value) return { Name = name, Type = type, Value = value } end\n" +
                    "function PortrayalInitializeContextParameters(params) end\n" +
                    "function PortrayalMain(featureIDs)\n" +
                    "  for i, id in ipairs(featureIDs) do\n" +
                    "    HostPortrayalEmit(id, 'ViewingGroup:27010;FontColor:CHBLK;TextInstruction:BUOY', '')\n" +
                    "  end\n" +
                    "end\n");
                // The cache writes its SENC copy in the parent of the cell's folder.
                string cellPath = Path.Combine(setup.work, "ENC", "101TEST0001.000");
                Directory.CreateDirectory(Path.GetDirectoryName(cellPath));
                File.WriteAllBytes(cellPath, S101DecoderTests.EncodeCell());

                // The band provider is driven directly: S101ENCManager loads cells only in Ecdis
                // frames, which GlobePresenter does not make yet.
                var db = new S100_DatabaseManager(setup.work);
                var viewer = new TestGlobeViewer(400, 400);
                var controller = viewer.GlobeController;
                var provider = new S101ENCLayerProvider(UsageBand.Coastal, controller, new S101Cache("", db),
                    new SkiaHelperExtensions(db, controller.GlobePresenter), null);
                provider.Cells.Add(new S101CellInfo(null, cellPath));
                controller.SetView(new GlobeData.Bounds(-1.3f, 50.55f, -1.2f, 50.45f));
                var presenter = controller.GlobePresenter;
                presenter.RefreshLayers();
                provider.RefreshCells(presenter.RenderingContext, true);
                presenter.RefreshLayers();
                Assert.Single(provider.RenderedCells);

                var info = new SKImageInfo((int)presenter.ViewWidth, (int)presenter.ViewHeight, SKColorType.Rgba8888, SKAlphaType.Premul);
                using var surface = SKSurface.Create(info);
                viewer.Canvas.Render(surface, info).Wait();
                using var png = surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100);
                File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "drasavo028-s101.png"), png.ToArray());
                using var bitmap = SKBitmap.Decode(png.ToArray());

                var p = presenter.GetPixelPoint(new Drasavo.IO.Spatial.GPoint(-1.25, 50.5));
                int drawn = 0;
                for (int x = (int)p.X - 30; x < p.X + 30; x++)
                    for (int y = (int)p.Y - 30; y < p.Y + 30; y++)
                        if (x >= 0 && y >= 0 && x < bitmap.Width && y < bitmap.Height && bitmap.GetPixel(x, y).Alpha > 0)
                            drawn++;
                Assert.True(drawn > 0);
            }
            finally
            {
                setup.Dispose();
            }
        }
    }
}
