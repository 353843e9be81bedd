using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    /// <summary>
    /// The enum field for the IHO S-101 RESTRN attribute.
    /// </summary>
    public enum RESTRN
    {
        /// <summary>
        /// Value represents an unset or unknown value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Anchoring prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Anchoring prohibited")]
        AnchoringProhibited = 1,
        /// <summary>
        /// Anchoring restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Anchoring restricted")]
        AnchoringRestricted = 2,
        /// <summary>
        /// Fishing prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Fishing prohibited")]
        FishingProhibited = 3,
        /// <summary>
        /// Fishing restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Fishing restricted")]
        FishingRestricted = 4,
        /// <summary>
        /// Trawling prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Trawling prohibited")]
        TrawlingProhibited = 5,
        /// <summary>
        /// Trawling restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Trawling restricted")]
        TrawlingRestricted = 6,
        /// <summary>
        /// Entry prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Entry prohibited")]
        EntryProhibited = 7,
        /// <summary>
        /// Entry restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Entry restricted")]
        EntryRestricted = 8,
        /// <summary>
        /// Dredging prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Dredging prohibited")]
        DredgingProhibited = 9,
        /// <summary>
        /// Dredging restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Dredging restricted")]
        DredgingRestricted = 10,
        /// <summary>
        /// Diving prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Diving prohibited")]
        DivingProhibited = 11,
        /// <summary>
        /// Diving restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Diving restricted")]
        DivingRestricted = 12,
        /// <summary>
        /// No wake.
        /// </summary>
        [EnumDisplayString(DisplayString = "No wake")]
        NoWake = 13,
        /// <summary>
        /// Area to be avoided.
        /// </summary>
        [EnumDisplayString(DisplayString = "Area to be avoided")]
        AreaToBeAvoided = 14,
        /// <summary>
        /// Construction prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Construction prohibited")]
        ConstructionProhibited = 15,
        /// <summary>
        /// Discharging prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Discharging prohibited")]
        DischargingProhibited = 16,
        /// <summary>
        /// Discharging restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Discharging restricted")]
        DischargingRestricted = 17,
        /// <summary>
        /// Industrial or mineral exploration/development prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Industrial or mineral exploration/development prohibited")]
        IndustrialOrMineralExplorationDevelopmentProhibited = 18,
        /// <summary>
        /// Industrial or mineral exploration/development restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Industrial or mineral exploration/development restricted")]
        IndustrialOrMineralExplorationDevelopmentRestricted = 19,
        /// <summary>
        /// Drilling prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Drilling prohibited")]
        DrillingProhibited = 20,
        /// <summary>
        /// Drilling restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Drilling restricted")]
        DrillingRestricted = 21,
        /// <summary>
        /// Removal of historical artifacts prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Removal of historical artifacts prohibited")]
        RemovalOfHistoricalArtifactsProhibited = 22,
        /// <summary>
        /// Cargo transhipment (lightering) prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Cargo transhipment (lightering) prohibited")]
        CargoTranshipmentLighteringProhibited = 23,
        /// <summary>
        /// Dragging prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Dragging prohibited")]
        DraggingProhibited = 24,
        /// <summary>
        /// Stopping prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Stopping prohibited")]
        StoppingProhibited = 25,
        /// <summary>
        /// Landing prohibited.
        /// </summary>
        [EnumDisplayString(DisplayString = "Landing prohibited")]
        LandingProhibited = 26,
        /// <summary>
        /// Speed restricted.
        /// </summary>
        [EnumDisplayString(DisplayString = "Speed restricted")]
        SpeedRestricted = 27
    }
}
