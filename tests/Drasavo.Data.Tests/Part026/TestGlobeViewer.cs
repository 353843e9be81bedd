/*
 * Implements IGlobeViewer with plain properties, so tests get a GlobeController and GlobePresenter
 * without a window. The constructor sets the size and creates the canvas before building the
 * controller around this viewer.
 */
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;

namespace Drasavo.Data.Tests.Part026
{
    /// <summary>
    /// Headless host for the globe: a GlobeCanvas of the size it is given, no window.
    /// </summary>
    public class TestGlobeViewer : IGlobeViewer
    {
        public TestGlobeViewer(double width, double height)
        {
            Width = width;
            Height = height;
            Canvas = new GlobeCanvas();
            GlobeController = new GlobeController(this);
            // Threaded refresh is off so tests can render and assert straight after RefreshLayers.
            GlobeController.GlobePresenter.UseThreadedRefresh = false;
        }

        public IGlobeCanvas Canvas { get; }
        /// <summary>
        /// The resource cache is the canvas's own.
        /// </summary>
        public IResourceCache ResourceCache => Canvas.ResourceCache;
        public MouseToolMode MouseToolMode { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        /// <summary>
        /// The visible size and UI offset stay zero unless a test sets them.
        /// </summary>
        public double VisibleWidth { get; set; }
        public double VisibleHeight { get; set; }
        public double UIOffsetX { get; set; }
        public bool AnimationIsRunning { get; set; }
        public GlobeController GlobeController { get; set; }
    }
}
