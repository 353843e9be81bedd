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
        SpeedRestricted = 27,

        // --- other names the parts use for these codes (codes above 1000: no S-57 code is known for the name)
        [EnumDisplayString(DisplayString = "Anchoring prohibited")]
        ANCHORING_PROHIBITED = AnchoringProhibited,
        [EnumDisplayString(DisplayString = "Anchoring restricted")]
        ANCHORING_RESTRICTED = AnchoringRestricted,
        [EnumDisplayString(DisplayString = "Area to be avoided")]
        AREA_TO_BE_AVOIDED = AreaToBeAvoided,
        [EnumDisplayString(DisplayString = "Construction prohibited")]
        CONSTRUCTION_PROHIBITED = ConstructionProhibited,
        [EnumDisplayString(DisplayString = "Discharging prohibited")]
        DISCHARGING_PROHIBITED = DischargingProhibited,
        [EnumDisplayString(DisplayString = "Discharging restricted")]
        DISCHARGING_RESTRICTED = DischargingRestricted,
        [EnumDisplayString(DisplayString = "Diving prohibited")]
        DIVING_PROHIBITED = DivingProhibited,
        [EnumDisplayString(DisplayString = "Diving restricted")]
        DIVING_RESTRICTED = DivingRestricted,
        [EnumDisplayString(DisplayString = "Dragging prohibited")]
        DRAGGING_PROHIBITED = DraggingProhibited,
        [EnumDisplayString(DisplayString = "Dredging prohibited")]
        DREDGING_PROHIBITED = DredgingProhibited,
        [EnumDisplayString(DisplayString = "Dredging restricted")]
        DREDGING_RESTRICTED = DredgingRestricted,
        [EnumDisplayString(DisplayString = "Drilling prohibited")]
        DRILLING_PROHIBITED = DrillingProhibited,
        [EnumDisplayString(DisplayString = "Drilling restricted")]
        DRILLING_RESTRICTED = DrillingRestricted,
        [EnumDisplayString(DisplayString = "Entry prohibited")]
        ENTRY_PROHIBITED = EntryProhibited,
        [EnumDisplayString(DisplayString = "Entry restricted")]
        ENTRY_RESTRICTED = EntryRestricted,
        [EnumDisplayString(DisplayString = "Fishing prohibited")]
        FISHING_PROHIBITED = FishingProhibited,
        [EnumDisplayString(DisplayString = "Fishing restricted")]
        FISHING_RESTRICTED = FishingRestricted,
        [EnumDisplayString(DisplayString = "Landing prohibited")]
        LANDING_PROHIBITED = LandingProhibited,
        [EnumDisplayString(DisplayString = "No wake")]
        NO_WAKE = NoWake,
        [EnumDisplayString(DisplayString = "Speed restricted")]
        SPEED_RESTRICTED = SpeedRestricted,
        [EnumDisplayString(DisplayString = "Stopping prohibited")]
        STOPPING_PROHIBITED = StoppingProhibited,
        [EnumDisplayString(DisplayString = "Trawling prohibited")]
        TRAWLING_PROHIBITED = TrawlingProhibited,
        [EnumDisplayString(DisplayString = "Trawling restricted")]
        TRAWLING_RESTRICTED = TrawlingRestricted,
        [EnumDisplayString(DisplayString = "Anchoring prohibited")]
        anchoring_prohibited = AnchoringProhibited,
        [EnumDisplayString(DisplayString = "Area to be avoided")]
        area_to_be_avoided = AreaToBeAvoided,
        [EnumDisplayString(DisplayString = "Diving prohibited")]
        diving_prohibited = DivingProhibited,
        [EnumDisplayString(DisplayString = "Entry restricted")]
        entry_restricted = EntryRestricted,
        [EnumDisplayString(DisplayString = "Fishing prohibited")]
        fishing_prohibited = FishingProhibited,
        [EnumDisplayString(DisplayString = "No wake")]
        no_wake = NoWake,
        [EnumDisplayString(DisplayString = "Removal of historical artifacts prohibited")]
        ARTIFACT_REMOVAL_PROHIBITED = RemovalOfHistoricalArtifactsProhibited,
        [EnumDisplayString(DisplayString = "Industrial or mineral exploration/development prohibited")]
        EXPLORATION_PROHIBITED = IndustrialOrMineralExplorationDevelopmentProhibited,
        [EnumDisplayString(DisplayString = "Industrial or mineral exploration/development restricted")]
        EXPLORATION_RESTRICTED = IndustrialOrMineralExplorationDevelopmentRestricted,
        [EnumDisplayString(DisplayString = "Cargo transhipment (lightering) prohibited")]
        TRANSHIPMENT_PROHIBITED = CargoTranshipmentLighteringProhibited,
        cargo_transhipment_area = 1001,
        ice_drift_prohibited = 1002,
        traffic_control_zone = 1003,
        waiting_anchorage_area = 1004,
    }
}
