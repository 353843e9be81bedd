/*
 * Finds which annotation points or lines from a fixed set lie near a given polyline.
 * AnnotationsNearLine and LinesNearLine project the polyline's vertices and walk them as
 * consecutive segments. A segment that crosses the dateline is split into two unwrapped halves,
 * and each segment goes to a per-segment search object. That object pads the segment into a box
 * with GetProjectedLineInput and takes candidates from the fixed set that pass the pre-filter, the
 * skip set and the bounds check. A LineTester then confirms each candidate, and the hits are
 * merged into a result set held by the instance, which every run clears first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Data.Navigation;
using Drasavo.IO.Spatial;

namespace Drasavo.Data.Query {
  public class MarinerObjectQuery {


    /// <summary>
    /// Per-segment search: takes a projected start and end and returns the matches near that
    /// segment. The Run methods call it once per segment, or twice for a segment that crosses the
    /// dateline.
    /// </summary>
    delegate HashSet<AnnotationPoint> AnnotationSearchOperation(GPoint start, GPoint end);
    delegate HashSet<Line> LineSearchOperation(GPoint start, GPoint end);

    /// <summary>
    /// Constant filters; AnnotationYES and LineYES are the defaults that the constructors use when
    /// no pre-filter is passed.
    /// </summary>
    public Predicate<AnnotationPoint> AnnotationYES = (f) => { return true; };
    public Predicate<AnnotationPoint> AnnotationNO = (f) => { return false; };
    public Predicate<Line> LineYES = (f) => { return true; };
    public Predicate<Line> LineNO = (f) => { return false; };



    /// <summary>
    /// Points in this set are excluded by AnnotationsInProjectedBounds even when they pass the
    /// pre-filter and lie inside the bounds.
    /// </summary>
    HashSet<AnnotationPoint> annotationPointsToSkip = new HashSet<AnnotationPoint>();

    /// <summary>
    /// Shared by every annotation run and cleared at its start, so two runs on one instance would
    /// write into the same set.
    /// </summary>
    HashSet<AnnotationPoint> queryAnnotationPointResults = new HashSet<AnnotationPoint>();

    /// <summary>
    /// Null unless the annotation constructor got a set; while null, annotation queries return
    /// nothing.
    /// </summary>
    HashSet<AnnotationPoint> annotatonPointFixedSet;

    HashSet<Line> linesToSkip = new HashSet<Line>();

    HashSet<Line> queryLineResults = new HashSet<Line>();

    /// <summary>
    /// Null unless the line constructor got a set; while null, line queries return nothing.
    /// </summary>
    HashSet<Line> lineFixedSet;
    /// <summary>
    /// Rebuilt from the projection's western and eastern limits each time Projection is set. Its
    /// Range is the shift used to unwrap segments that cross.
    /// </summary>
    Dateline dateline;
    IProjection projection;

    /// <summary>
    /// Passing no fixed set leaves annotatonPointFixedSet null, so AnnotationsInProjectedBounds
    /// skips its loop and every annotation query is empty.
    /// </summary>
    public MarinerObjectQuery(Predicate<AnnotationPoint> preFilter = null) : this((IEnumerable<AnnotationPoint>)null, preFilter)
    {
    }

    public MarinerObjectQuery(IEnumerable<AnnotationPoint> annotatonFixedSet, Predicate<AnnotationPoint> preFilter = null) {
      AngularCoordinates = true;
      // Assigning through the property also builds the dateline, which RunAnnotationTest needs
      // before its first crossing check.
      Projection = new NullProjection();
      TestSetNonOverlapping = false;
      DetectOnly = true;
      if (annotatonFixedSet != null) {
        // Copying into a HashSet collapses duplicate points, and later changes to the caller's
        // sequence are not seen. PreFilterLine stays null here, but lineFixedSet is also null, so
        // it is never invoked.
        this.annotatonPointFixedSet = new HashSet<AnnotationPoint>(annotatonFixedSet);
      }
      this.PreFilterAnnotation = preFilter != null ? preFilter : AnnotationYES;
    }


    /// <summary>
    /// Mirror of the annotation constructor for lines. PreFilterAnnotation stays null, which is
    /// harmless because annotatonPointFixedSet stays null.
    /// </summary>
    public MarinerObjectQuery(IEnumerable<Line> lineFixedSet, Predicate<Line> preFilter = null, MarinerObjectsValidator validator = null) {
      AngularCoordinates = true;
      Projection = new NullProjection();
      TestSetNonOverlapping = false;
      this.Validator = validator;
      DetectOnly = true;
      if (lineFixedSet != null) {
        this.lineFixedSet = new HashSet<Line>(lineFixedSet);
      }
      this.PreFilterLine = preFilter != null ? preFilter : LineYES;
    }

    /// <summary>
    /// When set, DoProximityCheck reports each matched line part together with the tester's nearest
    /// points.
    /// </summary>
    public MarinerObjectsValidator Validator {
      set;
      get;
    }

    /// <summary>
    /// When true, the proximity in metres is turned into a coordinate distance by
    /// GetLimitForCoordinateSystem before the search box is padded.
    /// </summary>
    public bool AngularCoordinates {
      set;
      get;
    }

    public IProjection Projection {
      set {
        if (value != null) {
          projection = value;
        }
        else {
          projection = new NullProjection();
        }
        // Rebuilt on every set, so the dateline limits always match the current projection.
        dateline = new Dateline(projection.WesternLimit, projection.EasternLimit);
      }
      get { return projection; }
    }

    public Predicate<Feature> PreFilter { get; set; }

    public Predicate<AnnotationPoint> PreFilterAnnotation { get; set; }

    public Predicate<Line> PreFilterLine { get; set; }

    /// <summary>
    /// Copied onto each LineTester that the proximity searches create.
    /// </summary>
    public bool DetectOnly {
      set;
      get;
    }


    public bool TestSetNonOverlapping { get; set; }

    public List<AnnotationPoint> AnnotationsNearLine(IEnumerable<GPoint> line, double linearProximity) {

      // A new search object per call captures this query and the proximity. Its method is what
      // RunAnnotationTest calls for each segment.
      AnnotationSearchOperation operation = new AnnotationsProximityTest(this, linearProximity).DoProximityTest;

      return RunAnnotationTest(line, operation);
    }

    public List<Line> LinesNearLine(IEnumerable<GPoint> line, double linearProximity) {

      LineSearchOperation operation = new LineQuery(this, linearProximity).DoProximityCheck;

      return RunLineTest(line, operation);
    }

    /// <summary>
    /// Binds a query and a proximity so that its per-segment test fits the
    /// AnnotationSearchOperation signature.
    /// </summary>
    class AnnotationsProximityTest {
      MarinerObjectQuery query;
      double linearProximity;

      public AnnotationsProximityTest(MarinerObjectQuery query, double linearProximity) {
        this.query = query;
        this.linearProximity = linearProximity;
      }

      /// <summary>
      /// Tests one projected segment. If anything throws, the exception goes to ExceptionHandler
      /// and the points found so far are still returned.
      /// </summary>
      public HashSet<AnnotationPoint> DoProximityTest(GPoint start, GPoint end) {
        HashSet<AnnotationPoint> results = new HashSet<AnnotationPoint>();
        try {

          List<List<GPoint>> linesOut = new List<List<GPoint>>();

          List<GBounds> boundsOut = new List<GBounds>();

          // This converted limit only pads the candidate box; the tester below receives the
          // unconverted linearProximity.
          double linearLimit = GetLimitForCoordinateSystem(query.AngularCoordinates, linearProximity, start, end);

          query.GetProjectedLineInput(start, end, linearLimit, linesOut, boundsOut);

          for (int i = 0; i < linesOut.Count; i++) {

            List<GPoint> test = linesOut[i];

            GBounds bounds = boundsOut[i];

            LineTester tester = new LineTester(test, bounds, false, linearProximity);

            tester.DetectOnly = query.DetectOnly;

            tester.InternalOnly = true;

            // Distances are measured through a Mercator-based calculator, whatever
            // query.Projection is.
            tester.DistanceCalc = new Distance(new MercatorProjection());

            List<AnnotationPoint> annotationsInBounds = query.AnnotationsInProjectedBounds(bounds);

            foreach (AnnotationPoint annotationPoint in annotationsInBounds) {

              // Candidates are projected with the query's projection so they are in the same space
              // as the projected segment.
              GPoint p = query.Projection.Project(annotationPoint.Point.x, annotationPoint.Point.y);

              if (tester.PointIsNearTo(p.x, p.y)) {

                results.Add(annotationPoint);
              }
            }
          }
        }
        catch (Exception ex) {
          new ExceptionHandler(ex);
        }
        return results;
      }

      /// <summary>
      /// For lat/long input, offsets the point by linearLimit/1000 km with GCOffsetByKM and returns
      /// the plain Euclidean distance between the old and new coordinates. For example, a
      /// linearLimit of 500 is an offset of 0.5 km. Other coordinates get linearLimit back
      /// unchanged.
      /// </summary>
      internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint pt) {
        if (coordsAreLatLong) {

          GeogPosition gpt = new GeogPosition(pt);

          gpt.GCOffsetByKM(90, linearLimit / 1000);

          return (Math.Sqrt((gpt.Latitude - pt.y) * (gpt.Latitude - pt.y) + (gpt.Longitude - pt.x) * (gpt.Longitude - pt.x)));
        }
        return linearLimit;
      }

      /// <summary>
      /// Chooses the endpoint with the smaller absolute latitude and converts the limit there. For
      /// example, start.y 60 and end.y -10 use end.
      /// </summary>
      internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint start, GPoint end) {
        if (coordsAreLatLong) {

          GeogPosition gpt = new GeogPosition(start);

          gpt.GCOffsetByKM(90, linearLimit / 1000);

          GeogPosition gpt1 = new GeogPosition(end);

          gpt1.GCOffsetByKM(90, linearLimit / 1000);

          if (Math.Abs(start.y) > Math.Abs(end.y)) {

            return GetLimitForCoordinateSystem(true, linearLimit, end);
          }
          return GetLimitForCoordinateSystem(true, linearLimit, start);
        }
        return linearLimit;
      }
    }

    /// <summary>
    /// Line counterpart of AnnotationsProximityTest; its results can also be fed to the query's
    /// Validator.
    /// </summary>
    class LineQuery {
      MarinerObjectQuery query;
      double linearProximity;
      public LineQuery(MarinerObjectQuery query) {
        this.query = query;
        // The default proximity is 1000 metres. LinesNearLine passes its own linearProximity
        // through the other constructor.
        linearProximity = 1000;
      }
      public LineQuery(MarinerObjectQuery query, double linearProximity) : this(query) {
        this.linearProximity = linearProximity;
      }
      /// <summary>
      /// Tests one projected segment against the candidate lines and returns each line that has any
      /// part near it. Exceptions go to ExceptionHandler, and the partial results are returned.
      /// </summary>
      public HashSet<Line> DoProximityCheck(GPoint start, GPoint end) {
        HashSet<Line> results = new HashSet<Line>();
        try {

          List<List<GPoint>> linesOut = new List<List<GPoint>>();

          List<GBounds> boundsOut = new List<GBounds>();

          double linearLimit = GetLimitForCoordinateSystem(query.AngularCoordinates, linearProximity, start, end);

          query.GetProjectedLineInput(start, end, linearLimit, linesOut, boundsOut);

          for (int i = 0; i < linesOut.Count; i++) {

            List<GPoint> test = linesOut[i];

            GBounds bounds = boundsOut[i];

            LineTester tester = new LineTester(test, bounds, false, linearProximity);

            tester.DetectOnly = query.DetectOnly;

            tester.InternalOnly = true;

            tester.DistanceCalc = new Distance(new MercatorProjection());

            List<Line> linesInBounds = query.LineInProjectedBounds(bounds);

            foreach (Line line in linesInBounds) {

              // Each candidate is split at the dateline, so every part is projected and tested as
              // its own polyline.
              List<List<GPoint>> pointsCombination = PointsCollectionSplitter.DateLineSplit(line.AsGPPoints().ToList());

              foreach (List<GPoint> pointsItem in pointsCombination) {

                List<GPoint> projectedPointsOfLine = new List<GPoint>();

                foreach (GPoint p in pointsItem) {

                  projectedPointsOfLine.Add(query.Projection.Project(p));
                }

                if (tester.LineIsNearTo(projectedPointsOfLine)) {

                  // Because results is a set, a line with several near parts is added once, while
                  // the Validator is called once for each near part.
                  results.Add(line);

                  if (query.Validator != null) {

                    query.Validator.AddOrAppend(line, tester.NearestPoints);
                  }
                }

                // Runs after every part, matched or not, so one part's nearest points are never
                // carried into the next test.
                tester.NearestPoints.Clear();
              }
            }
          }
        }
        catch (Exception ex) {
          new ExceptionHandler(ex);
        }
        return results;
      }

      internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint pt) {
        if (coordsAreLatLong) {

          GeogPosition gpt = new GeogPosition(pt);

          gpt.GCOffsetByKM(90, linearLimit / 1000);

          return (Math.Sqrt((gpt.Latitude - pt.y) * (gpt.Latitude - pt.y) + (gpt.Longitude - pt.x) * (gpt.Longitude - pt.x)));
        }
        return linearLimit;
      }

      internal static double GetLimitForCoordinateSystem(bool coordsAreLatLong, double linearLimit, GPoint start, GPoint end) {
        if (coordsAreLatLong) {

          GeogPosition gpt = new GeogPosition(start);

          gpt.GCOffsetByKM(90, linearLimit / 1000);

          GeogPosition gpt1 = new GeogPosition(end);

          gpt1.GCOffsetByKM(90, linearLimit / 1000);

          if (Math.Abs(start.y) > Math.Abs(end.y)) {

            return GetLimitForCoordinateSystem(true, linearLimit, end);
          }
          return GetLimitForCoordinateSystem(true, linearLimit, start);
        }
        return linearLimit;
      }
    }

    /// <summary>
    /// Appends the two-point segment to linesOut and its bounding box, padded by offset on every
    /// side, to boundsOut; the endpoint order does not matter. For example, start (10,5), end (4,8)
    /// and offset 1 give left 3, bottom 4, right 11, top 9.
    /// </summary>
    public void GetProjectedLineInput(GPoint start, GPoint end, double offset, List<List<GPoint>> linesOut, List<GBounds> boundsOut) {

      List<GPoint> testLine = new List<GPoint>();

      testLine.Add(start);

      testLine.Add(end);

      linesOut.Add(testLine);

      double right = 0;

      double top = 0;

      double left = 0;

      double bottom = 0;

      if (end.x > start.x) {

        right = end.x + offset;

        left = start.x - offset;
      }
      else {

        right = start.x + offset;

        left = end.x - offset;
      }
      if (end.y > start.y) {

        top = end.y + offset;

        bottom = start.y - offset;
      }
      else {

        top = start.y + offset;

        bottom = end.y - offset;
      }
      boundsOut.Add(new GBounds(left, bottom, right, top));
    }

    /// <summary>
    /// Walks the projected vertices pairwise, runs op on each segment and unions the hits. A
    /// polyline with fewer than two points yields an empty list.
    /// </summary>
    List<AnnotationPoint> RunAnnotationTest(IEnumerable<GPoint> line, AnnotationSearchOperation op) {
      queryAnnotationPointResults.Clear();

      // p1 carries the previous vertex; the first vertex only primes it and tests nothing.
      GPoint p0, p1 = new GPoint();

      bool first = true;

      foreach (GPoint projP in line) {

        GPoint p = Projection.Project(projP);

        if (first) {

          p1 = p;

          first = false;
        }
        else {

          p0 = p1;

          p1 = p;

          DatelineCrossing crossing = dateline.NumericalCrossing(p0.x, p1.x);

          switch (crossing) {

            case DatelineCrossing.None:

              foreach (AnnotationPoint annotationPoint in op(p0, p1)) {

                queryAnnotationPointResults.Add(annotationPoint);
              }

              break;
            default:

              // Half one keeps p0 and unwraps end1, and half two unwraps start2 and keeps p1, so
              // each half is a continuous span on one side of the dateline.
              GPoint start1 = p0, end1 = p1;

              GPoint start2 = p0, end2 = p1;

              // In the EastToWest case, p0.x 179, p1.x -179 and a Range of 360 give half one from
              // 179 to 181 and half two from -181 to -179.
              if (crossing == DatelineCrossing.EastToWest) {

                start2.x -= dateline.Range;

                end1.x += dateline.Range;
              }
              else {

                start2.x += dateline.Range;

                end1.x -= dateline.Range;
              }

              foreach (AnnotationPoint annotationPoint in op(start1, end1)) {

                queryAnnotationPointResults.Add(annotationPoint);
              }
              foreach (AnnotationPoint annotationPoint in op(start2, end2)) {

                queryAnnotationPointResults.Add(annotationPoint);
              }
              break;
          }
        }
      }
      // Returns a new list, so later runs that clear the shared set leave earlier results intact.
      return queryAnnotationPointResults.ToList();
    }

    /// <summary>
    /// Same segment walk and dateline split as RunAnnotationTest, collecting lines into
    /// queryLineResults instead.
    /// </summary>
    List<Line> RunLineTest(IEnumerable<GPoint> line, LineSearchOperation op) {
      queryLineResults.Clear();

      GPoint p0, p1 = new GPoint();

      bool first = true;

      foreach (GPoint projP in line) {

        GPoint p = Projection.Project(projP);

        if (first) {

          p1 = p;

          first = false;
        }
        else {

          p0 = p1;

          p1 = p;

          DatelineCrossing crossing = dateline.NumericalCrossing(p0.x, p1.x);

          switch (crossing) {

            case DatelineCrossing.None:

              foreach (Line line1 in op(p0, p1)) {

                queryLineResults.Add(line1);
              }

              break;
            default:

              GPoint start1 = p0, end1 = p1;

              GPoint start2 = p0, end2 = p1;

              if (crossing == DatelineCrossing.EastToWest) {

                start2.x -= dateline.Range;

                end1.x += dateline.Range;
              }
              else {

                start2.x += dateline.Range;

                end1.x -= dateline.Range;
              }

              foreach (Line line1 in op(start1, end1)) {

                queryLineResults.Add(line1);
              }
              foreach (Line line1 in op(start2, end2)) {

                queryLineResults.Add(line1);
              }
              break;
          }
        }
      }
      return queryLineResults.ToList();
    }

    /// <summary>
    /// Takes bounds in source coordinates, projects them once, then applies the same filtering as
    /// the proximity searches.
    /// </summary>
    public List<AnnotationPoint> AnnotationsInBounds(GBounds bounds) {
      return AnnotationsInProjectedBounds(bounds.Project(Projection));
    }

    /// <summary>
    /// Checks, in order: the pre-filter, then the skip set, then whether the projected point falls
    /// inside the bounds.
    /// </summary>
    List<AnnotationPoint> AnnotationsInProjectedBounds(GBounds bounds) {
      List<AnnotationPoint> results = new List<AnnotationPoint>();
      if (annotatonPointFixedSet != null) {
        foreach (AnnotationPoint testAnnotationPoint in annotatonPointFixedSet) {
          if (PreFilterAnnotation(testAnnotationPoint) && (annotationPointsToSkip.Contains(testAnnotationPoint) == false)) {
            if (IntersectsProjectedBounds(testAnnotationPoint, bounds)) {
              results.Add(testAnnotationPoint);
            }
          }
        }
      }
      return results;
    }

    /// <summary>
    /// Same filtering as AnnotationsInProjectedBounds, using PreFilterLine, linesToSkip and the
    /// line bounds test.
    /// </summary>
    List<Line> LineInProjectedBounds(GBounds bounds) {
      List<Line> results = new List<Line>();
      if (lineFixedSet != null) {
        foreach (Line testLine in lineFixedSet) {
          if (PreFilterLine.Invoke(testLine) && (linesToSkip.Contains(testLine) == false)) {
            if (IntersectsProjectedBounds(testLine, bounds)) {
              results.Add(testLine);
            }
          }
        }
      }
      return results;
    }

    internal bool IntersectsProjectedBounds(AnnotationPoint testAnnotationPoint, GBounds bounds) {

      return bounds.Contains(Projection.Project(testAnnotationPoint.Point));
    }

    /// <summary>
    /// Builds a projected box for each dateline part of the line and returns true as soon as any
    /// box meets the bounds. A line with no parts returns false.
    /// </summary>
    internal bool IntersectsProjectedBounds(Line testLine, GBounds bounds) {

      bool result = false;

      List<List<GPoint>> pointsCombination = PointsCollectionSplitter.DateLineSplit(testLine.AsGPPoints().ToList());

      foreach (List<GPoint> pointsItem in pointsCombination) {

        GBounds testBounds = GBounds.Empty;

        foreach (GPoint p in pointsItem) {

          testBounds.Extend(Projection.Project(p));

        }

        if ((result = bounds.Intersects(testBounds))) {

          break;
        }
      }
      return result;
    }
  }
  }
