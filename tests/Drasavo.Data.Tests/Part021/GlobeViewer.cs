using Drasavo.Data.Tests.Part026;

namespace Quamero.SkiaUI.Utils
{
    /// <summary>
    /// The viewer that 021's WeatherImageGenerator (built with the WPF GlobeViewer in
    /// Drasavo.UI.Utils, compiled here from its file) creates off screen and sizes itself: the
    /// headless host of the globe, without the WPF element.
    /// </summary>
    public class GlobeViewer : TestGlobeViewer
    {
        public GlobeViewer() : base(0, 0)
        {
        }
    }
}
