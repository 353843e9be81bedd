/*
 * Drives annotation point editing from mouse input on the globe viewer, after the constructor
 * subscribes to left down, move, left up and right up. Every handler ignores events that arrive
 * while the latest input came from a touch message. In AnnotationEdit mode, a left press either
 * selects a point, or inserts one on a segment and starts dragging it, or marks a pending insert
 * that the left release completes at the press position. Moves drag the selected point, and a
 * right release opens the annotation editor when a point lies under the cursor.
 */
using Drasavo.Data.Navigation;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using GlobeView = Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using System.Windows;
using System.Windows.Input;

namespace Drasavo.UI.Utils.SkiaUI.MouseHandling
{
    public class MouseHelperEditAnnotations : AbstractInputEditAnnotations
    {
        public MouseHelperEditAnnotations(GlobePresenter presenter, AnnotationsAdorner adorner)
            : base(presenter, adorner)
        {
            // Handlers are attached to the viewer itself, so they fire only for events the viewer
            // raises.
            GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
            GlobeViewer.MouseRightButtonUp += GlobeCanvas_MouseRightButtonUp;
        }

        #region GlobeCanvas Mouse Events

        private void GlobeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }
            if (GlobeViewer.CheckIsMouseOver(e))
            {

                // Kept in StartPoint because the release handler inserts at the press position,
                // not the release position.
                StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.AnnotationEdit)
                {
                    // Insertion is only tried when no existing point was hit.
                    if (!TrySelectedAnnotationPoint(StartPoint))
                    {
                        TryInsertAnnotationPoint(StartPoint);
                    }

                    // The outcome of the two Try calls becomes the drag state that the move
                    // handler acts on.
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
                        // With no hit, the insert is deferred to release, and auto panning may
                        // start meanwhile.
                        MouseDownOperation = MouseDownOperation.InsertAnnotationPointTouch;
                        TryInvokeAutoPanningMouse();
                    }

                }
            }
        }

        private void GlobeCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                var currentPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.AnnotationEdit)
                {
                    if (MouseDownOperation == MouseDownOperation.MoveSelectedPoint)
                    {
                        var point = GlobeViewer.GetGeographicPoint(currentPoint);
                        if (SelectedAnnotationPoint != null)
                        {
                            SelectedAnnotationPoint.Latitude = point.y;
                            // Longitude is normalised, since a dragged position may lie on a
                            // neighbouring copy of the world; latitude is stored as given.
                            SelectedAnnotationPoint.Longitude = GeogPosition.NormalizeLongtitude(point.x);
                        }
                    }
                    // The adorner is redrawn on every move in edit mode, whether or not a point is
                    // being dragged.
                    AnnotationsAdorner.InvalidateVisual();
                }
            }
        }

        private void GlobeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.AnnotationEdit &&
                    MouseDownOperation == MouseDownOperation.InsertAnnotationPointTouch)
                {
                    // Completes the deferred insert from the press at StartPoint.
                    InsertAnnotationPoint(StartPoint);
                }

                // Every release over the viewer clears the selection and the drag state, whatever
                // the tool mode.
                AnnotationsAdorner.Annotations.SelectedAnnotationPoint = null;
                MouseDownOperation = MouseDownOperation.None;
                AnnotationsAdorner.InvalidateVisual();
            }
        }

        private void GlobeCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                // The view factor is applied here, as on left button down, so hit testing uses
                // scaled viewer coordinates.
                StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));

                // Passing true lets the hit test run outside a press operation so the editor can
                // open; this handler does not check the tool mode.
                if (TrySelectedAnnotationPoint(StartPoint, true))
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
