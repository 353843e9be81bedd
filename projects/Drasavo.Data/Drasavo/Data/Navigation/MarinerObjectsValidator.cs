/*
 * Checks a route, accumulated through AddRoutePoints, for mariner annotations and lines within
 * ProximityLimit of it. It does this by running detect-only MarinerObjectQuery searches with
 * filter callbacks and keeping their results. ValidateRoute must run before AnnotationPointResults
 * or LineResults hold anything. AddOrAppend collects per-line point pairs, deprojected, into
 * LineResultsDictionary.
 */
using System.Collections.Generic;
using Drasavo.Data.Query;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.Spatial;
using Drasavo.Data.Navigation;

namespace Drasavo.Data.Navigation
{
	public class MarinerObjectsValidator
	{
		private List<GPoint> routePoints;
    private IEnumerable<Line> linesToSearch;
		private  IEnumerable<AnnotationPoint> annotationsToSearch;
		private List<AnnotationPoint> annotationPointResults;
    private List<Line> lineResults;

    public bool IncludeMarinerAnnotations = true;
    public bool IncludeMarinerLines = true;
    public bool IncludeDangerMarinerLinesOnly = true;

    public Dictionary<int, HashSet<PointPair>> LineResultsDictionary = new Dictionary<int, HashSet<PointPair>>();

    public MarinerObjectsValidator(IMarinerObjectValidation marinerObjects, IProjection projection = null)
    {
			Projection = projection ?? new NullProjection();
      // Tests the argument rather than the fallback, so a null projection counts as angular
      // coordinates.
      AngularCoordinates = !(projection is MercatorProjection);

      routePoints = new List<GPoint>();
      linesToSearch = marinerObjects.Lines;
      annotationsToSearch = marinerObjects.Annotations;
      ProximityLimit = 100;
    }

    public double ProximityLimit { get; set; }
		public IProjection Projection { get; set; }
    public bool AngularCoordinates { get; set; }

		public List<AnnotationPoint> AnnotationPointResults
    {
      get
      {
        return annotationPointResults;
      }
    }

    public List<Line> LineResults
    {
      get
      {
        return lineResults;
      }
    }

    public void AddRoutePoints(IEnumerable<GPoint> points)
    {
      routePoints.AddRange(points);
    }

    public void ValidateRoute()
    {
      if (annotationsToSearch != null)
      {
				var annQuery = new MarinerObjectQuery(annotationsToSearch, PreAcceptAnnotation);
				annQuery.Projection = Projection;
				annQuery.DetectOnly = true;
        annQuery.AngularCoordinates = AngularCoordinates;

				annotationPointResults = annQuery.AnnotationsNearLine(routePoints, ProximityLimit);
      }

      if (linesToSearch != null)
      {
				var lineQuery = new MarinerObjectQuery(linesToSearch, PreAcceptLine, this);
				lineQuery.Projection = Projection;
				lineQuery.DetectOnly = true;
        lineQuery.AngularCoordinates = AngularCoordinates;
        // Set before the line query, so PreAcceptLine accepts every line whenever
        // IncludeMarinerLines is on, whatever the caller chose; the flag stays false afterwards.
        this.IncludeDangerMarinerLinesOnly = false;
        lineResults = lineQuery.LinesNearLine(routePoints, ProximityLimit);

      }
    }

    private bool PreAcceptAnnotation(AnnotationPoint pt)
    {
      // Only annotations that are not IsAutomatic pass, and none at all when
      // IncludeMarinerAnnotations is off.
      return IncludeMarinerAnnotations && pt.IsAutomatic == false;
    }

    private bool PreAcceptLine(Line line)
    {
      if (IncludeDangerMarinerLinesOnly)
        return IncludeMarinerLines && line.IsDangerHighlight;

      if (IncludeMarinerLines)
        return true;

      return false;
    }

    /// <summary>
    /// Creates the set for the line's Number on first use, then adds each pair with both points
    /// taken back through Projection.Deproject; an absent Other stays null. Duplicates collapse
    /// according to PointPair equality.
    /// </summary>
    public void AddOrAppend(Line f, HashSet<PointPair> results)
    {
      if (!LineResultsDictionary.ContainsKey(f.Number))
      {
        LineResultsDictionary[f.Number] = new HashSet<PointPair>();
      }

      foreach (PointPair pair in results)
      {
        var p = Projection.Deproject(pair.This);

        var pp = new PointPair(p, null);

        if (pair.Other != null)
          pp.Other = Projection.Deproject(pair.Other.Value);

        LineResultsDictionary[f.Number].Add(pp);
      }
    }
	}
}
