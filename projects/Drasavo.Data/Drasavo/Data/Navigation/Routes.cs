/*
 * Declares route contracts: geographic positions that give great-circle and rhumb-line distance
 * and rhumb-line course to a GeogPosition, route points that add leg data, tide and fix types, and
 * waypoint and leg settings for turn radius, cross-track limits, draught, clearances and safety
 * depths.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.IHO;
using Drasavo.Data.Media;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using System;

namespace Drasavo.Data.Navigation
{
    #region Interfaces

    public interface IGeogPosition
    {
        double Latitude { get; set; }
        double Longitude { get; set; }
        double GCDistTo(GeogPosition position);
        double RLCourseTo(GeogPosition position);
        double RLDistTo(GeogPosition position);
    }

    /// <summary>
    /// This interface has no access modifier, so it is internal and only visible inside this
    /// assembly.
    /// </summary>
    interface IRoutePoint : IGeogPosition
    {
        int Number { get; }
        double NextCourse { get; }
        double NextRLDistToGo { get; }
        double TotalRLDistToGo { get; }
        DateTime ActualArrivalTime { get; set; }
        double ExpectedSpeed { get; set; }
        FixType FixType1 { get; set; }
        FixType FixType2 { get; set; }
        LegType Leg { get; set; }
        Tide Tide { get; set; }
        bool IsLegValidated { get; set; }
    }

    public interface IRouteWaypoint
    {
        double TurnRadius { get; set; }
    }

    public interface IRouteWaypointLeg
    {
        int StarboardXTDL { get; set; }
        int PortXTDL { get; set; }
        double Draft { get; set; }
        string Note { get; }
        /// <summary>
        /// Note and both UKC figures are get-only, so they come from the implementation while the
        /// limits and depths can be set.
        /// </summary>
        double DynamicUKC { get; }
        double StaticUKC { get; }
        int StarboardCL { get; set; }
        int PortCL { get; set; }
        double SafetyContour { get; set; }
        double SafetyDepth { get; set; }
    }
    #endregion

}
