/*
 * Maps each special-purpose mark category code, numbered 1 to 56 without gaps, to a named member.
 * Every member, including the Unset placeholder, carries a human-readable label through the
 * EnumDisplayString attribute from Quamero.Data.Utils. The numeric value of a member is the code
 * itself, so an integer code can be cast straight to this type and the label read from that
 * member's attribute.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    /// <summary>
    /// Backed by int, so casting any integer to CATSPM succeeds even when no member has that value;
    /// a value such as 57 has no member and therefore no EnumDisplayString attribute to read.
    /// </summary>
    public enum CATSPM {
        /// <summary>
        /// Unset is -1 so it stays clear of the code range 1 to 56; default(CATSPM), and any field
        /// left uninitialised, is 0, which is neither Unset nor a named member.
        /// </summary>
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Display strings contain spaces and punctuation and are not member names, so Enum.Parse
        /// has to be given the member name or the numeric code, never the label.
        /// </summary>
        [EnumDisplayString (DisplayString = "Firing danger area mark")]
        FiringDangerAreaMark = 1,
        [EnumDisplayString (DisplayString = "Target mark")]
        TargetMark = 2,
        [EnumDisplayString (DisplayString = "Marker ship mark")]
        MarkerShipMark = 3,
        [EnumDisplayString (DisplayString = "Degaussing range mark")]
        DegaussingRangeMark = 4,
        [EnumDisplayString (DisplayString = "Barge mark")]
        BargeMark = 5,
        [EnumDisplayString (DisplayString = "Cable mark")]
        CableMark = 6,
        [EnumDisplayString (DisplayString = "Spoil ground mark")]
        SpoilGroundMark = 7,
        [EnumDisplayString (DisplayString = "Outfall mark")]
        OutfallMark = 8,
        [EnumDisplayString (DisplayString = "ODAS (Ocean-Data-Acquisition-System)")]
        OdasOceanDataAcquisitionSystem = 9,
        [EnumDisplayString (DisplayString = "Recording mark")]
        RecordingMark = 10,
        [EnumDisplayString (DisplayString = "Seaplane anchorage mark")]
        SeaplaneAnchorageMark = 11,
        [EnumDisplayString (DisplayString = "Recreation zone mark")]
        RecreationZoneMark = 12,
        [EnumDisplayString (DisplayString = "Private mark")]
        PrivateMark = 13,
        /// <summary>
        /// The member name writes the label's number as digits with no point, so text taken from
        /// the label cannot be used to find this member by name.
        /// </summary>
        [EnumDisplayString (DisplayString = "Mooring mark 431.5")]
        MooringMark4315 = 14,
        /// <summary>
        /// Unlike TssMark at 19, this member name holds only the expanded form, while the label
        /// carries the acronym as well.
        /// </summary>
        [EnumDisplayString (DisplayString = "LANBY (Large Automatic Navigational Buoy)")]
        LargeAutomaticNavigationalBuoy = 15,
        [EnumDisplayString (DisplayString = "Leading mark")]
        LeadingMark = 16,
        [EnumDisplayString (DisplayString = "Measured distance mark")]
        MeasuredDistanceMark = 17,
        [EnumDisplayString (DisplayString = "Notice mark")]
        NoticeMark = 18,
        [EnumDisplayString (DisplayString = "TSS mark (Traffic Separation Scheme)")]
        TssMark = 19,
        [EnumDisplayString (DisplayString = "Anchoring prohibited mark")]
        AnchoringProhibitedMark = 20,
        [EnumDisplayString (DisplayString = "Berthing prohibited mark")]
        BerthingProhibitedMark = 21,
        [EnumDisplayString (DisplayString = "Overtaking prohibited mark")]
        OvertakingProhibitedMark = 22,
        [EnumDisplayString (DisplayString = "Two-way traffic prohibited mark")]
        TwoWayTrafficProhibitedMark = 23,
        [EnumDisplayString (DisplayString = "Reduced wake mark")]
        ReducedWakeMark = 24,
        [EnumDisplayString (DisplayString = "Speed limit mark")]
        SpeedLimitMark = 25,
        [EnumDisplayString (DisplayString = "Stop mark")]
        StopMark = 26,
        [EnumDisplayString (DisplayString = "General warning mark")]
        GeneralWarningMark = 27,
        [EnumDisplayString (DisplayString = "Sound ships siren mark")]
        SoundShipsSirenMark = 28,
        [EnumDisplayString (DisplayString = "Restricted vertical clearance mark")]
        RestrictedVerticalClearanceMark = 29,
        [EnumDisplayString (DisplayString = "Maximum vessels draught mark")]
        MaximumVesselsDraughtMark = 30,
        [EnumDisplayString (DisplayString = "Restricted horizontal clearance mark")]
        RestrictedHorizontalClearanceMark = 31,
        [EnumDisplayString (DisplayString = "Strong current warning mark")]
        StrongCurrentWarningMark = 32,
        [EnumDisplayString (DisplayString = "Berthing permitted mark")]
        BerthingPermittedMark = 33,
        [EnumDisplayString (DisplayString = "Overhead power cable mark")]
        OverheadPowerCableMark = 34,
        [EnumDisplayString (DisplayString = "Channel edge gradient mark")]
        ChannelEdgeGradientMark = 35,
        [EnumDisplayString (DisplayString = "Telephone mark")]
        TelephoneMark = 36,
        [EnumDisplayString (DisplayString = "Ferry crossing mark")]
        FerryCrossingMark = 37,
        [EnumDisplayString (DisplayString = "Marine traffic lights")]
        MarineTrafficLights = 38,
        [EnumDisplayString (DisplayString = "Pipeline mark")]
        PipelineMark = 39,
        [EnumDisplayString (DisplayString = "Anchorage mark")]
        AnchorageMark = 40,
        [EnumDisplayString (DisplayString = "Clearing mark")]
        ClearingMark = 41,
        [EnumDisplayString (DisplayString = "Control mark")]
        ControlMark = 42,
        [EnumDisplayString (DisplayString = "Diving mark")]
        DivingMark = 43,
        [EnumDisplayString (DisplayString = "Refuge beacon")]
        RefugeBeacon = 44,
        [EnumDisplayString (DisplayString = "Foul ground mark")]
        FoulGroundMark = 45,
        [EnumDisplayString (DisplayString = "Yachting mark")]
        YachtingMark = 46,
        [EnumDisplayString (DisplayString = "Heliport mark")]
        HeliportMark = 47,
        [EnumDisplayString (DisplayString = "GPS mark")]
        GpsMark = 48,
        [EnumDisplayString (DisplayString = "Seaplane landing mark")]
        SeaplaneLandingMark = 49,
        [EnumDisplayString (DisplayString = "Entry prohibited mark")]
        EntryProhibitedMark = 50,
        [EnumDisplayString (DisplayString = "Work in progress mark")]
        WorkInProgressMark = 51,
        /// <summary>
        /// Code 52 is a real category for a mark whose purpose is not known, distinct from Unset
        /// (-1), which means no category has been assigned at all.
        /// </summary>
        [EnumDisplayString (DisplayString = "Mark with unknown purpose")]
        MarkWithUnknownPurpose = 52,
        [EnumDisplayString (DisplayString = "Wellhead mark")]
        WellheadMark = 53,
        [EnumDisplayString (DisplayString = "Channel separation mark")]
        ChannelSeparationMark = 54,
        [EnumDisplayString (DisplayString = "Marine farm mark")]
        MarineFarmMark = 55,
        /// <summary>
        /// Last and highest code, 56; a category appended after it needs a comma here and a value
        /// of 57 or above so that every existing code keeps its number.
        /// </summary>
        [EnumDisplayString (DisplayString = "Artificial reef mark")]
        ArtificialReefMark = 56
    }
}
