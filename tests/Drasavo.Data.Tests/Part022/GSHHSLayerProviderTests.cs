/*
 * Calls GSHHSLayerProvider's non-public DecodeShapes with a polygon shape of three parts and
 * checks that each part becomes its own polygon on the land layer.
 */
using System.Linq;
using System.Reflection;
using Drasavo.IO.SHP;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Xunit;

namespace Drasavo.Data.Tests.Part022
{
    public class GSHHSLayerProviderTests
    {
        // --- A land shape of three islands puts all three on the land layer
        [Fact]
        public void ShapeOfThreePartsAddsEveryPart()
        {
            var provider = new GSHHSLayerProvider(new GlobeData());
            provider.PresenterDictionary[GSHHSLayerProvider.landKey] = new GlobeObjectPresenter();
            var reader = new ShapeFileReader();
            reader.Shapes.Add(new Shape(ShapeType.Polygon, new[]
            {
                Island(0, 0), Island(10, 0), Island(20, 0)
            }));
            var layer = new GlobeData.Layer("land");

            // DecodeShapes is reached by reflection, so renaming it or changing its parameters
            // breaks this test only at run time.
            typeof(GSHHSLayerProvider).GetMethod("DecodeShapes", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(provider, new object[] { reader, layer, GSHHSLayerProvider.landKey, true });

            Assert.Equal(3, layer.Polygons.Count());
        }

        private static GPoint[] Island(double x, double y)
        {
            // Each island is a unit square closed by repeating its first point.
            return new[] { new GPoint(x, y), new GPoint(x, y + 1), new GPoint(x + 1, y + 1), new GPoint(x + 1, y), new GPoint(x, y) };
        }
    }
}
