/*
 * Base adorner tied to one GIS view: DoUpdate runs the optional OnUpdate callback and then marks
 * the adorner as needing a refresh through InvalidateVisual, and subclasses override Render to
 * draw on a SkiaSharp canvas.
 */
using Drasavo.Data.General;
using Quamero.GlobeViewer.GlobeView;
using S = System.Numerics;
using SkiaSharp;
using System;

namespace Quamero.SkiaUI.GlobeViewer
{
    public class AdornerBase : IAdorner
    {
        public System.Action OnUpdate
        {
            get;
            set;
        }

        public virtual bool IsEnabled
        {
            get;
            set;
        } = true;

        public AdornerBase(IGISView gISView)
        {
            GISView = gISView;
        }

        /// <summary>
        /// The callback runs first, so anything it changes is covered by the refresh flag set
        /// afterwards.
        /// </summary>
        public virtual void DoUpdate()
        {
            OnUpdate?.Invoke();
            InvalidateVisual();
        }

        public bool RefreshRequired
        {
            get;
            set;
        }

        public virtual void Render(SKCanvas skCanvas)
        {

        }

        public void InvalidateVisual()
        {
            // Only sets a flag; nothing is redrawn here.
            RefreshRequired = true;
        }

        public virtual void RefreshAdorner()
        {
            InvalidateVisual();
        }

        public IGISView GISView
        {
            get;
            private set;
        }
        /// <summary>
        /// Disposes the paint's path effect and then the paint itself, and ignores a null paint, so
        /// callers can pass a paint that was never created.
        /// </summary>
        public static void SafeDispose(SKPaint sKPaint)
        {
            if (sKPaint != null)
            {
                if (sKPaint.PathEffect != null)
                {
                    sKPaint.PathEffect.Dispose();
                }
                sKPaint.Dispose();
            }
        }
    }
}
