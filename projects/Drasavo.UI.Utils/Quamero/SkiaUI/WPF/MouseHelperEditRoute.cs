/*
 * Lets the user edit the selected route with the mouse while the tool mode is MoveRouteOrPoint,
 * sharing StartPoint, MouseDownOperation and SelectedRoutePoint with the base class. A left press
 * first tries to select a route point near the scaled position, otherwise tries an insertion, then
 * moves the operation state forward. While the state is MovedPoint, mouse moves drag the selected
 * point to the pointer's geographic position. On release, a press still in MightInsertPoint adds a
 * point at the press position to the nearer end of the route. The edited point is then validated
 * and the state cleared. A right release selects a point and opens its editor.
 */
using Drasavo.Data.Navigation;
using Quamero.GlobeViewer.GlobeView;
using Quamero.SkiaUI.GlobeViewer;
using System.Linq;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace Quamero.SkiaUI.WPF
{
    public class MouseHelperEditRoute : AbstractInputEditRoute
    {
        /// <summary>
        /// Optional callback called with each newly added or moved point; its int result is ignored
        /// here.
        /// </summary>
        public System.Func<RoutePoint, int> Validate;

        public MouseHelperEditRoute(GlobePresenter presenter) : base(presenter)
        {
            GlobeViewer.MouseLeftButtonDown += GlobeCanvas_MouseLeftButtonDown;
            GlobeViewer.MouseMove += GlobeCanvas_MouseMove;
            GlobeViewer.MouseLeftButtonUp += GlobeCanvas_MouseLeftButtonUp;
            GlobeViewer.MouseRightButtonUp += GlobeCanvas_MouseRightButtonUp;
        }

        private void GlobeCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LatestIsFromTouchMessage) return;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                // Stored in view-factor-scaled coordinates, and the release handler converts this
                // same value to a geographic point.
                StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));
                if (GlobeViewer.MouseToolMode == MouseToolMode.MoveRouteOrPoint)
                {
                    // False here and true in the right-button handler is the only difference
                    // between the two selection calls.
                    if (!TrySelectedRoutePoint(Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(StartPoint.X, StartPoint.Y), false))
                    {
                        TryInsertRoutePoint(Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(StartPoint.X, StartPoint.Y));
                    }
                    // Checked after both Try calls, so the branch follows whatever state those
                    // calls left.
                    if (MouseDownOperation == MouseDownOperation.MovingPoint)
                    {
                        MouseDownOperation = MouseDownOperation.MovedPoint;
                    }
                    else if (MouseDownOperation == MouseDownOperation.InsertPoint)
                    {
                        InsertRoutePoint(Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(StartPoint.X, StartPoint.Y));
                        MouseDownOperation = MouseDownOperation.MovedPoint;
                    }
                    else if (MouseDownOperation == MouseDownOperation.Nothing)
                    {
                        // Nothing was hit, so the choice between adding a point and panning is
                        // left until release.
                        MouseDownOperation = MouseDownOperation.MightInsertPoint;
                        TryInvokeAutoPanningMouse();
                    }
                }
            }
        }

        private void GlobeCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            GlobeViewer.PointerIsMoving = true;
            if (LatestIsFromTouchMessage) return;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                Point nowPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));
                if (GlobeViewer.MouseToolMode == MouseToolMode.MoveRouteOrPoint)
                {
                    if (MouseDownOperation == MouseDownOperation.MovedPoint)
                    {
                        Drasavo.IO.Spatial.GPoint g = GlobeViewer.GetGeographicPoint(nowPoint);
                        if (SelectedRoutePoint != null)
                        {
                            SelectedRoutePoint.Latitude = g.y;
                            // Only longitude is normalised; latitude is stored as
                            // GetGeographicPoint returns it.
                            SelectedRoutePoint.Longitude = GeogPosition.NormalizeLongtitude(g.x);
                        }
                    }
                }

            }
        }


        private void GlobeCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LatestIsFromTouchMessage) return;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                if (GlobeViewer.MouseToolMode == MouseToolMode.MoveRouteOrPoint)
                {
                    if (MouseDownOperation == MouseDownOperation.MightInsertPoint)
                    {
                        var Route = RouteAdorner.AllRoutes.SelectedRoute;
                        if (Route != null)
                        {
                            var geog = GlobeViewer.GetGeographicPoint(StartPoint);
                            RoutePoint insertPoint = Route.NewRoutePoint(geog.y, geog.x);
                            // The end is chosen by RLDistTo distance: with a first point 10 away
                            // and a last point 4 away, the new point is appended. Routes with zero
                            // or one point always append.
                            if (Route.RoutePoints.Count() > 1 && 
                                Route.RoutePoints.First().RLDistTo(insertPoint) < Route.RoutePoints.Last().RLDistTo(insertPoint))
                            {
                                Route.Insert(0, insertPoint);
                            }
                            else
                            {
                                Route.Append(insertPoint);
                            }
                            Validate?.Invoke(insertPoint);
                        }
                    }
                    // Covers a point that was dragged or inserted during this press.
                    if (SelectedRoutePoint != null)
                    {
                        Validate?.Invoke(SelectedRoutePoint);
                    }
                    // Clearing selection and state keeps later mouse moves from dragging a point
                    // after release.
                    SelectedRoutePoint = null;
                    MouseDownOperation = MouseDownOperation.Nothing;
                    RouteAdorner.InvalidateVisual();
                    // Marks the routed event handled so later handlers in the event route don't
                    // process this release.
                    e.Handled = true;
                }
            }
        }


        private void GlobeCanvas_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (LatestIsFromTouchMessage) return;
            if (GlobeViewer.CheckIsMouseOver(e))
            {
                // As in the left-button path, this position is passed through the view factor.
                StartPoint = ApplyViewFactor(e.GetPosition(GlobeViewer));
                // The point editor opens only when a point was actually selected.
                if (TrySelectedRoutePoint(Quamero.SkiaUI.GlobeViewer.PointAdapter.Convert(StartPoint.X, StartPoint.Y), true))
                {
                    RouteAdorner?.DisplayRoutePointEditor();
                }
            }
        }
    }
}
