/*
 * Handles touch editing of routes on the globe viewer while the EditRoute tool is active,
 * listening to touch events from JTouch.Instance if it exists at construction. Touch-down tries to
 * select an existing route point, or else to insert one, and otherwise marks a possible append.
 * Touch-move drags the selected point on every tenth move. Touch-up either adds a new point at the
 * nearer end of the selected route or opens the point editor. MouseDownOperation carries the state
 * from down to up, and Validate is called for the new or selected point before the selection and
 * state are reset.
 */
using Drasavo.Data.Navigation;
using Quamero.SkiaUI.GlobeViewer;
using System;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Input;
using GlobeView = Quamero.GlobeViewer.GlobeView;

namespace Quamero.SkiaUI.WPF
{
    public class MultiTouchHelperEditRoute : AbstractInputEditRoute
    {
        /// <summary>
        /// Optional callback, skipped when null, run at touch-up on an added or selected route
        /// point.
        /// </summary>
        public Func<RoutePoint,int> Validate;
        public MultiTouchHelperEditRoute(GlobePresenter presenter) : base(presenter)
        {
            // Without a JTouch instance at construction, no handlers are attached and this helper
            // never reacts.
            if(JTouch.Instance != null)
            {
                JTouch.Instance.TouchDown += GlobeCanvas_TouchDown;
                JTouch.Instance.TouchMove += GlobeCanvas_TouchMove;
                JTouch.Instance.TouchUp += GlobeCanvas_TouchUp;
            }
        }
        private void GlobeCanvas_TouchDown(object sender, TouchEventArgs e)
        {
            if (this.GlobeViewer.CheckIsTouchOver(e))
            {
                // StartPoint holds the press position; touch-up adds or re-selects at this point
                // rather than where the finger lifts.
                StartPoint = ApplyViewFactor(e.GetTouchPoint(this.GlobeViewer));

                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.EditRoute)
                {
                    var vsp = Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(StartPoint.X, StartPoint.Y);

                    // now see if they clicked on a route point or tha rubber band
                    if (!TrySelectedRoutePoint(vsp, false))
                    {
                        TryInsertRoutePoint(vsp);
                    }

                    // These branches read MouseDownOperation as it stands after the selection and
                    // insertion attempts above.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.SelectingRoutePoint)
                    {
                        MouseDownOperation = GlobeView.MouseDownOperation.PanningRoutePoint;
                    }
                    else if (MouseDownOperation == GlobeView.MouseDownOperation.InsertingRoutePoint)
                    {
                        // An insertion becomes a real route point that the finger then drags, like
                        // a selected one.
                        InsertRoutePoint(vsp);
                        MouseDownOperation = GlobeView.MouseDownOperation.PanningRoutePoint;
                    }
                    else if (MouseDownOperation == GlobeView.MouseDownOperation.MouseDown)
                    {
                        // A touch on empty space may become an added point at touch-up;
                        // auto-panning is also tried.
                        MouseDownOperation = GlobeView.MouseDownOperation.PossiblyAppendRoutePoint;
                        this.TryInvokeAutoPanningTouch();
                    }
                }
            }
        }

        private void GlobeCanvas_TouchMove(object sender, TouchEventArgs e)
        {
            this.GlobeViewer.PointerIsMoving = true;
            eventCount++;

            // Only the tenth move is acted on, and never while pinching. Example: moves 1–9 are
            // skipped, and move 10 drags the point and returns before the reset. Move 11 then only
            // resets the count to 0, so the next drag is move 21; when move 10 does nothing, the
            // count resets at once and move 20 is next.
            if (this.GlobeViewer.CheckIsTouchOver(e) && eventCount == 10 && !this.IsPinching)
            {
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.EditRoute)
                {
                    var touchPoint = ApplyViewFactor(e.GetTouchPoint(GlobeViewer));

                    if (MouseDownOperation == GlobeView.MouseDownOperation.PanningRoutePoint)
                    {
                        var geogpt = this.GlobeViewer.GetGeographicPoint(touchPoint);
                        if (this.SelectedRoutePoint!=null)
                        {
                            this.SelectedRoutePoint.Latitude = geogpt.y;
                            // Longitude is normalized through GeogPosition before storing;
                            // latitude is stored as returned.
                            this.SelectedRoutePoint.Longitude = GeogPosition.NormalizeLongtitude((float)geogpt.x);
                            // Redraws at once and returns, skipping the counter reset below.
                            this.GlobePresenter.DoUpdateUI();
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
            // Built from the press point, not the touch-up point.
            var vsp = Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(StartPoint.X, StartPoint.Y);
            if (this.GlobeViewer.CheckIsTouchOver(e))
            {
                if (GlobeViewer.MouseToolMode == GlobeView.MouseToolMode.EditRoute)
                {

                    // Pinching cancels a pending append.
                    if (MouseDownOperation == GlobeView.MouseDownOperation.PossiblyAppendRoutePoint && !IsPinching)
                    {
                        var curRoute = this.RouteAdorner.AllRoutes.SelectedRoute;
                        if(curRoute is not null)
                        {

                            var geogPoint = this.GlobeViewer.GetGeographicPoint(StartPoint);
                            var newRoutePoint = curRoute.NewRoutePoint(geogPoint.y, geogPoint.x);
                            // to disable automatically insert at start or end
                            if (curRoute.RoutePoints.Count() > 1)
                            {
                                // With two or more points, the new point goes at whichever end is
                                // nearer by RLDistTo: distances of 5 to the first point and 20 to
                                // the last put it at index 0, and a tie appends. With zero or one
                                // point it is appended.
                                if (
                                    curRoute.RoutePoints.First().RLDistTo(newRoutePoint) <
                                    curRoute.RoutePoints.Last().RLDistTo(newRoutePoint))
                                {
                                    curRoute.Insert(0, newRoutePoint);
                                }
                                else
                                {
                                    curRoute.Append(newRoutePoint);
                                }
                            }
                            else
                            {
                                curRoute.Append(newRoutePoint);
                            }

                            if(Validate is not null) { Validate(newRoutePoint); }
                        }
                        // Redrawn even when no route is selected.
                        RouteAdorner.InvalidateVisual();
                    }
                    else if (MouseDownOperation == GlobeView.MouseDownOperation.PanningRoutePoint)
                    {
                        // Selection is run again at the press point with true as its second
                        // argument; on success the route point editor is shown.
                        if (TrySelectedRoutePoint(vsp, true))
                        {
                            this.RouteAdorner?.DisplayRoutePointEditor();
                        }
                    }
                }
            }

            // The point selected during this touch is validated, then the selection and state are
            // reset for the next touch, even when the touch ended off the viewer or outside
            // EditRoute.
            if (this.SelectedRoutePoint != null)
            {
                if(Validate != null)
                {
                    Validate(this.SelectedRoutePoint);
                }
            }

            this.SelectedRoutePoint = null;
            MouseDownOperation = GlobeView.MouseDownOperation.MouseDown;
        }

    }
}
