/*
 * Lets the right mouse button draw a zoom box on the globe viewer whatever tool is active. A press
 * saves the current tool mode and switches to Zoom, moves stretch the SelectionSquareAdorner
 * rectangle from StartPoint to the pointer, and a release after at least one move asks the
 * presenter to fit the view to the box. EndRightZoom hides the rectangle, restores the saved tool
 * mode and cursor, and returns MouseDownOperation to MouseDown. It runs on every release not
 * flagged as touch, and on a move seen after the button was released elsewhere.
 */
using Quamero.SkiaUI.GlobeViewer;
using Quamero.SkiaUI.Utils.Adorners;
using System.Numerics;
using System.Windows;
using System.Windows.Input;
using SkiaSharp;
using GlobeView = Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.WPF
{
    public class MouseHelperZoomPanRightButton : AbstractInputDevice
    {
        private SelectionSquareAdorner selectionSqaureAdorner;
        /// <summary>
        /// Tool mode active before the right-button press, restored when the zoom ends.
        /// </summary>
        private GlobeView.MouseToolMode originalMouseMode;
        /// <summary>
        /// True from a right press over the viewer until EndRightZoom, which restores the saved
        /// mode and clears it.
        /// </summary>
        private bool rightZoomActive;

        public MouseHelperZoomPanRightButton(Quamero.SkiaUI.Utils.GlobeViewer globeViewer, SelectionSquareAdorner selectionSqaureAdorner)
             : base(globeViewer.Presenter)
        {
            this.selectionSqaureAdorner = selectionSqaureAdorner;

            this.GlobeViewer.MouseRightButtonDown += GlobeCanvas_MouseButtonDown;
            this.GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            this.GlobeViewer.MouseRightButtonUp += GlobeCanvas_MouseButtonUp;
        }


        public SelectionSquareAdorner SelectionSquareAdorner
        {
            get { return selectionSqaureAdorner; }
        }

        // zoom with right mouse button alone
        private void GlobeCanvas_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                // Saved before switching, so the user's own tool returns after the zoom.
                originalMouseMode = this.GlobeViewer.MouseToolMode;
                this.GlobeViewer.MouseToolMode = GlobeView.MouseToolMode.Zoom;
                rightZoomActive = true;

                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.Zoom || this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.ZoomPan)
                {
                    // Anchor corner of the box; the state moves to RubberBandElement only from
                    // idle MouseDown.
                    StartPoint = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                    if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.RubberBandElement;
                    }
                }
            }
        }

        private void GlobeCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Set before the touch check, so touch-promoted moves still mark the pointer as
            // moving.
            this.GlobeViewer.PointerIsMoving = true;

            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }

            // A release off the viewer never reaches MouseButtonUp (MouseHelperDefault drops the
            // capture when the pointer leaves), so a move with the button up ends the box.
            if (rightZoomActive && e.RightButton == MouseButtonState.Released)
            {
                EndRightZoom();
                return;
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.Zoom || this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.ZoomPan)
                {
                    var localMousePosition = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                    // The first move turns RubberBandElement into PositionChange, which the
                    // release needs before it zooms.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.RubberBandElement)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.PositionChange;
                    }

                    // Corners are StartPoint and the pointer in drag order, so left exceeds right
                    // when dragging leftward, and top exceeds bottom when dragging upward.
                    var rect = new SKRect((float)StartPoint.X, (float)StartPoint.Y, (float)localMousePosition.X, (float)localMousePosition.Y);
                    this.SelectionSquareAdorner.Rectangle = rect;
                }
            }
        }

        private void GlobeCanvas_MouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }
            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.Zoom || this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.ZoomPan)
                {
                    // A press and release with no move in between stays in RubberBandElement and
                    // does not zoom.
                    EndPoint = ApplyViewFactor(e.GetPosition(this.GlobeViewer));

                    if (MouseDownOperation == GlobeView.MouseDownOperation.PositionChange)
                    {
                        var vsp = new Vector2((float)StartPoint.X, (float)StartPoint.Y);
                        var vep = new Vector2((float)EndPoint.X, (float)EndPoint.Y);

                        // Both corners are passed to FitView, end point first.
                        GlobeViewer.Presenter.FitView(vep, vsp);
                    }

                    // Restored here on a release over the globe; a release elsewhere is
                    // handled by EndRightZoom on the next move.
                    this.GlobeViewer.MouseToolMode = originalMouseMode;
                    GlobeViewer.SetCursor();
                    StartPoint = new System.Windows.Point(0, 0);
                }
            }

            // Runs for every release that is not flagged as touch, including ones off the viewer,
            // so the box is cleared and the state reset.
            EndRightZoom();
        }

        private void EndRightZoom()
        {
            // always dissapear the box and update
            {
                // A zero-sized rectangle hides the box.
                var rect = new SKRect(0, 0, 0, 0);
                this.SelectionSquareAdorner.Rectangle = rect;
            }

            if (rightZoomActive)
            {
                rightZoomActive = false;
                this.GlobeViewer.MouseToolMode = originalMouseMode;
                GlobeViewer.SetCursor();
                StartPoint = new System.Windows.Point(0, 0);
            }

            // Reset even when no right zoom was active.
            MouseDownOperation = GlobeView.MouseDownOperation.MouseDown;
        }
    }
}
