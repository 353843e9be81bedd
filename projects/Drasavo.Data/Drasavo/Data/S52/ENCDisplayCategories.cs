/*
 * Builds a fixed tree of visibility switches for chart display categories and resolves category
 * code strings to those switches. The constructor first creates parentless master switches, then
 * the groups under DisplayBase, Standard and Other. Each control is handed its parent as the
 * parent property's current value, and most controls are written into a string-keyed map under
 * their Name. FindCheck resolves codes in stages: it looks the code up in that map, sends
 * unmatched codes that begin with "2" or "3" to two catch-all controls, and falls back to shorter
 * zero-padded prefixes for the rest. It caches what it resolves in the same map that AllCategories
 * exposes. ForwardChanged re-raises changes on selected switches as DisplayCategoryChanged, and
 * the indexer gives access to the three group roots.
 */
using System;
using System.Collections.Generic;

namespace Drasavo.Data.S52
{
    /// <summary>
    /// Display categories and visibilities to be applied on ENC.
    /// </summary>
    public class ENCDisplayCategories
    {
        /// <summary>
        /// Shared by every instance and returned for empty codes and for codes that match nothing.
        /// A failed lookup is also cached under this one object, so changing it affects every
        /// unknown code at once.
        /// </summary>
        private static VisibilityControl notFound = new VisibilityControl("Unknown", "Unknown category", true, false, false, null);

        /// <summary>
        /// Holds only the three top-level switches, filled at the end of the constructor. The
        /// indexer reads from this map.
        /// </summary>
        private Dictionary<DisplayCategory, VisibilityControl> categories = new Dictionary<DisplayCategory, VisibilityControl>();
        /// <summary>
        /// Maps a category code, or a control's Name, to its control. Entries are written with the
        /// indexer, so a later entry with the same Name replaces an earlier one without error.
        /// FindCheck also adds entries here as it resolves codes.
        /// </summary>
        private Dictionary<string, VisibilityControl> allCategories = new Dictionary<string, VisibilityControl>();

        /// <summary>
        /// Raised only for the switches that the constructor wires to ForwardChanged. DisplayBase
        /// and the numbered sub-groups do not raise it.
        /// </summary>
        public event EventHandler<VisibilityChangedArgs> DisplayCategoryChanged;

        /// <summary>
        /// Creation order matters here. A parent is passed by its current property value, so it
        /// must be assigned above every child that names it. The allCategories writes run in order,
        /// so for a repeated Name the entry written last is the one kept.
        /// </summary>
        public ENCDisplayCategories()
        {
            // The master switches have no parent, so they are the roots of every tree below.
            this.DisplayBase = new VisibilityControl("Display Base", "Display Base Objects", true, false, false, null);
            // None of the master switches from DisplayBase down to FeatureCentredPoints is written
            // to allCategories, so FindCheck cannot return them by name. A lookup of "Standard"
            // misses the exact key, is not a "2" or "3" code, and runs the prefix loop from
            // "Standar0" down to "00000000". Every key misses, so it ends at notFound.
            this.Standard = new VisibilityControl("Standard", "Standard Display", true, true, false, null);
            this.Other = new VisibilityControl("Other", "Other Information", false, true, false, null);
            // AIOMasterDisplay has the Name "0" but is never registered. The fallback key "0",
            // built for a one-character code such as "7", therefore still misses and gives
            // notFound. This switch is also absent from the ForwardChanged subscriptions.
            this.AIOMasterDisplay = new VisibilityControl("0", "Show Admirality Information Overlay", true, true, false, null);
            // MetaFeatures must be assigned here, above every VetoedVisibilityControl below. Those
            // constructors receive its current value as an argument, so moving this line lower
            // would hand them null.
            this.MetaFeatures = new VisibilityControl("Show Meta", "Meta-information features", false, true, false, null);
            this.IsolatedDangerInShallowWater = new VisibilityControl("Shallow isolated dangers", "Symbols for isolated dangers in shallow water", false, true, false, null);
            this.LowAccuracySymbols = new VisibilityControl("Low accuracy symbols", "Symbols for low accuracy measurements", false, true, false, null);
            this.SymbolisedAreaBoundaries = new VisibilityControl("Symbolised boundaries", "Symbolised area boundaries", true, true, false, null);
            this.ContourLabels = new VisibilityControl("Contour labels", "Contour labels", true, true, false, null);
            this.SafetyContourLabels = new VisibilityControl("Safety contour labels", "Safety contour labels", false, true, false, null);
            this.FeatureCentredPoints = new VisibilityControl("Centre-point control", "Controls the visibility of area/line centre-point symbols", true, true, false, null);

            //DIsplay Base 
            this.ChartDisplayInformationBase = new VetoedVisibilityControl("11000", "Information about Chart Display (base)", true, MetaFeatures, false, false, DisplayBase);
            // This assignment replaces the control built on the line above. The property, the
            // children below and the "11000" entry all use this plain VisibilityControl.
            this.ChartDisplayInformationBase = new VisibilityControl("11000", "Information about Chart Display (base)", true, false, false, DisplayBase);
            this.Cursor = new VisibilityControl("11010", "Cursor", true, false, false, ChartDisplayInformationBase);
            this.ScalebarLatitudeScale = new VisibilityControl("11030", "Scalebar and latitude scale", true, false, false, ChartDisplayInformationBase);
            this.NorthArrow = new VisibilityControl("11040", "North arrow", true, false, false, ChartDisplayInformationBase);
            this.PoorSurveyAreas = new VisibilityControl("11050", "No data, unsurveyed, or incompletely surveyed areas", true, false, false, ChartDisplayInformationBase);
            // A new child of ChartDisplayInformationBase must be created after the reassignment
            // above and registered with the others. Otherwise its code resolves to the parent
            // through the prefix fallback.
            this.NonHOBoundary = new VisibilityControl("11060", "Non-Hydrographic Office data boundary", true, false, false, ChartDisplayInformationBase);
            // The Display Base group is registered under its numeric codes so that FindCheck's
            // prefix fallback can reach it. For example, "11035" falls back to "11000".
            allCategories[ChartDisplayInformationBase.Name] = ChartDisplayInformationBase;
            allCategories[Cursor.Name] = Cursor;
            allCategories[ScalebarLatitudeScale.Name] = ScalebarLatitudeScale;
            allCategories[NorthArrow.Name] = NorthArrow;
            allCategories[PoorSurveyAreas.Name] = PoorSurveyAreas;
            allCategories[NonHOBoundary.Name] = NonHOBoundary;

            
            // LandArea hangs under LandAreas, while Shoreline starts a separate tree directly
            // under DisplayBase. Fallback follows the digits, not the tree. "12415" resolves on
            // its first key, "12410", to CoastlineIceConstructions. "12500" tries "12500" twice
            // and then "12000", landing on LandAreas rather than Shoreline.
            this.LandAreas = new VisibilityControl("12000", "Land-related features", true, false, false, DisplayBase);
            this.LandArea = new VisibilityControl("12010", "Land areas", true, false, false, LandAreas);
            this.Shoreline = new VisibilityControl("12400", "Shorelines", true, false, false, DisplayBase);
            this.CoastlineIceConstructions = new VisibilityControl("12410", "Coastlines, ice features and constructions", true, false, false, Shoreline);
            this.DocksLocksCanalRiver = new VisibilityControl("12420", "Docks, locks and canals/rivers", true, false, false, Shoreline);
            allCategories[LandAreas.Name] = LandAreas;
            allCategories[LandArea.Name] = LandArea;
            allCategories[Shoreline.Name] = Shoreline;
            allCategories[CoastlineIceConstructions.Name] = CoastlineIceConstructions;
            allCategories[DocksLocksCanalRiver.Name] = DocksLocksCanalRiver;

            // DangersAboveWater sits at "12200", between LandAreas and Shoreline. "12250" resolves
            // on its second key, "12200", to DangersAboveWater. "12100" skips it and falls to
            // "12000".
            this.DangersAboveWater = new VisibilityControl("12200", "Dangers above water", true, false, false, DisplayBase);
            this.BridgesPylonsOverheads = new VisibilityControl("12210", "Bridges, pylons & overhead constructions", true, false, false, DangersAboveWater);
            allCategories[DangersAboveWater.Name] = DangersAboveWater;
            allCategories[BridgesPylonsOverheads.Name] = BridgesPylonsOverheads;

            // SafetyContourFromConditional and DepthOrDredgedArea are siblings under
            // SafetyContour. An unlisted code such as "13020" misses on "13020" and resolves on
            // "13000" to the group control itself.
            this.SafetyContour = new VisibilityControl("13000", "Safety contours", true, false, false, DisplayBase);
            this.SafetyContourFromConditional = new VisibilityControl("13010", "Safety contours (conditionals)", true, false, false, SafetyContour);
            this.DepthOrDredgedArea = new VisibilityControl("13030", "Depth areas and dredged areas", true, false, false, SafetyContour);
            allCategories[SafetyContour.Name] = SafetyContour;
            allCategories[SafetyContourFromConditional.Name] = SafetyContourFromConditional;
            allCategories[DepthOrDredgedArea.Name] = DepthOrDredgedArea;

            // In the 14 range the fourth digit decides the result. "14055" resolves on its first
            // key, "14050", to RockAndWrecksDry, whose parent is DisplayBase. "14030" misses on
            // "14030" and resolves on "14000" to DangersUnderWater.
            this.DangersUnderWater = new VisibilityControl("14000", "Dangers under water", true, false, false, DisplayBase);
            this.IsolatedDangersInDeepWater = new VisibilityControl("14010", "Isolated underwater dangers in water deeper than the displayed safety contour", true, false, false, DangersUnderWater);
            // The parent is DisplayBase, not DangersUnderWater. Hiding DangersUnderWater therefore
            // does not reach this control through the parent chain.
            this.RockAndWrecksDry = new VisibilityControl("14050", "Rocks , wrecks and obstructions which are always dry ", true, false, false, DisplayBase);
            allCategories[DangersUnderWater.Name] = DangersUnderWater;
            allCategories[IsolatedDangersInDeepWater.Name] = IsolatedDangersInDeepWater;
            allCategories[RockAndWrecksDry.Name] = RockAndWrecksDry;

            //Standard Display
            this.ChartDisplayInformationStandard = new VetoedVisibilityControl("21000", "Information about chart display (standard)", true, MetaFeatures, true, false, Standard);
            allCategories[ChartDisplayInformationStandard.Name] = ChartDisplayInformationStandard;
            // Every code beginning with "2" that misses an exact key goes to
            // MiscellaneousStandard. A near code such as "21031" therefore never reaches
            // ChartScaleBoundaries, so each control with a "2" code is matched only by its exact
            // Name.
            this.ChartScaleBoundaries = new VisibilityControl("21030", "Overscaled region overlay", true, true, false, Standard);
            allCategories[ChartScaleBoundaries.Name] = ChartScaleBoundaries;

            // BuoysBeaconsEtc is the parent of every control created from here to RadarReflector,
            // including the "21020" local. It is also the parent of the ConspicuousFeatures group
            // further down.
            this.BuoysBeaconsEtc = new VisibilityControl("27000", "Buoys, beacons, topmarks, lights & fog Signals", true, true, false, Standard);
            // Locals such as this one have no property. They can only be reached through the
            // allCategories key or AllCategories.
            VisibilityControl buoysBeaconsEtc20 = new VisibilityControl("21020", "Generic Objects", true, true, false, BuoysBeaconsEtc);
            this.Buoys = new VisibilityControl("27010", "Buoys", true, true, false, BuoysBeaconsEtc);
            this.LightVessels = new VisibilityControl("27011", "Light vessels", true, true, false, BuoysBeaconsEtc);
            this.Beacons = new VisibilityControl("27020", "Beacons", true, true, false, BuoysBeaconsEtc);
            this.DayMark = new VisibilityControl("27025", "DayMark", true, true, false, BuoysBeaconsEtc);
            VisibilityControl buoysBeaconsEtc30 = new VisibilityControl("27030", "Distance Marks", true, true, false, BuoysBeaconsEtc);
            // LightVessels uses "27011", one past Buoys at "27010". Both are separate exact keys,
            // and neither is the other's parent.
            this.IALABuoyageRegion = new VisibilityControl("27040", "IALA buoyage region", true, true, false, BuoysBeaconsEtc);
            this.TopMark = new VisibilityControl("27050", "Top Mark", true, true, false, BuoysBeaconsEtc);
            VisibilityControl buoysBeaconsEtc60 = new VisibilityControl("27060", "Grid Iron", true, true, false, BuoysBeaconsEtc);
            this.Lights = new VisibilityControl("27070", "Lights", true, true, false, BuoysBeaconsEtc);
            this.FogSignal = new VisibilityControl("27080", "Fog Signal", true, true, false, BuoysBeaconsEtc);
            // Radar is a sibling here, not a parent. Radar, the "27210" local and RadarReflector
            // all take BuoysBeaconsEtc as parent, so hiding Radar through its own switch does not
            // reach the other two.
            this.Radar = new VisibilityControl("27200", "Radar-related objects", true, true, false, BuoysBeaconsEtc);
            VisibilityControl radar210 = new VisibilityControl("27210", "Racon-Becon", true, true, false, BuoysBeaconsEtc);
            this.RadarReflector = new VisibilityControl("27230", "Radar-Reflector", true, true, false, BuoysBeaconsEtc);
            // Registration order matters only where two controls share a Name. Every key written
            // in this block is distinct, so the order of these lines has no effect.
            allCategories[BuoysBeaconsEtc.Name] = BuoysBeaconsEtc;
            allCategories[buoysBeaconsEtc20.Name] = buoysBeaconsEtc20;
            allCategories[Buoys.Name] = Buoys;
            allCategories[LightVessels.Name] = LightVessels;
            allCategories[Beacons.Name] = Beacons;
            allCategories[DayMark.Name] = DayMark;
            allCategories[buoysBeaconsEtc30.Name] = buoysBeaconsEtc30;
            allCategories[IALABuoyageRegion.Name] = IALABuoyageRegion;
            allCategories[TopMark.Name] = TopMark;
            allCategories[buoysBeaconsEtc60.Name] = buoysBeaconsEtc60;
            allCategories[Lights.Name] = Lights;
            allCategories[FogSignal.Name] = FogSignal;
            allCategories[Radar.Name] = Radar;
            allCategories[radar210.Name] = radar210;
            allCategories[RadarReflector.Name] = RadarReflector;

            // The parent is BuoysBeaconsEtc, so hiding the buoy group also reaches every
            // conspicuous feature below.
            this.ConspicuousFeatures = new VisibilityControl("22000", "Major coastal features", true, true, false, BuoysBeaconsEtc);
            // ConspicuousLandmarks at "22200" and the "22210" local are siblings under
            // ConspicuousFeatures. The closeness of their codes does not create a parent link
            // between them.
            this.ConspicuousLandmarks = new VisibilityControl("22200", "Conspicuous landmarks", true, true, false, ConspicuousFeatures);
            VisibilityControl conspicuousFeatures22 = new VisibilityControl("22210", "Radar Conspicuous Object", true, true, false, ConspicuousFeatures);
            this.VisualConspicuousObject = new VisibilityControl("22220", "Visual Conspicuous Object", true, true, false, ConspicuousFeatures);
            this.BuiltUpArea = new VisibilityControl("22240", "Built up area", true, true, false, ConspicuousFeatures);
            allCategories[ConspicuousFeatures.Name] = ConspicuousFeatures;
            allCategories[ConspicuousLandmarks.Name] = ConspicuousLandmarks;
            allCategories[conspicuousFeatures22.Name] = conspicuousFeatures22;
            allCategories[VisualConspicuousObject.Name] = VisualConspicuousObject;
            allCategories[BuiltUpArea.Name] = BuiltUpArea;
            // DryingLine is created and registered after the other conspicuous features. Its
            // parent was assigned earlier, so this late position has no effect on the tree.
            this.DryingLine = new VisibilityControl("22010", "Lakes causeways and dams", true, true, false, ConspicuousFeatures);
            allCategories[DryingLine.Name] = DryingLine;

            // Depths has no children of its own. BoundariesAndLimits, registered under "23030" in
            // the same 23 range, hangs from Standard rather than from Depths.
            this.Depths = new VisibilityControl("23000", "Depths", true, true, false, Standard);
            allCategories[Depths.Name] = Depths;

            // The three seabed-danger children read SeabedDangers as their parent, so
            // SeabedDangers must stay above them.
            this.SeabedDangers = new VisibilityControl("24000", "Seabed dangers", true, true, false, Standard);
            this.MooringCables = new VisibilityControl("24010", "Mooring cables", true, true, false, SeabedDangers);
            this.BelowWaterInShallowWater = new VisibilityControl("24020", "Below water in shallow water", true, true, false, SeabedDangers);
            this.AboveWaterInShallowWater = new VisibilityControl("24050", "Above water in shallow water", true, true, false, SeabedDangers);
            allCategories[SeabedDangers.Name] = SeabedDangers;
            allCategories[MooringCables.Name] = MooringCables;
            allCategories[BelowWaterInShallowWater.Name] = BelowWaterInShallowWater;
            allCategories[AboveWaterInShallowWater.Name] = AboveWaterInShallowWater;

            // ShipsRoutingSystemsAndFerryRoutes has five children with 25 codes. The "25040" local
            // is the only one of them without a property.
            this.ShipsRoutingSystemsAndFerryRoutes = new VisibilityControl("25000", "Routes and Tracks", true, true, false, Standard);
            this.ZonesAndLines = new VisibilityControl("25010", "Zones and Lines", true, true, false, ShipsRoutingSystemsAndFerryRoutes);
            this.RecommendedTrack = new VisibilityControl("25020", "Recommended track and centre line", true, true, false, ShipsRoutingSystemsAndFerryRoutes);
            this.FerryRoutes = new VisibilityControl("25030", "Ferry route", true, true, false, ShipsRoutingSystemsAndFerryRoutes);
            VisibilityControl shipsRoutingSystemsAndFerryRoutes40 = new VisibilityControl("25040", "Radar Line", true, true, false, ShipsRoutingSystemsAndFerryRoutes);
            this.RadioCallingPoint = new VisibilityControl("25060", "Radio calling point", true, true, false, ShipsRoutingSystemsAndFerryRoutes);
            allCategories[ShipsRoutingSystemsAndFerryRoutes.Name] = ShipsRoutingSystemsAndFerryRoutes;
            allCategories[ZonesAndLines.Name] = ZonesAndLines;
            allCategories[RecommendedTrack.Name] = RecommendedTrack;
            allCategories[FerryRoutes.Name] = FerryRoutes;
            allCategories[shipsRoutingSystemsAndFerryRoutes40.Name] = shipsRoutingSystemsAndFerryRoutes40;
            allCategories[RadioCallingPoint.Name] = RadioCallingPoint;

            // This is registered under "23030", not a "26xxx" code. The "26xxx" children below
            // still resolve through their own exact keys.
            BoundariesAndLimits = new VisibilityControl("23030", "Swept area", true, true, false, Standard);
            VisibilityControl boundariesAndLimits50 = new VisibilityControl("26050", "Fairway", true, true, false, BoundariesAndLimits);
            VisibilityControl boundariesAndLimits220 = new VisibilityControl("26220", "Anchorage", true, true, false, BoundariesAndLimits);
            VisibilityControl boundariesAndLimits240 = new VisibilityControl("26240", "Dumping Ground", true, true, false, BoundariesAndLimits);
            VisibilityControl boundariesAndLimits250 = new VisibilityControl("26250", "CargoTransShipment", true, true, false, BoundariesAndLimits);
            // This shares the Name "26240" with boundariesAndLimits240. It is written to
            // allCategories after that local, so a lookup of "26240" returns InformationArea.
            InformationArea = new VisibilityControl("26240", "Information area and dumping ground", true, true, false, BoundariesAndLimits);
            allCategories[BoundariesAndLimits.Name] = BoundariesAndLimits;
            allCategories[boundariesAndLimits50.Name] = boundariesAndLimits50;
            allCategories[boundariesAndLimits220.Name] = boundariesAndLimits220;
            allCategories[boundariesAndLimits240.Name] = boundariesAndLimits240;
            allCategories[InformationArea.Name] = InformationArea;
            allCategories[boundariesAndLimits250.Name] = boundariesAndLimits250;

            // RestrictedArea and ProhibitedArea are the only children of this group. The 26 codes
            // are split across this group, BoundariesAndLimits and several leaves that sit
            // directly under Standard.
            this.ProhibitedAndRestrictedAreas = new VisibilityControl("26000", "Restricted and Cautionary Areas", true, true, false, Standard);
            this.RestrictedArea = new VisibilityControl("26010", "Restricted area", true, true, false, ProhibitedAndRestrictedAreas);
            this.ProhibitedArea = new VisibilityControl("26040", "Offshore production and military practice area", true, true, false, ProhibitedAndRestrictedAreas);
            allCategories[ProhibitedAndRestrictedAreas.Name] = ProhibitedAndRestrictedAreas;
            allCategories[RestrictedArea.Name] = RestrictedArea;
            allCategories[ProhibitedArea.Name] = ProhibitedArea;

            // UnknownObjects is an ordinary leaf under Standard with the code "21010". It is a
            // different object from notFound, which FindCheck returns for codes it cannot resolve,
            // and from MiscellaneousStandard.
            this.UnknownObjects = new VisibilityControl("21010", "Unknown objects", true, true, false, Standard);
            allCategories[UnknownObjects.Name] = UnknownObjects;

            // CautionaryNotes, ArchipelagicSeaLanes, InformationAndProtectedAreas and
            // ServicesStandard are leaves directly under Standard. Each is registered right after
            // it is built.
            this.CautionaryNotes = new VisibilityControl("26150", "Cautionary notes", true, true, false, Standard);
            allCategories[CautionaryNotes.Name] = CautionaryNotes;
            this.ArchipelagicSeaLanes = new VisibilityControl("26260", "Archipelagic sea lane", true, true, false, Standard);
            allCategories[ArchipelagicSeaLanes.Name] = ArchipelagicSeaLanes;
            this.InformationAndProtectedAreas = new VisibilityControl("26200", "Information and Protected Areas", true, true, false, Standard);
            allCategories[InformationAndProtectedAreas.Name] = InformationAndProtectedAreas;
            this.ServicesStandard = new VisibilityControl("28000", "Standard services", true, true, false, Standard);
            allCategories[ServicesStandard.Name] = ServicesStandard;

            // These two controls have non-numeric Names. FindCheck returns them directly for any
            // unmatched code starting with "2" or "3", so every unlisted code in those ranges
            // toggles with them.
            this.MiscellaneousStandard = new VisibilityControl("MiscellaneousStandard", "MiscellaneousStandard", true, true, false, Standard);
            allCategories[MiscellaneousStandard.Name] = MiscellaneousStandard;
            // MiscellaneousOther is the parent of several groups with 3 codes created below, so it
            // must be assigned before them.
            this.MiscellaneousOther = new VisibilityControl("MiscellaneousOther", "MiscellaneousOther", true, true, false, Other);
            allCategories[MiscellaneousOther.Name] = MiscellaneousOther;

            // Codes beginning with "5" use the prefix fallback, and the nearest lower key does not
            // always win. "52300" tries "52300" twice and then "52000", so it resolves to
            // SelectedPlannedRoute, not AlternatePlannedRoute at "52200". "55000" runs down to
            // "50000", which is MarinersInformation.
            this.MarinersInformation = new VisibilityControl("50000", "Mariners’ information", true, true, false, Standard);
            this.SelectedPlannedRoute = new VisibilityControl("52000", "Notations on Selected Planned Route", true, true, false, Standard);
            this.AlternatePlannedRoute = new VisibilityControl("52200", "Notations on Alternate Planned Route", true, true, false, Standard);
            this.PastTrack = new VisibilityControl("52400", "Past track", true, true, false, Standard);
            this.MarinersFeatures = new VisibilityControl("53000", "Mariner's features", true, true, false, Standard);
            // All six mariner controls, from MarinersInformation to OtherShips, share Standard as
            // their single parent. None of them is parent to another.
            this.OtherShips = new VisibilityControl("54000", "Other ships", true, true, false, Standard);
            allCategories[MarinersInformation.Name] = MarinersInformation;
            allCategories[SelectedPlannedRoute.Name] = SelectedPlannedRoute;
            allCategories[AlternatePlannedRoute.Name] = AlternatePlannedRoute;
            allCategories[PastTrack.Name] = PastTrack;
            allCategories[MarinersFeatures.Name] = MarinersFeatures;
            allCategories[OtherShips.Name] = OtherShips;


            // Other
            this.InformationAboutChartDisplay = new VetoedVisibilityControl("31000", "Information about the Chart Display (other)", false, MetaFeatures, true, false, Other);
            this.QualityOfData = new VetoedVisibilityControl("31010", "Information about the Chart Display (other)", false, MetaFeatures, true, false, InformationAboutChartDisplay);
            this.LowAccuracyData = new VetoedVisibilityControl("31011", "Low accuracy symbols", false, MetaFeatures, true, false, InformationAboutChartDisplay);
            allCategories[InformationAboutChartDisplay.Name] = InformationAboutChartDisplay;
            allCategories[QualityOfData.Name] = QualityOfData;
            allCategories[LowAccuracyData.Name] = LowAccuracyData;
            // MagneticVariation is a leaf directly under Other. Because of the "3" catch-all in
            // FindCheck, "31081" goes to MiscellaneousOther, not here.
            MagneticVariation = new VisibilityControl("31080", "Magnetic variation", false, true, false, Other);
            allCategories[MagneticVariation.Name] = MagneticVariation;


            // This parent is MiscellaneousOther rather than Other, so the group is also affected
            // by the catch-all for unmatched "3" codes.
            this.NaturalAndManaMadeFeatures = new VisibilityControl("32000", "Natural Features", false, true, false, MiscellaneousOther);
            // The first three children pass true as their third argument. The rest of this group,
            // and the group control itself, pass false.
            this.DunesAndHills = new VisibilityControl("32010", "Dunes and Hill", true, true, false, NaturalAndManaMadeFeatures);
            this.TreesAndVegitiation = new VisibilityControl("32030", "Trees and Vegitation", true, true, false, NaturalAndManaMadeFeatures);
            this.RiversAndLakes = new VisibilityControl("32050", "Rivers and lakes", true, true, false, NaturalAndManaMadeFeatures);
            this.ShoreStructures = new VisibilityControl("32200", "Shore Structures", false, true, false, NaturalAndManaMadeFeatures);
            this.AirportsAndRunways = new VisibilityControl("32240", "Airports and runways", false, true, false, NaturalAndManaMadeFeatures);
            this.RailwaysAndTunnels = new VisibilityControl("32250", "Railways and tunnels", false, true, false, NaturalAndManaMadeFeatures);
            this.ProductionAreas = new VisibilityControl("32270", "Quarrys, refineries, power stations and wind farms ", false, true, false, NaturalAndManaMadeFeatures);
            this.PortFeatures = new VisibilityControl("32400", "Port Features", false, true, false, NaturalAndManaMadeFeatures);
            // HarbourFacilites and the controls after it are still direct children of
            // NaturalAndManaMadeFeatures. PortFeatures at "32400" is not their parent despite the
            // shared prefix.
            this.HarbourFacilites = new VisibilityControl("32410", "Harbour, customs check point", false, true, false, NaturalAndManaMadeFeatures);
            this.DistanceMarks = new VisibilityControl("32430", "Distance marks", false, true, false, NaturalAndManaMadeFeatures);
            this.BerthsAndMooringFacilites = new VisibilityControl("32440", "Bearths and mooring facilities ", false, true, false, NaturalAndManaMadeFeatures);
            this.Gridiron = new VisibilityControl("32460", "Gridiron ", false, true, false, NaturalAndManaMadeFeatures);
            // RiversAndLakes and ShoreStructures are registered in a different order from their
            // creation. Every key in this block is distinct, so that order has no effect.
            allCategories[NaturalAndManaMadeFeatures.Name] = NaturalAndManaMadeFeatures;
            allCategories[DunesAndHills.Name] = DunesAndHills;
            allCategories[TreesAndVegitiation.Name] = TreesAndVegitiation;
            allCategories[ShoreStructures.Name] = ShoreStructures;
            allCategories[RiversAndLakes.Name] = RiversAndLakes;
            allCategories[AirportsAndRunways.Name] = AirportsAndRunways;
            allCategories[RailwaysAndTunnels.Name] = RailwaysAndTunnels;
            allCategories[ProductionAreas.Name] = ProductionAreas;
            allCategories[PortFeatures.Name] = PortFeatures;
            allCategories[HarbourFacilites.Name] = HarbourFacilites;
            allCategories[DistanceMarks.Name] = DistanceMarks;
            allCategories[BerthsAndMooringFacilites.Name] = BerthsAndMooringFacilites;
            allCategories[Gridiron.Name] = Gridiron;

            // Soundings
            this.SpotSoundings = new VisibilityControl("33010", "Soundings ", false, true, false, Other);
            allCategories[SpotSoundings.Name] = SpotSoundings;

            // Depth contour
            this.DepthsCurrentsEtc = new VisibilityControl("33000", "Depths, Currents, Tide rips, etc", false, true, false, Other);
            // The two label controls are created before DepthContour but hang from
            // DepthsCurrentsEtc. DepthContour can therefore follow them without affecting the
            // tree.
            this.SafetyContourLabel = new VisibilityControl("33021", "Safety contour label", false, true, false, DepthsCurrentsEtc);
            this.DepthContourLabel = new VisibilityControl("33022", "Depth contour label", false, true, false, DepthsCurrentsEtc);
            allCategories[DepthsCurrentsEtc.Name] = DepthsCurrentsEtc;
            allCategories[SafetyContourLabel.Name] = SafetyContourLabel;
            allCategories[DepthContourLabel.Name] = DepthContourLabel;
            this.DepthContour = new VisibilityControl("33020", "Depth contour ", false, true, false, DepthsCurrentsEtc);
            allCategories[DepthContour.Name] = DepthContour;

            // Tidal information
            this.Tidal = new VisibilityControl("33050", "Tidal Information", false, true, false, DepthsCurrentsEtc);
            this.CurrentInformation = new VisibilityControl("33060", "Current Information", false, true, false, Tidal);
            allCategories[Tidal.Name] = Tidal;
            allCategories[CurrentInformation.Name] = CurrentInformation;

            // Seabed
            this.Seabed = new VisibilityControl("34000", "Seabed Information: rocks, wrecks & obstructions, pipes & cables", false, true, false, Other);
            this.NatureOfSeaBed = new VisibilityControl("34010", "Nature of sea bed ", false, true, false, Seabed);
            this.SpringAndSeaWeed = new VisibilityControl("34020", "Springs and sea weed ", false, true, false, Seabed);
            this.FishHaven = new VisibilityControl("34040", "Fish havens ", false, true, false, Seabed);
            // The code "33040" is in the 33 range, but the parent set here is Seabed.
            this.WaterTurbulance = new VisibilityControl("33040", "Water turbulance", false, true, false, Seabed);
            allCategories[Seabed.Name] = Seabed;
            allCategories[NatureOfSeaBed.Name] = NatureOfSeaBed;
            allCategories[SpringAndSeaWeed.Name] = SpringAndSeaWeed;
            allCategories[FishHaven.Name] = FishHaven;
            allCategories[WaterTurbulance.Name] = WaterTurbulance;

            //Submarine cable and pipeline
            this.SubmarineCablesAndPipelines = new VisibilityControl("34070", "Submarine cables and pipelines ", false, true, false, Other);
            VisibilityControl submarineCablesAndPipelines30 = new VisibilityControl("34030", "Pipelines and cables ", false, true, false, SubmarineCablesAndPipelines);
            allCategories[SubmarineCablesAndPipelines.Name] = SubmarineCablesAndPipelines;
            allCategories[submarineCablesAndPipelines30.Name] = submarineCablesAndPipelines30;

            // Isoloated dangers

            this.IsolatedDangers = new VisibilityControl("34000", "Isoloated dangers ", false, true, false, Other);
            this.ObstructionsNotDangerousA = new VisibilityControl("34050", "Under water obstructions not dangerous ", false, true, false, IsolatedDangers);
            this.ObstructionsNotDangerousB = new VisibilityControl("34051", "Under water obstructions not dangerous with VALSOU attrib", false, true, false, IsolatedDangers);
            allCategories[ObstructionsNotDangerousA.Name] = ObstructionsNotDangerousA;
            allCategories[ObstructionsNotDangerousB.Name] = ObstructionsNotDangerousB;

            // Routes
            this.TrafficRoutes = new VisibilityControl("35000", "Routes", false, true, false, MiscellaneousOther);
            allCategories[TrafficRoutes.Name] = TrafficRoutes;

            // Administrative areas

            this.SpecialAreas = new VisibilityControl("36000", "Administrative Areas, (by cursor enquiry)", false, true, false, MiscellaneousOther);
            this.ContinentalShelf = new VisibilityControl("36010", "Continental Shelf ", false, true, false, SpecialAreas);
            this.HarbourArea = new VisibilityControl("36020", "Harbour area ", false, true, false, SpecialAreas);
            // This shares "36020" with HarbourArea and is written after it, so a lookup of "36020"
            // returns FisheryZone.
            this.FisheryZone = new VisibilityControl("36020", "Fisher zone ", false, true, false, SpecialAreas);
            this.OtherAdminstrativeAreas = new VisibilityControl("36050", "Contiguous zone, economic zone, adminstration area", false, true, false, SpecialAreas);
            allCategories[SpecialAreas.Name] = SpecialAreas;
            allCategories[ContinentalShelf.Name] = ContinentalShelf;
            allCategories[HarbourArea.Name] = HarbourArea;
            allCategories[FisheryZone.Name] = FisheryZone;
            allCategories[OtherAdminstrativeAreas.Name] = OtherAdminstrativeAreas;

            // Other Services
            this.ServicesAndSmallCraft = new VisibilityControl("38000", "Other Services", false, true, false, MiscellaneousOther);
            this.RadarStations = new VisibilityControl("38010", "Radar stations", false, true, false, ServicesAndSmallCraft);
            this.CoastGuardStations = new VisibilityControl("38030", "Coast guard stations", false, true, false, ServicesAndSmallCraft);
            this.SmallCraft = new VisibilityControl("38200", "Small craft", false, true, false, ServicesAndSmallCraft);
            this.SmallCraftFacilities = new VisibilityControl("38210", "Small craft facilities", false, true, false, ServicesAndSmallCraft);
            allCategories[ServicesAndSmallCraft.Name] = ServicesAndSmallCraft;
            allCategories[RadarStations.Name] = RadarStations;
            allCategories[CoastGuardStations.Name] = CoastGuardStations;
            allCategories[SmallCraft.Name] = SmallCraft;
            allCategories[SmallCraftFacilities.Name] = SmallCraftFacilities;

            //Chartwork tool
            this.ChartworkTools = new VisibilityControl("61000", "Chartwork tools", false, true, false, Other);
            this.PositionFixes = new VisibilityControl("62000", "Position fixes", false, true, false, Other);
            // These two have no parent, so only their own switch governs them. They are wired to
            // ForwardChanged below.
            this.InfoSymbols = new VisibilityControl("31030", "Information symbols", false, true, false, null);
            this.DocumentSymbols = new VisibilityControl("31031", "Document symbols", false, true, false, null);
            allCategories[ChartworkTools.Name] = ChartworkTools;
            allCategories[PositionFixes.Name] = PositionFixes;
            allCategories[InfoSymbols.Name] = InfoSymbols;
            allCategories[DocumentSymbols.Name] = DocumentSymbols;

            // These subscriptions turn a change on each switch into DisplayCategoryChanged, with
            // the switch itself as the argument. A switch left out of this list changes silently
            // for outside listeners.
            this.Standard.VisibilityChanged += new EventHandler(ForwardChanged);
            this.Other.VisibilityChanged += new EventHandler(ForwardChanged);
            this.MetaFeatures.VisibilityChanged += new EventHandler(ForwardChanged);
            this.IsolatedDangerInShallowWater.VisibilityChanged += new EventHandler(ForwardChanged);
            this.LowAccuracySymbols.VisibilityChanged += new EventHandler(ForwardChanged);
            this.SymbolisedAreaBoundaries.VisibilityChanged += new EventHandler(ForwardChanged);
            this.ContourLabels.VisibilityChanged += new EventHandler(ForwardChanged);
            this.SafetyContourLabels.VisibilityChanged += new EventHandler(ForwardChanged);
            this.FeatureCentredPoints.VisibilityChanged += new EventHandler(ForwardChanged);
            this.InfoSymbols.VisibilityChanged += new EventHandler(ForwardChanged);
            this.DocumentSymbols.VisibilityChanged += new EventHandler(ForwardChanged);

            // Filled last, after every control exists. Only these three DisplayCategory values can
            // be used with the indexer.
            this.categories[DisplayCategory.DisplayBase] = this.DisplayBase;
            this.categories[DisplayCategory.Standard] = this.Standard;
            this.categories[DisplayCategory.Other] = this.Other;
        }

        /// <summary>
        /// These four setters are private, unlike the protected or virtual setters of the other
        /// switches. A derived class cannot swap the roots or FeatureCentredPoints, and only the
        /// constructor assigns them.
        /// </summary>
        public VisibilityControl DisplayBase { get; private set; }
        public VisibilityControl Standard { get; private set; }
        public VisibilityControl Other { get; private set; }
        public VisibilityControl FeatureCentredPoints { get; private set; }

        /// <summary>
        /// This throws KeyNotFoundException for any DisplayCategory other than DisplayBase,
        /// Standard or Other.
        /// </summary>
        public VisibilityControl this[DisplayCategory category]
        {
            // The indexer reads the dictionary directly, so unlike FindCheck it has no fallback
            // and does no caching.
            get { return this.categories[category]; }
        }

        /// <summary>
        /// Resolves an S-52 category code to its control. Rules applied in order: empty or null
        /// returns notFound and is not cached. An exact key returns its control. Otherwise a code
        /// starting with "2" or "3" returns the matching Miscellaneous control, and that result is
        /// not cached. Any other code falls back by prefix. The method never returns null.
        /// </summary>
        public VisibilityControl FindCheck(string visibilityCategory)
        {
            // Only null and the empty string stop here. A blank code such as " " goes on, misses
            // the exact lookup and tries only "0" in the loop. That key is absent, so " " is
            // cached as notFound.
            if (string.IsNullOrEmpty(visibilityCategory))
                return notFound;

            // The loop below writes resolved codes back into this same dictionary. This branch
            // therefore also answers any code looked up before, including one cached as notFound.
            VisibilityControl ctrl = null;
            if (this.allCategories.TryGetValue(visibilityCategory, out ctrl))
                return ctrl;

            // These prefix checks come before the loop. Codes starting with "2" or "3" therefore
            // never fall back to a nearer numbered parent such as "26000".
            if (visibilityCategory.StartsWith("2"))
                return this.MiscellaneousStandard;
            // Both prefix checks test only the first character. A lone "3" thus returns
            // MiscellaneousOther, and a lone "2" returns MiscellaneousStandard.
            if (visibilityCategory.StartsWith("3"))
                return this.MiscellaneousOther;

            // Trailing digits are replaced by zeros one at a time while the length is kept. For
            // "14023" the keys tried are "14020", then "14000", which is DangersUnderWater. For
            // "53010" the first key equals the input, which has already missed, and "53000" is
            // found next. With i = 0 the key is all zeros.
            for (int i = visibilityCategory.Length - 1; i >= 0; --i)
            {
                // Non-digit input is padded the same way as digits. "AB1" tries "AB0", then "A00",
                // then "000". The first hit is the longest registered prefix of equal length.
                string key = visibilityCategory.Substring(0, i).PadRight(visibilityCategory.Length, '0');
                if (this.allCategories.TryGetValue(key, out ctrl))
                {
                    // Caching under the original code lets the next lookup hit the exact-key
                    // branch. It also means AllCategories grows as new codes are looked up.
                    this.allCategories[visibilityCategory] = ctrl;
                    return ctrl;
                }
            }

            // Unmatched codes are cached too, so later lookups skip the loop. This maps them all
            // to the shared notFound instance.
            this.allCategories[visibilityCategory] = notFound;
            // Every unresolved code, whether it reached this line, the empty check or a cached
            // entry, yields the same shared object.
            return notFound;
        }

        #region Explicitly defined categories
        /// <summary>
        /// These are virtual with protected setters, so a derived class can substitute its own
        /// switches. The constructor still builds and subscribes the base instances first.
        /// </summary>
        public virtual VisibilityControl AIOMasterDisplay { get; protected set; }
        /// <summary>
        /// Because these properties are virtual, the constructor's reads and writes of them go
        /// through any override in a derived class. That includes the MetaFeatures reads passed to
        /// the VetoedVisibilityControls.
        /// </summary>
        public virtual VisibilityControl MetaFeatures { get; protected set; }
        public virtual VisibilityControl IsolatedDangerInShallowWater { get; protected set; }
        public virtual VisibilityControl LowAccuracySymbols { get; protected set; }
        public virtual VisibilityControl SymbolisedAreaBoundaries { get; protected set; }
        public virtual VisibilityControl ContourLabels { get; protected set; }
        public virtual VisibilityControl SafetyContourLabels { get; protected set; }

        // Display Base
        public VisibilityControl ChartDisplayInformationBase { get; protected set; }
        public VisibilityControl Cursor { get; protected set; }
        public VisibilityControl ScalebarLatitudeScale { get; protected set; }
        public VisibilityControl NorthArrow { get; protected set; }
        public VisibilityControl PoorSurveyAreas { get; protected set; }
        public VisibilityControl NonHOBoundary { get; protected set; }
        /// <summary>
        /// LandAreas holds the "12000" group and LandArea its single "12010" child.
        /// </summary>
        public VisibilityControl LandAreas { get; protected set; }
        public VisibilityControl LandArea { get; protected set; }
        public VisibilityControl DangersAboveWater { get; protected set; }
        public VisibilityControl RockAndWrecksDry { get; protected set; }
        public VisibilityControl BridgesPylonsOverheads { get; protected set; }
        public VisibilityControl Shoreline { get; protected set; }
        public VisibilityControl CoastlineIceConstructions { get; protected set; }
        public VisibilityControl DocksLocksCanalRiver { get; protected set; }
        public VisibilityControl SafetyContour { get; protected set; }
        public VisibilityControl SafetyContourFromConditional { get; protected set; }
        public VisibilityControl DepthOrDredgedArea { get; protected set; }
        public VisibilityControl DangersUnderWater { get; protected set; }
        public VisibilityControl IsolatedDangersInDeepWater { get; protected set; }

        // standard 
        public VisibilityControl ChartDisplayInformationStandard { get; protected set; }
        public VisibilityControl ChartScaleBoundaries { get; protected set; }
        public VisibilityControl ConspicuousFeatures { get; protected set; }
        public VisibilityControl ConspicuousLandmarks { get; protected set; }
        public VisibilityControl DryingLine { get; protected set; }
        public VisibilityControl VisualConspicuousObject { get; protected set; }
        public VisibilityControl BuiltUpArea { get; protected set; }
        public VisibilityControl Depths { get; protected set; }
        public VisibilityControl SeabedDangers { get; protected set; }
        public VisibilityControl MooringCables { get; protected set; }
        public VisibilityControl BelowWaterInShallowWater { get; protected set; }
        public VisibilityControl AboveWaterInShallowWater { get; protected set; }
        public VisibilityControl ShipsRoutingSystemsAndFerryRoutes { get; protected set; }
        public VisibilityControl ZonesAndLines { get; protected set; }
        public VisibilityControl RecommendedTrack { get; protected set; }
        public VisibilityControl FerryRoutes { get; protected set; }
        public VisibilityControl RadioCallingPoint { get; protected set; }
        public VisibilityControl ProhibitedAndRestrictedAreas { get; protected set; }
        /// <summary>
        /// BoundariesAndLimits is keyed "23030" in allCategories. It is the parent of the four
        /// locals with 26 codes and of InformationArea.
        /// </summary>
        public VisibilityControl BoundariesAndLimits { get; protected set; }
        public VisibilityControl ArchipelagicSeaLanes { get; protected set; }
        public VisibilityControl UnknownObjects { get; protected set; }
        /// <summary>
        /// MiscellaneousStandard has no children. MiscellaneousOther is the parent of
        /// NaturalAndManaMadeFeatures, TrafficRoutes, SpecialAreas and ServicesAndSmallCraft, so
        /// its switch reaches those groups as well as the unmatched 3 codes.
        /// </summary>
        public VisibilityControl MiscellaneousStandard { get; protected set; }
        public VisibilityControl MiscellaneousOther { get; protected set; }

        //S-52 Presentation library ver.3.4 changes	
        public VisibilityControl RestrictedArea { get; protected set; }
        public VisibilityControl ProhibitedArea { get; protected set; }
        public VisibilityControl InformationArea { get; protected set; }
        public VisibilityControl CautionaryNotes { get; protected set; }
        public VisibilityControl InformationAndProtectedAreas { get; protected set; }

        //bouys
        public VisibilityControl Buoys { get; protected set; }
        public VisibilityControl LightVessels { get; protected set; }
        public VisibilityControl Beacons { get; protected set; }
        public VisibilityControl BuoysBeaconsEtc { get; protected set; }
        public VisibilityControl DayMark { get; protected set; }
        public VisibilityControl IALABuoyageRegion { get; protected set; }
        public VisibilityControl TopMark { get; protected set; }
        public VisibilityControl Lights { get; protected set; }
        public VisibilityControl FogSignal { get; protected set; }
        public VisibilityControl Radar { get; protected set; }
        public VisibilityControl RadarReflector { get; protected set; }
        /// <summary>
        /// ServicesStandard is the "28000" leaf under Standard. It has no link to
        /// ServicesAndSmallCraft, which holds the 38 codes under MiscellaneousOther.
        /// </summary>
        public VisibilityControl ServicesStandard { get; protected set; }

        //S-52 Presentation library ver.3.4 changes	
        public VisibilityControl MarinersInformation { get; protected set; }
        public VisibilityControl SelectedPlannedRoute { get; protected set; }
        public VisibilityControl AlternatePlannedRoute { get; protected set; }
        public VisibilityControl PastTrack { get; protected set; }
        public VisibilityControl MarinersFeatures { get; protected set; }
        public VisibilityControl OtherShips { get; protected set; }


        // other
        public VisibilityControl InformationAboutChartDisplay { get; protected set; }
        public VisibilityControl QualityOfData { get; protected set; }
        public VisibilityControl LowAccuracyData { get; protected set; }
        /// <summary>
        /// Nothing in this class assigns NauticalPublications, AdditionalInformation or
        /// DataScaleAndCoverage. They stay null unless a derived class sets them.
        /// </summary>
        public VisibilityControl NauticalPublications { get; protected set; }
        public VisibilityControl AdditionalInformation { get; protected set; }
        public VisibilityControl DataScaleAndCoverage { get; protected set; }
        /// <summary>
        /// MagneticVariation and every property after it are assigned in the constructor, unlike
        /// the three just above.
        /// </summary>
        public VisibilityControl MagneticVariation { get; protected set; }
        public VisibilityControl NaturalAndManaMadeFeatures { get; protected set; }
        public VisibilityControl DunesAndHills { get; protected set; }
        public VisibilityControl TreesAndVegitiation { get; protected set; }
        public VisibilityControl RiversAndLakes { get; protected set; }
        public VisibilityControl ShoreStructures { get; protected set; }
        public VisibilityControl AirportsAndRunways { get; protected set; }
        public VisibilityControl RailwaysAndTunnels { get; protected set; }
        public VisibilityControl ProductionAreas { get; protected set; }
        public VisibilityControl PortFeatures { get; protected set; }
        public VisibilityControl HarbourFacilites { get; protected set; }
        public VisibilityControl DistanceMarks { get; protected set; }
        public VisibilityControl BerthsAndMooringFacilites { get; protected set; }
        public VisibilityControl Gridiron { get; protected set; }
        public VisibilityControl DepthsCurrentsEtc { get; protected set; }
        public VisibilityControl SpotSoundings { get; protected set; }
        public VisibilityControl DepthContour { get; protected set; }
        public VisibilityControl SafetyContourLabel { get; protected set; }
        public VisibilityControl DepthContourLabel { get; protected set; }
        public VisibilityControl WaterTurbulance { get; protected set; }
        public VisibilityControl Tidal { get; protected set; }
        public VisibilityControl CurrentInformation { get; protected set; }
        public VisibilityControl Seabed { get; protected set; }
        public VisibilityControl NatureOfSeaBed { get; protected set; }
        public VisibilityControl SpringAndSeaWeed { get; protected set; }
        public VisibilityControl FishHaven { get; protected set; }
        public VisibilityControl ObstructionsNotDangerousA { get; protected set; }
        public VisibilityControl ObstructionsNotDangerousB { get; protected set; }
        public VisibilityControl SubmarineCablesAndPipelines { get; protected set; }
        /// <summary>
        /// IsolatedDangers is never written to allCategories, and HarbourArea's entry is replaced
        /// by FisheryZone. These two controls can therefore be reached only through their
        /// properties.
        /// </summary>
        public VisibilityControl IsolatedDangers { get; protected set; }
        public VisibilityControl TrafficRoutes { get; protected set; }
        public VisibilityControl SpecialAreas { get; protected set; }
        public VisibilityControl ContinentalShelf { get; protected set; }
        public VisibilityControl HarbourArea { get; protected set; }
        public VisibilityControl FisheryZone { get; protected set; }
        public VisibilityControl OtherAdminstrativeAreas { get; protected set; }
        public VisibilityControl ServicesAndSmallCraft { get; protected set; }
        public VisibilityControl RadarStations { get; protected set; }
        public VisibilityControl CoastGuardStations { get; protected set; }
        public VisibilityControl SmallCraft { get; protected set; }
        public VisibilityControl SmallCraftFacilities { get; protected set; }
        public VisibilityControl ChartworkTools { get; protected set; }
        /// <summary>
        /// PositionFixes at "62000" is a sibling of ChartworkTools under Other. "62100" resolves to
        /// it through the fallback, while "61500" does not.
        /// </summary>
        public VisibilityControl PositionFixes { get; protected set; }

        // other
        public VisibilityControl InfoSymbols { get; protected set; }
        public VisibilityControl DocumentSymbols { get; protected set; }

        /// <summary>
        /// This returns the live dictionary, not a copy. Changes made by callers, and entries
        /// cached by FindCheck, are visible on both sides.
        /// </summary>
        public Dictionary<string, VisibilityControl> AllCategories
        {
            get
            {
                // Removing a key here makes FindCheck resolve a code that is not yet cached
                // differently on its next call. For example, without "12000" an unlisted code such
                // as "12100" falls through to notFound instead of LandAreas.
                return this.allCategories;
            }
        }
        #endregion

        /// <summary>
        /// The sender is cast with "as". A sender that is not a VisibilityControl reaches listeners
        /// as a null control instead of throwing.
        /// </summary>
        private void ForwardChanged(object sender, EventArgs args)
        {
            // Listeners receive this object as the sender, not the switch that changed. The switch
            // is carried in the event arguments.
            if (DisplayCategoryChanged != null)
                DisplayCategoryChanged(this, new VisibilityChangedArgs(sender as VisibilityControl));
        }
    }
}
