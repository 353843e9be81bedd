using System;
using System.Numerics;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.S57ENCProvider;
using SkiaSharp;

namespace Drasavo.UI.Utils.Adorners
{
    /// <summary>
    /// Draws the visible points of the annotations collection (their S-57 symbol and display
    /// text) and holds the collection that the annotation helpers and panels edit. The most
    /// recently built adorner is TheAdorner.
    /// </summary>
    public class AnnotationsAdorner : AdornerBase
    {
        private Annotations annotations;

        public AnnotationsAdorner(GlobePresenter presenter) : base(presenter)
        {
            TheAdorner = this;
        }

        // ---
        public static AnnotationsAdorner TheAdorner { get; private set; }

        public Annotations Annotations
        {
            get
            {
                return annotations;
            }
            set
            {
                annotations = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Opens the editor of the selected annotation point (set by the host).
        /// </summary>
        public Action DisplayAnnotationEditor { get; set; }

        // ---
        public override void Render(SKCanvas canvas)
        {
            if (annotations == null || GISView == null)
            {
                return;
            }

            foreach (AnnotationPoint annotationPoint in annotations)
            {
                if (!annotationPoint.IsVisible)
                {
                    continue;
                }

                // One failing point does not stop the others from being drawn.
                try
                {
                    Vector2 p = GISView.GetPixelPoint(annotationPoint.Point);
                    SKPicture symbol = ENCTheme.SymbolAsDrawing(annotationPoint.S57Symbol, 0);
                    if (symbol != null)
                    {
                        canvas.DrawPicture(symbol, p.X, p.Y);
                    }

                    if (!string.IsNullOrEmpty(annotationPoint.DisplayText))
                    {
                        AdornerHelper.PlotPointText(canvas, AdornerHelper.GetFormattedText(annotationPoint.DisplayText, AdornerHelper.OverlayTextFontSize),
                            new SKPoint(p.X, p.Y), AdornerHelper.TextOffset, -AdornerHelper.TextOffset);
                    }
                }
                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }
            }
        }
    }
}
