/*
 * Runs the touch version of the range-and-bearing-from-own-ship gesture, moving through the same
 * MouseDownOperation steps as the mouse helper. Handlers attach to JTouch.Instance rather than to
 * the viewer. Only the first touch can start the gesture. Moves are ignored while pinching and are
 * thinned to every tenth event, and a touch release clears the adorner directly instead of calling
 * a completion method.
 */
using Quamero.GlobeViewer.GlobeView;
using SkiaSharp.Views.WPF;
using System.Windows.Controls;

namespace Quamero.SkiaUI.WPF.Adorners
{
    public class MuiltiTouchHelperRangeBrgOwnShip : AbstractMultiTouchHelper
    {
        #region private data members
        private Quamero.SkiaUI.Utils.Adorners.RangeBearingFromOwnShipAdorner rangeBearingAdorner;
      
                
        #endregion private data members

        #region constructor
        public MuiltiTouchHelperRangeBrgOwnShip(Quamero.SkiaUI.GlobeViewer.GlobePresenter presenter, Quamero.SkiaUI.Utils.Adorners.RangeBearingFromOwnShipAdorner rangeBearingAdorner): base(presenter)
        {
            this.rangeBearingAdorner = rangeBearingAdorner;

            JTouch.Instance.TouchDown += Instance_TouchDown;
            JTouch.Instance.TouchMove += Instance_TouchMove;
            JTouch.Instance.TouchUp += Instance_TouchUp;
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

        private void Instance_TouchMove(object sender, TouchEventArgs e)
        {
            if (IsPinching)
            {
                return;
            }
            // The counter grows on every move that is not part of a pinch, but it is reset only
            // after a processed move over the globe. For example, moves 1 to 9 are skipped, the
            // 10th updates the end point and resets the count to 0, and moves made off the globe
            // let the count pass 10, so the next move over the globe is handled at once.
            eventCount++;
            if (this.GlobeViewer.CheckIsTouchOver(e) && eventCount >= 10)
            {
                System.Windows.Point point = ApplyViewFactor(e.GetTouchPoint(this.GlobeViewer));
                System.Numerics.Vector2 mousePoint = new System.Numerics.Vector2((float)point.X, (float)point.Y);
                // The state steps match the mouse helper, so a pressed touch moves from the armed
                // state into dragging and then keeps updating ToPoint.
                if (this.GlobeViewer.MouseToolMode == MouseToolMode.RangeBrgOwnShipMode)
                {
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
                if (eventCount >= 10)
                {
                    eventCount = 0;
                }
            }
        }

        private void Instance_TouchDown(object sender, TouchEventArgs e)
        {
            // IsFirstTouch keeps extra fingers from starting a gesture or restarting one already
            // in progress.
            if (this.GlobeViewer.CheckIsTouchOver(e) && IsFirstTouch(e) &&
                this.GlobeViewer.MouseToolMode == MouseToolMode.RangeBrgOwnShipMode &&
                this.MouseDownOperation == MouseDownOperation.None)
            {
                this.MouseDownOperation = MouseDownOperation.RangeBrgOwnShipAdorner1stClick;
                this.RangeBearingAdorner.InvalidateVisual();
            }
        }

        private void Instance_TouchUp(object sender, TouchEventArgs e)
        {
            if (this.GlobeViewer.CheckIsTouchOver(e) &&
               this.GlobeViewer.MouseToolMode == MouseToolMode.RangeBrgOwnShipMode)
            {
                // If the finger lifts before a tenth move is processed, the state stays at
                // 1stClick, so the gesture remains armed without an end point being fixed.
                if (this.MouseDownOperation == MouseDownOperation.RangeBrgOwnShipAdorner1stClickMove)
                {
                    this.MouseDownOperation = MouseDownOperation.RangBrgOwnShip1stClickUp;
                    this.RangeBearingAdorner.ToPoint = PointAdapter.ConvertToVector2(ApplyViewFactor(e.GetTouchPoint(this.GlobeViewer)));
                }
                else if (this.MouseDownOperation == MouseDownOperation.RangBrgOwnShip1stClickUp)
                {
                    // Clears the adorner and resets to None, matching the mouse helper's
                    // PlotComplete.
                    this.RangeBearingAdorner.Clear();
                    this.MouseDownOperation = MouseDownOperation.None;
                }
            }
        }

        #endregion
    }
}
