/*
 * Reshapes a route, held as a list of latitude/longitude waypoints, so it keeps clear of land,
 * traffic separation zones and avoid-zone polygons. The polygon sets live in static fields shared
 * by every RouteHelper. LoadInfo fills them from an embedded gzipped XML resource and may refresh
 * the ECA set from a GeoJSON file. InitialiseBounds then indexes them into dictionaries keyed by
 * bounding box, which the point and line tests scan before building a PolygonTester. Tests work in
 * Mercator-projected coordinates, so each one projects route points first. AvoidZones runs
 * AvoidZonesSetUp, then the departure, destination and crossing passes, which splice perimeter
 * detours into the list in place using indices the setup stored in instance fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Drasavo.Data.API;
using Drasavo.Data.GeoJson;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.Query;
using Drasavo.IO.Spatial;
using Drasavo.Navigation;
using Newtonsoft.Json;
namespace Drasavo.RoutingDB {
  /// <summary>
  /// Inherits the stream-based serialisation hooks of AbstractXMLSerialisable; ReadFromStream is
  /// overridden to load the polygon sets with XmlSerializer, and the public non-ignored fields
  /// below make up the serialised shape.
  /// </summary>
  public class RouteHelper : AbstractXMLSerialisable {
    /// <summary>
    /// Shared polygon sets used by every instance. Their points are Mercator-projected, because the
    /// tests compare them directly with projected route points. ReadFromStream and
    /// ConsumeEcaZoneUpdates assign them, and InitialiseBounds must run afterwards to index them.
    /// </summary>
    public static HashSet<List<GPoint>> LandTesters;
    public static HashSet<List<GPoint>> ECAZoneTesters;
    public static HashSet<List<GPoint>> HighRiskTesters;
    public static HashSet<List<GPoint>> InternationalWaterTesters;
    /// <summary>
    /// InitialiseBounds overwrites this key for each high-risk polygon, so it ends up as the bounds
    /// of the last one processed. PointInsideZone skips only the AvoidZoneBounds entry equal to it
    /// when ignoreHighRiskArea is set.
    /// </summary>
    public static GBounds HighRiskAreaKey;
    /// <summary>
    /// Instance copies of the static sets, present so XmlSerializer writes and reads them. SaveInfo
    /// copies statics into them before writing, and ReadFromStream copies them back out.
    /// </summary>
    public HashSet<List<GPoint>> LandTesterPolygons;
    public HashSet<List<GPoint>> ECAZoneTestersPolygons;
    public HashSet<List<GPoint>> HighRiskPolygons;
    public HashSet<TSSZone> TSSZonesPolygons;
    public HashSet<List<GPoint>> InternationalWatersPolygons;
    /// <summary>
    /// Bounding-box indexes rebuilt by InitialiseBounds and excluded from XML. If two polygons
    /// produce bounds that compare equal, the later one replaces the earlier one in the dictionary.
    /// </summary>
    [XmlIgnore]
    public Dictionary<GBounds, List<GPoint>> LandBounds;
    [XmlIgnore]
    Dictionary<GBounds, List<GPoint>> AvoidZoneBounds;
    [XmlIgnore]
    public Dictionary<GBounds, TSSZone> TSSBounds;
    [XmlIgnore]
    Dictionary<GBounds, List<GPoint>> InternationalWatersBounds;
    /// <summary>
    /// PointInClosedWater indexes this with each international-water polygon whose bounds contain
    /// the tested point. Any such polygon missing as a key makes the Dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<List<GPoint>, ISelectable> LookupDic = new Dictionary<List<GPoint>, ISelectable>();
    public static HashSet<TSSZone> TSSZones = new HashSet<TSSZone>();
    /// <summary>
    /// Recomputed on every read, building new lists each time. It throws if ECAZoneTesters is still
    /// null, because AsLatLong enumerates its argument directly.
    /// </summary>
    public static HashSet<List<GPoint>> ECAZoneTestersAsLatLong => AsLatLong(ECAZoneTesters);
    public static HashSet<List<GPoint>> HighRiskTestersAsLatLong => AsLatLong(HighRiskTesters);
    /// <summary>
    /// Copies each polygon into a new list, running every projected point through Deproject back to
    /// latitude/longitude. The input sets and their lists are not modified.
    /// </summary>
    static HashSet<List<GPoint>> AsLatLong(HashSet<List<GPoint>> gPointList)
    {
      MercatorProjection projection = new MercatorProjection();
      var returnHashSet = new HashSet<List<GPoint>>();
      foreach (var p in gPointList) {
        List<GPoint> newList = new List<GPoint>();
        returnHashSet.Add(newList);
        foreach (var item in p) {
          GPoint latLong = projection.Deproject(item);
          newList.Add(latLong);
        }
      }
      return returnHashSet;
    }
    /// <summary>
    /// Leaves workingFolder null. GetECAZones then fails to build its path, so LoadInfo keeps the
    /// ECA polygons from the embedded resource.
    /// </summary>
    public RouteHelper()
    {
      InitialiseBounds();
    }
    /// <summary>
    /// The folder must exist now. GetECAZones later looks in its parent directory for the Marpol
    /// GeoJSON file.
    /// </summary>
    public RouteHelper(string workingFolder)
    {
      if (string.IsNullOrWhiteSpace(workingFolder))
        throw new ArgumentNullException("workingFolder");
      if (!Directory.Exists(workingFolder))
        throw new ArgumentException(("Working folder " + (workingFolder + " does not exist")), "workingFolder");
      this.workingFolder = workingFolder;
      InitialiseBounds();
    }
    /// <summary>
    /// Removes waypoints just after the start for as long as the start can see the waypoint two
    /// places ahead without meeting land. Each pass drops index 1 and recurses. Example: for
    /// [A,B,C,D], if A→C is clear, B goes and the next pass tests A→D. The input list is changed
    /// and returned.
    /// </summary>
    public List<GeogPosition> TrimAroundLand(List<GeogPosition> geogPositions)
    {
      MercatorProjection projection = new MercatorProjection();
      // Looks from waypoint 3 onwards for the first waypoint reachable from waypoint 0 without
      // meeting land. It then removes indices 1 through i - 1, so that waypoint follows waypoint
      // 0. Blocked stays true afterwards, so the caller returns without another pass.
      void TryAvoidObsticale()
      {
        for (int i = 3; i < geogPositions.Count; i++) {
          GPoint LastP = projection.Project(geogPositions[0].Point);
          GPoint EndP = projection.Project(geogPositions[i].Point);
          if (!TestLineIntersectsLand(LastP, EndP)) {
            for (int x = i - 1; x > 0; x--) {
              geogPositions.RemoveAt(x);
            }
            return;
          }
        }
      }
      // With two or fewer waypoints there is no intermediate point to drop.
      if (geogPositions.Count <= 2)
        return geogPositions;
      // An intermediate waypoint inside a traffic separation zone stops trimming, so points placed
      // for a TSS are kept.
      if (geogPositions.Count > 2) {
        if (PointInsideTSS(geogPositions[1].Point))
          return geogPositions;
      }
      else {
        if (PointInsideTSS(geogPositions[1].Point))
          return geogPositions;
      }
      bool Blocked = false;
      // Short legs are tested as one projected straight segment. Legs of maxRhumblineLegLength
      // (500) or more are split by GCSplitWayPointsTo and each sub-segment is tested, so the land
      // check follows the great-circle path.
      if (geogPositions[0].RLDistTo(geogPositions[2]) < maxRhumblineLegLength) {
        GPoint p2 = projection.Project(geogPositions[0].Point);
        GPoint p1 = projection.Project(geogPositions[2].Point);
        Blocked = TestLineIntersectsLand(p2, p1);
        if (Blocked) {
          TryAvoidObsticale();
        }
      }
      else {
        // Stops at the first blocked sub-segment. Unlike the short-leg branch, no obstacle
        // avoidance is tried here.
        var GCside = geogPositions[0].GCSplitWayPointsTo(geogPositions[2], 10);
        for (int i = 1; i <= GCside.Count - 1; i++) {
          GPoint p2 = projection.Project(GCside[i - 1].Point);
          GPoint p1 = projection.Project(GCside[i].Point);
          Blocked = TestLineIntersectsLand(p2, p1);
          if (Blocked)
            break;
        }
      }
      // A blocked leg ends the recursion, leaving waypoint 1 in place along with whatever
      // TryAvoidObsticale did.
      if (Blocked || geogPositions.Count <= 2) {
        return geogPositions;
      }
      // After a clear leg, index 1 is dropped and the shortened list is tested again from the same
      // start.
      geogPositions.RemoveAt(1);
      return TrimAroundLand(geogPositions);
    }
    /// <summary>
    /// Works back from the last leg. A leg may start inside a traffic separation zone with a course
    /// more than 50 degrees from the zone orientation. If so, it loses its starting waypoint,
    /// provided the line joining the neighbours meets no land. Example: orientation 90 and course
    /// 150 differ by 60, so the waypoint is a candidate; orientation 355 and course 5 differ by 10
    /// across north, so it is not.
    /// </summary>
    public List<GeogPosition> TrimTSS(List<GeogPosition> geogPositions)
    {
      MercatorProjection projection = new MercatorProjection();
      if (geogPositions.Count <= 2)
        return geogPositions;
      // Scans legs from the end backwards. p2 is the earlier waypoint of leg i-1→i, and only its
      // position decides whether the leg starts in a zone.
      var Count = geogPositions.Count() - 1;
      for (int i = Count; i > 0; i--) {
        GeogPosition p2 = geogPositions[i - 1];
        GeogPosition p1 = geogPositions[i];
        if (PointInsideTSS(p2.Point)) {
          var bearing = p2.RLCourseTo(p1);
          var zone = FindTSSZoneContaining(p2.Point);
          if (zone != null) {
            // IEEERemainder maps the difference into [-180, 180] before Abs, so the test measures
            // the smaller angle between course and orientation.
            if (Math.Abs(Math.IEEERemainder(zone.Orientation - bearing, 360)) > 50) {
              // Waypoint 1 is the earliest candidate, so the bypass line from i-2 to i always has
              // both ends.
              if (i - 2 >= 0) {
                var destP1 = geogPositions[i];
                var destP2 = geogPositions[i - 2];
                if (!TestLineIntersectsLand(projection.Project(destP1.Point), projection.Project(destP2.Point))) {
                  geogPositions.RemoveAt(i - 1);
                  // After one removal, the scan restarts from the new last leg by recursion.
                  return TrimTSS(geogPositions);
                }
              }
            }
          }
        }
      }
      return geogPositions;
    }
    /// <summary>
    /// Drops the first waypoint that Route flags as acute, then recurses until none is flagged.
    /// RoutePoint.Number is used directly as the index into geogPositions. The input list itself is
    /// changed.
    /// </summary>
    public List<GeogPosition> TrimAcutePoints(List<GeogPosition> geogPositions, double angle = 90)
    {
      if (geogPositions.Count <= 2) {
        return geogPositions;
      }
      Route aRoute = new Route();
      foreach (GeogPosition p in geogPositions) {
        aRoute.AddRoutePoint(p.Latitude, p.Longitude);
      }
      int removeIndex = -1;
      foreach (RoutePoint rpoint in aRoute.RoutePoints) {
        // With the default angle, the IsAcute property is checked first. Otherwise, or when it is
        // false, GetIsAcute(angle) decides.
        if (angle == 90 && rpoint.IsAcute) {
          removeIndex = rpoint.Number;
          break;
        }
        if (rpoint.GetIsAcute(angle)) {
          removeIndex = rpoint.Number;
          break;
        }
      }
      if (removeIndex > -1) {
        geogPositions.RemoveAt(removeIndex);
        geogPositions = TrimAcutePoints(geogPositions, angle);
      }
      return geogPositions;
    }
    /// <summary>
    /// Returns true when the point lies inside any ECA or high-risk polygon. The bounding-box check
    /// runs first so that PolygonTester is built only for candidate polygons. The tested point is
    /// latitude/longitude and is projected here.
    /// </summary>
    public bool PointInsideZone(GPoint point, bool ignoreHighRiskArea = false)
    {
      MercatorProjection projection = new MercatorProjection();
      GPoint p2 = projection.Project(point);
      if (AvoidZoneBounds != null) {
        foreach (var key in AvoidZoneBounds.Keys) {
          if ((!ignoreHighRiskArea || !key.Equals(HighRiskAreaKey))
            && key.Contains(p2)) {
            // AcceptEdgePoints is turned off only for avoid zones; the land, TSS and
            // international-water tests leave PolygonTester at its default.
            PolygonTester tester = new PolygonTester(AvoidZoneBounds[key]) { AcceptEdgePoints = false };
            bool ptCoincident = tester.PointIsCoincident(p2.x, p2.y);
            if (ptCoincident) {
              return true;
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Same scan as FindTSSZoneContaining but returns only whether a zone was found.
    /// </summary>
    public bool PointInsideTSS(GPoint point)
    {
      MercatorProjection projection = new MercatorProjection();
      GPoint p2 = projection.Project(point);
      if (TSSBounds != null) {
        foreach (var key in TSSBounds.Keys) {
          if (key.Contains(p2)) {
            // ProjectedPoints is filled by InitialiseBounds. A TSSZone that has not passed through
            // it has no projected perimeter to test.
            PolygonTester tester = new PolygonTester(TSSBounds[key].ProjectedPoints);
            bool ptCoincident = tester.PointIsCoincident(p2.x, p2.y);
            if (ptCoincident) {
              return true;
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Takes latitude/longitude and returns true at the first land polygon containing the projected
    /// point. It returns false if LandBounds is null or no polygon matches.
    /// </summary>
    public bool PointInsideLand(GPoint point)
    {
      MercatorProjection projection = new MercatorProjection();
      GPoint p2 = projection.Project(point);
      if (LandBounds != null) {
        foreach (var key in LandBounds.Keys) {
          if (key.Contains(p2)) {
            PolygonTester tester = new PolygonTester(LandBounds[key]);
            bool ptCoincident = tester.PointIsCoincident(p2.x, p2.y);
            if (ptCoincident) {
              return true;
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Tests the international-water polygons. As a side effect, it sets IsSelected on the
    /// LookupDic entry of every polygon whose bounds contain the point, including polygons the
    /// point then turns out to be outside.
    /// </summary>
    public bool PointInClosedWater(GPoint point)
    {
      MercatorProjection projection = new MercatorProjection();
      GPoint p2 = projection.Project(point);
      if (InternationalWatersBounds != null) {
        foreach (var key in InternationalWatersBounds.Keys) {
          if (key.Contains(p2)) {
            var area = InternationalWatersBounds[key];
            PolygonTester tester = new PolygonTester(area);
            LookupDic[area].IsSelected = true;
            bool ptCoincident = tester.PointIsCoincident(p2.x, p2.y);
            if (ptCoincident) {
              return true;
            }
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Returns the first TSS zone, in dictionary order, whose projected polygon contains the point,
    /// or null. TrimTSS reads the zone's Orientation from the result.
    /// </summary>
    public TSSZone FindTSSZoneContaining(GPoint point)
    {
      MercatorProjection projection = new MercatorProjection();
      GPoint p2 = projection.Project(point);
      if (TSSBounds != null) {
        foreach (var key in TSSBounds.Keys) {
          if (key.Contains(p2)) {
            PolygonTester tester = new PolygonTester(TSSBounds[key].ProjectedPoints);
            bool ptCoincident = tester.PointIsCoincident(p2.x, p2.y);
            if (ptCoincident) {
              return TSSBounds[key];
            }
          }
        }
      }
      return null;
    }
    /// <summary>
    /// Checks the projected point against the vertices of EntryZone and DepartureZone within a
    /// tolerance of 1.0 in projected units. Both zones come from the last AvoidZonesSetUp, and null
    /// zones are skipped.
    /// </summary>
    public bool PointOnPerimeter(GPoint point)
    {
      MercatorProjection projection = new MercatorProjection();
      GPoint p2 = projection.Project(point);
      var list = new List<List<GPoint>> {
        EntryZone,
        DepartureZone
      };
      bool foundpoint = false;
      foreach (var zone in list) {
        if (zone != null) {
          foreach (var p in zone) {
            if (p.IsCoincident(p2, 1.0)) {
              foundpoint = true;
              break;
            }
          }
          if (foundpoint)
            break;
        }
      }
      return foundpoint;
    }
    /// <summary>
    /// Both points must already be projected. Land polygons are tested only when their bounds
    /// intersect the segment, and the loop stops at the first polygon the segment crosses.
    /// </summary>
    public bool TestLineIntersectsLand(GPoint start, GPoint end)
    {
      var list = new List<GPoint>() { start, end };
      bool result = false;
      if (LandBounds != null) {
        foreach (var key in LandBounds.Keys) {
          if (key.Intersects(start, end)) {
            PolygonTester tester = new PolygonTester(LandBounds[key]);
            result = tester.LineIntersects(list);
            if (result)
              break;
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Same scan as TestLineIntersectsLand over the international-water polygons; the arguments are
    /// projected points.
    /// </summary>
    public bool TestLineEntersCoastalWaters(GPoint start, GPoint end)
    {
      var list = new List<GPoint>() { start, end };
      bool result = false;
      if (InternationalWatersBounds != null) {
        foreach (var key in InternationalWatersBounds.Keys) {
          if (key.Intersects(start, end)) {
            PolygonTester tester = new PolygonTester(InternationalWatersBounds[key]);
            result = tester.LineIntersects(list);
            if (result)
              break;
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Replaces each leg of maxRhumblineLegLength or more with the interior points of its
    /// great-circle split. All splits are computed before any insertion so that leg indices still
    /// refer to the original list.
    /// </summary>
    public List<GeogPosition> InflateGCLegs(List<GeogPosition> geogPositions)
    {
      var replacedSegments = new Dictionary<int, List<GeogPosition>>();
      for (int i = 0; i < geogPositions.Count - 1; i++) {
        if (geogPositions[i].RLDistTo(geogPositions[i + 1]) >= maxRhumblineLegLength) {
          var seg = geogPositions[i].GCSplitWayPointsTo(geogPositions[i + 1], 10);
          replacedSegments[i] = seg;
        }
      }
      int inject = 0;
      // Keys were added in ascending leg order, and inject counts every point already inserted.
      // Example: [A,B,C,D] with leg 0 split to [A,x,y,B] and leg 2 to [C,z,D] gives x at 1, y at 2
      // and z at 2+3=5, yielding [A,x,y,B,C,z,D].
      foreach (var key in replacedSegments.Keys) {
        for (int i = 1; i < replacedSegments[key].Count - 1; i++) {
          inject++;
          geogPositions.Insert(key + inject, replacedSegments[key][i]);
        }
      }
      return geogPositions;
    }
    /// <summary>
    /// With no zone set, the route is returned untouched. Otherwise the list is modified in place
    /// by the four steps, whose order matters: the later passes rely on indices and
    /// departureQuickestWayOut left by the earlier ones.
    /// </summary>
    public List<GeogPosition> AvoidZones(List<GeogPosition> geogPositions, HashSet<List<GPoint>> activeZoneSet = null)
    {
      if (activeZoneSet == null) {
        return geogPositions;
      }
      // Cleared here because AvoidZonesSetUp only adds to it. Without this, intersections from a
      // previous route would reach ProcessCrossingAvoidsZone.
      CrossingZoneIntersections.Clear();
      AvoidZonesSetUp(geogPositions, activeZoneSet);
      ProcessExitZoneAtDeparture(geogPositions);
      ProcessEnterZoneAtDestination(geogPositions);
      ProcessCrossingAvoidsZone(geogPositions);
      return geogPositions;
    }

    /// <summary>
    /// Deserialises a whole RouteHelper and keeps only its polygon sets, assigning them to both the
    /// instance and the static fields. Bounds are not rebuilt here; LoadInfo calls InitialiseBounds
    /// afterwards.
    /// </summary>
    public override void ReadFromStream(Stream fs)
    {
      XmlSerializer reader = new XmlSerializer(typeof(RouteHelper));
      var loaded = reader.Deserialize(fs) as RouteHelper;
      foreach (var item in loaded.ECAZoneTestersPolygons) {
        // Only the first ECA polygon with exactly 209 points is modified. The inserted point
        // raises its count to 210, so a second pass over the same list does not modify it again.
        if (item.Count == 209) {
          ModifyEastUSAEca(item);
          break;
        }
      }
      LandTesterPolygons = loaded.LandTesterPolygons;
      ECAZoneTestersPolygons = loaded.ECAZoneTestersPolygons;
      TSSZonesPolygons = loaded.TSSZonesPolygons;
      HighRiskPolygons = loaded.HighRiskPolygons;
      InternationalWatersPolygons = loaded.InternationalWatersPolygons;
      LandTesters = LandTesterPolygons;
      ECAZoneTesters = ECAZoneTestersPolygons;
      TSSZones = TSSZonesPolygons;
      HighRiskTesters = HighRiskPolygons;
      InternationalWaterTesters = InternationalWatersPolygons;
    }

    #region "Avoid Zones"
    /// <summary>
    /// Number of steps TrimNewSegment uses to sample a candidate shortcut; 499 interior points are
    /// tested.
    /// </summary>
    private int maxSegments = 500;
    public int maxRecurstionDepth = 50;
    /// <summary>
    /// Threshold on RLDistTo between straight-segment treatment and great-circle splitting, used by
    /// TrimAroundLand and InflateGCLegs.
    /// </summary>
    private double maxRhumblineLegLength = 500;

    /// <summary>
    /// Loop state for the three processing passes. Each pass resets it to Intialsing and loops
    /// until it becomes Complete.
    /// </summary>
    public AvoidZonesStatus Status;
    public int Removed;

    /// <summary>
    /// Zone containing the destination end of the route. EntryZoneEntryIndex is a perimeter edge
    /// index of that zone; EntryZoneRouteIndex is the route leg where the crossing was found, and
    /// the departure pass shifts it when it removes or inserts waypoints.
    /// </summary>
    public List<GPoint> EntryZone;
    public GPoint OrginalZoneEntryPoint;
    public int EntryZoneEntryIndex;
    public int EntryZoneRouteIndex;

    /// <summary>
    /// Zone containing the route start, with the matching perimeter edge index and route leg index.
    /// </summary>
    public List<GPoint> DepartureZone;
    public GPoint OriginalZoneDeparturePoint;
    public int DepartureZoneIndex;
    public int DepartureZoneRouteIndex;
    /// <summary>
    /// Exit point chosen by the departure pass. The destination pass uses it when start and end lie
    /// in the same zone, or when no entry intersection exists.
    /// </summary>
    GeogPosition departureQuickestWayOut = null;

    /// <summary>
    /// Zone the route passes through with neither end inside it. CrossingZoneIntersections holds
    /// intersection points keyed by perimeter edge index, and the crossing pass acts only when it
    /// has exactly two.
    /// </summary>
    public List<GPoint> CrossingZone;
    [XmlIgnore]
    public Dictionary<int, GPoint> CrossingZoneIntersections = new Dictionary<int, GPoint>();
    public int CrossingZoneEntryIndex;
    public int CrossingZoneExsitIndex;
    public int CrossingZoneEntryRouteIndex;
    public int CrossingZoneExsitRouteIndex;

    /// <summary>
    /// Intersections from the last AvoidZonesSetUp, keyed by perimeter edge index, which the
    /// departure and destination passes look up.
    /// </summary>
    Dictionary<int, GPoint> Intersections;

    /// <summary>
    /// Resets the entry and departure state, then records where the route meets each relevant zone.
    /// Returns the intersections keyed by perimeter edge index, with values in latitude/longitude.
    /// When pathFinding is set, zones of 15 or 20 points are skipped and each leg keeps only its
    /// nearest intersection.
    /// </summary>
    public Dictionary<int, GPoint> AvoidZonesSetUp(List<GeogPosition> geogPositions, HashSet<List<GPoint>> activeZoneSet, bool pathFinding = true)
    {
      EntryZoneEntryIndex = -1;
      EntryZoneRouteIndex = -1;
      DepartureZoneIndex = -1;
      DepartureZoneRouteIndex = -1;
      departureQuickestWayOut = null;
      Dictionary<int, GPoint> intersections = new Dictionary<int, GPoint>();
      Status = AvoidZonesStatus.Intialsing;
      EntryZone = null;
      DepartureZone = null;
      MercatorProjection projection = new MercatorProjection();

      if (geogPositions.Count >= 2) {
        #region "End Point Bounds Checks"

        // EntryZone becomes the first zone whose boundary the final leg crosses while either end
        // of that leg is inside it.
        foreach (var zone in activeZoneSet) {
          if (pathFinding && NorthSeaOrBaltic(zone))
            continue;
          PolygonTester tester = new PolygonTester(zone);
          GPoint p2 = projection.Project(geogPositions.Last().Point);
          GPoint p1 = projection.Project(geogPositions[geogPositions.Count-2].Point);
          var list = new List<GPoint>() { p2, p1 };
          if (tester.LineIntersects(list)) {
            bool ptCoincident2 = tester.PointIsCoincident(p2.x, p2.y);
            bool ptCoincident1 = tester.PointIsCoincident(p1.x, p1.y);
            if (ptCoincident2 || ptCoincident1) {
              EntryZone = zone;
              break;
            }
          }
        }
        // Finds the first leg of the whole route that meets EntryZone's perimeter. Without
        // pathFinding the loop keeps going, so later legs overwrite the recorded indices and add
        // to the result.
        if (EntryZone != null) {
          PolygonTester tester = new PolygonTester(EntryZone);
          bool foundZoneIntersection = false;
          for (int i = 0; i < geogPositions.Count() - 1; i++) {
            var pos1 = geogPositions[i];
            var pos2 = geogPositions[i + 1];
            var ints = FindIntersections(pos1, pos2, tester);
            if (pathFinding) {
              ints = ReduceToNearestOnly(ints, pos1, pos2);
            }
            if (ints.Count > 0) {
              var item = ints.FirstOrDefault();
              OrginalZoneEntryPoint = item.Value;
              foundZoneIntersection = true;
              EntryZoneEntryIndex = item.Key;
              EntryZoneRouteIndex = i;
              intersections[EntryZoneEntryIndex] = OrginalZoneEntryPoint;
            }
            if ((pathFinding & foundZoneIntersection))
              break;
          }
        }
        // DepartureZone needs the first leg to cross the boundary and the first waypoint itself to
        // be inside.
        foreach (var zone in activeZoneSet) {
          if (pathFinding && NorthSeaOrBaltic(zone))
            continue;
          PolygonTester tester = new PolygonTester(zone);
          GPoint p2 = projection.Project(geogPositions[0].Point);
          GPoint p1 = projection.Project(geogPositions[1].Point);
          bool ptCoincident2 = tester.PointIsCoincident(p2.x, p2.y);
          bool ptCoincident1 = tester.PointIsCoincident(p1.x, p1.y);
          var list = new List<GPoint>() { p2, p1 };
          if (tester.LineIntersects(list)) {
            bool ptCoincident = tester.PointIsCoincident(p2.x, p2.y);
            bool ptCoincident22 = tester.PointIsCoincident(p1.x, p1.y);
            if (ptCoincident) {
              DepartureZone = zone;
              break;
            }
          }
        }
        // Scans legs from the end towards the start, so with pathFinding the departure
        // intersection kept is the one on the last leg that meets the zone.
        if (DepartureZone != null) {
          PolygonTester tester = new PolygonTester(DepartureZone);
          bool foundZoneIntersection = false;
          for (int i = geogPositions.Count() - 1; i > 0; i--) {
            var pos1 = geogPositions[i];
            var pos2 = geogPositions[i - 1];
            var ints = FindIntersections(pos1, pos2, tester);
            if (pathFinding) {
              ints = ReduceToNearestOnly(ints, pos1, pos2);
            }
            if (ints.Count > 0) {
              var item = ints.FirstOrDefault();
              OriginalZoneDeparturePoint = item.Value;
              foundZoneIntersection = true;
              DepartureZoneIndex = item.Key;
              DepartureZoneRouteIndex = i;
              intersections[DepartureZoneIndex] = OriginalZoneDeparturePoint;
            }
            if ((pathFinding & foundZoneIntersection))
              break;
          }
        }
        #endregion
        #region "Zones crossed by the route"
        // Zones already chosen as entry or departure, and zones containing either route end, are
        // excluded. The remaining intersections therefore come from legs passing fully through a
        // zone.
        foreach (var zone in activeZoneSet) {
          if (pathFinding && NorthSeaOrBaltic(zone))
            continue;
          if (zone == DepartureZone || zone == EntryZone)
            continue;
          PolygonTester tester = new PolygonTester(zone);
          bool firstPointIn = tester.PointIsCoincident(projection.Project(geogPositions.FirstOrDefault().Point).x, projection.Project(geogPositions.FirstOrDefault().Point).y);
          bool lastPointIn = tester.PointIsCoincident(projection.Project(geogPositions.LastOrDefault().Point).x, projection.Project(geogPositions.LastOrDefault().Point).y);
          if (firstPointIn || lastPointIn)
            continue;
          bool found = false;
          for (int i = 0; i < geogPositions.Count() - 1; i++) {
            var pos1 = geogPositions[i];
            var pos2 = geogPositions[i + 1];
            var seg1 = projection.Project(pos1.Point);
            var seg2 = projection.Project(pos2.Point);
            var list = new List<GPoint>() { seg1, seg2 };
            GBounds segBounds = GBounds.Calcbounds(list);
            bool containedInBounds = false;
            int index = 0;
            // Cheap pre-check: a perimeter vertex inside the leg's bounding box, or a reported
            // line intersection, is needed before FindIntersections runs.
            foreach (var item in tester.Perimeter) {
              if (segBounds.Contains(item)) {
                containedInBounds = true;
                break;
              }
              index++;
            }
            if (!containedInBounds && !tester.LineIntersects(list))
              continue;
            var ints = FindIntersections(pos1, pos2, tester);
            ints = ReduceToNearestOnly(ints, pos1, pos2);
            // CrossingZone and its entry indices are set from the first intersecting leg of each
            // zone, while all intersections of that zone are still collected.
            if (ints.Count > 0) {
              if (!found) {
                CrossingZone = zone;
                found = true;
                this.CrossingZoneEntryIndex = ints.FirstOrDefault().Key;
                this.CrossingZoneEntryRouteIndex = i;
              }
            }
            foreach (var item in ints) {
              intersections[item.Key] = item.Value;
              CrossingZoneIntersections[item.Key] = item.Value;
            }
          }
        }
      }
      #endregion
      Intersections = intersections;
      return intersections;
    }

    /// <summary>
    /// Returns true only for non-null polygons of exactly 15 or 20 points. AvoidZonesSetUp skips
    /// such zones when pathFinding is set.
    /// </summary>
    private bool NorthSeaOrBaltic(List<GPoint> zone)
    {
      if (zone != null) {
        if (zone.Count == 15 || zone.Count == 20) {
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Returns, keyed by perimeter edge index, where the leg's line meets the zone's edges,
    /// converted back to latitude/longitude. The result is empty when the leg does not touch the
    /// polygon or lies wholly inside it.
    /// </summary>
    private Dictionary<int, GPoint> FindIntersections(GeogPosition startRouteLeg, GeogPosition endRouteLeg, PolygonTester tester)
    {
      Dictionary<int, GPoint> result = new Dictionary<int, GPoint>();
      MercatorProjection projection = new MercatorProjection();
      var seg1 = projection.Project(startRouteLeg.Point);
      var seg2 = projection.Project(endRouteLeg.Point);
      var list = new List<GPoint>() { seg1, seg2 };
      GBounds segBounds = GBounds.Calcbounds(list);
      if (tester.LineIntersects(list)) {
        bool start = tester.PointIsCoincident(seg1.x, seg1.y);
        bool end = tester.PointIsCoincident(seg2.x, seg2.y);
        if (start & end) {
          return result;
        }
        // Works with infinite lines y = m·x + c for the leg and each perimeter edge, then uses
        // bounding boxes to decide whether the crossing point lies on the actual segments.
        double segGradient = EquationOfLine.GetGradient(seg1, seg2);
        double segC = EquationOfLine.GetC(seg1, segGradient);
        var ring = new List<GPoint>();
        ring.AddRange(tester.Perimeter);
        for (int i = 0; i < ring.Count - 1; i++) {
          var p1 = ring[i];
          var p2 = ring[i + 1];
          GBounds perimeterSegBounds = GBounds.Calcbounds(new List<GPoint>() { p1, p2 });
          double perimiterGradient = EquationOfLine.GetGradient(p1, p2);
          double perimeterC = EquationOfLine.GetC(p1, perimiterGradient);
          // Edges steeper than gradient 100 are accepted on the leg's box alone, and legs steeper
          // than 115 on the edge's box alone. Otherwise the point must lie in both boxes.
          GPoint inter = EquationOfLine.GetInterSection(segGradient, segC, perimiterGradient, perimeterC);
          bool parallerlToLat = Math.Abs(perimiterGradient) > 100;
          bool paralleToLong = Math.Abs(segGradient) > 115;
          if (parallerlToLat && segBounds.Contains(inter.x, inter.y)) {
            result[i] = projection.Deproject(inter);
          }
          else if (paralleToLong && perimeterSegBounds.Contains(inter.x, inter.y)) {
            result[i] = projection.Deproject(inter);
          }
          else if (perimeterSegBounds.Contains(inter.x, inter.y) && segBounds.Contains(inter.x, inter.y)) {
            result[i] = projection.Deproject(inter);
          }
          else if (segBounds.Contains(inter.x, inter.y)) {
            GPoint coordInDeg = projection.Deproject(inter);
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Keeps only the intersection with the smallest rhumb-line distance to either end of the leg.
    /// Example: one point 5 from the start, another 2 from the end; the second is kept. The input
    /// dictionary is modified and returned.
    /// </summary>
    private Dictionary<int, GPoint> ReduceToNearestOnly(Dictionary<int, GPoint> intersections, GeogPosition startRouteLeg, GeogPosition endRouteLeg)
    {
      if (intersections.Count > 1) {
        int index = 0;
        double closestDist = double.MaxValue;
        foreach (var item in intersections) {
          var cur1 = new GeogPosition(item.Value);
          var cur2 = new GeogPosition(item.Value);
          double distance = startRouteLeg.RLDistTo(cur1);
          var thirdLeg = endRouteLeg.RLDistTo(cur2);
          if (distance < closestDist) {
            closestDist = distance;
            var c = item.Value;
            index = item.Key;
          }
          if (thirdLeg < closestDist) {
            closestDist = thirdLeg;
            var c = item.Value;
            index = item.Key;
          }
        }
        #region "just take closest and remove others"
        var toRemove = new List<int>();
        foreach (var item in intersections) {
          if (item.Key != index) {
            toRemove.Add(item.Key);
          }
        }
        foreach (var key in toRemove) {
          intersections.Remove(key);
        }
        #endregion
      }
      return intersections;
    }

    /// <summary>
    /// Builds two walks around the zone's perimeter, one with rising and one with falling vertex
    /// indices. Each collects vertices from the edge whose bounding box holds start until an edge
    /// whose box holds end. The walk with the smaller GetDistance is returned.
    /// </summary>
    private List<GeogPosition> FindPerimeterSegment(GeogPosition start, GeogPosition end, int startIndex, List<GPoint> zone)
    {
      MercatorProjection projection = new MercatorProjection();
      var externalPoints = new List<GeogPosition>();
      int index = startIndex;
      int secondIndex = startIndex + 1;
      bool startFound = false;
      // Example with vertices V0..V5 and startIndex 1: if start lies in the box of V2–V3 and end
      // in the box of V4–V5, the forward walk collects V3, V4 and V5, then runs on without
      // collecting until it returns to index 1.
      while (secondIndex != index) {
        int thirdindex = secondIndex + 1;
        if (thirdindex == zone.Count())
          thirdindex = 0;
        var p1 = zone[secondIndex];
        var p2 = zone[thirdindex];
        var segBounds = GBounds.Calcbounds(new List<GPoint>() { p1, p2 });
        var startPoint = projection.Project(start.Point);
        bool startWithin = segBounds.Contains(startPoint);
        if (startWithin)
          startFound = true;
        if (startFound) {
          var p1a = zone[thirdindex];
          var externalGP = projection.Deproject(p1a);
          externalPoints.Add(new GeogPosition(externalGP));
        }
        var endPoint = projection.Project(end.Point);
        bool endWithin = segBounds.Contains(endPoint);
        if (endWithin)
          startFound = false;
        secondIndex++;
        if (secondIndex == zone.Count())
          secondIndex = 0;
      }
      // The second walk mirrors the first with falling indices, wrapping to the last vertex.
      var intExternalPoints = new List<GeogPosition>();
      startFound = false;
      index = startIndex;
      secondIndex = startIndex - 1;
      var reverse = true;
      if (secondIndex <= 0) {
        secondIndex = zone.Count - 1;
        reverse = false;
      }
      while (secondIndex != index) {
        int thirdindex = secondIndex - 1;
        if (thirdindex <= 0)
          thirdindex = zone.Count - 1;
        var p1 = zone[secondIndex];
        var p2 = zone[thirdindex];
        var segBounds = GBounds.Calcbounds(new List<GPoint>() { p1, p2 });
        var startPoint = projection.Project(start.Point);
        bool startWithin = segBounds.Contains(startPoint);
        if (startWithin)
          startFound = true;
        if (startFound) {
          var p1a = zone[thirdindex];
          var externalGP = projection.Deproject(p1a);
          intExternalPoints.Add(new GeogPosition(externalGP));
        }
        var endPoint = projection.Project(end.Point);
        bool endWithin = segBounds.Contains(endPoint);
        if (endWithin)
          startFound = false;
        secondIndex--;
        if (secondIndex == 0 & reverse)
          secondIndex = zone.Count - 1;
      }
      double dist1 = GetDistance(externalPoints);
      var dist2 = GetDistance(intExternalPoints);
      if (dist1 < dist2) {
        return externalPoints;
      }
      return intExternalPoints;
    }
    /// <summary>
    /// Adds up rhumb-line leg lengths along the list. The value is used only to compare candidate
    /// detours against each other.
    /// </summary>
    private double GetDistance(List<GeogPosition> geogPositions)
    {
      double dist = 0;
      for (int i = 0; i < geogPositions.Count - 2; i++) {
        dist = dist + geogPositions[i].RLDistTo(geogPositions[i + 1]);
      }
      return dist;
    }
    /// <summary>
    /// Moves the route start onto the DepartureZone perimeter. It finds the closest perimeter point
    /// to the first leg that crosses the zone, cuts the waypoints inside, and inserts a perimeter
    /// path towards the original exit crossing. EntryZoneRouteIndex is kept in step with every
    /// removal and insertion.
    /// </summary>
    private List<GeogPosition> ProcessExitZoneAtDeparture(List<GeogPosition> geogPositions)
    {
      #region "find perimeter exit section"
      MercatorProjection projection = new MercatorProjection();
      List<GeogPosition> newSegment = new List<GeogPosition>();
      int routeIndex = -1;
      if (DepartureZone != null) {
        PolygonTester tester = new PolygonTester(DepartureZone);
        Status = AvoidZonesStatus.Intialsing;
        int i = 0;
        // The closest-approach step runs only while Status is Calulating. The loop otherwise ends
        // once i reaches Count-2.
        while (Status != AvoidZonesStatus.Complete) {
          try {
            GPoint p2 = projection.Project(geogPositions[i].Point);
            GPoint p1 = projection.Project(geogPositions[i + 1].Point);
            var list = new List<GPoint>() { p2, p1 };
            bool InZone = tester.LineIntersects(list);
            if (InZone) {
              GPoint startP = p2;
              bool ptCoincident1 = tester.PointIsCoincident(p2.x, p2.y);
              bool ptCoincident2 = tester.PointIsCoincident(p1.x, p1.y);
              if (ptCoincident2) {
                startP = p1;
              }
              // Projects startP onto the perimeter. startP is the leg's second point if that point
              // lies in the zone, otherwise the first.
              if (Status == AvoidZonesStatus.Calulating) {
                ClosestApproach approacher = new ClosestApproach(tester.Perimeter, projection);
                ClosestApproach.Result theResult = approacher.PointClosestApproach(startP.x, startP.y);
                GPoint latLong = projection.Deproject(theResult.closestPoint);
                if (PointInsideLand(latLong)) {
                  //Work around for land bug link to Rot30JUN18.20180730.12
                  List<GeogPosition> newPos = new List<GeogPosition>();
                  foreach (var item in DepartureZone) {
                    GeogPosition p = new GeogPosition(projection.Deproject(item));
                    newPos.Add(p);
                  }
                  if (geogPositions.FirstOrDefault()!=null) {
                    var nearest = geogPositions.FirstOrDefault().NearestNeighbour(newPos);
                    latLong = nearest.Point;
                  };
                }
                // A point still on land after the fallback is not used. Even so,
                // departureQuickestWayOut is recorded for the destination pass.
                if (!PointInsideLand(latLong)) {
                  newSegment.Add(new GeogPosition(latLong));
                  GeogPosition closestPos = new GeogPosition(latLong).NearestNeighbour(geogPositions);
                  routeIndex = geogPositions.IndexOf(closestPos);
                  Status = AvoidZonesStatus.Complete;
                }
                departureQuickestWayOut = new GeogPosition(latLong);
              }
            }
          }
          catch (Exception ex) {
            // An exception, for example from indexing past the list, goes to ExceptionHandler and
            // the loop moves on to the next leg.
            ExceptionHandler handler = new ExceptionHandler(ex);
          }
          i++;
          if (i >= geogPositions.Count() - 2) {
            Status = AvoidZonesStatus.Complete;
          }
        }
        if (routeIndex > -1) {
          int max = 0;
          int min = 0;
          if (DepartureZoneRouteIndex == -1)
            DepartureZoneRouteIndex = routeIndex;
          // Example: DepartureZoneRouteIndex 5 and routeIndex 2 remove indices 4 down to 2.
          // DepartureZoneRouteIndex 1 and routeIndex 3 remove 3 down to 1, and insertion starts at
          // 1.
          if (DepartureZoneRouteIndex > routeIndex) {
            max = DepartureZoneRouteIndex - 1;
            min = routeIndex;
          }
          else {
            max = routeIndex;
            min = DepartureZoneRouteIndex;
            routeIndex = min;
          }
          #region "Cut current route"
          // Removal runs from the highest index down, so the indices still to be removed do not
          // shift.
          if (geogPositions.Count > 2) {
            for (int x= max; x >= min; x--)
            {
              geogPositions.RemoveAt(x);
              if (x < EntryZoneRouteIndex)
              {
                EntryZoneRouteIndex--;
              }
            }
          }
          #endregion
          //Use Exsit entry point
          #region "Work out send point"

          if (EntryZone != DepartureZone) {
            // When start and end share a zone, the single exit point is kept and the destination
            // pass handles the rest. Otherwise the path runs along the perimeter to the original
            // crossing point.
            var start = newSegment[0];
            if (Intersections.ContainsKey(DepartureZoneIndex)) {
              var end = new GeogPosition(Intersections[DepartureZoneIndex]);
              newSegment = FindPerimeterSegment(start, end, DepartureZoneIndex, DepartureZone);
            }
            TrimNewSegment(newSegment, DepartureZone);
          }
          #endregion
          #region "injest segments"
          // Inserts in order from routeIndex. Each insertion at or before EntryZoneRouteIndex
          // pushes that index up by one.
          int ins = -1;
          foreach (var p in newSegment) {
            ins++;
            geogPositions.Insert(routeIndex + ins, p);
            if (routeIndex + ins <= EntryZoneRouteIndex) {
              EntryZoneRouteIndex++;
            }
          }
          #endregion
        }
      }
      return geogPositions;
      #endregion
    }
    /// <summary>
    /// Returns the vertex of DepartureZone nearest to aPosition, in latitude/longitude, and its
    /// index through indexOfPoint. The zone argument is not read.
    /// </summary>
    private GeogPosition NearestPointOnZone(List<GPoint> zone, MercatorProjection projection, GeogPosition aPosition, out int indexOfPoint)
    {
      indexOfPoint = -1;
      List<GeogPosition> newPos = new List<GeogPosition>();
      foreach (var item in DepartureZone) {
        GeogPosition p = new GeogPosition(projection.Deproject(item));
        newPos.Add(p);
      }
      GeogPosition nearest = aPosition.NearestNeighbour(newPos);
      indexOfPoint = newPos.IndexOf(nearest);
      return nearest;
    }

    /// <summary>
    /// Mirror of the departure pass for the route end. It walks legs backwards to find the closest
    /// perimeter point, cuts waypoints inside EntryZone, and inserts a reversed perimeter path. Any
    /// exception goes to ExceptionHandler and the list is returned as far as it was changed.
    /// </summary>
    private List<GeogPosition> ProcessEnterZoneAtDestination(List<GeogPosition> geogPositions)
    {
      GeogPosition updatedLastPoint = null;
      #region "Find Entry Section"
      try {
        MercatorProjection projection = new MercatorProjection();
        List<GeogPosition> newSegment = new List<GeogPosition>();
        int routeIndex = -1;
        if (EntryZone != null) {
          PolygonTester tester = new PolygonTester(EntryZone);
          Status = AvoidZonesStatus.Intialsing;
          // Starts from the final leg and stops once i drops below 1, so every leg is examined at
          // most once.
          int i = geogPositions.Count - 1;
          while (Status != AvoidZonesStatus.Complete) {
            GPoint p2 = projection.Project(geogPositions[i - 1].Point);
            GPoint p1 = projection.Project(geogPositions[i].Point);
            var list = new List<GPoint>() { p2, p1 };
            bool InZone = tester.LineIntersects(list);
            if (InZone) {
              GPoint startP = p2;
              if (tester.PointIsCoincident(p2.x, p2.y)) {
                startP = p2;
              }
              if (tester.PointIsCoincident(p1.x, p1.y)) {
                startP = p1;
              }
              // Same guard as the departure pass: the perimeter projection runs only while Status
              // is Calulating.
              if (Status == AvoidZonesStatus.Calulating) {
                ClosestApproach approacher = new ClosestApproach(tester.Perimeter, projection);
                ClosestApproach.Result theResult = approacher.PointClosestApproach(startP.x, startP.y);
                GPoint latLong = projection.Deproject(theResult.closestPoint);
                if (PointInsideLand(latLong)) {
                  //Work around for land bug link to Rot30JUN18.20180730.12
                  List<GeogPosition> newPos = new List<GeogPosition>();
                  foreach (var item in EntryZone) {
                    GeogPosition p = new GeogPosition(projection.Deproject(item));
                    newPos.Add(p);
                  }
                  var nearest = geogPositions.LastOrDefault();
                  if (nearest != null) {
                    latLong = nearest.NearestNeighbour(newPos).Point;
                  }
                }
                // If the point is on land, the EntryZone vertex nearest to the route's last
                // waypoint is used instead.
                updatedLastPoint = new GeogPosition(latLong);
                if (!PointInsideLand(latLong)) {
                  newSegment.Add(updatedLastPoint);
                  GeogPosition closestPos = updatedLastPoint.NearestNeighbour(geogPositions);
                  routeIndex = geogPositions.IndexOf(closestPos);
                  Status = AvoidZonesStatus.Complete;
                }
              }
            }
            i--;
            if (i < 1) {
              Status = AvoidZonesStatus.Complete;
            }
          }
          #region "Cut current route"
          // With routeIndex still -1, nothing is cut. newSegment then stays empty, so the
          // insertion loop below adds nothing.
          if (routeIndex > -1) {
            int max = 0;
            int min = 0;
            if (EntryZoneRouteIndex == -1)
              EntryZoneRouteIndex = DepartureZoneRouteIndex;
            // Removes the indices strictly above min up to max. In the else branch, insertion
            // starts just after EntryZoneRouteIndex.
            if (EntryZoneRouteIndex > routeIndex) {
              max = EntryZoneRouteIndex;
              min = routeIndex;
            }
            else {
              max = routeIndex;
              min = EntryZoneRouteIndex;
              routeIndex = min + 1;
            }
            if (geogPositions.Count > 2) {
              for (int x = max; x > min; x--)
              {
                geogPositions.RemoveAt(x);
              }
            }
            #endregion
            //Use Exsit entry point
            #region "Work Out send point"
            var startPoint = newSegment.FirstOrDefault();
            GeogPosition Endpoint = null;
            // Start and end in one zone: the new end point is inserted, the waypoints between
            // departureQuickestWayOut and it are removed, and EntryZoneEntryIndex becomes the
            // index of the DepartureZone vertex nearest the exit point, minus one for each
            // removal.
            if (EntryZone == DepartureZone) {
              geogPositions.Insert(routeIndex, updatedLastPoint);
              startPoint = updatedLastPoint;
              NearestPointOnZone(EntryZone, projection, departureQuickestWayOut, out this.EntryZoneEntryIndex);
              Endpoint = departureQuickestWayOut;
              int CurIndex = geogPositions.IndexOf(updatedLastPoint) - 1;
              int StartIndex = geogPositions.IndexOf(departureQuickestWayOut);
              for (int x = CurIndex; x > StartIndex; x--) {
                geogPositions.RemoveAt(x);
                routeIndex = routeIndex - 1;
                this.EntryZoneEntryIndex = this.EntryZoneEntryIndex - 1;
              }
            }
            else if (Intersections.ContainsKey(EntryZoneEntryIndex)) {
              // The preferred end point is the recorded entry crossing. Failing that, the
              // departure exit point is used.
              Endpoint = new GeogPosition(Intersections[EntryZoneEntryIndex]);
            }
            else if (departureQuickestWayOut != null) {
              Endpoint = new GeogPosition(departureQuickestWayOut);
            }
            #region "Find Perimeter section"

            if (startPoint != null && Endpoint != null) {
              newSegment = FindPerimeterSegment(startPoint, Endpoint, this.EntryZoneEntryIndex, EntryZone);
            }
            #endregion
            #endregion
          }
        }
        // With a null EntryZone, TrimNewSegment returns at once and the segment stays empty.
        TrimNewSegment(newSegment, EntryZone);
        #region "injest segments with correct orientation"
        int ins = 0;
        // The perimeter walk runs from the new end point back towards the entry, so it is reversed
        // to follow the route's direction before insertion.
        newSegment.Reverse();
        foreach (var p in newSegment) {
          geogPositions.Insert(routeIndex + ins, p);
          ins++;
        }
        #endregion
      }
      catch (Exception ex)
      {
        ExceptionHandler handler = new ExceptionHandler(ex);
      }
      return geogPositions;
      #endregion
    }
    /// <summary>
    /// Drops middle points of the detour wherever the straight line from point i to point i-2 meets
    /// no land and none of its sampled interior points lies in the zone. It restarts from the end
    /// after each removal and changes the list in place.
    /// </summary>
    private List<GeogPosition> TrimNewSegment(List<GeogPosition> newSegment, List<GPoint> zone)
    {
      if (zone != null) {
        if (newSegment.Count > 0) {
          MercatorProjection projection = new MercatorProjection();
          PolygonTester tester = new PolygonTester(zone);
          for (int i = newSegment.Count() - 1; i > 1; i--) {
            var pos1 = projection.Project(newSegment[i].Point);
            var pos2 = projection.Project(newSegment[i - 2].Point);

            double xDiff = pos2.x - pos1.x;
            double yDiff = pos2.y - pos1.y;
            // Samples at fractions j/500 for j from 1 to 499, skipping both ends, which are
            // perimeter points.
            double xIncrement = xDiff / this.maxSegments;
            double yIncrement = yDiff / this.maxSegments;
            bool okToRemove = true;
            bool LandInTheWay = false;
            LandInTheWay = TestLineIntersectsLand(pos1, pos2);
            for (int j = 1; j < this.maxSegments; j++) {// from second left so don't get fouled by point in polygon 
              double avgin_x = pos1.x + xIncrement * j;
              double avgin_y = pos1.y + yIncrement * j;
              // Land blocking the shortcut rejects it at the first sample, whatever the zone test
              // gives.
              if (tester.PointIsCoincident(avgin_x, avgin_y) | LandInTheWay) {
                okToRemove = false;
                break;
              }
            }
            if (okToRemove) {
              newSegment.RemoveAt(i - 1);
              return TrimNewSegment(newSegment, zone);
            }
          }
        }
      }
      return newSegment;
    }
    /// <summary>
    /// Replaces a pass through CrossingZone with the shorter way around its perimeter between the
    /// two recorded intersections. It works only when exactly two are recorded.
    /// </summary>
    private List<GeogPosition> ProcessCrossingAvoidsZone(List<GeogPosition> geogPositions)
    {
      List<GeogPosition> passingRoute = new List<GeogPosition>();
      List<GeogPosition> segment1 = new List<GeogPosition>();
      List<GeogPosition> segment2 = new List<GeogPosition>();
      #region "find perimeter exit section"
      if (CrossingZone != null && CrossingZoneIntersections.Count == 2) {
        MercatorProjection projection = new MercatorProjection();
        PolygonTester tester = new PolygonTester(CrossingZone);
        Status = AvoidZonesStatus.Intialsing;
        int i = geogPositions.Count - 1;
        int routeIndex = -1;
        // Walks backwards, deleting each waypoint inside the crossing zone. Deleting i-1 before
        // decrementing i keeps the walk on unvisited points.
        while (Status != AvoidZonesStatus.Complete) {
          GPoint p2 = projection.Project(geogPositions[i - 1].Point);
          GPoint p1 = projection.Project(geogPositions[i].Point);
          var list = new List<GPoint>();
          list.Add(p2);
          list.Add(p1);
          if (tester.PointIsCoincident(p2.x, p2.y)) {
            geogPositions.RemoveAt(i - 1);
          }
          i--;
          if (i < 1) {
            Status = AvoidZonesStatus.Complete;
          }
        }
        routeIndex = CrossingZoneEntryRouteIndex;
        // Sorting by edge index gives the two crossings in perimeter order. Example with 8
        // vertices and keys 2 and 5: segment1 is entry, V3, V4, V5, exit; segment2 is entry, V2,
        // V1, V0, V7, V6, exit.
        var Sorted = CrossingZoneIntersections.OrderBy(inter => inter.Key);

        var p1c = Sorted.FirstOrDefault();
        var p2c = Sorted.LastOrDefault();
        segment1.Add(new GeogPosition(p1c.Value));
        segment2.Add(new GeogPosition(p1c.Value));
        int i1 = p1c.Key;
        int i2 = p2c.Key + 1;
        int i3 = i1 + 1;
        if (i2 > CrossingZone.Count() - 1)
          i2 = 0;
        while (i3 != i2) {
          var vertex = new GeogPosition(projection.Deproject(CrossingZone[i3]));
          segment1.Add(vertex);
          i3++;
          if (i3 > CrossingZone.Count() - 1)
            i3 = 0;
        }
        i3 = i1;
        i2 = p2c.Key;
        while (i3 != i2) {
          var vertex = new GeogPosition(projection.Deproject(CrossingZone[i3]));
          segment2.Add(vertex);
          i3--;
          if (i3 < 0)
            i3 = CrossingZone.Count() - 1;
        }
        segment1.Add(new GeogPosition(p2c.Value));
        segment2.Add(new GeogPosition(p2c.Value));
        double disti = GetDistance(segment1);
        var disto = GetDistance(segment2);
        // The shorter path by GetDistance is used. It is reversed if its last point is nearer than
        // its first to the waypoint before the crossing.
        if (disti < disto) {
          passingRoute = segment1;
        }
        else {
          passingRoute = segment2;
        }
        var dist1 = new GeogPosition(geogPositions[routeIndex]).RLDistTo(passingRoute.FirstOrDefault());
        var dist2 = new GeogPosition(geogPositions[routeIndex]).RLDistTo(passingRoute.LastOrDefault());
        if (dist1 > dist2) {
          passingRoute.Reverse();
        }
        // The detour is framed by the waypoints on each side of the crossing leg before trimming.
        // Those two originals are removed and the whole framed detour is inserted in their place.
        passingRoute.Insert(0, geogPositions[routeIndex]);
        passingRoute.Add(geogPositions[routeIndex + 1]);
        TrimNewSegment(passingRoute, CrossingZone);
        int ins = 0;
        if (routeIndex > 0) {
          geogPositions.RemoveAt(routeIndex + 1);
          geogPositions.RemoveAt(routeIndex);
        }
        else if (routeIndex == 0) {
          geogPositions.RemoveAt(routeIndex + 1);
          geogPositions.RemoveAt(routeIndex);
        }
        foreach (var p in passingRoute) {
          geogPositions.Insert(routeIndex + ins, p);
          ins++;
        }
      }
      return geogPositions;
      #endregion
    }
    #endregion
    #region "Help Code"
    public static bool Verification = true;
    private string workingFolder;

    /// <summary>
    /// Copies the static sets into the serialised fields, writes AsString() to RouteHelper.txt,
    /// then gzips that file to RouteHelper.zip. If the text file already exists, neither file is
    /// written. Errors go to ExceptionHandler.
    /// </summary>
    public void SaveInfo(string folder)
    {
      try {
        LandTesterPolygons = LandTesters;
        ECAZoneTestersPolygons = ECAZoneTesters;
        TSSZonesPolygons = TSSZones;
        HighRiskPolygons = HighRiskTesters;
        InternationalWatersPolygons = InternationalWaterTesters;
        string infoFile = Path.Combine(folder, "RouteHelper.txt");
        if (!(File.Exists(infoFile))) {
          using (StreamWriter writer = File.CreateText(infoFile)) {
            writer.WriteLine(AsString());
          }

          string zipFileName = Path.Combine(folder, "RouteHelper.zip");
          using (FileStream originalFileStream = File.Open(infoFile, FileMode.Open))
          using (FileStream compressedFileStream = File.Create(zipFileName))
          using (var compressor = new GZipStream(compressedFileStream, CompressionMode.Compress))
            originalFileStream.CopyTo(compressor);
        };
      }
      catch (Exception ex) {
        ExceptionHandler handler = new ExceptionHandler(ex);
      }
    }
    /// <summary>
    /// Loads the embedded gzipped resource through ReadFromStream, replaces the ECA set from
    /// GeoJSON if available, then rebuilds all bounds. Errors are printed and passed to
    /// ExceptionHandler, which leaves the statics as they were before the failing step.
    /// </summary>
    public void LoadInfo()
    {
      try {
        // Manifest resource name; the content is a GZip stream despite the .zip name. A missing
        // resource gives a null stream, and the GZipStream constructor then throws, which the
        // catch handles.
        string path = string.Format("Drasavo.RoutingDB.{0}", "RouteHelper.zip");
        using (Stream res = Assembly.GetAssembly(typeof(RouteHelper)).GetManifestResourceStream(path)) {
          using (MemoryStream memStream = new MemoryStream()) {
            using (GZipStream decompressor = new GZipStream(res, CompressionMode.Decompress)) {
              decompressor.CopyTo(memStream);
            }
            memStream.Position = 0;
            ReadFromStream(memStream);
          };
        }
        // Blocking wait. The default GetECAZones returns an already completed task.
        ConsumeEcaZoneUpdates().Wait();
        InitialiseBounds();
      }
      catch (Exception ex) {
        Console.WriteLine(ex.Message);
        ExceptionHandler handler = new ExceptionHandler(ex);
      };
    }
    /// <summary>
    /// Rebuilds the ECA set from GetECAZones; a null collection keeps the current set. Only polygon
    /// geometries are used, and any 209-point polygon gets the same inserted point as in
    /// ReadFromStream.
    /// </summary>
    public async Task ConsumeEcaZoneUpdates()
    {
      try {
        GeoJSONFeatureCollection featureCollection = await GetECAZones();
        if (featureCollection == null)
          return;
        var newZones = new HashSet<List<GPoint>>();
        foreach (GeoJSONFeature feature in featureCollection.Features) {
          GeoJSONPolygon poly = feature.Geometry as GeoJSONPolygon;
          if (poly != null) {
            var polyAsPoints = GeoJsonConverter.ToPolygon(poly, true);
            if (polyAsPoints.Count == 209) {
              ModifyEastUSAEca(polyAsPoints);
            }
            newZones.Add(polyAsPoints);
          }
        }
        // Clears the old set, which after ReadFromStream is the same object as the static set,
        // then points both fields at the new one. Bounds must be rebuilt afterwards.
        ECAZoneTestersPolygons?.Clear();
        ECAZoneTesters = ECAZoneTestersPolygons = newZones;
      }
      catch (Exception ex) {
        Console.WriteLine(ex.Message);
      }
    }
    /// <summary>
    /// Protected virtual, so a subclass can supply the collection. It returns null when the file is
    /// absent or any step throws, including when workingFolder is null.
    /// </summary>
    protected virtual Task<GeoJSONFeatureCollection> GetECAZones()
    {
      GeoJSONFeatureCollection featureCollection = null;
      try {
        // Looks beside the working folder, not inside it. Example: working folder C:\a\b gives
        // C:\a\Marpol\SECA_areas.geojson.
        var ecaFileLocation = Path.Combine(Path.GetDirectoryName(this.workingFolder), "Marpol", "SECA_areas.geojson");
        if (File.Exists(ecaFileLocation)) {
          using (StreamReader sr = new StreamReader(new FileStream(ecaFileLocation, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read))) {
            featureCollection = JsonConvert.DeserializeObject<GeoJSONFeatureCollection>(sr.ReadToEnd());
          }
        }
      }
      catch (Exception ex) {
        Console.WriteLine(ex.Message);
      }
      return Task.FromResult(featureCollection);
    }
    /// <summary>
    /// Deprojects vertex 206, moves 200 along rhumb course 270 with RLDestination, and inserts the
    /// projected result as vertex 207. The polygon needs at least 207 points.
    /// </summary>
    private void ModifyEastUSAEca(List<GPoint> polygon)
    {
      MercatorProjection projection = new MercatorProjection();
      var start = new GeogPosition(projection.Deproject(polygon[206]));
      var end = start.RLDestination(270, 200);
      polygon.Insert(207, projection.Project(end.Point));
    }
    /// <summary>
    /// Rebuilds every bounds index from the current static sets, creating fresh dictionaries so
    /// that no stale keys remain. Both constructors and LoadInfo call it; it must run again
    /// whenever the statics change.
    /// </summary>
    public void InitialiseBounds()
    {
      LandBounds = new Dictionary<GBounds, List<GPoint>>();
      if (LandTesters != null) {
        foreach (var item in LandTesters) {
          GBounds bounds = GBounds.Calcbounds(item);
          LandBounds[bounds] = item;
        }
      }
      AvoidZoneBounds = new Dictionary<GBounds, List<GPoint>>();
      if (ECAZoneTesters != null) {
        foreach (var item in ECAZoneTesters) {
          GBounds bounds = GBounds.Calcbounds(item);
          AvoidZoneBounds[bounds] = item;
        }
      }
      // ECA and high-risk polygons share AvoidZoneBounds, so PointInsideZone tests both.
      if (HighRiskTesters != null) {
        foreach (var item in HighRiskTesters) {
          HighRiskAreaKey = GBounds.Calcbounds(item);
          AvoidZoneBounds[HighRiskAreaKey] = item;
        }
      }
      MercatorProjection projection = new MercatorProjection();
      TSSBounds = new Dictionary<GBounds, TSSZone>();
      if (TSSZones != null) {
        foreach (var zone in TSSZones) {
          var list = new List<GPoint>();
          foreach (var item in zone.Points) {
            list.Add(projection.Project(item));
          }
          // Writes the projection into each shared TSSZone. PointInsideTSS and
          // FindTSSZoneContaining test against this list.
          zone.ProjectedPoints = list;
          GBounds bounds = GBounds.Calcbounds(list);
          TSSBounds[bounds] = zone;
        }
      }
      InternationalWatersBounds = new Dictionary<GBounds, List<GPoint>>();
      if (InternationalWaterTesters != null) {
        foreach (var item in InternationalWaterTesters) {
          GBounds bounds = GBounds.Calcbounds(item);
          InternationalWatersBounds[bounds] = item;
        }
      }
    }
    #endregion
  }
}
