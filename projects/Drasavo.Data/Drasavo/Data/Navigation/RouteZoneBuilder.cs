/*
 * Traces the outline of the cross-track zone around a route as one continuous line, handing each
 * vertex to caller-supplied callbacks. Port and starboard widths in metres come from the two
 * offset providers for each route point, and WheelOverHelper with the projection supplies the
 * turning arc at each waypoint. PlotRouteCrossTrackGeometryFrom draws a leg's port side up to the
 * next turn and the port side of that turn, then recurses into the next leg. On the way back it
 * draws the turn's and the leg's starboard side, so the outline runs out along port and returns
 * along starboard. DenormaliseForDisplay keeps each vertex within 180 degrees of longitude of the
 * previous one, so lines do not jump across the antimeridian.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Drasavo.Data.Navigation
{
    public class RouteZoneBuilder
    {
        /// <summary>
        /// Immutable result of one wheel-over calculation: the turn's start and end positions plus
        /// its arc points. Valid is true only for WheelOverResult.Valid.
        /// </summary>
        private class TurningCirclePointsResult
        {
            private readonly WheelOverResult wheelOverResult;
            private readonly GeogPosition turningCircleStartLocation;
            private readonly GeogPosition turningCircleEndLocation;

            private readonly GeogPosition[] arcGeogPositions;

            public TurningCirclePointsResult(WheelOverResult wheelOverResult, GeogPosition turningCircleStartLocation,
                                             GeogPosition turningCircleEndLocation, GeogPosition[] arcGeogPositions)
            {
                if (turningCircleStartLocation == null) throw new ArgumentNullException("turningCircleStartLocation");
                if (turningCircleEndLocation == null) throw new ArgumentNullException("turningCircleEndLocation");
                // Requires a non-null start and end and at least one arc point. Every path in
                // CalculateWheelOverPoints supplies at least one.
                if (arcGeogPositions.Length < 1)
                    throw new ArgumentException("arcGeogPositions must contain at least the start point of the arc (i.e. length==1)", "arcGeogPositions");

                this.wheelOverResult = wheelOverResult;
                this.turningCircleStartLocation = turningCircleStartLocation;
                this.turningCircleEndLocation = turningCircleEndLocation;
                this.arcGeogPositions = arcGeogPositions;
            }

            public bool Valid
            {
                get { return wheelOverResult == WheelOverResult.Valid; }
            }

            public GeogPosition TurningCircleStartLocation
            {
                get { return turningCircleStartLocation; }
            }

            public GeogPosition TurningCircleEndLocation
            {
                get { return turningCircleEndLocation; }
            }

            public GeogPosition[] ArcGeogPositions
            {
                get { return arcGeogPositions; }
            }
        }

        /// <summary>
        /// Each returns the cross-track width in metres for a route point, which OffsetBy converts
        /// to nautical miles. The point passed in is the waypoint that starts the leg.
        /// </summary>
        private readonly Func<RoutePoint, double> portOffsetProvider;
        private readonly Func<RoutePoint, double> starboardOffsetProvider;

        private readonly WheelOverHelper woHelper;
        private readonly IProjection projection;

        public RouteZoneBuilder(Func<RoutePoint, double> portOffsetProvider, Func<RoutePoint, double> starboardOffsetProvider,
                                WheelOverHelper woHelper, IProjection projection)
        {
            this.portOffsetProvider = portOffsetProvider;
            this.starboardOffsetProvider = starboardOffsetProvider;
            this.woHelper = woHelper;
            this.projection = projection;
        }

        /// <summary>
        /// Starts at the first waypoint's centre and steps out to its port offset. It then traces
        /// the whole zone through the recursion and ends on the first waypoint's starboard offset.
        /// Both offsets are perpendicular to the first leg's initial bearing.
        /// </summary>
        public void BuildRouteZoneGeometry(Route route, Action<IO.Spatial.GPoint> startPointAction,
                                           Action<IO.Spatial.GPoint> addLineToGeometryAction)
        {
            var firstWaypoint = route[0];

            // Nothing is emitted when route[0] gives null.
            if (firstWaypoint != null)
            {
                var bearing = Bearing(firstWaypoint, firstWaypoint.NextRoutePoint, firstWaypoint.CalculationType);

                var startPt = OffsetBy(firstWaypoint, portOffsetProvider(firstWaypoint), bearing - 90);

                startPointAction(firstWaypoint.Point);
                addLineToGeometryAction(startPt.Point);
                // The first waypoint is passed in as the end of the previous turn, so the first
                // leg starts at the waypoint itself.
                PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, firstWaypoint, firstWaypoint, startPt);

                var endingWp = OffsetBy(firstWaypoint, starboardOffsetProvider(firstWaypoint), bearing + 90);

                addLineToGeometryAction(endingWp.Point);
            }
        }

        /// <summary>
        /// Plots Cross Track area from 'lastPointDrawn' to beginning of Turning Circle for 'waypoint'
        /// </summary>
        private GeogPosition PlotRouteCrossTrackGeometryFrom(Action<IO.Spatial.GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition endOfTurningCircle,
                                                             GeogPosition lastPointDrawn)
        {
            // The leg starts where the previous turn ended, shifted by whole turns of longitude so
            // it sits within 180 degrees of the last vertex.
            var normalisedWaypointPos = DenormaliseForDisplay(lastPointDrawn, endOfTurningCircle);
            GeogPosition nextWaypointInDeg = waypoint.NextRoutePoint;

            // When the start equals the next point, or there is no next point, only the start is
            // added and the recursion stops. This is where the outline turns from the port side to
            // the starboard side.
            if (normalisedWaypointPos == nextWaypointInDeg)
            {
                addLineToGeometryAction(normalisedWaypointPos.Point);
                return normalisedWaypointPos;
            }

            if (nextWaypointInDeg == null)
            {
                addLineToGeometryAction(normalisedWaypointPos.Point);
                return normalisedWaypointPos;
            }

            // The wheel-over is computed at the next waypoint. When it is valid, the straight or
            // great-circle part of the leg stops at the turn start instead of at the waypoint.
            TurningCirclePointsResult woResult = CalculateWheelOverPoints(waypoint.NextRoutePoint, endOfTurningCircle);
            if (woResult.Valid)
            {
                nextWaypointInDeg = woResult.TurningCircleStartLocation;
            }

            var initalBearing = Bearing(normalisedWaypointPos, waypoint.NextRoutePoint, waypoint.CalculationType);
            // Takes the reverse bearing from the next point and subtracts 180 to get the heading
            // on arrival; for example, a back bearing of 270 gives 90. For a rhumb line this
            // equals the initial bearing.
            var finalBearing = GeogPosition.NormalizeAngle360(Bearing(waypoint.NextRoutePoint, normalisedWaypointPos, waypoint.CalculationType) - 180);

            if (waypoint.CalculationType == CalculationType.GreatCircle)
            {
                // The leg is split into great-circle segments. Each segment end is offset to port
                // using that segment's own rhumb-line bearing, so the edge follows the curve.
                // points[0] gets no vertex of its own.
                var points = normalisedWaypointPos.GCSplitWayPointsTo(nextWaypointInDeg, 10);

                for (int i = 1; i < points.Count; i++)
                {
                    var fromWpt = points[i - 1];
                    var toWpt = points[i];

                    var gcBearing = Bearing(fromWpt, toWpt, CalculationType.RhumbLine);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn,
                                                OffsetBy(toWpt, portOffsetProvider(waypoint), gcBearing - 90));
                }

                lastPointDrawn = DrawPortSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

                lastPointDrawn = PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, waypoint.NextRoutePoint, woResult.TurningCircleEndLocation,
                                                                 lastPointDrawn);

                lastPointDrawn = DrawStarboardSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

                // move back down the line, to the beginning
                for (int i = points.Count - 1; i >= 1; i--)
                {
                    var fromWpt = points[i];
                    var toWpt = points[i - 1];

                    // Walking backwards reverses each segment's bearing, so subtracting 90 puts
                    // the offset on the starboard side of the forward direction.
                    var gcBearing = Bearing(fromWpt, toWpt, CalculationType.RhumbLine);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn,
                                                OffsetBy(toWpt, starboardOffsetProvider(waypoint), gcBearing - 90));
                }
            }
            else
            {
                // For a rhumb-line leg, this adds two port vertices, at the start and at the turn
                // start. Then come the turn and the next leg, then the same two points on the
                // starboard side in reverse order.
                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn,
                                            OffsetBy(normalisedWaypointPos, portOffsetProvider(waypoint), initalBearing - 90));

                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn,
                                            OffsetBy(nextWaypointInDeg, portOffsetProvider(waypoint), finalBearing - 90));

                lastPointDrawn = DrawPortSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

                // calculate next leg port side
                lastPointDrawn = PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, waypoint.NextRoutePoint, woResult.TurningCircleEndLocation,
                                                                 lastPointDrawn);

                lastPointDrawn = DrawStarboardSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn,
                                            OffsetBy(nextWaypointInDeg, starboardOffsetProvider(waypoint), finalBearing + 90));

                lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn,
                                            OffsetBy(normalisedWaypointPos, starboardOffsetProvider(waypoint), initalBearing + 90));
            }
            return lastPointDrawn;
        }

        /// <summary>
        /// Asks WheelOverHelper for the turn at waypoint in projected coordinates and deprojects
        /// the turn's start and end. Any outcome that is not valid collapses the turn to the
        /// waypoint itself.
        /// </summary>
        private TurningCirclePointsResult CalculateWheelOverPoints(RoutePoint waypoint, GeogPosition endOfPreviousTurningCircle)
        {
            IO.Spatial.GPoint prevNM, nextNM, cornerNM;
            var result = woHelper.CalculateWheelOverPoints(waypoint, out prevNM, out nextNM, out cornerNM);

            // Calculate beginning and end of wheel over arc
            var turningCircleStartLocation = result == WheelOverResult.Valid ? new GeogPosition(projection.Deproject(prevNM)) : waypoint;
            var turningCircleEndLocation = result == WheelOverResult.Valid ? new GeogPosition(projection.Deproject(nextNM)) : waypoint;

            // Calculate arc, if offsets are the same, the line could cross itself (if this happens it's probably a bad config)
            if (result == WheelOverResult.Valid)
            {
                // If the previous turn ended further along the incoming leg than this turn starts
                // (both measured from the previous waypoint), the turns overlap. The result then
                // becomes ArcTooLarge and no arc is drawn. For example, a previous turn end 3 away
                // and a turn start 2 away triggers this. Reaching this line requires
                // PreviousRoutePoint to be set.
                if (waypoint.PreviousRoutePoint.RLDistTo(endOfPreviousTurningCircle) > waypoint.PreviousRoutePoint.RLDistTo(turningCircleStartLocation))
                {
                    result = WheelOverResult.ArcTooLarge;
                    turningCircleStartLocation = waypoint;
                    turningCircleEndLocation = waypoint;
                }
                else
                {
                    List<IO.Spatial.GPoint> arcPoints = new List<IO.Spatial.GPoint>();
                    // If computing the arc fails, control falls through to the return below, which
                    // keeps Valid and uses only the turn's start and end as the arc.
                    if (woHelper.CalculateWheelOverArc(waypoint, arcPoints, 20) == WheelOverResult.Valid)
                    {
                        var arcGeogPositions = arcPoints.Select(p => new GeogPosition(projection.Deproject(p)));
                        return new TurningCirclePointsResult(result,
                                                             turningCircleStartLocation, turningCircleEndLocation,
                                                             arcGeogPositions.ToArray());
                    }
                }
            }

            return new TurningCirclePointsResult(
                result,
                turningCircleStartLocation, turningCircleEndLocation,
                // It's a bit of a fudge this.
                // we want to make sure that ArcGeogPositions.Length >= 1
                result == WheelOverResult.Valid ? new[] { turningCircleStartLocation, turningCircleEndLocation } : new[] { waypoint });
        }

        /// <summary>
        /// Adds the point, shifted to within 180 degrees of longitude of the last vertex, and
        /// returns the shifted point so the next line is measured from it.
        /// </summary>
        private GeogPosition DrawLineTo(Action<IO.Spatial.GPoint> addLineToGeometryAction, GeogPosition lastPointDrawn, GeogPosition point)
        {
            lastPointDrawn = DenormaliseForDisplay(lastPointDrawn, point);

            addLineToGeometryAction(lastPointDrawn.Point);
            return lastPointDrawn;
        }

        private GeogPosition DrawStarboardSideOfTurningCircle(Action<IO.Spatial.GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition lastPointDrawn, TurningCirclePointsResult woResult)
        {
            if (woResult.Valid)
            {
                // move back down the line, to the beginning
                for (int i = woResult.ArcGeogPositions.Length - 1; i >= 1; i--)
                {
                    // Walks the arc in reverse, offsetting points from the last one down to index
                    // 1 to starboard using each forward segment's bearing. Index 0 gets no vertex,
                    // matching the port side.
                    var fromPt = woResult.ArcGeogPositions[i - 1];
                    var toPt = woResult.ArcGeogPositions[i];

                    var newBearing = Bearing(fromPt, toPt, CalculationType.RhumbLine);
                    var offSetGeogPos = OffsetBy(toPt, starboardOffsetProvider(waypoint), newBearing + 90);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, offSetGeogPos);
                }
            }
            return lastPointDrawn;
        }

        private GeogPosition DrawPortSideOfTurningCircle(Action<IO.Spatial.GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition lastPointDrawn, TurningCirclePointsResult woResult)
        {
            if (woResult.Valid)
            {
                // move CL end of turning circle (skipping the 'waypoint' point), to end of 'where beginning of turning circle is'
                for (int i = 1; i < woResult.ArcGeogPositions.Length; i++)
                {
                    var fromPt = woResult.ArcGeogPositions[i - 1];
                    var toPt = woResult.ArcGeogPositions[i];

                    var newBearing = Bearing(fromPt, toPt, CalculationType.RhumbLine);
                    var offSetGeogPos = OffsetBy(toPt, portOffsetProvider(waypoint), newBearing - 90);
                    lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, offSetGeogPos);
                }
            }
            return lastPointDrawn;
        }

        private GeogPosition DenormaliseForDisplay(GeogPosition fromWpt, GeogPosition toWpt)
        {
            // For example, going from 179 to -179 differs by -358, so one pass adds 360 and the
            // target becomes 181, which is 2 degrees east of the start.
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

        private double Bearing(GeogPosition from, GeogPosition to, CalculationType calculationType)
        {
            double bearing = 0;

            if (from != null && to != null)
            {
                if (calculationType == CalculationType.GreatCircle)
                {
                    // For great circles, the initial course is approximated by the rhumb-line
                    // course to the second split point. If either end is null, the bearing is 0.
                    var gpPositions = from.GCSplitWayPointsTo(to, 10);
                    bearing = from.RLCourseTo(gpPositions[1]);
                }
                else
                {
                    bearing = from.RLCourseTo(to);
                }
            }
            return bearing;
        }

        private GeogPosition OffsetBy(GeogPosition basePt, double m, double bearing)
        {
            // Moves basePt m metres along a rhumb line on the given bearing, converting metres to
            // nautical miles first.
            return GeogPosition.RLDestination(
                basePt,
                bearing,
                (m / GeogPosition.METERSinNAUTICALMILE));
        }
    }
}
