using Drasavo.Data.ENC;
using Drasavo.Data.Tests.Part026;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.Utils.Adorners;
using Xunit;

namespace Drasavo.Data.Tests.Part031
{
    public class MonitoringAndValidationAdornerTests
    {
        [Fact]
        public void MonitoringZoneRunsAlongTheLegOnScreen()
        {
            var viewer = new TestGlobeViewer(400, 400);
            var presenter = viewer.GlobeController.GlobePresenter;
            viewer.GlobeController.SetView(new GlobeData.Bounds(-0.2f, 50.3f, 1.2f, 49.7f));
            var adorner = new MonitoringAndValidationAdorner(presenter, ENCValidator.ValidationMode.Monitoring, null);

            var zone = adorner.CreateMonitoringZone(new GPoint(0, 50), new GPoint(1, 50), 2000);

            // 2 km either side of the leg: the leg's middle is inside, 0.1° (11 km) north is not.
            var onLeg = presenter.GetPixelPoint(new GPoint(0.5, 50));
            var off = presenter.GetPixelPoint(new GPoint(0.5, 50.1));
            Assert.True(zone.Contains(onLeg.X, onLeg.Y));
            Assert.False(zone.Contains(off.X, off.Y));
            Assert.Same(zone, adorner.ClipPath);
        }
    }
}
