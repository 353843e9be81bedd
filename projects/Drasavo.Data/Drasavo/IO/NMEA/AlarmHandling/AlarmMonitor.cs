/*
 * Defines the shared vocabulary for alert handling: the kinds of alert with their labels, the
 * states an alert can take, and the contracts for raising, resetting, acknowledging and silencing
 * alerts and passing them on to outputs. IAlertHandler raises and clears alerts by type and object
 * ID. IAlertMonitor holds the CAM and BAM outputs and logs status changes. Those outputs take
 * IAlert values, or concrete Alert objects for the alert list.
 */
using Drasavo.Data.Query;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.IEC61162;
using Quamero.Data.IHO;
using Quamero.Data.IHO.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Drasavo.IO.NMEA.Instruments;
using System.Timers;
using Drasavo.Data.ENC.SQLDB;
using Newtonsoft.Json;
using Drasavo.IO.Spatial;

namespace Drasavo.IO.NMEA.AlarmHandling
{
    /// <summary>
    /// Each member's value is the number in its name, so casting the int 3044 gives ID_3044.
    /// Several members share a label, for example ID_3002 and ID_3003 both read "Lost &lt;&gt;", so
    /// the label alone does not identify a member.
    /// </summary>
    public enum StandardIdentifier
    {
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3002 = 3002,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3003 = 3003,
        [EnumDisplayString(DisplayString = "Invalid <>")]
        ID_3005 = 3005,
        [EnumDisplayString(DisplayString = "Invalid <>")]
        ID_3006 = 3006,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3007 = 3007,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3008 = 3008,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3009 = 3009,
        [EnumDisplayString(DisplayString = "Doubtful <>")]
        ID_3012 = 3012,
        [EnumDisplayString(DisplayString = "Doubtful <>")]
        ID_3013 = 3013,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3014 = 3014,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3015 = 3015,
        [EnumDisplayString(DisplayString = "Lost <>")]
        ID_3016 = 3016,
        [EnumDisplayString(DisplayString = "Limit <>")]
        ID_3024 = 3024,
        [EnumDisplayString(DisplayString = "Limit <>")]
        ID_3025 = 3025,
        [EnumDisplayString(DisplayString = "Limit <>")]
        ID_3026 = 3026,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3031 = 3031,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3032 = 3032,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3035 = 3035,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3036 = 3036,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3038 = 3038,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3042 = 3042,
        [EnumDisplayString(DisplayString = "<>")]
        ID_3043 = 3043,
        [EnumDisplayString(DisplayString = "CPA/TCPA <>")]
        ID_3044 = 3044,
        [EnumDisplayString(DisplayString = "<> Fault")]
        ID_3062 = 3062,
        [EnumDisplayString(DisplayString = "Missing <>")]
        ID_3119 = 3119,
    }

    /// <summary>
    /// Values fall in two ranges: 170 to 179 under the Primary Alert and Route Monitor notes, and
    /// 10000 upward for secondary alerts, so a test such as value &gt;= 10000 separates the groups.
    /// Labels state the condition where names differ: UnderKeel shows "Crossing safety contour" and
    /// AlterCourse shows "Approach critical point".
    /// </summary>
    public enum AlertType
    {
        //Primary Alert
        [EnumDisplayString(DisplayString = "Positioning system failure")]
        PositionFail = 170,

        [EnumDisplayString(DisplayString = "Crossing safety contour")]
        UnderKeel = 171,

        //Route Monitor
        [EnumDisplayString(DisplayString = "Deviation from planned route off-track alarm")]
        XTE = 172,

        [EnumDisplayString(DisplayString = "Area with special conditions cross the boundary")]
        SpecialCondition = 173,

        [EnumDisplayString(DisplayString = "Approach critical point")]
        AlterCourse = 174,

        [EnumDisplayString(DisplayString = "Different Geodetic Datum")]
        Datum = 175,

        [EnumDisplayString(DisplayString = "System Malfunction")]
        SystemFail = 176,

        [EnumDisplayString(DisplayString = "System malfunction of backup device")]
        BackupFail = 177,

        [EnumDisplayString(DisplayString = "Outside anchor watch area")]
        AnchorWatch = 178,

        [EnumDisplayString(DisplayString = "Crossing navigation hazard")]
        CrossingNavigationHazard = 179,

        //Secondary Alerts
        [EnumDisplayString(DisplayString = "Connection lost")]
        ConnectionLost = 10000,

        [EnumDisplayString(DisplayString = "Incorrect data received (NMEA sentence)")]
        InCorrectNMEA = 10001,

        [EnumDisplayString(DisplayString = "GNSS status")]
        FixQuality = 10002,

        [EnumDisplayString(DisplayString = "Closest point of approach")]
        CPA = 10003,

        [EnumDisplayString(DisplayString = "Target lost")]
        TargetLost = 10004,

        [EnumDisplayString(DisplayString = "NMEA checksum")]
        CheckSum = 10005,

        [EnumDisplayString(DisplayString = "Approaching maximum active AIS target count")]
        MaxApproachAIS = 10006,

        [EnumDisplayString(DisplayString = "Exceeded maximum active AIS target count")]
        MaxExceededAIS = 10007,

        [EnumDisplayString(DisplayString = "Approaching maximum sleeping AIS target count")]
        SleepingApproach = 10008,

        [EnumDisplayString(DisplayString = "Exceeded maximum sleeping AIS target count")]
        SleepingExceeded = 10009,

        [EnumDisplayString(DisplayString = "Approaching maximum ARPA target count")]
        MaxApproachARPA = 10010,

        [EnumDisplayString(DisplayString = "Exceeded maximum ARPA target count")]
        MaxExceededARPA = 10011,

        [EnumDisplayString(DisplayString = "No ENC data")]
        NoENCData = 10012,

        [EnumDisplayString(DisplayString = "Mariner object detected")]
        MarinerObject = 10013,

        [EnumDisplayString(DisplayString = "Route Monitoring General")]
        RouteMonitoring = 10014,

        [EnumDisplayString(DisplayString = "Target association")]
        TargetAssociation = 10015,

        [EnumDisplayString(DisplayString = "VTG status")]
        VTG = 10016,

        [EnumDisplayString(DisplayString = "ROT status")]
        ROT = 10017,

        [EnumDisplayString(DisplayString = "HDG status")]
        HDG = 10018,

        [EnumDisplayString(DisplayString = "VTG Lost")]
        VTGLost = 10019,

        [EnumDisplayString(DisplayString = "Navtex syntactically incorrect message reception")]
        NAVTex = 10020,

        [EnumDisplayString(DisplayString = "AC Power FAIL")]
        ACPowerLost = 10021,

        // Raised by MonitoringAdorner when the monitored region leaves the operational area
        [EnumDisplayString(DisplayString = "Outside operational area")]
        OutSideOperationalArea = 10022,
    }

    /// <summary>
    /// Members have no explicit values, so they number from Idle = 0 to Transferred = 6 in
    /// declaration order, and Idle is the default of an unset field. Inserting or reordering
    /// members shifts the numbers of later ones, which changes the meaning of any status already
    /// kept as an int.
    /// </summary>
    public enum AlertStatus
    {
        [EnumDisplayString(DisplayString = "Idle")]
        Idle,

        [EnumDisplayString(DisplayString = "Set")]
        Set,

        [EnumDisplayString(DisplayString = "Silence")]
        Silence,

        [EnumDisplayString(DisplayString = "Clear")]
        Clear,

        [EnumDisplayString(DisplayString = "Rectified")]
        Rectified,

        [EnumDisplayString(DisplayString = "Acknowledged")]
        Acknowledged,

        [EnumDisplayString(DisplayString = "Transferred")]
        Transferred,
    }

    /// <summary>
    /// Idle is 0 and so is the value of a BuzzState field until it is set.
    /// </summary>
    public enum BuzzState
    {
        Idle,
        WaitForBuzz,
        ResetBuzz,
    }

    public delegate string OnConvertToString(Object value);

    /// <summary>
    /// CAMInterface and BAMInterface have setters, so the outputs can be replaced on an existing
    /// monitor. LogStatusChange takes the concrete Alert type rather than IAlert and returns a
    /// bool.
    /// </summary>
    public interface IAlertMonitor
    {
        bool LogStatusChange(Alert alarm, AlertStatus status);
        OnConvertToString ConvertToString { get; set; }

        ICAMInterface CAMInterface { get; set; }
        IBAMInterface BAMInterface { get; set; }
    }

    public delegate void OnRepeat(string msg);

    public interface IBAMInterface
    {
        void SendEVE();
        /// <summary>
        /// SendALC takes List&lt;Alert&gt;. A List&lt;IAlert&gt; cannot be passed in its place
        /// because generic lists are not covariant, whereas SendALF accepts any IAlert.
        /// </summary>
        void SendALC(List<Alert> alertList);
        void SendALF(IAlert alert);
        void ShutDown();
        bool GetCRCCheck();

        OnRepeat RepeatMessageToVDR { get; set; }
    }

    public interface ICAMInterface
    {
        void SetAlert(IAlert alert);
        void ClearAlert(IAlert alert);
        void ResetAlert(IAlert alert);
        void AcknowledgeAlert(IAlert alert);

        void ShutDown();
        /// <summary>
        /// ICAMInterface spells this GetCrcCheck while IBAMInterface spells it GetCRCCheck. C#
        /// names are case-sensitive, so a class implementing both interfaces must supply both
        /// methods.
        /// </summary>
        bool GetCrcCheck();
    }

    public interface ISysLogInterface
    {
        /// <summary>
        /// Fully qualified because the file imports both System.Threading and System.Timers, each
        /// of which declares a Timer, so a bare Timer would not compile as ambiguous.
        /// </summary>
        System.Timers.Timer SysLogTimer { get; }
        void ShutDown();
    }

    public delegate void AlarmObjectHandler(AlertType alarmType, string objectID);
    public delegate void AlarmTypeHandler(AlertType alarmType);
    public delegate void AlarmAcknowledgeHandler(string alarmKey);
    /// <summary>
    /// Has the same signature as GetCRCCheck and GetCrcCheck, so either method can be bound to it.
    /// </summary>
    public delegate bool CrcCheckDelegate();

    /// <summary>
    /// Raising comes in three priorities, each with a type-only overload and an overload that ties
    /// the alert to an object ID; only SetAlarm takes isCategoryA. SetAlarm(type) binds to the
    /// one-argument overload, while SetAlarm(type, id) binds to the longer one with message null
    /// and isCategoryA false.
    /// </summary>
    public interface IAlertHandler
    {
        IAlert SetAlarm(AlertType alertType);
        IAlert SetWarning(AlertType alertType);
        IAlert SetCaution(AlertType alertType);

        IAlert SetAlarm(AlertType alertType, string objectID,string message = null,bool isCategoryA = false);
        IAlert SetWarning(AlertType alertType, string objectID, string message = null);
        IAlert SetCaution(AlertType alertType, string objectID, string message = null);

        void ResetAlert(AlertType alertType);
        void ResetAlert(AlertType alertType, string objectID);

        /// <summary>
        /// Acknowledge and silence address one alert through its string key, the form exposed as
        /// IAlert.Key, whereas reset addresses alerts by type and optional object ID.
        /// </summary>
        void AcknowledgeAlert(string alertKey);
        void SilenceAlert(string alertKey);
    }
}
