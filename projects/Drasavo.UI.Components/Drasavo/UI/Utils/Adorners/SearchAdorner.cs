/*
 * Draws a fixed-size ring at the pick report's position. Setting either IsVisible or
 * SearchPosition invalidates the adorner, and Render draws only when it is visible, has a position
 * and has a view. The constructor makes each new instance the static TheAdorner.
 */
using Drasavo.Data.Navigation;
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;
using Quamero.SkiaUI.GlobeViewer;
using SkiaSharp;

namespace Drasavo.UI.Utils.Adorners
{
    /// <summary>
    /// Marks the position of the pick report (SearchResultsPanel) on the chart with a ring. The
    /// most recently built adorner is TheAdorner.
    /// </summary>
    public class SearchAdorner : AdornerBase
    {
        /// <summary>
        /// The radius is in screen pixels because the circle is drawn on canvas coordinates, so the
        /// ring keeps the same size at every zoom.
        /// </summary>
        private const float RingRadius = 12f;

        private bool isVisible;
        private GeogPosition searchPosition;

        public SearchAdorner(GlobePresenter presenter) : base(presenter)
        {
            TheAdorner = this;
        }

        // ---
        public static SearchAdorner TheAdorner { get; private set; }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                // Every assignment redraws, even when the value is unchanged.
                InvalidateVisual();
            }
        }

        public GeogPosition SearchPosition
        {
            get
            {
                return searchPosition;
            }
            set
            {
                searchPosition = value;
                // Assigning null removes the ring on the next render, since Render returns early
                // without a position.
                InvalidateVisual();
            }
        }

        // ---
        public override void Render(SKCanvas canvas)
        {
            if (!isVisible || searchPosition == null || GISView == null)
            {
                return;
            }

            // GPoint takes longitude first (x) and latitude second (y), the reverse of the usual
            // lat/long order.
            var pixel = GISView.GetPixelPoint(new GPoint(searchPosition.Longitude, searchPosition.Latitude));
            // The ring is drawn with the "SOLD-1" pen in the S52 CURSR colour.
            canvas.DrawCircle(pixel.X, pixel.Y, RingRadius, AdornerHelper.PenProvider("SOLD-1", S52Brush.CURSR));
        }
    }
}
