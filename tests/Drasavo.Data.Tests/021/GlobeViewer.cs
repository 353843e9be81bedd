using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;

namespace Quamero.SkiaUI.Utils
{
    /// <summary>
    /// The viewer that 021's WeatherImageGenerator (built with the WPF GlobeViewer in
    /// Drasavo.UI.Utils, compiled here from its file) creates off screen: a globe canvas of the size
    /// it is given and a controller over it, without the WPF element.
    /// </summary>
    public class GlobeViewer : IGlobeViewer
    {
        public GlobeViewer()
        {
            Canvas = new GlobeCanvas();
            GlobeController = new GlobeController(this);
        }

        public IGlobeCanvas Canvas { get; }
        public IResourceCache ResourceCache => Canvas.ResourceCache;
        public MouseToolMode MouseToolMode { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double VisibleWidth { get; set; }
        public double VisibleHeight { get; set; }
        public double UIOffsetX { get; set; }
        public bool AnimationIsRunning { get; set; }
        public GlobeController GlobeController { get; set; }
    }
}
