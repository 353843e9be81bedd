/*
 * Splits polylines at the seam between a west and an east x limit, so a leg that wraps from one
 * edge to the other can be drawn in separate pieces. Each method asks the shared Dateline whether
 * consecutive x values cross and in which direction. It then either shifts an end by the
 * dateline's Range so the whole leg is drawn on each side (Across methods), or interpolates y
 * where the leg meets the limit and cuts there (At methods). Std uses limits -180/180; Mercator
 * uses the projected x of longitude 180.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.Navigation
{
  public class LineSplitter
  {
    public static readonly LineSplitter Std = new LineSplitter(-180, 180);
    public static readonly LineSplitter Mercator;

    static LineSplitter()
    {
      // Projecting longitude 180 on the equator gives the Mercator x of the eastern edge; its
      // negation is the western one.
      GPoint maxMercator = new MercatorProjection().Project(new GPoint(180, 0));
      Mercator = new LineSplitter(-maxMercator.x, maxMercator.x);
    }

    Dateline dateline;

    public LineSplitter(double westLimit = -180, double eastLimit = 180)
    {
      dateline = new Dateline(westLimit, eastLimit);
    }

    /// <summary>
    /// One piece for a non-crossing leg; otherwise two, each spanning the whole leg, one with to
    /// cloned by Range onto from's side and one with from cloned onto to's side.
    /// </summary>
    public List<GPoint[]> SplitAcrossDateLine(GPoint from, GPoint to)
    {
      List<GPoint[]> pieces = new List<GPoint[]>();
      switch (dateline.NumericalCrossing(from.x, to.x))
      {
        case DatelineCrossing.None:
          pieces.Add(new GPoint[] { from, to });
          break;
        case DatelineCrossing.EastToWest:
          pieces.Add(new GPoint[] { from, to.Clone(dateline.Range, 0) });
          pieces.Add(new GPoint[] { from.Clone(-dateline.Range, 0), to });
          break;
        case DatelineCrossing.WestToEast:
          pieces.Add(new GPoint[] { from, to.Clone(-dateline.Range, 0) });
          pieces.Add(new GPoint[] { from.Clone(dateline.Range, 0), to });
          break;
      }
      return pieces;
    }

    /// <summary>
    /// Unwraps to.x by Range onto from's side, takes the fraction of the leg before the crossed
    /// limit and interpolates y linearly there. E.g. limits -180/180, Range 360, EastToWest from
    /// (170,10) to (-170,20): x2 = 190, proportion (180-170)/(190-170) = 0.5, ySplit 15, giving
    /// pieces [(170,10),(180,15)] and [(-180,15),(-170,20)].
    /// </summary>
    public List<GPoint[]> SplitAtDateLine(GPoint from, GPoint to)
    {
      List<GPoint[]> pieces = new List<GPoint[]>();
      DatelineCrossing crossing = dateline.NumericalCrossing(from.x, to.x);
      if (crossing == DatelineCrossing.None)
      {
        pieces.Add(new GPoint[] { from, to });
        return pieces;
      }

      double x1 = from.x;
      double x2 = to.x;
      double maxX = dateline.EasternLimit;
      double minX = dateline.WesternLimit;

      if (crossing == DatelineCrossing.EastToWest)
      {
        x2 += dateline.Range;
      }
      else
      {
        /* Crossing from West to East */
        x2 -= dateline.Range;
        // West to east the leg leaves through the western limit and re-enters at the eastern one,
        // so the limits swap roles.
        maxX = dateline.WesternLimit;
        minX = dateline.EasternLimit;
      }

      double proportion = (maxX - x1) / (x2 - x1);
      double ySplit = from.y + proportion * (to.y - from.y);
      pieces.Add(new GPoint[] { from, new GPoint(maxX, ySplit) });
      pieces.Add(new GPoint[] { new GPoint(minX, ySplit), to });

      return pieces;
    }

    /// <summary>
    /// Great-circle legs are densified through GCSplitWayPointsTo (argument 10) before cutting;
    /// other legs are cut as one straight segment.
    /// </summary>
    public List<List<GPoint>> SplitAtDateLine(RoutePoint from, RoutePoint to)
    {
      if (from.CalculationType == CalculationType.GreatCircle)
      {
        return SplitAtDateLine(
          from.GCSplitWayPointsTo(to, 10).Select(g => g.Point));
      }
      else
      {
        return SplitAtDateLine(
          new GPoint[]
          { 
						from.Point,
						to.Point  
					});
      }
    }


    /// <summary>
    /// A crossing leg closes the current group with p2 shifted by Range onto p1's side, and the
    /// next pass starts the new group with p2 unshifted. crossed reflects only the last leg: if
    /// that leg crossed, the final point appears only in its shifted form and the last group stays
    /// empty.
    /// </summary>
    public List<List<GPoint>> SplitAcrossDateLine(Route routePoints)
    {
      List<List<GPoint>> groups = new List<List<GPoint>>();
      List<GPoint> segment = new List<GPoint>();
      groups.Add(segment);

      bool crossed = false;
      RoutePoint p1;
      RoutePoint p2;
      for (int i = 0; i < routePoints.Count - 1; i++)
      {

        p1 = routePoints[i];
        p2 = routePoints[i + 1];

        segment.Add(new GPoint(p1.Longitude, p1.Latitude));
        crossed = false;

        GPoint nextSegmentInitialPoint;
        DatelineCrossing crossing = dateline.NumericalCrossing(p1.Longitude, p2.Longitude);
        if (crossing != DatelineCrossing.None)
        {
          crossed = true;
          if (crossing == DatelineCrossing.WestToEast)
          {
            nextSegmentInitialPoint = new GPoint(p2.Longitude - dateline.Range, p2.Latitude);
            segment.Add(nextSegmentInitialPoint);
          }
          else
          {
            nextSegmentInitialPoint = new GPoint(p2.Longitude + dateline.Range, p2.Latitude);
            segment.Add(nextSegmentInitialPoint);
          }

          segment = new List<GPoint>();
          groups.Add(segment);
        }

      }

      if (!crossed)
      {
        p2 = routePoints[routePoints.Count - 1];
        GPoint finalPoint = new GPoint(p2.Longitude, p2.Latitude);
        segment.Add(finalPoint);
      }

      return groups;
    }

    /// <summary>
    /// Same grouping as the point version, but as routes. When nothing crosses on the last leg,
    /// the final route point is appended to the last segment.
    /// </summary>
    public List<Route> SplitRouteAcrossDateLine(Route route)
    {
      var groups = new List<Route>();
      Route segment = new Route();
      groups.Add(segment);

      bool crossed = false;
      for (int i = 0; i < route.Count - 1; i++)
      {

        var p1 = route[i];
        var p2 = route[i + 1];

        // RoutePoint takes latitude first, unlike GPoint's (x, y).
        segment.Add(new RoutePoint(p1.Latitude, p1.Longitude));
        crossed = false;

        RoutePoint nextSegmentInitialPoint;
        var crossing = dateline.NumericalCrossing(p1.Longitude, p2.Longitude);
        if (crossing != DatelineCrossing.None)
        {
          crossed = true;
          if (crossing == DatelineCrossing.WestToEast)
          {
            nextSegmentInitialPoint = new RoutePoint(p2.Latitude, p2.Longitude - dateline.Range);
            segment.Add(nextSegmentInitialPoint);
          }
          else
          {
            nextSegmentInitialPoint = new RoutePoint(p2.Latitude, p2.Longitude + dateline.Range);
            segment.Add(nextSegmentInitialPoint);
          }

          segment = new Route();
          groups.Add(segment);
        }

      }

      // The Count guard lets an empty route return one empty group.
      if (!crossed && route.Count > 0)
      {
        var last = route[route.Count - 1];
        segment.Add(new RoutePoint(last.Latitude, last.Longitude));
      }

      return groups;
    }

    /// <summary>
    /// Unlike the Route overloads, both groups around a crossing hold the whole leg: the old group
    /// ends at p2 shifted onto p1's side, and the new one begins at p1 shifted onto p2's side. E.g.
    /// Range 360, WestToEast from x -170 to 170: the old group ends at -190 and the new one starts
    /// at 190.
    /// </summary>
    public List<List<GPoint>> SplitAcrossDateLine(List<GPoint> points)
    {
      /* Note: this algorithm assumes that the azimuth between between each point must be less 
       * than 180 degrees. */

      var groups = new List<List<GPoint>>();
      List<GPoint> segment = new List<GPoint>();
      groups.Add(segment);

      for (int i = 0; i < points.Count - 1; i++)
      {

        GPoint p1 = points[i];
        GPoint p2 = points[i + 1];

        segment.Add(p1);

        DatelineCrossing crossing = dateline.NumericalCrossing(p1.x, p2.x);
        if (crossing != DatelineCrossing.None)
        {
          if (crossing == DatelineCrossing.WestToEast)
          {
            GPoint addition = new GPoint(p2.x - dateline.Range, p2.y);
            segment.Add(addition);
          }
          else
          {
            GPoint addition = new GPoint(p2.x + dateline.Range, p2.y);
            segment.Add(addition);
          }

          segment = new List<GPoint>();

          if (crossing == DatelineCrossing.WestToEast)
          {
            GPoint afterslash = new GPoint(p1.x + dateline.Range, p1.y);
            segment.Add(afterslash);
          }
          else
          {
            GPoint afterslash = new GPoint(p1.x - dateline.Range, p1.y);
            segment.Add(afterslash);
          }

          groups.Add(segment);
        }

      }

      // Empty input gives one empty group; a single point gives a group of one.
      if (points.Count > 0)
        segment.Add(points[points.Count - 1]);


      return groups;

    }

    /// <summary>
    /// Reads the points once, cutting each crossing leg as the two-point overload does and starting
    /// the next group on the opposite limit at the interpolated y. Empty input returns one empty
    /// group.
    /// </summary>
    public List<List<GPoint>> SplitAtDateLine(IEnumerable<GPoint> points)
    {
      var groups = new List<List<GPoint>>();
      var currentgroup = new List<GPoint>();
      var lastPt = new GPoint(0, 0);
      bool first = true;

      foreach (GPoint pt in points)
      {
        if (first)
        {
          first = false;
          lastPt = pt;
          currentgroup.Add(lastPt);
        }
        else
        {
          var crossing = dateline.NumericalCrossing(lastPt.x, pt.x);
          if (crossing != DatelineCrossing.None)
          {
            double x1 = lastPt.x;
            double x2 = pt.x;
            double maxX = dateline.EasternLimit;
            double minX = dateline.WesternLimit;

            // Direction here comes from whether x decreased, not from the crossing value; a
            // decrease is treated like EastToWest.
            if (pt.x < lastPt.x)
            {
              x2 += dateline.Range;
            }
            else
            {
              x2 -= dateline.Range;
              maxX = dateline.WesternLimit;
              minX = dateline.EasternLimit;
            }

            double proportion = (maxX - x1) / (x2 - x1);
            double ySplit = lastPt.y + proportion * (pt.y - lastPt.y);

            currentgroup.Add(new GPoint(maxX, ySplit));
            groups.Add(currentgroup);

            currentgroup = new List<GPoint>();
            currentgroup.Add(new GPoint(minX, ySplit));

          }
          currentgroup.Add(pt);
          lastPt = pt;
        }
      }
      groups.Add(currentgroup);

      return groups;
    }

    /// <summary>
    /// True at the first crossing pair; fewer than two points give false.
    /// </summary>
    public bool CrossesDateLine(IEnumerable<GPoint> points)
    {
      bool crossed = false;
      bool first = true;
      GPoint lastPt = new GPoint();
      foreach (GPoint pt in points)
      {
        if (first)
        {
          first = false;
          lastPt = pt;
        }
        else
        {
          crossed = dateline.NumericalCrossing(lastPt.x, pt.x) != DatelineCrossing.None;
          if (crossed)
            break;

          lastPt = pt;
        }
      }

      return crossed;
    }
  }
}
