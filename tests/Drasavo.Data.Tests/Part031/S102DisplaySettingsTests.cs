using Quamero.SkiaUI.Utils.S100;
using Xunit;

namespace Drasavo.Data.Tests.Part031
{
    public class S102DisplaySettingsTests
    {
        [Fact]
        public void SafetyContourStaysAtTheSafetyDepthWhenFourShadesAreOn()
        {
            // Defaults 5/10/30 m: the safety contour is the 10 m boundary, the one the
            // safety-contour overlay marks, whichever shading is shown.
            var settings = new S102DisplaySettings();
            Assert.Equal(10, settings.SafetyContourDepth);
            settings.FourShades = true;
            Assert.Equal(10, settings.SafetyContourDepth);
        }
    }
}
