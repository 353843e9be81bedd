using Drasavo.Data.General;
using Drasavo.Data.Media;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Quamero.GlobeViewer.GlobeView;
using Quamero.Media;

namespace Quamero.SkiaUI.GlobeViewer
{
    /// <summary>
    /// Turns globe data items into rendering results by handing each item to its presenter. Every
    /// method returns a RenderingResult constructed with false, which is left that way when nothing
    /// is rendered.
    /// </summary>
    public class VisualsFactory
    {
        #region Constructor

        public VisualsFactory()
        {
        }
        #endregion

        #region Polygon

        /// <summary>
        /// Renders a single Polygon to a given RenderingResult within a given RenderingContext using the 
        /// polygon's presenter.
        /// </summary>
        /// <param name="polygon">The Polygon to render.</param>
        /// <param name="renderingContext">The RenderingContext to use when performing the rendering.</param>
        /// <returns>The RenderingResult containing the result and status of the rendering operation.</returns>
        public virtual RenderingResult RenderPolygon(GlobeData.Polygon polygon, RenderingContext renderingContext)
        {
            // A polygon with no presenter, or whose presenter fails its visibility check, returns
            // this result unchanged.
            var result = new RenderingResult(false);

            PresenterBase presenter = polygon.Presenter; // this is the style presenter

            if (presenter != null)
            {

                var visible = presenter.VisibilityCheck();

                if (visible)
                {
                    // The context is set before the geometry and rendering steps so the presenter
                    // draws against the current render.
                    presenter.CurrentContext = renderingContext;

                    // Update polygon geometry.
                    var contours = GeometryFactory.CreatePolygonGeometry(polygon.Perimeter, polygon.InternalContours);

                    // Contours are rebuilt from the perimeter and internal contours on each
                    // render, so they follow the current data.
                    polygon.Contours = contours;

                    var drawingVisual = new DrawingVisual(polygon);

                    // Set Polygon Presenter
                    if (presenter is IGlobeObjectPresenter presenter1)
                    {
                        // Only presenters that implement IGlobeObjectPresenter draw anything; for
                        // others the result comes back unrendered.
                        presenter1.RenderPolygon(drawingVisual, polygon, result);
                    }
                }
            }
            return result;
        }
        #endregion Polygon

        #region Line

        /// <summary>
        /// Renders a single Polyline to a given RenderingResult, within a given RenderingContext using the
        /// line's presenter.
        /// </summary>
        /// <param name="line">The Polyline to render.</param>
        /// <param name="renderingContext">The RenderingContext to use when performing the rendering.</param>
        /// <returns>The RenderingResult containing the result and status of the rendering operation.</returns>
        public virtual RenderingResult RenderPolyline(GlobeData.Line line, RenderingContext renderingContext)
        {
            var result = new RenderingResult(false);
            var presenter = line.Presenter;

            if (presenter != null)
            {
                var visible = presenter.VisibilityCheck(); 

                if (visible)
                {
                    presenter.CurrentContext = renderingContext;

                    // Update geometry.

                    if (presenter.LineGeometryRequired)
                    {
                        var contours = GeometryFactory.CreatePolylineGeometry(line);
                        line.Contours = contours;
                    }
                    var drawingVisual = new DrawingVisual(line);

                    // Set Polyline Presenter
                    if (line.Presenter is IGlobeObjectPresenter presenter1)
                    {
                        presenter1.RenderPolyline(drawingVisual, line, result);
                    }
                }
            }

            return result;
        }
        #endregion Polyline

        #region Point Set

        /// <summary>
        /// Renders a PointCollection by creating the underlying visual (DrawingVisual) used when rendering and queue this
        /// and associated information with a RenderingResult (returned).
        /// </summary>
        /// <param name="pointSet">The point collection to render.</param>
        /// <param name="presenter">The PresenterBase to use determining the visual (child of Image class)</param>
        /// <param name="renderingContext">The renderingContext to use when rendering</param>
        /// <returns>RenderingResult The property DrawingVisual will be set to the DrawingVisual representing the PointCollection</returns>
        public RenderingResult RenderPoints(GlobeData.PointCollection pointSet, PresenterBase presenter,
            RenderingContext renderingContext)
        {
            var result = new RenderingResult(false);

            // A collection named exactly "Ports" is drawn as individual port names, before the
            // empty and visibility checks below.
            if (pointSet.Name == "Ports")
            {
                return RenderPortNames(pointSet, presenter, renderingContext);
            }

            if (pointSet.PointCount == 0)
            {
                return result;
            }

            var visible = presenter.VisibilityCheck();
            if (!visible)
                return result;

            presenter.CurrentContext = renderingContext;

            if (pointSet.Points.Length >= 1)
            {
                // The whole collection goes to the presenter in one call; a presenter that is not
                // an IGlobeTextPointPresenter draws nothing.
                if (presenter is IGlobeTextPointPresenter presenter1)
                {
                    presenter1.RenderToLayer(pointSet, result);
                }
                return result;
            }
            return result;
        }
        #endregion

        #region Image 

        /// <summary>
        /// Renders an image form a byte array by creating the underlying visual (DrawingVisual) used when rendering and 
        /// queue this and associated information with a RenderingResult (returned). Returned also containing a
        /// IVisualResource providing the resource id of the underlying visual for resource cleanup once the visual has been
        /// completely rendered.
        /// </summary>
        /// <param name="image">The Image to render.</param>
        /// <param name="presenter">The GlobeImagePresenter to use determining the visual (child of Image class)</param>
        /// <param name="renderingContext">The renderingContext to use when rendering</param>
        /// <returns>The RenderingResult containing the result and status of the rendering operation.</returns>
        public virtual RenderingResult RenderImage(GlobeData.Image image,
            GlobeImagePresenter presenter, RenderingContext renderingContext)
        {
            // Unlike the other methods, there is no visibility or null check here, so the
            // presenter must not be null.
            presenter.CurrentContext = renderingContext;
            var result = new RenderingResult(false);
            var drawingVisual = new DrawingVisual(image);

            presenter.Render(image, drawingVisual, result);

            return result;
        }
        #endregion
        /// <summary>
        /// Font size is set from the zoom level before the visibility check, so the presenter must
        /// be a SkiaGlobeTextPointPresenter. Each point is passed to the presenter separately, in
        /// index order.
        /// </summary>
        RenderingResult RenderPortNames(GlobeData.PointCollection pointSet, PresenterBase presenter, RenderingContext renderingContext)
        {

            var result = new RenderingResult(false);

            if (pointSet.PointCount == 0)
            {
                return result;
            }

            (presenter as SkiaGlobeTextPointPresenter).SetFontSizeFromZoomLevel(renderingContext.zoomLevel);

            var visible = presenter.VisibilityCheck();
            if (!visible)
                return result;

            for (int i=0; i< pointSet.PointCount; i++)
            {
                GlobeData.TextPoint tPt = pointSet[i];

                (presenter as IGlobeTextPointPresenter).RenderToLayer(tPt, result);       
            }
            return result;
        }
    }


}
