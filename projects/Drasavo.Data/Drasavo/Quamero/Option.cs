/*
 * Licensable add-ons, each with a display label. A member's integer value, not its place in the
 * list, is the option bit it stands for. Values cover 0 to 22 and 29 to 31, so no member holds 23
 * to 28.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.Quamero
{
    /// <summary>
    /// A list of options/add-ons a user has purchased for their copy of Quamero Mx
    /// </summary>
    public enum Option
    {
        /// <summary>
        /// From this explicit 0, the following members count up by one, so IsCM93ExtensionsEnabled
        /// ends at 19. Inserting a member anywhere in this run shifts every later value in it.
        /// </summary>
        [EnumDisplayString(DisplayString = "Instrumentation Pack")]
        IsInstrumentsEnabled = 0,

        [EnumDisplayString(DisplayString = "Web API")]
        IsWebAPIEnabled,

        [EnumDisplayString(DisplayString = "PRIRORIO SDK")]
        IsADPSDKEnabled,

        [EnumDisplayString(DisplayString = "PRIRORIO SDK Properties")]
        IsADPSDKShowPropertiesEnabled,

        [EnumDisplayString(DisplayString = "Online Updates")]
        IsOnlineUpdatesEnabled,

        [EnumDisplayString(DisplayString = "Quamero Data Services")]
        IsQuameroDataServicesEnabled,

        [EnumDisplayString(DisplayString = "AIS Hub")]
        IsAISQueryEnabled,

        [EnumDisplayString(DisplayString = "Route Validation")]
        IsPassagePlanningQueryEnabled,

        [EnumDisplayString(DisplayString = "Power By")]
        IsPoweredByDisabled,

        [EnumDisplayString(DisplayString = "ECDIS Mode")]
        IsEcdisMode,

        [EnumDisplayString(DisplayString = "A2B Route Generation")]
        IsA2BEnabled,

        [EnumDisplayString(DisplayString = "Automatic Status Reporting")]
        IsAutomaticStatusReportsEnabled,

        [EnumDisplayString(DisplayString = "Email Updates")]
        IsEmailUpdatesEnabled,

        [EnumDisplayString(DisplayString = "Weather Route Optimization")]
        IsRouteOptimisationEnabled,

        [EnumDisplayString(DisplayString = "ADDS Update Service")]
        IsAddsUpdateService,

        [EnumDisplayString(DisplayString = "Remote Plan Monitor")]
        RemoteMonitor,

        [EnumDisplayString(DisplayString = "S100 Extensions")]
        IsS100ExtensionsEnabled,

        [EnumDisplayString(DisplayString = "AWS Client")]
        IsAWSClientEnabled,

        [EnumDisplayString(DisplayString = "WECDIS Tools")]
        IsWecdisEnabled,

        /// <summary>
        /// Value 19; a member appended directly after it would take 20, the same value as
        /// Multithreaded.
        /// </summary>
        [EnumDisplayString(DisplayString = "CM93 Extensions")]
        IsCM93ExtensionsEnabled,

        /// <summary>
        /// The explicit 29 restarts numbering, so IsFendanex is 30 and IsVesselControlEnabled is
        /// 31, the highest of the 32 bits.
        /// </summary>
        [EnumDisplayString(DisplayString = "Office User")]
        IsOfficeUser = 29,

        [EnumDisplayString(DisplayString = "Fendanex")]
        IsFendanex,

        [EnumDisplayString(DisplayString = "Autonomous Control")]
        IsVesselControlEnabled,

        /// <summary>
        /// The licence holds 32 option bits (S63ProtectionScheme.GetOptionIsEnabled): the members
        /// added after IsVesselControlEnabled take the free bits 20, 21 and 22.
        /// </summary>
        [EnumDisplayString(DisplayString = "Multithreaded Chart Loading")]
        Multithreaded = 20,

        /// <summary>
        /// Follows Multithreaded, so this member is 21 and TrackingOptionAllowed is 22; a member
        /// appended after those would take 23.
        /// </summary>
        [EnumDisplayString(DisplayString = "S-57 Migration")]
        S57Migration,

        [EnumDisplayString(DisplayString = "Vessel Tracking")]
        TrackingOptionAllowed,
    }
}
