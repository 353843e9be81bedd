/*
 * Keeps an ordered list of annotation points with a modified flag and an optional OnUpdate
 * callback. The Add, Remove and Clear methods set the flag and run the callback.
 * GroupedAnnotations lazily builds a second, cached Annotations object of summary points, one for
 * each position shared by automatic annotations. Only Clear and ClearGrouped drop that cache.
 * OrderByRoute sorts the list by each point's fractional segment position along a route;
 * BuildRoutePositionMap computes those positions and SortByPosition compares them.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Data.Navigation
{
    public class Annotations : IEnumerable<AnnotationPoint>
    {
        /// <summary>
        /// Set by AddAnnotationPoint, Remove, Clear and ClearGrouped, but not by Add(Object) or the
        /// indexer setter; it is only reset through the Modified setter.
        /// </summary>
        private bool modified;
        private AnnotationPoint selectedAnnotationPoint;
        private int insertIndex;

        public IEnumerator<AnnotationPoint> GetEnumerator()
        {
            return annotationPoints.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return annotationPoints.GetEnumerator();
        }

        public bool Modified
        {
            get { return modified; }
            set { modified = value; }
        }

        public AnnotationPoint SelectedAnnotationPoint
        {
            get { return selectedAnnotationPoint; }
            set { selectedAnnotationPoint = value; }
        }

        public int InsertIndex
        {
            get { return insertIndex; }
            set { insertIndex = value; }
        }

        /// <summary>
        /// NotifyObservers runs this synchronously at the end of AddAnnotationPoint, Remove and
        /// Clear; null means nobody is listening.
        /// </summary>
        public Action OnUpdate { get; set; } = null;

        public int Count => annotationPoints.Count;

        /// <summary>
        /// The setter replaces an entry in place without setting its back-reference, the modified
        /// flag or the grouped cache, and without notifying.
        /// </summary>
        public AnnotationPoint this[int i]
        {
            get { return annotationPoints[i]; }
            set { annotationPoints[i] = value; }
        }

        public int IndexOf(AnnotationPoint annotationPoint)
        {
            return annotationPoints.IndexOf(annotationPoint);
        }

        /// <summary>
        /// The back-reference is set even when the point is already in the list; a duplicate, as
        /// judged by List.IndexOf, is not added again but still flags a change and notifies.
        /// </summary>
        public void AddAnnotationPoint(AnnotationPoint annotationPoint)
        {
            annotationPoint.Annotations = this;
            if (IndexOf(annotationPoint) < 0)
            {
                annotationPoints.Add(annotationPoint);
            }
            modified = true;
            NotifyObservers();
        }

        /// <summary>
        /// Creates a new point already bound to this collection and appends it with no duplicate
        /// check, then flags and notifies like the other overload.
        /// </summary>
        public AnnotationPoint AddAnnotationPoint(double latitude, double longitude)
        {
            AnnotationPoint annotationPoint = new AnnotationPoint(latitude, longitude, this);
            annotationPoints.Add(annotationPoint);
            this.Modified = true;
            this.NotifyObservers();
            return annotationPoint;
        }

        /// <summary>
        /// A public Add on an IEnumerable type lets collection-initializer syntax call it. Objects
        /// that are not AnnotationPoint are ignored, duplicates are skipped, and the flag, the
        /// back-reference and OnUpdate are left untouched.
        /// </summary>
        public void Add(Object obj)
        {
            if (obj is AnnotationPoint)
            {
                var ap = (AnnotationPoint)obj;
                if (IndexOf(ap) < 0)
                {
                    annotationPoints.Add(ap);
                }
            }
        }

        public void Remove(AnnotationPoint annotationPoint)
        {
            annotationPoints.Remove(annotationPoint);
            modified = true;
            NotifyObservers();
        }

        /// <summary>
        /// A null condition empties the list, otherwise RemoveAll drops the matches; in both cases
        /// the grouped cache is discarded so the next read rebuilds it.
        /// </summary>
        public void Clear(Predicate<AnnotationPoint> condition = null)
        {
            if (condition == null)
            {
                annotationPoints.Clear();
            }
            else
            {
                annotationPoints.RemoveAll(condition);
            }
            grouped = null;
            modified = true;
            NotifyObservers();
        }

        /// <summary>
        /// The positions map is rebuilt, used for the sort and then emptied, so any later
        /// SortByPosition call falls back to the longitude rule. List.Sort is not stable, so points
        /// with equal positions may swap.
        /// </summary>
        public void OrderByRoute(IEnumerable<Drasavo.IO.Spatial.GPoint> routePoints)
        {
            BuildRoutePositionMap(routePoints);
            annotationPoints.Sort(SortByPosition);
            tValues.Clear();
        }

        /// <summary>
        /// Unlike Clear, this forces a rebuild of the groups without notifying observers.
        /// </summary>
        public void ClearGrouped()
        {
            grouped = null;
            modified = true;
        }

        public Annotations GroupedAnnotations
        {
            get
            {
                if (grouped == null)
                {
                    grouped = new Annotations();
                    // Only automatic annotations are grouped, and the key is their formatted
                    // latitude and longitude strings, so points that print the same share one
                    // group.
                    var positionGroups = this.Where(aa => aa.IsAutomatic)
                        .GroupBy(a => new { a.LatitudeAsString, a.LongitudeAsString })
                        .Select(ga => new GroupedAnnotations(string.Format("{0} {1}", ga.Key.LatitudeAsString, ga.Key.LongitudeAsString), ga.ToList()));

                    var positionGroupList = positionGroups.ToList();

                    int counter = 1;
                    foreach (var item in positionGroupList)
                    {
                        System.Text.StringBuilder details = new System.Text.StringBuilder();
                        AnnotationPoint point = new AnnotationPoint();

                        // The summary symbol comes from whichever of DNGHILIT or INDHLT01 appears
                        // first in the group; if neither appears it stays empty, and IsAutomatic
                        // is copied only on an INDHLT01 hit.
                        var first = String.Empty;
                        foreach (var a in item.Annotations)
                        {
                            if (String.Equals(a.S57Symbol, "DNGHILIT"))
                            {
                                first = "DNGHILIT";
                                break;
                            }
                            else
                            {
                                if (String.Equals(a.S57Symbol, "INDHLT01"))
                                {
                                    first = "INDHLT01";
                                    point.IsAutomatic = a.IsAutomatic;
                                    break;
                                }
                            }
                        }
                        // The latitude is a plain mean, and the longitude is the mean of the
                        // normalised longitudes; two members at 10.0 and 10.2 give 10.1.
                        point.Latitude = item.Annotations.Sum(a => a.Latitude) / item.Annotations.Count();
                        point.Longitude = item.Annotations.Sum(a => GeogPosition.NormalizeLongtitude(a.Longitude)) / item.Annotations.Count();
                        point.S57Symbol = first;

                        // Sub-groups by warning type, ordered by the type's string key, feed the
                        // per-type count lines.
                        var warningTypeGroups = item.Annotations.GroupBy(a => new { a.WarningType })
                            .Select(nga => new GroupedAnnotations(string.Format("{0}", nga.Key.WarningType), nga.ToList()))
                            .ToList().OrderBy(a => a.Key).ToList();
                            

                        foreach (var warningTypeGroup in warningTypeGroups)
                        {
                            // Each line reads count then display name, for example "3 " followed
                            // by the hazard's display string.
                            details.AppendLine(String.Format("{1} {0}", RetrieveKeyDisplayName(warningTypeGroup.Key), warningTypeGroup.Annotations.Count()));
                        }
                        // The label is a 1-based sequence number in group order, so the first
                        // summary point shows "1".
                        point.DisplayText = counter.ToString();
                        if (grouped != null)
                        {
                            grouped.Add(point);
                        }
                        counter++;
                        // Keeps the member list so a summary point can be expanded back to its
                        // annotations.
                        point.Group = item.Annotations;
                    }
                }

                return grouped;
            }
        }

        /// <summary>
        /// Enum.Parse matches the key case-insensitively and throws for an unknown name, but
        /// GetField uses the key exactly as given; if no field matches, an empty string is
        /// returned. Otherwise it returns the EnumDisplayStringAttribute text, or the key when that
        /// text is missing or empty.
        /// </summary>
        private string RetrieveKeyDisplayName(string key)
        {
            string returnedText = string.Empty;
            HazardType type = (HazardType)System.Enum.Parse(typeof(HazardType), key, true);

            Type genericeEnumType = type.GetType();
            System.Reflection.FieldInfo fieldInfo = genericeEnumType.GetField(key);
            if (fieldInfo != null)
            {
                EnumDisplayStringAttribute[] attribArray = (EnumDisplayStringAttribute[])fieldInfo.GetCustomAttributes(typeof(EnumDisplayStringAttribute), false);
                returnedText = (attribArray.Length > 0 && !String.IsNullOrEmpty(attribArray[0].DisplayString)) ? attribArray[0].DisplayString : key.ToString();
            }
            return returnedText;
        }

        #region Private methods

        private void NotifyObservers()
        {
            if (OnUpdate != null)
            {
                OnUpdate.Invoke();
            }
        }

        /// <summary>
        /// Creates a map of annotation point relative to its position on the route.
        /// This only makes sense if the route is non-looping.
        /// </summary>
        private void BuildRoutePositionMap(IEnumerable<IO.Spatial.GPoint> routePoints)
        {
            // A fresh map on each call, so only points present now get a position.
            tValues = new Dictionary<AnnotationPoint, double>();

            foreach (var annotationPoint in annotationPoints)
            {
                // Iterate over the line segments
                double segId = 0.0;
                LineSplitter splitter = LineSplitter.Std;
                Dateline dateline = new Dateline();
                var previousPoint = new IO.Spatial.GPoint(0, 0);
                bool start = true;
                double minTvalue = -1;
                double minSquaredDistance = double.MaxValue;

                // Walks consecutive route point pairs; segId counts finished segments, so the
                // whole part of a position is the segment index.
                foreach (var thisPoint in routePoints)
                {
                    if (start)
                    {
                        start = false;
                        previousPoint = thisPoint;
                    }
                    else
                    {
                        var otherPoint = thisPoint;
                        var result = splitter.SplitAcrossDateLine(previousPoint, otherPoint);
                        IO.Spatial.GPoint a1;
                        IO.Spatial.GPoint a2;
                        // One piece means the leg does not cross the date line. Otherwise the
                        // piece on the same side as the annotation's longitude, judged from the
                        // leg start, is the one measured.
                        if (result.Count == 1)
                        {
                            a1 = previousPoint;
                            a2 = otherPoint;
                        }
                        else
                        {
                            // If the AP is on the same side of the date line as the leg just take the corresponding leg bit.
                            if (dateline.NumericalCrossing(previousPoint.x, annotationPoint.Longitude) == DatelineCrossing.None)
                            {
                                a1 = result[0][0];
                                a2 = result[0][1];
                            }
                            else
                            {
                                a1 = result[1][0];
                                a2 = result[1][1];
                            }
                        }

                        var dx = a2.x - a1.x;
                        var dy = a2.y - a1.y;
                        var sqLength = dx * dx + dy * dy;
                        var gapx = annotationPoint.Longitude - a1.x;
                        var gapy = annotationPoint.Latitude - a1.y;
                        // t is the projection of the point onto the segment as a fraction of its
                        // length, and d is the perpendicular distance to the infinite line. For a
                        // segment (0,0)-(2,0) and a point (0.5,1): t = 0.25 and d = 1.
                        var t = (gapx * dx + gapy * dy) / sqLength;
                        var d = Math.Abs((gapx * dy - gapy * dx) / Math.Sqrt(sqLength));
                        // A point before the segment start counts as sitting at the start (segId);
                        // a point past the end (t > 1) is not a candidate for this segment.
                        if (t < 0)
                        {
                            if (d < minSquaredDistance)
                            {
                                minSquaredDistance = d;
                                minTvalue = segId;
                            }
                        }
                        else if (t <= 1)
                        {
                            if (d < minSquaredDistance)
                            {
                                minSquaredDistance = d;
                                minTvalue = segId + t;
                            }
                        }
                        previousPoint = thisPoint;
                        segId++;
                    }
                }
                // With no candidate the point is placed at the route end, where segId equals the
                // number of segments.
                if (minTvalue < 0)
                {
                    tValues[annotationPoint] = segId;
                }
                else
                {
                    tValues[annotationPoint] = minTvalue;
                }
            }
        }

        /// <summary>
        /// The fallback orders by longitude, ascending when the collection's first point is west of
        /// its last and descending otherwise; lhs.Annotations must be a non-empty owning
        /// collection.
        /// </summary>
        private int SortByPosition(AnnotationPoint lhs, AnnotationPoint rhs)
        {
            // Does not compute t values first so tValues may be empty.
            if (tValues == null || tValues.Count == 0)
            {
                if (lhs.Annotations.First().Longitude < lhs.Annotations.Last().Longitude)
                {
                    return lhs.Longitude.CompareTo(rhs.Longitude);
                }
                return -1 * lhs.Longitude.CompareTo(rhs.Longitude);
            }

            return tValues[lhs].CompareTo(tValues[rhs]);
        }

        #endregion
        /// <summary>
        /// Cache for GroupedAnnotations; null means it must be rebuilt.
        /// </summary>
        private Annotations grouped = null;

        private List<AnnotationPoint> annotationPoints =
            new List<AnnotationPoint>();

        /// <summary>
        /// Position along the route for each point, valid only during OrderByRoute's sort.
        /// </summary>
        private Dictionary<AnnotationPoint, double> tValues =
            new Dictionary<AnnotationPoint, double>();
    }

}
