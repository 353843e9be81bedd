/*
 * Draws the auto-centre box on the chart canvas as a rectangle with a cross icon in its top-right
 * corner. The rectangle is solid when the box is at least 200 by 200 and dashed when it is
 * smaller. The box is loaded from the router config in the constructor and replaced through SetBox
 * while a gesture runs. When IsGestureActive turns false, the box is written back to config if
 * valid, or rolled back to the last saved box if not. Render draws only while a gesture is active
 * or auto-centring is enabled, and rebuilds closeIcon each time so CloseIconBounds matches the
 * last drawn position.
 */
using SkiaSharp;
using Quamero.SkiaUI.GlobeViewer;
using Drasavo.Data;
using Drasavo.Data.S52;
using static Quamero.SkiaUI.GlobeViewer.ObjectsProvider;
using TVICO = Drasavo.Data.S57.TVICO;
using DcrsEnums = Drasavo.Enavig.DcrsEnums;
using Quamero.Data.S101;
using static Quamero.SkiaUI.S101ENCProvider.S101SkiaExtension;
using Drasavo.IO.NMEA.Instruments;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Permet de tracer un rectangle représentant la boite d'auto-centrage du bateau
    /// Le rectangle doit être créé par un tap gesture particulier avec EditBoxGesture
    /// </summary>
    public class AutoCentreBoxAdorner : AdornerBase
    {
        private readonly GlobePresenter globePresenter;

        SKRect box;
        SKRect boxSaved;  // La boîte vient du fichier de config. Stock ici permet de la restaurer si la nouvelle boîte est invalide
        SKPath closeIcon;

        private readonly int minSize = 200; // Taille minimum de la boîte

        bool isGestureActive;

        public void SetBox(Rect? bounds)
        {
            // A null bounds leaves the current box untouched; assigning Box goes through the
            // setter, which clears the cached icon and requests a redraw.
            if (bounds.HasValue)
            {
                Box = bounds.Value.RectToSKRect();
            }
        }

        public SKRect Box
        {
            get { return box; }
            private set
            {
                box = value;
                // Dropping the icon makes CloseIconBounds empty until the next Render draws the
                // icon at the new position.
                closeIcon = null;
                InvalidateVisual();
            }
        }

        public SKRect CloseIconBounds => closeIcon != null ? closeIcon.Bounds : SKRect.Empty;

        /// <summary>
        /// Si gestureActive alors la boîte est affichée indépendamment
        /// du bouton d'auto-centrage
        /// </summary>
        public bool IsGestureActive
        {
            get { return isGestureActive; }
            set
            {
                isGestureActive = value;

                if (!isGestureActive)  // End of drag - Sauvegarder cette dernière boîte
                {
                    // For example, a 250 by 180 box fails because its height is under 200, so the
                    // saved box is restored through the Box setter, which also forces a redraw.
                    if (IsBoxValid())
                    {
                        boxSaved = box;
                        Rect r = boxSaved.SKRectToRect();
                        InstrumentPanel.TheInstrumentPanel?.RouterConfig.UpdateAutoCentreBox(r);
                    }
                    else
                    {
                        _ = boxSaved;
                        Box = boxSaved;   // Restore last valid box (From config file)
                    }
                }                
            }
        }

        // Colours --------------------------------------------------------
        SKPaint pen = AdornerHelper.PenProvider.Invoke(DcrsEnums.CSP.SOLD_1.ToString(), S52Brush.SDATA1);
        SKPaint penInvalid = AdornerHelper.PenProvider.Invoke(DcrsEnums.CSP.DASH_3.ToString(), S52Brush.SOUNDG1);

        //-----------------------------------------------------------------

        public AutoCentreBoxAdorner(GlobeController globeController) : base(globeController.GlobePresenter)
        {
            this.globePresenter = globeController.GlobePresenter;

            if (InstrumentPanel.TheInstrumentPanel != null)
            {
                var b = InstrumentPanel.TheInstrumentPanel?.RouterConfig.GetAutoCentreBox();
                if (b != null)
                {
                    box = b.Value.RectToSKRect();
                    boxSaved = box;
                }
            }

            AdornerHelper.OnThemeChange += ThemeChanged;
            // Runs the theme handler once at construction; it only rebuilds the pens when
            // OnGetColourFromToken is set, otherwise the field-initialised pens stay in use.
            ThemeChanged("");
        }

        public void ThemeChanged(string theme)
        {
            if (OnGetColourFromToken != null)
            {
                pen = AdornerHelper.PenProvider.Invoke(DcrsEnums.CSP.SOLD_1.ToString(), S52Brush.SDATA1);
                penInvalid = AdornerHelper.PenProvider.Invoke(DcrsEnums.CSP.DASH_3.ToString(), S52Brush.SOUNDG1);
            }
        }

        public void RemoveBox()
        {
            // Both boxes become 0 by 0, so IsBoxValid fails and a later gesture end restores this
            // empty box rather than an older one.
            box = new SKRect();
            boxSaved = new SKRect();
            closeIcon = null;

            // Save in Config file for next time
            InstrumentPanel.TheInstrumentPanel?.RouterConfig.UpdateAutoCentreBox(null);
        }

        /// <summary>
        /// Box Geometry is calculated in World space and scaled to display
        /// </summary>
        public override void Render(SKCanvas canvas)
        {
            var b = box;

            if (InstrumentPanel.TheInstrumentPanel == null)
            {
                return;
            }

            if (IsGestureActive || InstrumentPanel.TheInstrumentPanel.RouterConfig.AutoCentreEnabled)
            {
                var p = IsBoxValid() ? pen : penInvalid;

                // A positive popup width enables the horizontal shift below; while a gesture is
                // active the box is always drawn where it lies.
                double w = globePresenter.PopupWidth * MediaConverter.ViewFactorWidth;

                var b2 = box;
                    
                if (!IsGestureActive && w > 0)
                {
                    double dw = globePresenter.GlobeViewer.VisibleWidth * MediaConverter.ViewFactorWidth;
                    double dh = globePresenter.GlobeViewer.VisibleHeight * MediaConverter.ViewFactorHeight;

                    var vp = new SKRect(0, 0, (float)dw, (float)dh);

                    // Only a box not fully inside the visible area is shifted, and only leftwards.
                    // With a viewport 800 wide, a box at Left 700 and width 300 overlaps by 100,
                    // so dx is 200 and it moves to Left 500. With no overlap, Left 900 and width
                    // 300 give dx = 1200 - 800 = 400, again Left 500.
                    if (!vp.Contains(b2))
                    {
                        var r = SKRect.Intersect(vp, b2);
                        double dx = r.IsEmpty ? (b2.Left + b2.Width) - vp.Width : b2.Width - r.Width;
                        var b3 = SKRect.Create((float)(b2.Left - dx), b2.Top, b2.Width, b2.Height);

                        canvas.DrawRect(b3, p);

                        closeIcon = CreateCloseIconGeometry(b3);
                        canvas.DrawPath(closeIcon, p);
                        // Returning here skips drawing the unshifted box, so only the shifted copy
                        // is visible and CloseIconBounds follows it.
                        return;
                    }
                }

                canvas.DrawRect(box, p);

                closeIcon = CreateCloseIconGeometry(b2);
                canvas.DrawPath(closeIcon, p);
            }
        }

        private bool IsBoxValid()
        {
            var b = box;
            // Both sides must reach minSize; a side of exactly 200 counts as valid.
            return b.Width >= minSize && b.Height >= minSize;
        }

        private SKPath CreateCloseIconGeometry(SKRect box)
        {
            // The button is a 30-unit square at the box's top-right corner; insetting it by 5 on
            // each side leaves a 20 by 20 area crossed by its two diagonals.
            var button = new SKRect(box.Right - 30, box.Top, box.Right, box.Top + 30);
            float size = 5;

            var p = new SKRect(button.Left + size, button.Top + size, button.Right - size, button.Bottom - size);
            var path = new SKPath();

            path.MoveTo(p.Left, p.Top);
            path.LineTo(p.Right, p.Bottom);

            path.MoveTo(p.Left, p.Bottom);
            path.LineTo(p.Right, p.Top);
            return path;
        }
    }
}
