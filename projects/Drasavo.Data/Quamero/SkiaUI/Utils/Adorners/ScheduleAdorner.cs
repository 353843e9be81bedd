/*
 * Draws a route's schedule preview on the globe: the position and heading the route reports for
 * its preview time. These appear as an own-ship symbol with a leader line and a UTC timestamp
 * label. Drawing happens only while the adorner is enabled and a route is set.
 */
using static Quamero.GlobeViewer.GlobeView.GlobeData;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S101ENCProvider;
using Quamero.SkiaUI.S57ENCProvider;
using Drasavo.Data.Navigation;
using SkiaSharp;
using System.Globalization;
using System.Numerics;

namespace Quamero.SkiaUI.Utils.Adorners
{
    public class ScheduleAdorner : AdornerBase
    {
        private GlobePresenter presenter;
        public ScheduleAdorner(GlobePresenter presenter, Route route) : base(presenter)
        {
            this.presenter = presenter;
            this.ActiveRoute = route;
        }

        public Route ActiveRoute { get; set; }

        public void ThemeChanged(string theme)
        {
        }

        /// <summary>
        /// Returns a new black paint whose alpha comes from the transparency value. The caller owns
        /// the paint and disposes it.
        /// </summary>
        public SKPaint CreatePanelBackgroundPaint(int transparency = 80)
        {
            return new SKPaint
            {
                Color = SKColors.Black.WithAlpha(SkiaHelperExtensions.GetAlpha(transparency))
            };
        }

        public override void Render(SKCanvas sKCanvas)
        {
            if ((IsEnabled == true) && (ActiveRoute != null))
            {
                PlotSchedule(sKCanvas);
            }
        }

        /// <summary>
        /// Each access builds a new typeface from the family name.
        /// </summary>
        private SKTypeface TypeFace
        {
            get { return SKTypeface.FromFamilyName("Arial", SKFontStyleWeight.Bold, SKFontStyleWidth.ExtraExpanded, SKFontStyleSlant.Italic); }
        }

        /// <summary>
        /// Draws nothing when the route reports no preview position. The return value is always 0.
        /// </summary>
        private float PlotSchedule(SKCanvas sKCanvas)
        {
            (GeogPosition point, double speedHeading) = this.ActiveRoute.GetSchedulePreViewPosition();

            if (point != null)
            {
                // Converts the geographic preview position to screen pixels.
                Vector2 position = base.GISView.GetPixelPoint(point.Point);
                // Use SkiaSharp's SKColor.Parse
                using (var boxBorderPaint = new SKPaint
                {
                    Color = SKColor.Parse("#a222"),
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 1.4f
                })
                using (var textPaint = new SKPaint { Color = boxBorderPaint.Color })
                using (var labelFont = new SKFont(TypeFace, 25f, 1, 0))
                {
                    // Invariant culture keeps the timestamp format fixed whatever the user's
                    // locale.
                    var text = ActiveRoute.PreViewDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " (UTC)";
                    // The label corner sits 20 pixels right of and below the position and is
                    // joined to it by a line. The text baseline is 12 pixels below that corner.
                    var textOffset = new SKPoint { X = position.X + 20, Y = position.Y + 20 };

                    sKCanvas.DrawLine((SKPoint)position, textOffset, boxBorderPaint);
                    sKCanvas.DrawText(text, textOffset.X, textOffset.Y + 12, labelFont, textPaint);

                    // The symbol is placed by latitude and longitude and rotated by the reported
                    // heading.
                    var textPoint = new TextPoint(point.Latitude, point.Longitude);

                    ((SimpleSymbolPresenter)AdornerHelper.GetWayPointRotationPresenter("OWNSHP05", speedHeading))
                        .RenderToScreen(sKCanvas, textPoint);
                }
            }

            return 0f;
        }

        public GlobePresenter Presenter 
        { 
            get
            {
                return this.presenter;
            }
        }
    }
}
