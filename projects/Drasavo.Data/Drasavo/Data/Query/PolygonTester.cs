/*
 * Decides whether points, polylines and other polygons touch or come near a polygon whose first
 * ring is the perimeter and whose other rings are holes. Each test first rejects coordinates
 * outside a bounding box widened by a proximity margin. It then uses an even-odd ray cast for
 * containment and hands segment crossing and distance checks to LineTester, built on the perimeter
 * or a hole. RunLineTest walks the tested vertices, records inside, outside and crossing flags
 * that the Definite properties read, and gathers nearest point pairs in NearestPoints. Polygon
 * tests swap roles when the other polygon's box is larger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.Query {
  public class PolygonTester {
    /// <summary>
    /// Result of PointInside; OnEdge is returned only when the point matches a vertex within 1E-10
    /// on both axes, not anywhere along an edge.
    /// </summary>
    enum PointTest { OnEdge, Inside, Outside }
    IEnumerable<GPoint> perimeter;
    IEnumerable<IEnumerable<GPoint>> holes;
    GBounds refBounds;
    /// <summary>
    /// Null before any test; ResetTestFlags sets them false, and tests set them true on seeing a
    /// vertex inside, a vertex outside, or a segment the operation accepts. The Definite properties
    /// treat null as false.
    /// </summary>
    bool? pointInside, pointOutside, lineIntersect;
    double linearProximity;

    /// <summary>
    /// The stored box is the given bounds widened on every side by a margin that Query derives from
    /// the coordinate system, the proximity and the box corners. This keeps points within reach of
    /// an edge from being discarded by the box test.
    /// </summary>
    public PolygonTester(IEnumerable<GPoint> polygon, GBounds bounds, bool coordsAreAngular, double linearProximity = 1E-7) {
      AngularCoordinates = coordsAreAngular;
      holes = new List<IEnumerable<GPoint>>();
      DetectOnly = true;
      HoleCheckRequired = true;
      InternalOnly = false;
      UsingForLineTesting = false;
      AcceptEdgePoints = true;
      perimeter = polygon;
      GBounds refBounds = bounds;
      double margin = Query.GetLimitForCoordinateSystem(AngularCoordinates, linearProximity, bounds.TopLeft, bounds.BottomRight);
      refBounds.left -= margin;
      refBounds.right += margin;
      refBounds.bottom -= margin;
      refBounds.top += margin;
      this.refBounds = refBounds;
      this.linearProximity = linearProximity;
      NearestPoints = new HashSet<PointPair>();
      DistanceCalc = new Distance(new NullProjection());
    }

    /// <summary>
    /// The box comes from the polygon's own extremes via Calcbounds.
    /// </summary>
    public PolygonTester(IEnumerable<GPoint> polygon, bool coordsAreAngular = false, double linearProximity = 1E-7)
    : this(polygon, Calcbounds(polygon.ToList()), coordsAreAngular, linearProximity) {
    }

    /// <summary>
    /// The first ring becomes the perimeter through the chained constructor, and every later ring
    /// is kept as a hole; only the supplied bounds set the box, so the holes do not extend it.
    /// </summary>
    public PolygonTester(IEnumerable<IEnumerable<GPoint>> polygonWithHoles, GBounds bounds, bool coordsAreAngular, double linearProximity = 1E-7)
    : this(polygonWithHoles.First(), bounds, coordsAreAngular, linearProximity) {
      List<IEnumerable<GPoint>> holes = new List<IEnumerable<GPoint>>();
      bool first = true;
      foreach(IEnumerable<GPoint> nextHole in polygonWithHoles) {
        if(first) first = false; else holes.Add(nextHole);
      }
      this.holes = holes;
    }

    public bool AngularCoordinates { get; private set; }
    public bool DetectOnly { get; set; }
    public bool InternalOnly { get; set; }
    public bool UsingForLineTesting { get; set; }
    public bool HoleCheckRequired { get; set; }
    public bool AcceptEdgePoints { get; set; }
    public Distance DistanceCalc { get; set; }
    /// <summary>
    /// True while no tested vertex has been found outside and no segment crossing has been recorded
    /// since the last reset, meaning everything tested lay within the perimeter.
    /// </summary>
    public bool IntersectCompletelyEnclosed { get { return !DefinitePointOutside && !DefiniteLineIntersect; } }
    public HashSet<PointPair> NearestPoints { get; private set; }

    /// <summary>
    /// A hit inside the perimeter is cancelled by any hole that contains the point, or that has it
    /// on a vertex when edge points are accepted; that path also clears NearestPoints and resets
    /// all flags to false.
    /// </summary>
    public bool PointIsCoincident(double x, double y) {
      if(!refBounds.Contains(x, y)) return false;
      PointTest pointTest = PointInside(perimeter, x, y);
      bool pointIsInside = pointTest == PointTest.Inside || (pointTest == PointTest.OnEdge && AcceptEdgePoints);
      if(pointIsInside) pointInside = true;
      else if(pointTest == PointTest.Outside) pointOutside = true;
      if(pointIsInside && HoleCheckRequired) {
        foreach(IEnumerable<GPoint> hole in holes) {
          PointTest holeTest = PointInside(hole, x, y);
          if(holeTest == PointTest.Inside || (holeTest == PointTest.OnEdge && AcceptEdgePoints)) {
            NearestPoints.Clear();
            ResetTestFlags();
            return false;
          }
        }
      }
      return pointIsInside;
    }

    /// <summary>
    /// Unlike PointIsCoincident, a point in a hole is not rejected outright; the result becomes
    /// whether it is near that hole's ring. Each containing hole overwrites the result, so the last
    /// one in order decides. Flags are not touched here.
    /// </summary>
    public bool PointIsNearTo(double x, double y) {
      if(!refBounds.Contains(x, y)) return false;
      PointTest pointTest = PointInside(perimeter, x, y);
      bool pointIsInside = pointTest == PointTest.Inside || (pointTest == PointTest.OnEdge && AcceptEdgePoints);
      if(pointIsInside && HoleCheckRequired) {
        foreach(IEnumerable<GPoint> hole in holes) {
          PointTest holeTest = PointInside(hole, x, y);
          if(holeTest == PointTest.Inside || (holeTest == PointTest.OnEdge && AcceptEdgePoints)) {
            LineTester lineTester = new LineTester(hole, AngularCoordinates, linearProximity) {
              DetectOnly = DetectOnly,
              InternalOnly = InternalOnly,
              InternalTestToRefLine = UsingForLineTesting
            };
            pointIsInside = lineTester.PointIsNearTo(x, y);
          }
        }
      }
      else if(!pointIsInside) {
        // Outside the perimeter, nearness to the perimeter line decides.
        LineTester lineTester = new LineTester(perimeter, refBounds, AngularCoordinates, linearProximity) {
          DetectOnly = DetectOnly,
          InternalOnly = InternalOnly,
          InternalTestToRefLine = UsingForLineTesting
        };
        pointIsInside = lineTester.PointIsNearTo(x, y);
      }
      if(!pointIsInside) NearestPoints.Clear();
      return pointIsInside;
    }

    /// <summary>
    /// Needs at least two perimeter vertices, and the segment test uses a fixed 1E-7 proximity
    /// rather than the instance value.
    /// </summary>
    public bool LineIntersects(IEnumerable<GPoint> line) {
      if(perimeter.Count() < 2) return false;
      LineTester lineTester = new LineTester(perimeter, refBounds, AngularCoordinates, 1E-7) {
        DetectOnly = DetectOnly, InternalOnly = InternalOnly, AcceptEndPoints = AcceptEdgePoints,
        InternalTestToRefLine = UsingForLineTesting
      };
      bool intersects = RunLineTest(line, lineTester.LineIntersects);
      // Holes are checked only when the line touched the perimeter and lay wholly within it. Each
      // hole tester runs with DetectOnly off, so its flags cover the whole line. If the line has a
      // vertex outside a hole or crosses its edge, part of it lies in the polygon body and the
      // result stands, ending the hole loop. If it touches a hole and stays inside it, the line
      // misses the polygon.
      if(intersects && IntersectCompletelyEnclosed) {
        bool detectOnly = DetectOnly;
        try {
          foreach(IEnumerable<GPoint> hole in holes) {
            GBounds bounds = GBounds.Empty;
            bounds.Extend(hole);
            PolygonTester holeTest = new PolygonTester(hole, bounds, AngularCoordinates, 1E-7) { DetectOnly = false, AcceptEdgePoints = AcceptEdgePoints };
            if(holeTest.LineIntersects(line)) {
              if(holeTest.DefinitePointOutside || holeTest.DefiniteLineIntersect)
                break;
              else {
                NearestPoints.Clear();
                return false;
              }
            }
          }
        }
        finally {
          DetectOnly = detectOnly;
        }
      }
      // Pairs from the segment tester are merged into the set, which keeps pairs from earlier
      // calls unless some path cleared it.
      foreach(PointPair pair in lineTester.NearestPoints)
        NearestPoints.Add(pair);
      return intersects;
    }

    public bool LineIsNearTo(IEnumerable<GPoint> line) {
      if(perimeter.Count() < 2) return false;
      LineTester lineTester = new LineTester(perimeter, refBounds, AngularCoordinates, linearProximity) {
        DetectOnly = DetectOnly, InternalOnly = InternalOnly, InternalTestToRefLine = UsingForLineTesting
      };
      bool test = RunLineTest(line, lineTester.LineIsNearTo);
      foreach(PointPair pair in lineTester.NearestPoints)
        NearestPoints.Add(pair);
      return test;
    }

    public bool PolygonIntersects(IEnumerable<GPoint> polygon, GBounds bounds) {
      // Walking only the other polygon's vertices and edges would miss a polygon that wholly
      // surrounds this one: none of its vertices fall inside and none of its edges cross. When its
      // box is larger, the roles are swapped so that this perimeter is walked against it. With a
      // non-negative margin, the swapped call's own box is the larger one, so it takes the line
      // branch and does not swap again.
      if(bounds.Area > refBounds.Area) {
        PolygonTester polygonTester = new PolygonTester(polygon, bounds, AngularCoordinates, linearProximity) {
          DetectOnly = DetectOnly
        };
        bool intersecting = polygonTester.PolygonIntersects(perimeter, refBounds);
        // The pairs were found with the roles reversed, so each goes through SwapSafely before
        // that set replaces this one.
        foreach(PointPair pair in polygonTester.NearestPoints) pair.SwapSafely();
        NearestPoints = polygonTester.NearestPoints;
        return intersecting;
      }
      else {
        // Here the set is replaced rather than merged, unlike in LineIntersects.
        LineTester lineTester = new LineTester(perimeter, refBounds, AngularCoordinates, 1E-7) {
          DetectOnly = DetectOnly, InternalOnly = InternalOnly, InternalTestToRefLine = UsingForLineTesting
        };
        bool intersecting = RunLineTest(polygon, lineTester.LineIntersects);
        NearestPoints = lineTester.NearestPoints;
        return intersecting;
      }
    }

    public bool PolygonIsNearTo(IEnumerable<GPoint> polygon, GBounds bounds) {
      bool isNear = false;
      LineTester lineTester;
      if(bounds.Area > refBounds.Area) {
        PolygonTester polygonTester = new PolygonTester(polygon, bounds, AngularCoordinates, linearProximity) {
          DetectOnly = DetectOnly, InternalOnly = InternalOnly, UsingForLineTesting = UsingForLineTesting, AcceptEdgePoints = AcceptEdgePoints
        };
        // The swapped tester copies every mode flag, whereas PolygonIntersects passes only
        // DetectOnly.
        isNear = polygonTester.PolygonIsNearTo(perimeter, refBounds);
        foreach(PointPair pair in polygonTester.NearestPoints) pair.SwapSafely();
        NearestPoints = polygonTester.NearestPoints;
        return isNear;
      }
      else {
        lineTester = new LineTester(perimeter, refBounds, AngularCoordinates, linearProximity) {
          DetectOnly = DetectOnly, InternalOnly = InternalOnly, InternalTestToRefLine = UsingForLineTesting
        };
        isNear = RunLineTest(polygon, lineTester.LineIsNearTo);
      }
      // Reached only from the else branch, where lineTester was assigned.
      NearestPoints = lineTester.NearestPoints;
      return isNear;
    }

    /// <summary>
    /// Even-odd rule: counts the edges that a ray from (x, y) toward +x crosses, and an odd count
    /// means inside.
    /// </summary>
    PointTest PointInside(IEnumerable<GPoint> line, double x, double y) {
      int intersections = 0; double x0, y0;
      const double squaredEpsilon = 1E-10;
      double x1 = 0, y1 = 0; bool first = true;
      foreach(GPoint point in line) {// Cast a ray from the point into plus infinity in the x-axis.
        if(first) {
          first = false;
          x1 = point.x; y1 = point.y;
        }
        else {
          x0 = x1; y0 = y1;
          // Only a vertex match reports OnEdge; a point lying on an edge between vertices falls
          // through to the crossing count.
          if(Math.Abs(x0 - x) < squaredEpsilon && Math.Abs(y0 - y) < squaredEpsilon) return PointTest.OnEdge;
          x1 = point.x; y1 = point.y;
          // The half-open test counts a vertex exactly at ray height once across its two edges.
          // Horizontal edges never pass, so the division below never sees y1 equal to y0.
          if((y0 <= y && y1 > y) || (y0 > y && y1 <= y)) {// An upward crossing or a downward crossing.
            double normalizedCrossing = (y - y0) / (y1 - y0);// Compute how far the Crossing is along the line.
            // For the square (0,0),(2,0),(2,2),(0,2),(0,0) and the point (1,1), edge (2,0)-(2,2)
            // crosses at x=2, and 1<2 counts it. Edge (0,2)-(0,0) crosses at x=0 and is not
            // counted. One crossing is odd, so the point is Inside.
            if(x < x0 + normalizedCrossing * (x1 - x0))
              intersections++;// The point is left of our line. Another intersection!
          }
        }
      }
      if((intersections & 1) > 0) return PointTest.Inside;
      return PointTest.Outside;
    }

    delegate bool SegmentOperation(double x0, double y0, double x1, double y1);

    /// <summary>
    /// Flags are reset first so they describe only this line. Each vertex inside the box is classed
    /// by PointInside, and a vertex outside the box or the polygon sets the outside flag. From the
    /// second vertex on, each segment also goes to op. With DetectOnly, the first inside vertex or
    /// accepted segment returns true at once. An empty line returns false.
    /// </summary>
    bool RunLineTest(IEnumerable<GPoint> line, SegmentOperation op) {
      double x0, y0, x1 = 0, y1 = 0;
      Zone lastZ = Zone.Inside;
      bool isNear = false;
      ResetTestFlags();
      bool first = true;
      foreach(GPoint point in line) {
        if(first) {
          first = false;
          x1 = point.x; y1 = point.y;
          lastZ = refBounds.ZoneTest(x1, y1);
          if(lastZ == Zone.Inside) {
            var pip = PointInside(perimeter, x1, y1);
            if(pip == PointTest.Outside) { pointOutside = true; continue; }
            // An on-edge first vertex that is not accepted sets neither flag.
            if(pip != PointTest.Inside && !AcceptEdgePoints) continue;
            pointInside = true;
            GPoint nearestPoint = new GPoint(x1, y1);
            NearestPoints.Add(new PointPair(nearestPoint));
            isNear = true;
            if(DetectOnly) return true;
            continue;
          }
          pointOutside = true;
        }
        else {
          x0 = x1; y0 = y1;
          Zone prevZ = lastZ;
          x1 = point.x; y1 = point.y;
          lastZ = refBounds.ZoneTest(x1, y1);
          // When IsSafe accepts the two zones, the segment is recorded as outside and neither the
          // vertex test nor the segment operation runs.
          if(ZoneTest.IsSafe(prevZ, lastZ)) {
            pointOutside = true;
            continue;
          }
          if(lastZ == Zone.Inside) {
            var pip = PointInside(perimeter, x1, y1);
            if(pip == PointTest.Outside) pointOutside = true;
            else if(pip == PointTest.Inside || AcceptEdgePoints) {
              pointInside = true;
              GPoint nearestPoint = new GPoint(x1, y1);
              NearestPoints.Add(new PointPair(nearestPoint));
              isNear = true;
              if(DetectOnly) return true;
            }
          }
          else pointOutside = true;
          // The segment test runs whatever the vertex result was, so one step can both add a
          // vertex pair and set the crossing flag.
          if(op(x0, y0, x1, y1)) {
            isNear = true; lineIntersect = true;
            if(DetectOnly) return true;
          }
        }
      }
      return isNear;
    }

    public IEnumerable<GPoint> Perimeter { get { return perimeter; } }
    void ResetTestFlags() { pointInside = false; pointOutside = false; lineIntersect = false; }
    public bool DefinitePointInside { get { return pointInside.HasValue && pointInside.Value; } }
    public bool DefinitePointOutside { get { return pointOutside.HasValue && pointOutside.Value; } }
    public bool DefiniteLineIntersect { get { return lineIntersect.HasValue && lineIntersect.Value; } }

    /// <summary>
    /// An empty list leaves left at double.MaxValue and right at double.MinValue, giving an
    /// inverted box.
    /// </summary>
    static GBounds Calcbounds(List<GPoint> points) {
      double left = double.MaxValue, right = double.MinValue, bottom = double.MaxValue, top = double.MinValue;
      if(points.Count > 0)
        foreach(GPoint point in points) {
          if(left > point.x) left = point.x;
          if(right < point.x) right = point.x;
          if(bottom > point.y) bottom = point.y;
          if(top < point.y) top = point.y;
        }
      return new GBounds(left, bottom, right, top);
    }
  }
}
