/*
 * Plain data classes that describe a route request: endpoints as latitude/longitude pairs,
 * optimisation flags, closed points and custom areas to avoid, plus a derived query that adds
 * speed and output options. They hold no logic. Every property is a settable auto-property, and
 * the list and object properties stay null until a caller assigns them.
 */
using System.Collections.Generic;

namespace Drasavo.RoutingDB
{
    public class PositionInfo
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>
    /// Inherits Latitude and Longitude, so one object gives both a position and its effective
    /// range.
    /// </summary>
    public class ClosedPoint : PositionInfo
    {
        public double EffectiveRangeNm { get; set; }
        public string Name { get; set; }
    }

    public class RouteQuery
    {
        public PositionInfo A { get; set; }
        public PositionInfo B { get; set; }
        public bool OptimiseForECA { get; set; }
        public bool OptimiseForHighRiskZone { get; set; }
        public string ClosedList { get; set; }
        /// <summary>
        /// Starts at 10 and Leglength at 100 unless the caller overrides them.
        /// </summary>
        public double DistToNearestPoint { get; set; } = 10;
        public double Leglength { get; set; } = 100;
        public List<ClosedPoint> ClosedPoints { get; set; }
        public RouteQueryProcessingOption ProcessingOption { get; set; }
        public List<List<global::Drasavo.IO.Spatial.GPoint>> CustomAreasToAvoid { get; set; }
        public global::Drasavo.Data.Navigation.IVesselInfo VesselInfo { get; set; }

    }

    /// <summary>
    /// Can be passed wherever a RouteQuery is expected.
    /// </summary>
    public class RouteQueryV2 : RouteQuery
    {
        public double Speed { get; set; }
        public bool SplitAtDateLine { get;set; }

        public bool ProvideGCPoints { get; set; }
    }
}
