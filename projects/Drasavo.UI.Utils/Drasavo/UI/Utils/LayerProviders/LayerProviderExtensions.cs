using System;
using System.Windows.Threading;
using Quamero.GlobeViewer.GlobeView;

namespace Drasavo.UI.Utils.LayerProviders
{
    /// <summary>
    /// The forms of the globe calls that the layer providers use: a polygon added with its data
    /// object, and a layer refresh asked from any thread.
    /// </summary>
    public static class LayerProviderExtensions
    {
        // --- layers

        /// <summary>
        /// Adds the polygon with its presenter; dataContext (the cell or item drawn) is kept on the
        /// polygon for look-ups.
        /// </summary>
        public static void AddPolygon(this GlobeData.Layer layer, GlobeData.Polygon polygon, GlobeObjectPresenter presenter, object dataContext)
        {
            if (polygon != null)
            {
                polygon.DataContext = dataContext;
            }

            layer.AddPolygon(polygon, presenter);
        }

        // --- points

        /// <summary>
        /// A copy of the point moved by the given degrees (a circle drawn again one world west or
        /// east, PiracyPointCollection).
        /// </summary>
        public static GlobeData.TextPoint Clone(this GlobeData.TextPoint point, float latitudeOffset, float longitudeOffset)
        {
            return new GlobeData.TextPoint(point)
            {
                Latitude = point.Latitude + latitudeOffset,
                Longitude = point.Longitude + longitudeOffset,
            };
        }

        // --- viewer

        /// <summary>
        /// Refreshes the layers on the viewer's dispatcher thread.
        /// </summary>
        public static void ThreadSafeRefresh(this global::Quamero.SkiaUI.Utils.GlobeViewer viewer)
        {
            viewer.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => viewer.GlobeController.GlobePresenter.RefreshLayers()));
        }
    }
}
