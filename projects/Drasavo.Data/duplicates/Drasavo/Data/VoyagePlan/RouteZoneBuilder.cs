/*
 * Traces the outline of a corridor around a route by offsetting each leg to port and starboard by
 * per-waypoint distances, following wheel-over turning arcs where the helper can supply them.
 * Vertices go out through caller callbacks: one start point, then one line-to per vertex. A
 * recursive walk draws the port side out to the final waypoint and then the starboard side on the
 * way back, so the outline starts and ends near the first waypoint. Each vertex's longitude is
 * shifted by 360 degrees as needed so that it lies within 180 degrees of the previous vertex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.VoyagePlan
{
	public class RouteZoneBuilder
	{
		/// <summary>
		/// Converts the wheel-over helper's projected GPoints back to geographic positions.
		/// </summary>
		private readonly IProjection projection;
		/// <summary>
		/// Offset distances are in metres; OffsetBy converts them to nautical miles.
		/// </summary>
		private readonly Func<RoutePoint, double> portOffsetProvider;
		private readonly Func<RoutePoint, double> starboardOffsetProvider;
		private readonly WheelOverHelper woHelper;

		public RouteZoneBuilder(Func<RoutePoint, double> portOffsetProvider, Func<RoutePoint, double> starboardOffsetProvider, WheelOverHelper woHelper, IProjection projection)
		{
			this.portOffsetProvider = portOffsetProvider;
			this.starboardOffsetProvider = starboardOffsetProvider;
			this.woHelper = woHelper;
			this.projection = projection;
		}

		/// <summary>
		/// Needs at least one route point. With a single point, Bearing returns 0, so the output is
		/// the point, an offset due west (270), the point again, then an offset due east (90).
		/// </summary>
		public void BuildRouteZoneGeometry(Route route, Action<GPoint> startPointAction, Action<GPoint> addLineToGeometryAction)
		{
			RoutePoint startRoutePoint = route[0];

			double startPointBearing = Bearing(startRoutePoint, startRoutePoint.NextRoutePoint, startRoutePoint.CalculationType);
			GeogPosition portOffsetOnStartPoint = OffsetBy(startRoutePoint, portOffsetProvider(startRoutePoint), startPointBearing - 90);
			startPointAction(startRoutePoint.Point);
			addLineToGeometryAction(portOffsetOnStartPoint.Point);

			// The first waypoint serves as both the leg's waypoint and the end of the previous
			// turn, since no turn comes before the first leg.
			PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, startRoutePoint, startRoutePoint, portOffsetOnStartPoint);

			GeogPosition starboardOffsetOnStartPoint = OffsetBy(startRoutePoint, starboardOffsetProvider(startRoutePoint), startPointBearing + 90);
			addLineToGeometryAction(starboardOffsetOnStartPoint.Point);
		}

		/// <summary>
		/// Draws the port side of this leg and of the next waypoint's turn, recurses for the
		/// following leg, then draws that turn's starboard side and this leg back. It returns the
		/// last vertex emitted so the caller continues from it. At the final waypoint it emits the
		/// waypoint itself, the tip of the corridor. Recursion depth equals the number of legs.
		/// </summary>
		private GeogPosition PlotRouteCrossTrackGeometryFrom(Action<GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition endOfTurningCircle, GeogPosition lastPointDrawn)
		{
			GeogPosition pointToStartAt = DenormaliseForDisplay(lastPointDrawn, endOfTurningCircle);

			GeogPosition pointToAimAt = waypoint.NextRoutePoint;
			if (pointToAimAt == null)
			{
				addLineToGeometryAction(pointToStartAt.Point);
				return pointToStartAt;
			}

			// The next waypoint's turn is checked for overlap against the end of the current turn.
			TurningCirclePointsResult woResult = CalculateWheelOverPoints(waypoint.NextRoutePoint, endOfTurningCircle);

			// adjust for turning circle
			if (woResult.Valid) pointToAimAt = woResult.TurningCircleStartLocation;

			double waypointBearing = Bearing(pointToStartAt, waypoint.NextRoutePoint, waypoint.CalculationType);
			// The reverse bearing from the next waypoint, turned by 180, gives the arrival course.
			// Example: for a great-circle leg leaving at 080 and arriving at 100, the reverse
			// bearing 280 minus 180 gives 100.
			double nextWpPortOffsetDirection = GeogPosition.NormalizeAngle360(Bearing(waypoint.NextRoutePoint, pointToStartAt, waypoint.CalculationType) - 180);

			if (waypoint.CalculationType == CalculationType.GC)
			{
				// Splitting the great circle lets each segment be offset along its own rhumb-line
				// bearing, so the corridor edge follows the curving course.
				List<GeogPosition> projectedWpPoints = pointToStartAt.GCSplitWayPointsTo(pointToAimAt, 10);

				// Port Projected wpPoints
				for (int i = 1; i < projectedWpPoints.Count; i++)
				{
					GeogPosition fromPoint = projectedWpPoints[i - 1];
					GeogPosition toPoint = projectedWpPoints[i];
					double itemBearing = Bearing(fromPoint, toPoint, CalculationType.RL);

					// as cross track can be curved, we need to adjust the cross track position fact that toPoint moves. 
					lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(toPoint, portOffsetProvider(waypoint), itemBearing - 90));
				}

				// The order keeps the outline continuous: the port arc runs outbound before the
				// recursion, and the starboard arc runs inbound after it.
				lastPointDrawn = DrawPortSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

				lastPointDrawn = PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, waypoint.NextRoutePoint, woResult.TurningCircleEndLocation, lastPointDrawn);

				lastPointDrawn = DrawStarboardSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

				// Starboard Projected wpPoints
				for (int i = projectedWpPoints.Count - 1; i >= 1; i--)
				{
					GeogPosition fromPoint = projectedWpPoints[i];
					GeogPosition toPoint = projectedWpPoints[i - 1];
					double itemBearing = Bearing(fromPoint, toPoint, CalculationType.RL);
					lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(toPoint, starboardOffsetProvider(waypoint), itemBearing - 90));
				}
			}
			else // RL
			{
				// A rhumb-line leg needs only its two corner offsets per side.
				lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(pointToStartAt, portOffsetProvider(waypoint), waypointBearing - 90));
				lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(pointToAimAt, portOffsetProvider(waypoint), nextWpPortOffsetDirection - 90));

				lastPointDrawn = DrawPortSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

				lastPointDrawn = PlotRouteCrossTrackGeometryFrom(addLineToGeometryAction, waypoint.NextRoutePoint, woResult.TurningCircleEndLocation, lastPointDrawn);

				lastPointDrawn = DrawStarboardSideOfTurningCircle(addLineToGeometryAction, waypoint, lastPointDrawn, woResult);

				lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(pointToAimAt, starboardOffsetProvider(waypoint), nextWpPortOffsetDirection + 90));
				lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, OffsetBy(pointToStartAt, starboardOffsetProvider(waypoint), waypointBearing + 90));
			}

			return lastPointDrawn;
		}

		/// <summary>
		/// Returns the turn's start, end and arc positions. If the turn is not valid, the start and
		/// end collapse to the waypoint, and the arc is just that waypoint, which meets the
		/// result's rule of at least one arc point.
		/// </summary>
		private TurningCirclePointsResult CalculateWheelOverPoints(RoutePoint waypoint, GeogPosition endOfPreviousTurningCircle)
		{
			GPoint startPointTurningCircleLoc, endPointTurningCircleLoc, waypointGpoint;
			WheelOverResult woResult = woHelper.CalculateWheelOverPoints(waypoint, out startPointTurningCircleLoc, out endPointTurningCircleLoc, out waypointGpoint);

			GeogPosition turningCircleStartLocation = woResult == WheelOverResult.Valid ? new GeogPosition(projection.Deproject(startPointTurningCircleLoc)) : waypoint;
			GeogPosition turningCircleEndLocation = woResult == WheelOverResult.Valid ? new GeogPosition(projection.Deproject(endPointTurningCircleLoc)) : waypoint;

			if (woResult == WheelOverResult.Valid)
			{
				// check turning circles don't overlay!
				if (waypoint.PreviousRoutePoint.RLDistTo(endOfPreviousTurningCircle) > waypoint.PreviousRoutePoint.RLDistTo(turningCircleStartLocation))
				{
					woResult = WheelOverResult.WaypointHasWheelOverButPrevioustTurningCircleOverlays;
					turningCircleStartLocation = waypoint;
					turningCircleEndLocation = waypoint;
				}
				else
				{
					var arcPoints = new List<GPoint>();
					// If the arc cannot be computed, the result stays Valid but falls through to a
					// two-point arc from the turn's start to its end.
					if (woHelper.CalculateWheelOverArc(waypoint, arcPoints, 20) == WheelOverResult.Valid)
					{
						var geogPositions = arcPoints.Select(p => new GeogPosition(projection.Deproject(p)));
						return new TurningCirclePointsResult(woResult, turningCircleStartLocation, turningCircleEndLocation, geogPositions.ToArray());
					}
				}
			}
			return new TurningCirclePointsResult(woResult, turningCircleStartLocation, turningCircleEndLocation, woResult == WheelOverResult.Valid ? new[] { turningCircleStartLocation, turningCircleEndLocation } : new[] { waypoint });
		}

		/// <summary>
		/// Returns the shifted point, so the next vertex is compared against it and successive
		/// antimeridian crossings stay continuous.
		/// </summary>
		private GeogPosition DrawLineTo(Action<GPoint> addLineToGeometryAction, GeogPosition lastPointDrawn, GeogPosition point)
		{
			lastPointDrawn = DenormaliseForDisplay(lastPointDrawn, point);
			addLineToGeometryAction(lastPointDrawn.Point);

			return lastPointDrawn;
		}

		private GeogPosition DrawStarboardSideOfTurningCircle(Action<GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition lastPointDrawn, TurningCirclePointsResult woResult)
		{
			if (woResult.Valid)
			{
				// Walks the arc backwards but takes the bearing in the direction of travel, so
				// plus 90 gives starboard.
				for (int i = woResult.ArcGeogPositions.Length - 1; i >= 1; i--)
				{
					GeogPosition fromPoint = woResult.ArcGeogPositions[i - 1];
					GeogPosition toPoint = woResult.ArcGeogPositions[i];
					double itemBearing = Bearing(fromPoint, toPoint, CalculationType.RL);
					GeogPosition nextPoint = OffsetBy(toPoint, starboardOffsetProvider(waypoint), itemBearing + 90);
					lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, nextPoint);
				}
			}
			return lastPointDrawn;
		}

		private GeogPosition DrawPortSideOfTurningCircle(Action<GPoint> addLineToGeometryAction, RoutePoint waypoint, GeogPosition lastPointDrawn, TurningCirclePointsResult woResult)
		{
			if (woResult.Valid)
			{
				for (int i = 1; i < woResult.ArcGeogPositions.Length; i++)
				{
					GeogPosition fromPoint = woResult.ArcGeogPositions[i - 1];
					GeogPosition toPoint = woResult.ArcGeogPositions[i];
					double itemBearing = Bearing(fromPoint, toPoint, CalculationType.RL);
					GeogPosition nextPoint = OffsetBy(toPoint, portOffsetProvider(waypoint), itemBearing - 90);
					lastPointDrawn = DrawLineTo(addLineToGeometryAction, lastPointDrawn, nextPoint);
				}
			}
			return lastPointDrawn;
		}

		/// <summary>
		/// Only toWpt moves, by whole 360-degree steps. Example: from 179 to -179 differs by -358,
		/// so 360 is added, giving 181, which is 2 degrees away.
		/// </summary>
		private GeogPosition DenormaliseForDisplay(GeogPosition fromWpt, GeogPosition toWpt)
		{
			while (toWpt.Longitude - fromWpt.Longitude > 180D)
			{
				toWpt = new GeogPosition(toWpt.Point.Clone(-360, 0));
			}

			while (toWpt.Longitude - fromWpt.Longitude < -180D)
			{
				toWpt = new GeogPosition(toWpt.Point.Clone(360, 0));
			}

			return toWpt;
		}

		/// <summary>
		/// Returns 0 if either end is null, as at the last waypoint. For great circles, the initial
		/// course is the rhumb-line course to the second split point.
		/// </summary>
		private double Bearing(GeogPosition from, GeogPosition to, CalculationType calculationType)
		{
			double result = 0;
			if ((from != null) && (to != null))
			{
				result = calculationType == CalculationType.GC ? from.RLCourseTo(from.GCSplitWayPointsTo(to, 10)[1]): from.RLCourseTo(to);
			}

			return result;
		}

		private GeogPosition OffsetBy(GeogPosition basePt, double m, double bearing)
		{
			return GeogPosition.RLDestination(basePt, bearing, m / CONSTS.M_PER_NM);
		}

		/// <summary>
		/// Immutable result of one turn calculation; the constructor rejects null turn locations
		/// and an empty arc.
		/// </summary>
		class TurningCirclePointsResult
		{
			readonly WheelOverResult wheelOverResult;
			readonly GeogPosition turningCircleStartLocation;
			readonly GeogPosition turningCircleEndLocation;
			readonly GeogPosition[] arcGeogPositions;

			public TurningCirclePointsResult(WheelOverResult wheelOverResult, GeogPosition turningCircleStartLocation, GeogPosition turningCircleEndLocation, GeogPosition[] arcGeogPositions)
			{
				if (turningCircleStartLocation == null) throw new ArgumentNullException("turningCircleStartLocation");
				if (turningCircleEndLocation == null) throw new ArgumentNullException("turningCircleEndLocation");
				if (arcGeogPositions.Length < 1) throw new ArgumentException("arcGeogPositions must contain at least the start point of the arc (i.e. length==1)", "arcGeogPositions");

				this.wheelOverResult = wheelOverResult;
				this.turningCircleStartLocation = turningCircleStartLocation;
				this.turningCircleEndLocation = turningCircleEndLocation;
				this.arcGeogPositions = arcGeogPositions;
			}

			/// <summary>
			/// True only for a plain Valid helper result; an overlap result counts as not valid.
			/// </summary>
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
	}
}
