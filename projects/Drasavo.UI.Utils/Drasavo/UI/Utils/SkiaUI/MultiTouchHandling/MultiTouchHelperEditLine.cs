/*
 * Edits the selected line of a LineAdorner from touch input through the selection and insertion
 * logic it inherits. A static weak table keeps one subscribed editor per presenter: a new editor
 * detaches the previous one's JTouch handlers before attaching its own. In LineEdit mode, a touch
 * down selects a vertex or inserts a point on a segment and starts dragging it; with no hit, touch
 * up appends the press position to the end of the line. Outside LineEdit mode, touch up opens the
 * point editor for a vertex near the press.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using Drasavo.UI.Utils.Adorners;
using Quamero.GlobeViewer.GlobeView;
using GlobeView = Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Drasavo.UI.Utils.SkiaUI.MultiTouchHandling
{
    public class MultiTouchHelperEditLine : AbstractLineEditor
    {
        /// <summary>
        /// ConditionalWeakTable does not keep a presenter alive, so an entry goes away with its
        /// presenter.
        /// </summary>
        private static readonly ConditionalWeakTable<GlobePresenter, MultiTouchHelperEditLine> activeEditors =
            new ConditionalWeakTable<GlobePresenter, MultiTouchHelperEditLine>();

        public MultiTouchHelperEditLine(GlobePresenter presenter, LineAdorner activeLineAdorner)
            : base(presenter, activeLineAdorner)
        {
            // With no JTouch instance, nothing is subscribed or registered.
            if (JTouch.Instance != null)
            {
                // A null presenter skips registration, yet the handlers below are still attached.
                if (presenter != null)
                {
                    MultiTouchHelperEditLine previous;
                    // Without this, the previous editor for the same presenter would stay
                    // subscribed and both would act on every touch.
                    if (activeEditors.TryGetValue(presenter, out previous))
                    {
                        JTouch.Instance.TouchDown -= previous.GlobeCanvas_TouchDown;
                        JTouch.Instance.TouchMove -= previous.GlobeCanvas_TouchMove;
                        JTouch.Instance.TouchUp -= previous.GlobeCanvas_TouchUp;
                        activeEditors.Remove(presenter);
                    }
                    activeEditors.Add(presenter, this);
                }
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
                StartPoint = ApplyViewFactor(e.GetTouchPoint(GlobeViewer));
                if ( GlobeViewer.MouseToolMode== GlobeView.MouseToolMode.LineEdit)
                {
                    // Both calls run: a vertex hit sets SelectPoint, which makes
                    // TryInsertLinePoint skip its segment search.
                    TrySelectedLinePoint(StartPoint);
                    TryInsertLinePoint(StartPoint);

                    if (MouseDownOperation == MouseDownOperation.SelectPoint)
                    {
                        MouseDownOperation = MouseDownOperation.MoveSelectedPoint;
                    }
                    else if (MouseDownOperation == MouseDownOperation.InsertLinePoint)
                    {
                        // The point is inserted on press and immediately dragged, so the same
                        // gesture places it.
                        InsertLinePoint(StartPoint);
                        MouseDownOperation = MouseDownOperation.MoveSelectedPoint;
                    }
                    else if (MouseDownOperation == MouseDownOperation.None)
                    {
                        // With no hit, touch up appends a new point, and auto panning may start
                        // meanwhile.
                        MouseDownOperation = MouseDownOperation.InsertLinePointTouch;
                        TryInvokeAutoPanningTouch();
                    }

                }
            }
        }

        private void GlobeCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            eventCount++;
            // Only the tenth event is handled. After a drag update the return skips the reset, so
            // the next event takes the count to 11, is ignored and resets it; during a drag, one
            // move in eleven updates the point.
            if (GlobeViewer.CheckIsTouchOver(e) && eventCount == 10 &&
                !IsPinching)
            {
                var currentPoint = ApplyViewFactor(e.GetTouchPoint(GlobeViewer));
                if ( GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.LineEdit)
                {
                    if (MouseDownOperation == MouseDownOperation.MoveSelectedPoint)
                    {
                        GPoint point = GlobeViewer.GetGeographicPoint(currentPoint);
                        if (SelectedLinePoint != null)
                        {
                            SelectedLinePoint.Latitude = (float)point.y;
                            // Longitude is normalised, since a dragged position may lie on a
                            // neighbouring copy of the world; latitude is stored as given.
                            SelectedLinePoint.Longitude = GeogPosition.NormalizeLongtitude((float)point.x);
                            GlobePresenter.DoUpdateUI();
                            return;
                        }
                    }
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
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.LineEdit)
                {
                    // A pinch that began after the press cancels the append.
                    if (MouseDownOperation == MouseDownOperation.InsertLinePointTouch && !IsPinching)
                    {
                        if (lineAdorner.LinesCollection.SelectedLine != null)
                        {
                            GPoint point = GlobeViewer.GetGeographicPoint(StartPoint);
                            // Built from y then x of the geographic point, and appended to the end
                            // of the line rather than inserted.
                            var newLinePoint = new LinePoint(point.y, point.x);
                            lineAdorner.LinesCollection.SelectedLine.Add(newLinePoint);
                        }
                    }
                }
                else if (TrySelectedLinePoint(StartPoint, true))
                {
                    if (lineAdorner.DisplayLinePointEditor != null)
                    {
                        lineAdorner.DisplayLinePointEditor();
                    }
                }
            }
            // Runs on every touch up, even one outside the viewer, ending any drag and clearing
            // the selected vertex.
            SelectedLinePoint = null;
            MouseDownOperation = MouseDownOperation.None;
        }

        #endregion

    }
}
