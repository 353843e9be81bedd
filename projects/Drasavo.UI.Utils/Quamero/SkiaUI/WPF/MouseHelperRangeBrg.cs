/*
 * Drives a RangeBearingAdorner from left-button presses, moves and releases over the globe viewer,
 * in one of two tool modes. In RangeBearingEventRaise, qualifying presses add points to the
 * adorner one by one. In RangeBearingBoth, a press sets FromPoint, moves drag ToPoint, a release
 * fixes it, and a later release clears it. MouseDownOperation carries the state between the
 * handlers (MouseDown, RubberBandElement, PositionChange, ElementComplete), and PlotComplete
 * returns both it and the adorner to their starting state.
 */
using Quamero.SkiaUI.Utils.Adorners;
using Quamero.SkiaUI.GlobeViewer;
using System.Windows;
using System.Windows.Input;
using GlobeView = Quamero.GlobeViewer.GlobeView;


namespace Quamero.SkiaUI.WPF
{
    public class MouseHelperRangeBrg : AbstractInputDevice
    {
        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created instance.
        /// </summary>
        public static MouseHelperRangeBrg MouseHandler;
        private readonly RangeBearingAdorner rangeBearingAdorner;

        public MouseHelperRangeBrg(GlobePresenter presenter, RangeBearingAdorner rangeBearingAdorner)
            : base(presenter)
        {
            this.rangeBearingAdorner = rangeBearingAdorner;
            this.GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            this.GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            this.GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
            MouseHandler = this;
        }

        public RangeBearingAdorner RangeBearingAdorner
        {
            get { return rangeBearingAdorner; }
        }

        private void GlobeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse events that the base class marks as coming from touch are ignored.
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                // The same view-adjusted position is stored as StartPoint and converted to the
                // adorner's point type.
                this.StartPoint = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                var mp = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                var np = new Drasavo.Data.Point(mp.X, mp.Y);

                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.RangeBearingEventRaise)
                {
                    // The adorner is told the current tool mode on every press, since PlotComplete
                    // switches it to RangeBearingEventRaise.
                    RangeBearingAdorner.SetMouseMode(this.GlobeViewer.MouseToolMode);
                    // When the adorner asks for a reset, the previous measurement is cleared and
                    // the state returned to MouseDown before this press is handled, so this press
                    // starts a fresh one.
                    if (RangeBearingAdorner.ResetPoints)
                    {
                        PlotComplete();
                        RangeBearingAdorner.InvalidateVisual();
                    }

                    // The first point moves the state to RubberBandElement. A later press adds a
                    // point only once a move has turned the state into PositionChange, so a second
                    // press with no move in between adds nothing.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.RubberBandElement;
                        RangeBearingAdorner.AddPoint(np);
                        RangeBearingAdorner.InvalidateVisual();
                    }
                    else if (MouseDownOperation == GlobeView.MouseDownOperation.PositionChange)
                    {
                        RangeBearingAdorner.AddPoint(np);
                        RangeBearingAdorner.InvalidateVisual();
                    }
                }
                else if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.RangeBearingBoth)
                {
                    RangeBearingAdorner.SetMouseMode(this.GlobeViewer.MouseToolMode);
                    // Only an idle press sets FromPoint; while a finished measurement is shown
                    // (ElementComplete), presses here do nothing.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.RubberBandElement;
                        RangeBearingAdorner.FromPoint = np;
                        RangeBearingAdorner.InvalidateVisual();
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

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                var localMousePosition = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                Drasavo.Data.Point cp = new Drasavo.Data.Point(localMousePosition.X, localMousePosition.Y);

                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.RangeBearingEventRaise)
                {
                    // In this mode a move only marks the drag as started; points are added by
                    // presses.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.RubberBandElement)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.PositionChange;
                    }
                }
                else if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.RangeBearingBoth)
                {
                    // Every move sets ToPoint to the pointer, so it follows the drag.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.RubberBandElement)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.PositionChange;
                        RangeBearingAdorner.ToPoint = cp;
                    }
                    else if (MouseDownOperation == GlobeView.MouseDownOperation.PositionChange)
                    {
                        RangeBearingAdorner.ToPoint = cp;
                    }
                }
            }
        }

        private void GlobeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only RangeBearingBoth acts on release.
            if(this.GlobeViewer.CheckIsMouseOver(e) && this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.RangeBearingBoth)
            {
                if(MouseDownOperation == GlobeView.MouseDownOperation.PositionChange)
                {
                    // Example: press at A, drag, and release at B; ToPoint is fixed at B and the
                    // state is ElementComplete. The next press is ignored, and its release runs
                    // PlotComplete to clear the measurement.
                    MouseDownOperation = GlobeView.MouseDownOperation.ElementComplete;

                    Point pt1 = ApplyViewFactor(e.GetPosition(this.GlobeViewer));

                    Drasavo.Data.Point cp1 = new Drasavo.Data.Point(pt1.X, pt1.Y);
                    RangeBearingAdorner.ToPoint = cp1;
                }
                else if(MouseDownOperation == GlobeView.MouseDownOperation.ElementComplete)
                {
                    this.PlotComplete();
                }
            }
        }

        /// <summary>
        /// Clears the current buffer and restores normal mouse mode tools
        /// </summary>
        public void PlotComplete()
        {
            // Also called from the press handler when the adorner requests a reset; the state ends
            // at MouseDown so the next press starts a new measurement.
            this.RangeBearingAdorner.Clear();
            this.RangeBearingAdorner.SetMouseMode(GlobeView.MouseToolMode.RangeBearingEventRaise);
            base.MouseDownOperation = GlobeView.MouseDownOperation.MouseDown;
        }
    }
}
