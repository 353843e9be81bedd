/*
 * Builds the outline of a corridor around a route and emits it point by point through two
 * callbacks: one starts the figure and one adds each line. BuildRouteZoneGeometry starts at the
 * first waypoint, and PlotRouteCrossTrackGeometryFrom recurses once per leg. Each call draws its
 * leg's port edge before recursing and its starboard edge after, so the outline runs out along the
 * port side to the route's end and comes back along the starboard side. Turns at waypoints are
 * rounded with wheel-over arcs from the helper, which are deprojected into geographic positions
 * and carried in TurningCirclePointsResult. Every emitted point is unwrapped by
 * DenormaliseForDisplay so longitudes stay continuous across the 180° meridian.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quamero.SkiaUI.Utils.Adorners
{
    /// <summary>
    /// Keeps no per-build state beyond its readonly constructor arguments; all drawing state
    /// travels through method parameters and return values.
    /// </summary>
    public class RouteZoneGeometryBuilder
    {
        /// <summary>
        /// Gives the port-side half-width for the leg that leaves a waypoint. OffsetBy divides the
        /// value by 1852, the metres in a nautical mile, so it is read as metres.
        /// </summary>
        private readonly Func<RoutePoint, double> portOffsetProvider;
        /// <summary>
        /// Starboard counterpart of portOffsetProvider. The two sides are supplied separately, so
        /// the corridor may be asymmetric.
        /// </summary>
        private readonly Func<RoutePoint, double> starboardOffsetProvider;
        /// <summary>
        /// Produces wheel-over points and arcs in projected coordinates, which
        /// CalculateWheelOverPoints converts back with projection.
        /// </summary>
        private readonly WheelOverHelper woHelper;
        private readonly IProjection projection;
        public RouteZoneGeometryBuilder(Func<RoutePoint, double> portOffsetProvider, Func<RoutePoint, double> starboardOffsetProvider, WheelOverHelper woHelper, IProjection projection)
        {
            this.portOffsetProvider = portOffsetProvider;
            this.starboardOffsetProvider = starboardOffsetProvider;
            this.woHelper = woHelper;
            this.projection = projection;
        }

        /// <summary>
        /// Emits nothing when the route is empty (first and last are both null) or has one waypoint
        /// (first and last are the same object). Otherwise the figure starts on the first waypoint
        /// and goes to its port offset. The recursion then traces the whole corridor, and the last
        /// line ends on the first waypoint's starboard offset.
        /// </summary>
        public void BuildRouteZoneGeometry(Route route, Action<GPoint> startPointAction, Action<GPoint> addLineToGeometryAction)
        {
            // loop through the waypoints
            RoutePoint wayPoint = route.RoutePoints.FirstOrDefault();
            if (wayPoint != route.RoutePoints.LastOrDefault())     // route with only one wayPoint cannot be drawn
            {
                // Course of the first leg, which sets the perpendicular for the start cap. A
                // course of 45° gives a port bearing of −45° (315°) and a starboard bearing of
                // 135°.
                double course = Bearing(wayPoint, wayPoint.NextRoutePoint, wayPoint.CalculationType);
                GeogPosition previousZonePoint = OffsetBy(wayPoint, this.portOffsetProvider(wayPoint), course - 90); // port

                startPointAction(wayPoint.Point);

                addLineToGeometryAction(previousZonePoint.Point);      // from prev waypoint to this waypoint on port side (always far start)

                if (wayPoint != previousZonePoint)
                {
                    // The first waypoint is passed both as the leg's waypoint and as the end of
                    // the previous turning circle, because the first leg starts at the waypoint
                    // itself.
                    PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, wayPoint, wayPoint, previousZonePoint);
                }

                GeogPosition nextZonePoint = OffsetBy(wayPoint, this.starboardOffsetProvider(wayPoint), course + 90);
                // from waypoint to the next waypoint on starboard side (only the end though)
                addLineToGeometryAction(nextZonePoint.Point);
            }
        }

        /// <summary>
        /// Draws the corridor for the leg leaving waypoint and, by recursing on the next waypoint,
        /// for every later leg. endOfTurningCircle is where the previous turn's arc joins this leg,
        /// and lastPointDrawn is the unwrapped point emitted last. Returns the last point it
        /// emitted so the caller can continue the outline from there. Each remaining waypoint adds
        /// one stack frame.
        /// </summary>
        private GeogPosition PlotRouteCrossTrackGeometryFrom(Action<GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition endOfTurningCircle, GeogPosition lastPointDrawn)
        {
            // The leg starts where the previous turn ended, shifted by whole turns of 360°
            // longitude so it sits next to the last emitted point.
            GeogPosition wayPointLocation = DenormaliseForDisplay(lastPointDrawn, endOfTurningCircle);
            // Defaults to the next waypoint. Below it is replaced by the start of that waypoint's
            // turning circle when a wheel-over applies.
            GeogPosition wayPointLocationEnd = waypoint.NextRoutePoint;

            // increment by one waypoint and check if we are at the end of the linked list
            if (wayPointLocationEnd == null)
            {
                // At the last waypoint the outline steps to the leg start and returns, which joins
                // the port side to the starboard side.
                addLineToGeometryAction(wayPointLocation.Point);
                return wayPointLocation;
            }
            if (wayPointLocation == wayPointLocationEnd)
            {
                // A leg whose start equals the next waypoint has no length to offset, so only its
                // start is emitted.
                addLineToGeometryAction(wayPointLocation.Point);
                return wayPointLocation;
            }

            // now calculate the start of the turning circle at the next wayPoint - since that will be the end of our current offset line
            TurningCirclePointsResult woResult = this.CalculateWheelOverPoints(waypoint.NextRoutePoint, endOfTurningCircle);
            if (woResult.Valid)
            {
                // When the turn is not valid, the leg runs all the way to the next waypoint.
                wayPointLocationEnd = woResult.TurningCircleStartLocation;
            }

            // Course leaving the leg start toward the next waypoint, used for the offsets at the
            // leg start.
            double courseExit = Bearing(wayPointLocation, waypoint.NextRoutePoint, waypoint.CalculationType);
            // Course arriving at the next waypoint: the reverse bearing turned by 180° and
            // normalised, so a reverse bearing of 270° gives 90°. On great-circle legs this
            // differs from courseExit because the heading changes along the arc.
            double courseEntry = GeogPosition.NormalizeAngle360(Bearing(waypoint.NextRoutePoint, wayPointLocation, waypoint.CalculationType) - 180);

            // Great-circle legs are offset piecewise along intermediate points instead of only at
            // the two ends. No turning-circle arc is drawn on this path.
            if (waypoint.CalculationType == CalculationType.GreatCircle)
            {
                // Intermediate points from the waypoint to the leg end, with 10 passed as the
                // split argument.
                var gcPoints = waypoint.GCSplitWayPointsTo(wayPointLocationEnd, 10);
                // Starts at 1 so that each step has a segment. The end of each segment is offset
                // to port of that segment's rhumb-line course.
                for (int c = 1; c < gcPoints.Count; c++)
                {
                    var gcStart = gcPoints[c - 1];
                    var gcEnd = gcPoints[c];
                    double course = Bearing(gcStart, gcEnd, CalculationType.RhumbLine);
                    GeogPosition currentZonePoint = OffsetBy(gcEnd, this.portOffsetProvider(waypoint), course - 90); // port
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, currentZonePoint);
                }

                // Recurses into the next leg before drawing this leg's starboard side, so the
                // starboard edges come back in reverse route order.
                lastPointDrawn = PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, waypoint.NextRoutePoint, woResult.TurningCircleEndLocation, lastPointDrawn);

                // Crosses from the returned point to its starboard side, perpendicular to the
                // arrival course.
                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(lastPointDrawn, this.starboardOffsetProvider(waypoint), courseEntry + 90));

                // Walks the points backwards. The course now points back along the route, so −90
                // lands on the starboard side of the forward direction.
                for (int c = gcPoints.Count - 1; c >= 1; c--)
                {
                    var gcStart = gcPoints[c];
                    var gcEnd = gcPoints[c - 1];
                    double course = Bearing(gcStart, gcEnd, CalculationType.RhumbLine);
                    GeogPosition currentZonePoint = OffsetBy(gcEnd, this.starboardOffsetProvider(waypoint), course - 90);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, currentZonePoint);
                }
            }
            else
            {
                // A rhumb-line leg keeps a constant course, so two port points are enough: one at
                // the leg start and one at the leg end.
                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(wayPointLocation, this.portOffsetProvider(waypoint), courseExit - 90));

                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(wayPointLocationEnd, this.portOffsetProvider(waypoint), courseEntry - 90));

                // now offset for the turning circle if it fits
                lastPointDrawn = this.DrawPortSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

                // recursively loop for next wayPoint - doing across the top of the turning circle
                lastPointDrawn = PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, waypoint.NextRoutePoint, woResult.TurningCircleEndLocation, lastPointDrawn);

                // The return trip mirrors the port sequence in reverse: arc, then leg end, then
                // leg start.
                lastPointDrawn = this.DrawStarboardSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(wayPointLocationEnd, this.starboardOffsetProvider(waypoint), courseEntry + 90));

                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(wayPointLocation, this.starboardOffsetProvider(waypoint), courseExit + 90));
            }

            return lastPointDrawn;
        }

        /// <summary>
        /// Finds the turn at waypoint and returns its entry point, exit point and arc as geographic
        /// positions. If the helper does not report Ok, the start and end fall back to the waypoint
        /// and the arc holds only the waypoint. If the arc request fails after an Ok result, the
        /// result stays valid with a two-point arc from start to end.
        /// </summary>
        private TurningCirclePointsResult CalculateWheelOverPoints(RoutePoint waypoint, GeogPosition endOfPreviousTurningCircle)
        {
            GPoint wayPointLocation;
            GPoint wayPointLocationEnd;
            GPoint centerPoint;

            // increment by one waypoint and check if we are at the end of the linked list
            WheelOverResult result = this.woHelper.CalculateWheelOverPoints(waypoint,
                                                                            out wayPointLocation,
                                                                            out wayPointLocationEnd,
                                                                            out centerPoint);
            // The helper's outputs are in projected coordinates, so they are deprojected before
            // use.
            GeogPosition turningCircleStartLocation = result == WheelOverResult.Ok ? new GeogPosition(this.projection.Deproject(wayPointLocation)) : waypoint;
            GeogPosition turningCircleEndLocation = result == WheelOverResult.Ok ? new GeogPosition(this.projection.Deproject(wayPointLocationEnd)) : waypoint;

            if (result == WheelOverResult.Ok)
            {
                // Compares distances from the previous waypoint. If the previous turn's exit lies
                // farther away than this turn's entry, the two turns overlap on the leg. The turn
                // is then dropped and the corridor runs straight to the waypoint.
                if (waypoint.PreviousRoutePoint.RLDistTo(endOfPreviousTurningCircle) > waypoint.PreviousRoutePoint.RLDistTo(turningCircleStartLocation))
                {
                    result = WheelOverResult.NoWheelOverNeeded;
                    turningCircleStartLocation = waypoint;
                    turningCircleEndLocation = waypoint;
                }
                else
                {
                    List<GPoint> arcPoints = new List<GPoint>();
                    // Requests the arc points, passing 20. On success they are deprojected, and
                    // the result carries the full arc.
                    if (this.woHelper.CalculateWheelOverArc(waypoint, arcPoints, 20) == WheelOverResult.Ok)
                    {
                        var arcGeogPositions = arcPoints.Select(p => new GeogPosition(this.projection.Deproject(p)));
                        return new TurningCirclePointsResult(result, turningCircleStartLocation, turningCircleEndLocation, arcGeogPositions.ToArray());
                    }
                }
            }

            // A non-Ok result carries a one-element arc. The constructor accepts it, and the
            // side-drawing methods skip it because Valid is false.
            return new TurningCirclePointsResult(result,
                                                 turningCircleStartLocation,
                                                 turningCircleEndLocation,
                                                 result == WheelOverResult.Ok ? new GeogPosition[] { turningCircleStartLocation, turningCircleEndLocation } : new GeogPosition[] { waypoint });
        }

        /// <summary>
        /// Emits point after unwrapping it against lastPointDrawn, then returns the unwrapped copy.
        /// That copy becomes the reference for the next point, so a run of lines crossing 180°
        /// continues past ±180 instead of jumping across the map.
        /// </summary>
        private GeogPosition DrawLineTo(Action<GPoint> addLineToGeometryAction, GeogPosition lastPointDrawn, GeogPosition point)
        {
            lastPointDrawn = DenormaliseForDisplay(lastPointDrawn, point);
            addLineToGeometryAction(lastPointDrawn.Point);
            return lastPointDrawn;
        }

        /// <summary>
        /// Emits the starboard offset of each arc point, from the last back to the second. The
        /// course is taken on the forward segment (c−1 to c), so +90 is starboard of the direction
        /// of travel. Draws nothing when the turn is not valid.
        /// </summary>
        private GeogPosition DrawStarboardSideOfTurningCircle(Action<GPoint> addLineToGeometryAction,
                                                              RoutePoint waypoint,
                                                              GeogPosition lastPointDrawn,
                                                              TurningCirclePointsResult woResult)
        {
            if (woResult.Valid)
            {
                for (int c = woResult.ArcGeogPositions.Length - 1; c >= 1; c--)
                {
                    var gcStart = woResult.ArcGeogPositions[c - 1];
                    var gcEnd = woResult.ArcGeogPositions[c];
                    double course = Bearing(gcStart, gcEnd, CalculationType.RhumbLine);
                    GeogPosition currentZonePoint = OffsetBy(gcEnd, this.starboardOffsetProvider(waypoint), course + 90);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, currentZonePoint);
                }
            }

            return lastPointDrawn;
        }

        /// <summary>
        /// Port counterpart that walks the arc forward. Each arc point after the first is offset to
        /// the left of its incoming segment.
        /// </summary>
        private GeogPosition DrawPortSideOfTurningCircle(Action<GPoint> addLineToGeometryAction,
                                                         RoutePoint waypoint,
                                                         GeogPosition lastPointDrawn,
                                                         TurningCirclePointsResult woResult)
        {
            if (woResult.Valid)
            {
                for (int c = 1; c < woResult.ArcGeogPositions.Length; c++)
                {
                    var start = woResult.ArcGeogPositions[c - 1];
                    var end = woResult.ArcGeogPositions[c];
                    double course = Bearing(start, end, CalculationType.RhumbLine);
                    GeogPosition currentZonePoint = OffsetBy(end, this.portOffsetProvider(waypoint), course - 90);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, currentZonePoint);
                }
            }

            return lastPointDrawn;
        }

        /// <summary>
        /// Shifts toWpt by whole turns of 360° longitude until it lies within 180° of fromWpt. For
        /// example, going from 179° to −179° is a difference of −358°, so one shift gives 181°: two
        /// degrees east instead of 358° west.
        /// </summary>
        private GeogPosition DenormaliseForDisplay(GeogPosition fromWpt, GeogPosition toWpt)
        {
            // A bit of fudge for display...
            while (toWpt.Longitude - fromWpt.Longitude > 180)
            {
                toWpt = new GeogPosition(toWpt.Point.Clone(-360, 0));
            }
            while (toWpt.Longitude - fromWpt.Longitude < -180)
            {
                toWpt = new GeogPosition(toWpt.Point.Clone(360, 0));
            }

            return toWpt;
        }

        /// <summary>
        /// Rhumb-line course between two positions, or 0 when either is null. For great circle the
        /// course is taken toward the first intermediate split point, which approximates the
        /// initial great-circle heading. If the split yields a single point, that point is used
        /// instead.
        /// </summary>
        private double Bearing(GeogPosition from, GeogPosition to, CalculationType calculationType)
        {
            double course = 0;
            if ((from != null) && (to != null))
            {
                if (calculationType == CalculationType.GreatCircle)
                {
                    var pts = from.GCSplitWayPointsTo(to, 10);
                    course = from.RLCourseTo(pts.Count > 1 ? pts[1] : pts[0]);
                }
                else
                {
                    course = from.RLCourseTo(to);
                }
            }
            return course;
        }

        /// <summary>
        /// Moves m metres along a rhumb line on the given bearing. Dividing by 1852 turns metres
        /// into nautical miles, so 926 m becomes 0.5.
        /// </summary>
        private GeogPosition OffsetBy(GeogPosition basePt, double m, double bearing)
        {
            return GeogPosition.RLDestination(basePt, bearing, m / 1852d);
        }

        /// <summary>
        /// Immutable bundle of a wheel-over outcome. The constructor requires a non-null start and
        /// end and at least one arc position.
        /// </summary>
        private class TurningCirclePointsResult
        {
            private readonly WheelOverResult wheelOverResult;
            private readonly GeogPosition turningCircleStartLocation;
            private readonly GeogPosition turningCircleEndLocation;
            private readonly GeogPosition[] arcGeogPositions;

            public TurningCirclePointsResult(WheelOverResult wheelOverResult,
                                             GeogPosition turningCircleStartLocation,
                                             GeogPosition turningCircleEndLocation,
                                             GeogPosition[] arcGeogPositions)
            {
                if (turningCircleStartLocation == null)
                {
                    throw new ArgumentNullException("turningCircleStartLocation");
                }

                if (turningCircleEndLocation == null)
                {
                    throw new ArgumentNullException("turningCircleEndLocation");
                }

                if (arcGeogPositions.Length < 1)
                {
                    throw new ArgumentException("arcGeogPositions must contain at least the start point of the arc (i.e. length==1)",
                                                "arcGeogPositions");
                }

                this.wheelOverResult = wheelOverResult;
                this.turningCircleStartLocation = turningCircleStartLocation;
                this.turningCircleEndLocation = turningCircleEndLocation;
                this.arcGeogPositions = arcGeogPositions;
            }

            /// <summary>
            /// Only an Ok result counts. With any other value the side-drawing methods skip the arc
            /// and the leg end stays at the next waypoint.
            /// </summary>
            public bool Valid
            {
                get
                {
                    return this.wheelOverResult == WheelOverResult.Ok;
                }
            }

            public GeogPosition TurningCircleStartLocation
            {
                get
                {
                    return this.turningCircleStartLocation;
                }
            }

            public GeogPosition TurningCircleEndLocation
            {
                get
                {
                    return this.turningCircleEndLocation;
                }
            }

            public GeogPosition[] ArcGeogPositions
            {
                get
                {
                    return this.arcGeogPositions;
                }
            }
        }
    }
}
