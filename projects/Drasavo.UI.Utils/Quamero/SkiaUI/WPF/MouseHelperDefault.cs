/*
 * Turns left-button mouse events on the globe viewer into changes to input state held by the base
 * class. Button down records the press position and, for tool modes outside a fixed list, sets a
 * selection flag when no press operation is under way. Button up resets the press operation for
 * those same modes, clears the press position, releases capture, moves auto-routing from its
 * MouseDown to its MouseUp state and gives the viewer keyboard focus. Each handler returns early
 * while the latest input is marked as coming from touch.
 */
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Quamero.SkiaUI.WPF
{
    public class MouseHelperDefault : AbstractInputDevice
    {
        public MouseHelperDefault(GlobePresenter presenter) : base(presenter)
        {
            GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
        }

        private void GlobeCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Press handling is skipped while the touch flag is set, so neither the start position
            // nor the selection flag is touched.
            if (LatestIsFromTouchMessage) return;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                StartPoint = e.GetPosition(GlobeViewer);
                // For example, in ZoomBox mode only StartPoint changes, while an unlisted mode
                // with MouseDownOperation.Nothing also sets SelectItemFlag.
                switch (GlobeViewer.MouseToolMode)
                {
                    case MouseToolMode.ZoomBox:
                    case MouseToolMode.CreateRange:
                    case MouseToolMode.MoveRouteOrPoint:
                    case MouseToolMode.AutoR2Me:
                    case MouseToolMode.SelectItem:
                        break;
                    default:
                        if (MouseDownOperation == MouseDownOperation.Nothing)
                        {
                            SelectItemFlag = true;
                        }
                        break;
                }
            }
        }

        private void GlobeCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // This is set before the touch check, so moves that arrive with the touch flag set
            // still mark the pointer as moving.
            GlobeViewer.PointerIsMoving = true;
            if (LatestIsFromTouchMessage) return;
            _ = GlobeViewer.MousePointNormalised;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                Point nowPoint = e.GetPosition(GlobeViewer);
                Drasavo.IO.Spatial.GPoint g = GlobeViewer.GetGeographicPoint(nowPoint);
                switch (GlobeViewer.MouseToolMode)
                {
                    case MouseToolMode.ZoomBox:
                        break;

                    case MouseToolMode.CreateRange:
                        break;

                    case MouseToolMode.MoveRouteOrPoint:
                        break;

                    case MouseToolMode.AutoR2Me:
                        break;
                }
            }
            else
            {
                // When the pointer has left the viewer, mouse capture is given up.
                GlobeViewer.ReleaseMouseCapture();
            }
        }

        private void GlobeCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LatestIsFromTouchMessage) return;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                switch (GlobeViewer.MouseToolMode)
                {
                    case MouseToolMode.ZoomBox:
                    case MouseToolMode.CreateRange:
                    case MouseToolMode.MoveRouteOrPoint:
                    case MouseToolMode.AutoR2Me:
                    case MouseToolMode.SelectItem:
                        break;
                    default:
                        // Uses the same mode list as the press handler, so only presses that could
                        // set SelectItemFlag reset the operation here.
                        MouseDownOperation = MouseDownOperation.Nothing;
                        break;
                }
            }
            // The reset, capture release and focus steps run even when the pointer is not over the
            // viewer.
            StartPoint = new Point(0.0, 0.0);
            GlobeViewer.ReleaseMouseCapture();
            // Only the MouseDown state advances; any other auto-route state is left as it is.
            if (AutoRouteMode == AutoRouteMode.MouseDown)
            {
                AutoRouteMode = AutoRouteMode.MouseUp;
            }
            // WPF's Focus only succeeds on a focusable element, so the flag is set before the
            // call.
            GlobeViewer.Focusable = true;
            GlobeViewer.Focus();
            bool focused = GlobeViewer.IsFocused;
        }
    }
}
