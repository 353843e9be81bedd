/*
 * Draws a fixed-size black cross hair at the centre of the map area, using a pen made once in the
 * constructor and reused on every render; when the view is a GlobePresenter, its popup width is
 * excluded from that area.
 */
using Drasavo.Data.S52;
using Drasavo.IO.Spatial;

using Quamero.SkiaUI.GlobeViewer;


using SkiaSharp;

using System;
using System.Numerics;

namespace Quamero.SkiaUI.Utils.Adorners
{

    public class CrossHairAdorner : AdornerBase
    {
        /// <summary>
        /// Public, so callers can replace or restyle the pen; DrawCrossHair uses whatever is set at
        /// render time.
        /// </summary>
        public SKPaint CrossHairPen { get; set; }

        public CrossHairAdorner(Quamero.GlobeViewer.GlobeView.IGISView gISView) : base(gISView)
        {
            CrossHairPen = AdornerHelper.PenProvider("SOLD-8", Drasavo.Data.S52.S52Brush.Black);
            CrossHairPen.IsStroke = true;
        }

        public override void Render(SKCanvas sKCanvas)
        {
            if (IsEnabled)
                DrawCrossHair(sKCanvas);
        }

        private void DrawCrossHair(SKCanvas sKCanvas)
        {
            try
            {
                double popupWidth = 0;
                // Only a GlobePresenter reports a popup width; any other view leaves it at zero.
                var gv = this.GISView as GlobePresenter;
                if (gv != null)
                    popupWidth = gv.PopupWidth;

                Drasavo.IO.Spatial.GBounds rect = this.GISView.GetPixelBounds();
                // Popup width is taken off the right edge before halving: left 0, right 1000,
                // popup 200 gives centerX (1000 − 200 − 0) / 2 = 400.
                double centerX = (rect.right - popupWidth - rect.left) / 2; // Center X
                double centerY = (rect.top - rect.bottom) / 2; // Center Y
                // Arms run from 10 to 50 pixels out from the centre on each side, leaving a
                // 20-pixel gap across the middle.
                float outerRadius = 50f; // Outer radius for the cross
                float innerRadius = 10f; // Inner radius for the cross
                SKPoint center = new SKPoint((float)centerX, (float)centerY);
                // Define the four pairs of points for each line
                SKPoint start_LeftInner = new SKPoint(center.X - innerRadius, center.Y);
                SKPoint start_LeftOuter = new SKPoint(center.X - outerRadius, center.Y);

                SKPoint start_RightInner = new SKPoint(center.X + innerRadius, center.Y);
                SKPoint start_RightOuter = new SKPoint(center.X + outerRadius, center.Y);

                SKPoint start_TopInner = new SKPoint(center.X, center.Y - innerRadius);
                SKPoint start_TopOuter = new SKPoint(center.X, center.Y - outerRadius);

                SKPoint start_BottomInner = new SKPoint(center.X, center.Y + innerRadius);
                SKPoint start_BottomOuter = new SKPoint(center.X, center.Y + outerRadius);


                AdornerHelper.PlotLine(sKCanvas, CrossHairPen, start_LeftInner, start_LeftOuter);
                AdornerHelper.PlotLine(sKCanvas, CrossHairPen, start_RightInner, start_RightOuter);
                AdornerHelper.PlotLine(sKCanvas, CrossHairPen, start_TopInner, start_TopOuter);
                AdornerHelper.PlotLine(sKCanvas, CrossHairPen, start_BottomInner, start_BottomOuter);
            }
            catch (Exception ex)
            {
                // Exceptions go to ExceptionHandler rather than propagating, so a failed draw
                // loses the cross hair only for that frame.
                new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }


    }
}
