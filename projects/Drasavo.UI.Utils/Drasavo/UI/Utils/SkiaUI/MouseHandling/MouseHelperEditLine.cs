/*
 * Lets the user edit the selected line on the globe with the mouse while the viewer is in
 * auto-panning mode. A left press picks an existing vertex or an insertion position, and dragging
 * then moves the picked vertex. A press that picks neither starts auto-panning, and its release
 * appends the press position as a new vertex of the selected line. A right-button release over a
 * vertex asks the adorner to show its point editor. MouseDownOperation, StartPoint and
 * SelectedLinePoint carry state from one handler to the next.
 */
using Drasavo.Data.Navigation;
using Drasavo.UI.Utils.Adorners;
using Drasavo.UI.Utils.HelperClasses;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.WPF;
using System.Windows;
using System.Windows.Input;

namespace Drasavo.UI.Utils.SkiaUI.MouseHandling
{
    public class MouseHelperEditLine : AbstractLineEditor
    {
        public MouseHelperEditLine(GlobePresenter presenter, LineAdorner activeLineAdorner)
            : base(presenter, activeLineAdorner)
        {
            GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
            GlobeViewer.MouseRightButtonUp += GlobeCanvas_MouseRightButtonUp;
        }

        void GlobeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!needToHandle(e))
                return;

            StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));

            // These base-class calls set MouseDownOperation, and the branches below act on the
            // value they leave.
            TrySelectedLinePoint(StartPoint, false);

            TryInsertLinePoint(StartPoint);

            // Both picking states become AttemptMoveLine so that following moves drag. An
            // insertion is made at press time, before any drag.
            if (MouseDownOperation == MouseDownOperation.AddPoint)
                MouseDownOperation = MouseDownOperation.AttemptMoveLine; // allow drag
            else if (MouseDownOperation == MouseDownOperation.InsertPoint)
            {
                InsertLinePoint(StartPoint);
                MouseDownOperation = MouseDownOperation.AttemptMoveLine;
            }
            else if (MouseDownOperation == MouseDownOperation.None)
            {
                MouseDownOperation = MouseDownOperation.AutoPanningMouseDown;
                TryInvokeAutoPanningMouse();
            }
        }

        void GlobeCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!needToHandle(e))
                return;

            Point point = ApplyViewFactor(e.GetPosition(GlobeViewer));

            if (MouseDownOperation == MouseDownOperation.AttemptMoveLine)
            {
                Drasavo.IO.Spatial.GPoint geoPt = GlobeViewer.GetGeographicPoint(point);

                if (SelectedLinePoint != null)
                {
                    SelectedLinePoint.Latitude = (float)geoPt.y;
                    // Latitude comes from the y coordinate and longitude from x, and the longitude
                    // is normalized before it is stored.
                    SelectedLinePoint.Longitude =  GeogPosition.NormalizeLongtitude((float)geoPt.x);
                    GlobePresenter.DoUpdateUI();
                }
            }
        }

        void GlobeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!needToHandle(e))
                return;

            // The new vertex uses the press position in StartPoint, not the release position.
            if (MouseDownOperation == MouseDownOperation.AutoPanningMouseDown
                && lineAdorner.LinesCollection.SelectedLine != null)
            {
                var start = GlobeViewer.GetGeographicPoint(StartPoint);

                var point = new LinePoint(start.y, start.x);

                lineAdorner.LinesCollection.SelectedLine.Add(point);
            }

            // Selection and operation are cleared on every handled release, so each press starts
            // from nothing picked.
            SelectedLinePoint = null;

            MouseDownOperation = MouseDownOperation.None;

            e.Handled = true;
        }

        void GlobeCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
                return;

            if (GlobeViewer.CheckIsMouseOver(e))
            {
                // This position is passed through ApplyViewFactor, as in the left-button
                // path.
                StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));

                bool attemptShowLinePointEditor = TrySelectedLinePoint(StartPoint, true);

                // The editor is shown only when a vertex was hit and the adorner has a handler
                // attached.
                if (attemptShowLinePointEditor)
                {
                    if (lineAdorner.DisplayLinePointEditor != null)
                        lineAdorner.DisplayLinePointEditor();
                }
            }
        }

        /// <summary>
        /// All three conditions must hold: the input is not from touch, the pointer is over the
        /// viewer, and the tool mode is AutoPanningMouse. Otherwise the left-button handlers return
        /// without changing any state.
        /// </summary>
        bool needToHandle(MouseEventArgs e)
        {
            return !AbstractInputDevice.LatestIsFromTouchMessage
                && GlobeViewer.CheckIsMouseOver(e)
                && GlobeViewer.MouseToolMode == MouseToolMode.AutoPanningMouse;
        }
    }
}
