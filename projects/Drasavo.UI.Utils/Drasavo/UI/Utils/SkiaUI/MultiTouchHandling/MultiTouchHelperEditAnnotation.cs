/*
 * Drives annotation point editing from touch input, after the constructor subscribes to
 * JTouch.Instance when one exists. A touch down in AnnotationEdit mode either selects a point, or
 * inserts one on a segment and starts dragging it, or marks a pending insert completed on touch
 * up. Touch moves update the dragged point only on every tenth event and not while pinching. Touch
 * up clears the selection and, unless it just inserted a point, opens the annotation editor for a
 * point under the press position.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using GlobeView = Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using System.Windows;

namespace Drasavo.UI.Utils.SkiaUI.MultiTouchHandling
{
    public class MultiTouchHelperEditAnnotation : AbstractInputEditAnnotations
    {
        public MultiTouchHelperEditAnnotation(GlobePresenter presenter, AnnotationsAdorner adorner)
            : base(presenter, adorner)
        {
            // Without a JTouch instance no handlers are attached and this helper stays inactive.
            if (JTouch.Instance != null)
            {
                JTouch.Instance.TouchDown += GlobeCanvas_TouchDown;
                JTouch.Instance.TouchMove += GlobeCanvas_TouchMove;
                JTouch.Instance.TouchUp += GlobeCanvas_TouchUp;
            }
        }

        #region GlobeCanvas Touch Events

        private void GlobeCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            if (GlobeViewer.CheckIsTouchOver(e))
            {
                // The press position is kept for the touch up handler, which inserts and hit-tests
                // there.
                StartPoint = e.GetTouchPoint(GlobeViewer);
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.AnnotationEdit)
                {
                    if (!TrySelectedAnnotationPoint(StartPoint))
                    {
                        // Insertion is only tried when no existing point was hit.
                        TryInsertAnnotationPoint(StartPoint);
                    }

                    if (MouseDownOperation == MouseDownOperation.SelectPoint)
                    {
                        MouseDownOperation = MouseDownOperation.MoveSelectedPoint;
                    }

                    else if (MouseDownOperation == MouseDownOperation.InsertLinePoint)
                    {
                        // The point is inserted on press and immediately dragged, so the same
                        // gesture places it.
                        InsertAnnotationPoint(StartPoint);
                        MouseDownOperation = MouseDownOperation.MoveSelectedPoint;
                    }
                    else if (MouseDownOperation == MouseDownOperation.None)
                    {
                        // With no hit, the insert waits for touch up, and auto panning may start
                        // meanwhile.
                        MouseDownOperation = MouseDownOperation.InsertAnnotationPointTouch;
                        TryInvokeAutoPanningTouch();
                    }
                }
            }
        }

        private void GlobeCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            // Throttles move handling: counts 1 to 9 are skipped, the tenth event is handled and
            // the count is then reset to 0.
            eventCount++;
            if (GlobeViewer.CheckIsTouchOver(e) && eventCount >= 10 &&
                !IsPinching)
            {
                var currentPoint = e.GetTouchPoint(GlobeViewer);
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.AnnotationEdit)
                {
                    if (MouseDownOperation == MouseDownOperation.MoveSelectedPoint)
                    {
                        GPoint point = GlobeViewer.GetGeographicPoint(currentPoint);
                        if (SelectedAnnotationPoint != null)
                        {
                            SelectedAnnotationPoint.Latitude = (float)point.y;
                            // Longitude is normalised, since a dragged position may lie on a
                            // neighbouring copy of the world; latitude is stored as given.
                            SelectedAnnotationPoint.Longitude = GeogPosition.NormalizeLongtitude((float)point.x);
                        }
                    }
                    AnnotationsAdorner.InvalidateVisual();
                }
            }
            if (eventCount >= 10)
            {
                eventCount = 0;
            }
        }

        private void GlobeCanvas_TouchUp(object sender, TouchEventArgs e)
        {
            if (GlobeViewer.CheckIsTouchOver(e))
            {
                // Becomes false only when this touch up inserted a point, so the editor is not
                // opened for that same tap.
                bool isModified = true;

                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.AnnotationEdit)
                {
                    // A pinch that began after the press cancels the deferred insert.
                    if (MouseDownOperation == MouseDownOperation.InsertAnnotationPointTouch && !IsPinching)
                    {
                        InsertAnnotationPoint(StartPoint);
                        isModified = false;
                    }

                    SelectedAnnotationPoint = null;
                    MouseDownOperation = MouseDownOperation.None;
                    AnnotationsAdorner.InvalidateVisual();
                }

                // Runs after the selection is cleared, so a tap on an existing point reselects it
                // and opens the annotation editor.
                if (isModified && TrySelectedAnnotationPoint(StartPoint, true))
                {
                    if (AnnotationsAdorner.TheAdorner != null && AnnotationsAdorner.TheAdorner.DisplayAnnotationEditor != null)
                    {
                        AnnotationsAdorner.TheAdorner.DisplayAnnotationEditor();
                    }
                }
            }
        }

        #endregion
    }
}
