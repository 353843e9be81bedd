/*
 * Tests MonitoringAndValidationAdorner against a 400 × 400 TestGlobeViewer whose view is set
 * around a leg along 50° N. In Monitoring mode, the zone built around one leg is checked in pixel
 * space and must also become the adorner's clip path. In Planning mode, a three-point route is
 * rendered to check that the canvas state is left as found. The corridor is then tested for
 * coverage by cells of given longitude ranges.
 */
using System.Collections.Generic;
using Drasavo.Data.ENC;
using Drasavo.Data.Navigation;
using Drasavo.Data.Tests.Part026;
using Drasavo.IO.Spatial;
using Drasavo.Data.Query;
using Quamero.Data.IHO.Model;
using Quamero.Data.S100;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.Utils.Adorners;
using SkiaSharp;
using Xunit;

namespace Drasavo.Data.Tests.Part031
{
    // S101SkiaExtension.OnGetColourFromToken is static: the last SkiaHelperExtensions built sets it.
    [Collection("S101SkiaExtension colours")]
    public class MonitoringAndValidationAdornerTests
    {
        [Fact]
        public void MonitoringZoneRunsAlongTheLegOnScreen()
        {
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            viewer.GlobeController.SetView(new GlobeData.Bounds(-0.2f, 50.3f, 1.2f, 49.7f));
            // No SkiaHelperExtensions is passed, because only the zone geometry is used here.
            var adorner = new MonitoringAndValidationAdorner(presenter, ENCValidator.ValidationMode.Monitoring, null);

            // The zone has a 2000 m half-width around the leg from 0° to 1° E at 50° N.
            var zone = adorner.CreateMonitoringZone(new GPoint(0, 50), new GPoint(1, 50), 2000);

            // 2 km either side of the leg: the leg's middle is inside, 0.1° (11 km) north is not.
            var onLeg = presenter.GetPixelPoint(new GPoint(0.5, 50));
            var off = presenter.GetPixelPoint(new GPoint(0.5, 50.1));
            Assert.True(zone.Contains(onLeg.X, onLeg.Y));
            Assert.False(zone.Contains(off.X, off.Y));
            Assert.Same(zone, adorner.ClipPath);
        }

        [Fact]
        public void PlannedCorridorOfAllLegsIsDrawnAndTestedForCoverage()
        {
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            viewer.GlobeController.SetView(new GlobeData.Bounds(0.45f, 50.02f, 0.55f, 49.98f));
            var adorner = new MonitoringAndValidationAdorner(presenter, ENCValidator.ValidationMode.Planning,
                new SkiaHelperExtensions(null, presenter)) { ShowSafetyZone = () => false };
            var route = new Route();
            route.AddRoutePoint(50, 0.48).CrossTrackLimit = 200;
            // These points make two legs, 0.48° to 0.50° E and 0.50° to 0.52° E, each reaching 200
            // m to either side.
            route.AddRoutePoint(50, 0.50).CrossTrackLimit = 200;
            route.AddRoutePoint(50, 0.52);
            adorner.AddRouteValidationResults(route, new Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>>());

            // The caller's own Save and transform are still there after the adorner has drawn.
            using var bitmap = new SKBitmap(400, 400);
            using var canvas = new SKCanvas(bitmap);
            canvas.Save();
            canvas.Translate(10, 20);
            adorner.Render(canvas);
            // A fresh canvas starts at a SaveCount of 1, so the one Save made before Render leaves
            // it at 2.
            Assert.Equal(2, canvas.SaveCount);
            Assert.Equal(10, canvas.TotalMatrix.TransX);

            // A cell over the second leg alone leaves the first leg's corridor uncovered.
            Assert.False(adorner.MonitorZoneIsCoveredBy(new List<S100_DatasetDiscovery> { Cell(0.495, 0.53) }));
            // Running from 0.47° to 0.53° E and 49.99° to 50.01° N, this cell reaches beyond both
            // ends and both sides of the 200 m corridor.
            Assert.True(adorner.MonitorZoneIsCoveredBy(new List<S100_DatasetDiscovery> { Cell(0.47, 0.53) }));
        }

        private static S100_DatasetDiscovery Cell(double west, double east)
        {
            // The bounds and the outline come from the same extent.
            var extent = S100_Extent.Create(new GBounds(west, 49.99, east, 50.01));
            return new S100_DatasetDiscovery { DataCoverage = new S100_DataCoverage { Bounds = extent, LineString = extent.GetLineString() } };
        }
    }
}
