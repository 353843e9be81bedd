/*
 * Models one route segment between a start and an end point, with validation results per dataset
 * that map each cell feature to a set of point pairs. UpdateResults replaces the stored results
 * and marks the leg validated, and Reset clears the results and the flags so the leg can be
 * checked again. Two legs are equal when their start and end points are equal, and the hash code
 * and operators follow that rule.
 */
using Drasavo.IO.Spatial;
using Drasavo.Data.Query;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Drasavo.Data.Navigation
{
    public class RouteLeg
    {
        public bool IsValidated = false;
        public RouteLeg(Route route)
        {
            Route = route;
            // Results is created once here and never replaced, so any caller holding a reference
            // sees the changes made by UpdateResults and Reset.
            Results = new Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>>();
        }
        public Route Route { get; private set; }
        public RoutePoint StartPoint { get; set; }
        public RoutePoint EndPoint { get; set; }

        public double Proximity { get; set; }
        
        public int Number
        {
            get
            {
                // StartPoint must be assigned first, or this throws a NullReferenceException.
                return StartPoint.Number;
            }
        }

        public Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> Results { get; private set; }

        public IEnumerable<GPoint> AsList()
        {
            return new List<GPoint>() { StartPoint.Point, EndPoint.Point };
        }

        [XmlIgnore]
        public OnGetMinDepthAnnotation OnGetMinDepthAnnotation
        {
            get
            {
                // The handler is read from the owning route, so every leg of a route shares it.
                return this.Route.OnGetMinDepthAnnotation;
            }
        }

        public void UpdateResults(Dictionary<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> results)
        {
            // Clearing first drops entries from an earlier run. The inner dictionaries are added
            // by reference.
            Results.Clear();
            foreach (KeyValuePair<IDataSetDiscovery, Dictionary<ICellFeature, HashSet<PointPair>>> result in results)
            {
                Results.Add(result.Key, result.Value);
            }
            IsValidated = true;
        }
        public bool S102ProcessingSuceeded = false;
        public void Reset()
        {
            Results.Clear();
            IsValidated = false;
            // This needs StartPoint to be set, since it writes -1 to the start point's Catzoc.
            StartPoint.Catzoc = -1;
            S102ProcessingSuceeded = false;
        }

        public bool Equals(RouteLeg p)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(p, null))
            {
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, p))
            {
                return true;
            }

            if (Object.ReferenceEquals(this, null))
            {
                return false;
            }

            // Return true if the fields match.
            // Note that the base class is not invoked because it is
            // System.Object, which defines Equals as reference equality.
            return (this.StartPoint == p.StartPoint)
                    && (this.EndPoint == p.EndPoint);
        }

        public override bool Equals(Object obj)
        {
            return this.Equals(obj as RouteLeg);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = this.StartPoint.GetHashCode();
                // The result is the sum of both point hashes plus 4096, and unchecked lets the sum
                // wrap around. For point hashes 10 and 20 the result is 4126. A reversed leg gets
                // the same hash while comparing unequal.
                return this.EndPoint.GetHashCode() + 4096 + hash;
            }
        }

        public static bool operator ==(RouteLeg lhs, RouteLeg rhs)
        {
            // Check for null on left side.
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    // null == null = true.
                    return true;
                }

                // Only the left side is null.
                return false;
            }

            // lhs is not null here, so a null rhs reaches Equals(RouteLeg), which returns false.
            return lhs.Equals(rhs);
        }

        public static bool operator !=(RouteLeg lhs, RouteLeg rhs)
        {
            // Defining this through == keeps the two operators consistent.
            return !(lhs == rhs);
        }
    }
}
