/*
 * Declares safety contracts and codes: distance and projection services, a schedule whose position
 * can be previewed at a chosen time, and enums for fix type and quality, hazard source, danger
 * line sense and engine orders. IDistance also exposes an IProjection, so a caller holding the
 * distance service can project and deproject points through it.
 */
using System;
using System.Linq;
using Drasavo.IO.Spatial;
using Drasavo.Data.Utils;
using Quamero.Data.Utils;
using Drasavo.Data.ENC;
using Drasavo.Data.IHO;

namespace Drasavo.Data.Navigation
{
    #region Safety Namespace
    public interface IDistance
    {
        /// <summary>
        /// The overloads take either two GPoints or raw x and y values, so callers that already
        /// hold coordinates need not build points.
        /// </summary>
        double Calculate(GPoint from, GPoint to);
        double Calculate(double xFrom, double yFrom, double xTo, double yTo);
        IProjection Projection { get; }
    }

    /// <summary>
    /// Project and Deproject each come in a GPoint form and a raw x, y form; WesternLimit and
    /// EasternLimit are get-only and supplied by the implementation.
    /// </summary>
    public interface IProjection
    {
        GPoint Project(GPoint geographicCoordinate);
        GPoint Deproject(GPoint projectedCoordinate);
        GPoint Project(double x, double y);
        GPoint Deproject(double x, double y);
        double WesternLimit { get; }
        double EasternLimit { get; }
    }

    public enum FixType
    {
        GNSS,
        RADAR,
        Visual,
        Celestrial
    }

    /// <summary>
    /// The explicit int base is the default one, so unDefined is 0, DR 1, EP 2 and Fix 3.
    /// </summary>
    public enum FixQuality : int
    {
        unDefined,
        DR,
        EP,
        Fix
    }

    /// <summary>
    /// SetPreviewDateTime and ClearPreviewDataTime are the only mutators, and
    /// GetSchedulePreViewPosition returns a position and a speed together as one tuple.
    /// </summary>
    public interface ISchedule
    {
        System.DateTime PreViewDateTime { get; }
        void SetPreviewDateTime(System.DateTime dateTime);
        void ClearPreviewDataTime();
        (GeogPosition position, double speed) GetSchedulePreViewPosition();
    }

    /// <summary>
    /// Values are explicit from 0 to 15, so adding a member does not shift the others; MinLegDepth
    /// and S102 both show Min Depth, so the display text alone does not tell which one a hazard is.
    /// </summary>
    public enum HazardType
    {
        [EnumDisplayString(DisplayString = "Unknown")]
        UnKnown = 0,
        [EnumDisplayString(DisplayString = "AIO")]
        AIO = 1,
        [EnumDisplayString(DisplayString = "VTS")]
        VTS = 2,
        [EnumDisplayString(DisplayString = "ENC - Environmental")]
        Environmental = 3,
        [EnumDisplayString(DisplayString = "Piracy")]
        Piracy = 4,
        [EnumDisplayString(DisplayString = "Navigation")]
        Navigation = 5,
        [EnumDisplayString(DisplayString = "ENC - Under Keel")]
        KeelClearance = 6,
        [EnumDisplayString(DisplayString = "ENC - Miscellaneous")]
        OtherAutomatic = 7,
        [EnumDisplayString(DisplayString = "Manual")]
        Manual = 8,
        [EnumDisplayString(DisplayString = "Drill Rig")]
        Drilling = 9,
        [EnumDisplayString(DisplayString = "Min Depth")]
        MinLegDepth = 10,
        [EnumDisplayString(DisplayString = "Min Depth")]
        S102 = 11,
        [EnumDisplayString(DisplayString = "Navigation Warning")]
        S124 = 12,
        [EnumDisplayString(DisplayString = "Water Level Adjustment")]
        S104 = 13,
        [EnumDisplayString(DisplayString = "Current")]
        S111 = 14,
        [EnumDisplayString(DisplayString = "WLA")]
        WLA = 15
    }

    /// <summary>
    /// NotLessThan is 0 and so the sense of an uninitialised danger line.
    /// </summary>
    public enum DangerLineType
    {
        [EnumDisplayString(DisplayString = "Not Less Than")]
        NotLessThan = 0,
        [EnumDisplayString(DisplayString = "Not More Than")]
        NotMoreThan = 1
    }

    /// <summary>
    /// Members take implicit values 0 to 3 in the listed order, so DeadSlow is the default and Full
    /// is 3.
    /// </summary>
    public enum EngineSpeed
    {
        [EnumDisplayString(DisplayString = "Dead Slow")]
        DeadSlow,
        [EnumDisplayString(DisplayString = "Slow")]
        Slow,
        [EnumDisplayString(DisplayString = "Half")]
        Half,
        [EnumDisplayString(DisplayString = "Full")]
        Full

    }

    public enum EngineState
    {
        [EnumDisplayString(DisplayString = "Ahead")]
        Ahead,
        [EnumDisplayString(DisplayString = "Astern")]
        Astern,
        [EnumDisplayString(DisplayString = "FOAP")]
        FOAP,
        [EnumDisplayString(DisplayString = "FWE")]
        FWE
    }
    #endregion


}
