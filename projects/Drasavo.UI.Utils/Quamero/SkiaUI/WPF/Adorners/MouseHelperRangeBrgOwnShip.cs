/*
 * Drives a mouse gesture for the range-and-bearing-from-own-ship adorner, acting only while the
 * viewer is in RangeBrgOwnShipMode and the pointer is over it. A left press arms the gesture,
 * moves drag the adorner's end point, the next release freezes that point, and a later release
 * clears the adorner. The step reached is kept in the inherited MouseDownOperation, so the three
 * handlers must see events in this order. Mouse events that come from touch are skipped, leaving
 * touch input to the touch handlers.
 */
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp.Views.WPF;
using System.Windows.Controls;

namespace Quamero.SkiaUI.WPF.Adorners
{
    public class MouseHelperRangeBrgOwnShip: AbstractInputDevice
    {
        /// <summary>
        /// Set by each constructor call, so it refers to the most recently built instance.
        /// </summary>
        public static MouseHelperRangeBrgOwnShip MouseHandler;

        #region private data members
        private Quamero.SkiaUI.Utils.Adorners.RangeBearingFromOwnShipAdorner rangeBearingAdorner;


        #endregion private data members

        #region constructor
        public MouseHelperRangeBrgOwnShip(Quamero.SkiaUI.GlobeViewer.GlobePresenter presenter, Quamero.SkiaUI.Utils.Adorners.RangeBearingFromOwnShipAdorner rangeBearingAdorner) : base(presenter)
        {
            this.rangeBearingAdorner = rangeBearingAdorner;

            // Handlers are attached to the presenter's viewer, so the gesture runs for as long as
            // that viewer raises these events.
            GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
            MouseHandler = this;
        }
        #endregion constructor

        #region public properties

        public Quamero.SkiaUI.Utils.Adorners.RangeBearingFromOwnShipAdorner RangeBearingAdorner
        {
            get
            {
                return rangeBearingAdorner;
            }
        }
        #endregion public properties

        #region private event handlers
        private void GlobeCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Touch input can also raise mouse events, and those must not advance this gesture's
            // state a second time.
            if (LatestIsFromTouchMessage)
            {
                return;
            }
            // A gesture can start only from None, so a press while the end point is frozen does
            // nothing and the next release clears the adorner instead.
            if (this.GlobeViewer.CheckIsMouseOver(e) &&
                this.GlobeViewer.MouseToolMode == MouseToolMode.RangeBrgOwnShipMode &&
                this.MouseDownOperation == MouseDownOperation.None)
            {
                this.MouseDownOperation = MouseDownOperation.RangeBrgOwnShipAdorner1stClick;
                this.RangeBearingAdorner.InvalidateVisual();
            }
        }
        private void GlobeCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (LatestIsFromTouchMessage)
            {
                return;
            }
            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                // The position is adjusted by ApplyViewFactor before being used as the adorner's
                // float end point.
                System.Windows.Point point = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                System.Numerics.Vector2 mousePoint = new System.Numerics.Vector2((float)point.X, (float)point.Y);
                if (this.GlobeViewer.MouseToolMode == MouseToolMode.RangeBrgOwnShipMode)
                {
                    // The first move after a press switches to the drag state and later moves just
                    // follow the pointer. For example, press gives 1stClick, a move gives
                    // 1stClickMove, release gives 1stClickUp, and a second release gives None.
                    if (this.MouseDownOperation == MouseDownOperation.RangeBrgOwnShipAdorner1stClick)
                    {
                        this.MouseDownOperation = MouseDownOperation.RangeBrgOwnShipAdorner1stClickMove;
                        RangeBearingAdorner.ToPoint = mousePoint;
                    }
                    else if (this.MouseDownOperation == MouseDownOperation.RangeBrgOwnShipAdorner1stClickMove)
                    {
                        RangeBearingAdorner.ToPoint = mousePoint;
                    }
                }
            }
        }
        private void GlobeCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LatestIsFromTouchMessage)
            {
                return;
            }
            if (this.GlobeViewer.CheckIsMouseOver(e) &&
                this.GlobeViewer.MouseToolMode == MouseToolMode.RangeBrgOwnShipMode)
            {
                // A release with no move in between leaves the state at 1stClick, so a later move
                // with the button up still starts the drag.
                if (this.MouseDownOperation == MouseDownOperation.RangeBrgOwnShipAdorner1stClickMove)
                {
                    this.MouseDownOperation = MouseDownOperation.RangBrgOwnShip1stClickUp;
                    this.RangeBearingAdorner.ToPoint = PointAdapter.ConvertToVector2(ApplyViewFactor(e.GetPosition(this.GlobeViewer)));
                }
                else if (this.MouseDownOperation == MouseDownOperation.RangBrgOwnShip1stClickUp)
                {
                    PlotComplete();
                }
            }
        }

        #endregion
        /// <summary>
        /// Public so the plot can also be ended outside the mouse handlers. It clears the adorner
        /// and returns the state to None so the next press starts a new gesture.
        /// </summary>
        public void PlotComplete()
        {
            this.RangeBearingAdorner.Clear();
            this.MouseDownOperation = MouseDownOperation.None;
        }

    }
}
