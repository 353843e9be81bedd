using Drasavo.Data.Navigation;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using SkiaSharp;
using System.Windows;

namespace Drasavo.UI.Utils.SkiaUI
{
    /// <summary>
    /// Shared editor logic for annotation points (selection and insertion), used by the mouse and
    /// touch annotation helpers on the collection held by the annotations adorner.
    /// </summary>
    public abstract class AbstractInputEditAnnotations : AbstractMultiTouchHelper
    {
        public AbstractInputEditAnnotations(GlobePresenter presenter, AnnotationsAdorner adorner)
            : base(presenter)
        {
            AnnotationsAdorner = adorner;
        }

        // ---
        public AnnotationsAdorner AnnotationsAdorner { get; private set; }

        /// <summary>
        /// The collection's own selected point; null, and setting it does nothing, while the
        /// adorner holds no collection.
        /// </summary>
        public AnnotationPoint SelectedAnnotationPoint
        {
            get
            {
                return AnnotationsAdorner.Annotations?.SelectedAnnotationPoint;
            }
            set
            {
                if (AnnotationsAdorner.Annotations != null)
                {
                    AnnotationsAdorner.Annotations.SelectedAnnotationPoint = value;
                }
            }
        }

        // ---
        /// <summary>
        /// Selects the nearest annotation point within AdornerHelper.Proximity of the position.
        /// Only the annotation tool with no operation running may select, unless displayEditor
        /// asks for it (right click or touch up).
        /// </summary>
        public bool TrySelectedAnnotationPoint(Point currentPoint, bool displayEditor = false)
        {
            bool isAnnotationTool = GlobeViewer.MouseToolMode == MouseToolMode.AnnotationEdit && MouseDownOperation == MouseDownOperation.None;
            Annotations annotations = AnnotationsAdorner.Annotations;
            if (annotations == null)
            {
                return false;
            }

            annotations.SelectedAnnotationPoint = null;
            if (!displayEditor && !isAnnotationTool)
            {
                return false;
            }

            double nearest = double.MaxValue;
            AnnotationPoint selected = null;
            foreach (AnnotationPoint annotationPoint in annotations)
            {
                var pixelPoint = GISView.GetPixelPoint(annotationPoint.Point);
                double distance = AdornerHelper.DistanceBetween(new SKPoint((float)currentPoint.X, (float)currentPoint.Y), new SKPoint(pixelPoint.X, pixelPoint.Y));
                if (distance < AdornerHelper.Proximity && distance < nearest)
                {
                    nearest = distance;
                    selected = annotationPoint;
                }
            }

            if (selected == null)
            {
                return false;
            }

            annotations.SelectedAnnotationPoint = selected;
            MouseDownOperation = MouseDownOperation.SelectPoint;
            return true;
        }

        /// <summary>
        /// Annotation points are drawn unconnected, so no segment can be hit: this only clears an
        /// insert left from an earlier touch, and the tap then adds a new point where it was made.
        /// </summary>
        public void TryInsertAnnotationPoint(Point point)
        {
            if (GlobeViewer.MouseToolMode != MouseToolMode.AnnotationEdit) { return; }

            if (MouseDownOperation == MouseDownOperation.InsertLinePoint)
            {
                MouseDownOperation = MouseDownOperation.None;
            }
        }

        /// <summary>
        /// Adds an annotation point at the position and selects it, so it can be dragged at once.
        /// </summary>
        public void InsertAnnotationPoint(Point currentPoint)
        {
            Annotations annotations = AnnotationsAdorner.Annotations;
            if (annotations == null)
            {
                return;
            }

            var point = GlobeViewer.GetGeographicPoint(currentPoint);
            annotations.SelectedAnnotationPoint = annotations.AddAnnotationPoint(point.y, point.x);
            AnnotationsAdorner.InvalidateVisual();
        }
    }
}
