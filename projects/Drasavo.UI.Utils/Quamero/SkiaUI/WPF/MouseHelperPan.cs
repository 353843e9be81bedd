/*
 * Turns left-button drags on the globe viewer into panning, or into rotation about the press point
 * when Ctrl is down at the press, and turns a right-button release into a request to show whatever
 * lies at that geographic spot. A press records StartPoint and either starts the presenter's pan
 * or sets its screen origin. Moves wait for a distance threshold, switch MouseDownOperation to
 * PanningScreen, and then drive Pan or SetRotation. A release over the viewer, or a move seen with
 * the button already up, calls EndDrag to close the operation. StartPoint at (0,0) means no drag
 * is in progress, and each move over the viewer also copies the pointer's geographic position into
 * Pointer.
 */
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GlobeView = Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.WPF
{
    public class MouseHelperPan : AbstractInputDevice
    {
        /// <summary>
        /// Latest view-adjusted pointer position, written on each move over the viewer before it is
        /// turned into a geographic point.
        /// </summary>
        private System.Windows.Point mousePosition;

        public DispatcherTimer eapTimer;

        private DateTime eapTimestamp;

        private const double eapTimerSpeedMs = 10d;

        private const double eapTriggerDelay = 100;

        private const double eapThresholdPx = 75;

        private const double eapStepPx = 10;

        public MouseHelperPan(GlobePresenter presenter)
             : base(presenter)
        {
            this.GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            this.GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            this.GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
            this.GlobeViewer.MouseRightButtonUp += GlobeCanvas_MouseRightButtonUp;
            stopwatch = new System.Diagnostics.Stopwatch();
        }


        /// <summary>
        /// Read from the Ctrl keys once per press and kept for the whole drag, so pressing or
        /// releasing Ctrl mid-drag does not switch between rotating and panning; EndDrag uses it to
        /// pick EndRotation or EndPan and then clears it.
        /// </summary>
        private bool rotating;
        /// <summary>
        /// Angle in radians of the vector from the press point to the pointer at the moment
        /// rotation starts; later angles are measured against it.
        /// </summary>
        private double referenceAngle;
        /// <summary>
        /// Presenter WorldRotation captured when rotation starts; each move sets the rotation to
        /// this value plus the total angle change converted to degrees, so every move computes the
        /// result afresh from the start rather than adding small steps.
        /// </summary>
        private double startAngle;
        private System.Diagnostics.Stopwatch stopwatch;
        private int eventcount;



        private void GlobeCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each mouse-button and move handler in this class returns early when the base class
            // reports that the latest input came from touch, so a touch-promoted mouse event never
            // starts or steers a drag here.
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                // start the stop watch
                stopwatch.Stop();
                stopwatch.Start();
                eventcount = 0;

                // Anchor for the drag: panning moves it along with the pointer, while rotation
                // keeps it fixed as the point angles are measured from.
                StartPoint = ApplyViewFactor(e.GetPosition(this.GlobeViewer));

                rotating = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

                // With any tool mode active, the press only records StartPoint and the Ctrl state.
                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.None)
                {
                    if (rotating)
                    {
                        var vsp = new Vector2((float)StartPoint.X, (float)StartPoint.Y);
                        // The press point is passed to the presenter as its screen origin, the
                        // same point the later angle calculation measures from.
                        GlobePresenter.SetScreenOrigin(vsp);
                    }
                    else
                    {
                        GlobePresenter.StartPan();
                    }

                    // SelectItemFlag is raised only from the idle MouseDown state; it marks a
                    // press that has not yet moved far enough to count as a drag.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown)
                    {
                        SelectItemFlag = true;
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

            // A release off the viewer never reaches MouseLeftButtonUp (MouseHelperDefault drops
            // the capture when the pointer leaves), so a move with the button up ends the drag.
            if (e.LeftButton == MouseButtonState.Released && StartPoint.X != 0 && StartPoint.Y != 0)
            {
                EndDrag();
                // Clearing the anchor stops later moves from calling EndDrag again and zeroes the
                // distance checks below.
                StartPoint = new System.Windows.Point(0, 0);
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                var mp = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                mousePosition = mp;

                eventcount++;

                // The geographic point comes back with x as longitude and y as latitude.
                var mouseGeogPoint = GlobePresenter.GetGeographicPoint(new Vector2((float)mousePosition.X, (float)mousePosition.Y));
                Pointer.GeogPosition.Latitude = mouseGeogPoint.y;
                Pointer.GeogPosition.Longitude = mouseGeogPoint.x;

                if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.None)
                {
                    double spDistance = 0;
                    System.Windows.Vector len = mp - StartPoint;
                    // With no anchor the distance stays 0, so no threshold below can fire; a press
                    // exactly on the X=0 or Y=0 edge is treated the same way.
                    if (StartPoint.X != 0 && StartPoint.Y != 0)
                    {
                        spDistance = len.Length;
                    }

                    if (rotating)
                    {
                        // Rotation needs the pointer more than 100 px from the press point.
                        // Between 10 and 100 px this branch matches and does nothing; beyond 100
                        // px it clears the flag and captures both reference angles.
                        if (SelectItemFlag && spDistance > 10)
                        {
                            if (spDistance > 100)
                            {
                                SelectItemFlag = false;

                                // start the rotation
                                // set the reference angle using the start mouse position
                                referenceAngle = Math.Atan2(len.Y, len.X);
                                // remember the rotation at the start of the operation
                                startAngle = GlobePresenter.WorldRotation;
                                GlobePresenter.StartRotation();
                            }
                        }
                        else if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown && spDistance > 10)
                        {
                            // Reached on the move after rotation starts, when the flag is cleared
                            // and the state is still MouseDown. The state becomes PanningScreen,
                            // which the rotate path also uses, and this move applies no rotation.
                            MouseDownOperation = GlobeView.MouseDownOperation.PanningScreen;
                        }
                        else if (MouseDownOperation == GlobeView.MouseDownOperation.PanningScreen)
                        {
                            // Example: the reference angle is 0 (pointer to the right of the press
                            // point), and the pointer is now straight below it in screen
                            // coordinates, where Y grows downward. Atan2 gives π/2, so the delta
                            // is π/2, and 180·(π/2)/π adds 90 degrees to startAngle.
                            double newAngle = Math.Atan2(len.Y, len.X);
                            double rotationdelta = newAngle - referenceAngle;
                            double newWorldRotation = startAngle + 180 * rotationdelta / Math.PI;
                            GlobePresenter.SetRotation(newWorldRotation);
                        }
                    }
                    else
                    {
                        // A pan starts once the pointer is more than 10 px from the press point.
                        if (SelectItemFlag && spDistance > 10)
                        {
                            SelectItemFlag = false;

                            MouseDownOperation = GlobeView.MouseDownOperation.PanningScreen;
                        }
                        else if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown && spDistance > 10)
                        {
                            // Covers a drag whose press did not raise SelectItemFlag while the
                            // state is still MouseDown.
                            MouseDownOperation = GlobeView.MouseDownOperation.PanningScreen;
                        }
                        else if (MouseDownOperation == GlobeView.MouseDownOperation.PanningScreen)
                        {
                            var vsp = new Vector2((float)StartPoint.X, (float)StartPoint.Y);
                            var vep = new Vector2((float)mp.X, (float)mp.Y);

                            // Example: press at (100,100). A move to (112,100) switches to
                            // PanningScreen without panning. The next move, to (115,102), pans
                            // from (100,100) to (115,102), so the first 12 px are not lost. The
                            // anchor then becomes (115,102), so each later call pans only by the
                            // step since the previous move.
                            GlobePresenter.Pan(vsp, vep);
                            StartPoint = mp;
                            // Returning skips the redraw below for panning moves.
                            return;
                        }
                    }
                }

                // Without the render loop, each move redraws directly. With it, a redraw is
                // requested only when the canvas reports ReadyToPaint, so moves arriving while it
                // is busy trigger none.
                if (!GlobePresenter.UseRenderLoop)
                {
                    GlobePresenter.DoUpdateUI();
                }
                else
                {
                    if(GlobePresenter.Canvas.PaintState == CanvasPaintState.ReadyToPaint)
                    {
                        GlobePresenter.DoUpdateUI();
                    }
                }
            }
        }

        private void GlobeCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                // EndDrag runs only for a release over the viewer; a release elsewhere is ended by
                // the next move.
                EndDrag();
            }
            // The anchor and the mouse capture are cleared even for a release off the viewer.
            StartPoint = new System.Windows.Point(0, 0);
            ((UIElement)sender).ReleaseMouseCapture();
        }

        private void EndDrag()
        {
            if (this.GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.None)
            {
                // In WaitMouseUp auto-route mode, the release hands control back through
                // PreviousMouseModeReset instead of just returning the state to MouseDown.
                if (AbstractInputDevice.AutoRouteMode == AutoRouteMode.WaitMouseUp)
                {
                    this.PreviousMouseModeReset();
                }
                else
                {
                    MouseDownOperation = GlobeView.MouseDownOperation.MouseDown;
                }

                if (rotating)
                {
                    // Picked by the Ctrl state recorded at the press.
                    GlobePresenter.EndRotation();
                }
                else
                {
                    GlobePresenter.EndPan();
                }
                rotating = false;
            }
        }

        private void GlobeCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (AbstractInputDevice.LatestIsFromTouchMessage)
            {
                return;
            }

            if (this.GlobeViewer.CheckIsMouseOver(e))
            {
                // The view-adjusted release point is converted to geographic coordinates and
                // passed to OnTryDisplayItem, if it has a handler, as latitude y and longitude x.
                var cp = ApplyViewFactor(e.GetPosition(this.GlobeViewer));
                var geogpt = this.GlobeViewer.GetGeographicPoint(cp);
                OnTryDisplayItem?.Invoke(new Drasavo.Data.Navigation.GeogPosition(geogpt.y, geogpt.x, true));
            }

        }

        private void GlobeCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            eapTimer.Stop();
            GlobePresenter.EndPan();
        }


        private void InitialiseEdgeAutoPan()
        {
            eapTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(eapTimerSpeedMs)
            };
            eapTimer.Tick += AutoPanTimer_Tick;
        }

        private void AutoPanTimer_Tick(object sender, EventArgs e)
        {
            if (eapTimestamp.AddMilliseconds(eapTriggerDelay) <= DateTime.Now)
            {
                var vsp = PointAdapter.ConvertToVector2(mousePosition);
                if (vsp.X <= eapThresholdPx)
                {
                    GlobePresenter.Pan(vsp, new Vector2(vsp.X + (float)eapStepPx, vsp.Y));
                }
                if (vsp.X >= this.GlobeViewer.ActualWidth - eapThresholdPx)
                {
                    GlobePresenter.Pan(vsp, new Vector2(vsp.X - (float)eapStepPx, vsp.Y));
                }
                if (vsp.Y <= eapThresholdPx)
                {
                    GlobePresenter.Pan(vsp, new Vector2(vsp.X, vsp.Y + (float)eapStepPx));
                }
                if (vsp.Y >= this.GlobeViewer.ActualHeight - eapThresholdPx)
                {
                    GlobePresenter.Pan(vsp, new Vector2(vsp.X, vsp.Y - (float)eapStepPx));
                }
            }
        }
    }
}
