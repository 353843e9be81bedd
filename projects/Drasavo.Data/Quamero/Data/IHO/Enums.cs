/*
 * Defines the code lists used for chart data: alert priorities, application profile codes and
 * attribute value lists. Each attribute list starts with Unset = -1 for no value and numbers its
 * named entries from 1. Every attribute member carries a readable label through EnumDisplayString.
 * Some enums add alias members that reuse an existing number, so two names compare equal and stand
 * for one value.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    /// <summary>
    /// Priorities rise with their number, Alarm 3 &gt; Warning 2 &gt; Caution 1 &gt; None 0, so a
    /// numeric comparison picks the more urgent one.
    /// </summary>
    public enum AlertPriority {
        Alarm = 3,
        Warning = 2,
        Caution = 1,
        None = 0,

        // --- other names the parts use for these priorities
        Unassigned = None,
        /// <summary>
        /// Aliases add no new values: Low, CAUTION, Precaution and eLowestPriority all equal
        /// Caution (1). A switch cannot list an alias and its target as separate cases.
        /// </summary>
        Low = Caution,
        Alert = Warning,
        CAUTION = Caution,
        /// <summary>
        /// ALERT_APPROACHING and Alert both equal Warning (2). When such a value is turned into
        /// text, .NET does not define which of the names sharing it is returned.
        /// </summary>
        ALERT_APPROACHING = Warning,
        Precaution = Caution,
        /// <summary>
        /// Danger and eHighPriority both equal Alarm, the highest value, 3.
        /// </summary>
        Danger = Alarm,
        eLowestPriority = Caution,
        eHighPriority = Alarm,
    }

    /// <summary>
    /// Codes run 1 to 3 with no zero member, so a default-initialised field of this type holds a
    /// value that has no name.
    /// </summary>
    public enum ApplicationProfile {
        ENCNew = 1,
        ENCRevision = 2,
        IHODataDictionary = 3,

        // --- other names the parts use for these codes
        EncRevision = ENCRevision,
    }

    /// <summary>
    /// Beacon shapes use codes 1 to 7. Unset (-1) stands for no shape given, and because no member
    /// is 0, default(BCNSHP) is not a named member.
    /// </summary>
    public enum BCNSHP {
        /// <summary>
        /// Unset uses -1, outside the 1-based code range, so it can never collide with a named
        /// shape.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Stake, pole, perch, post")]
        StakePolePerchPost = 1,
        [EnumDisplayString(DisplayString = "Withy")]
        Withy = 2,
        [EnumDisplayString(DisplayString = "Beacon tower")]
        BeaconTower = 3,
        [EnumDisplayString(DisplayString = "Lattice beacon")]
        LatticeBeacon = 4,
        [EnumDisplayString(DisplayString = "Pile beacon")]
        PileBeacon = 5,
        [EnumDisplayString(DisplayString = "Cairn")]
        Cairn = 6,
        /// <summary>
        /// Buoyant Beacon is the highest code, 7. Casting 8 to BCNSHP still compiles and runs but
        /// gives an unnamed value, which Enum.IsDefined reports as false.
        /// </summary>
        [EnumDisplayString(DisplayString = "Buoyant Beacon")]
        BuoyantBeacon = 7,
    }

    /// <summary>
    /// Buoy shapes use codes 1 to 8, plus Unset = -1. Members are plain int values, so they cast
    /// directly to and from a stored integer code.
    /// </summary>
    public enum BOYSHP {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// One label can group several names for a single code, as here for value 1.
        /// </summary>
        [EnumDisplayString(DisplayString = "Conical (nun, ogival)")]
        ConicalNunOgival = 1,
        [EnumDisplayString(DisplayString = "Can (cylindrical)")]
        CanCylindrical = 2,
        [EnumDisplayString(DisplayString = "Spherical")]
        Spherical = 3,
        [EnumDisplayString(DisplayString = "Pillar")]
        Pillar = 4,
        [EnumDisplayString(DisplayString = "Spar (spindle)")]
        SparSpindle = 5,
        [EnumDisplayString(DisplayString = "Barrel (tun)")]
        BarrelTun = 6,
        [EnumDisplayString(DisplayString = "Super-buoy")]
        SuperBuoy = 7,
        [EnumDisplayString(DisplayString = "Ice buoy")]
        IceBuoy = 8,
    }

    /// <summary>
    /// Building shapes use codes 1 to 9. Labels and member names differ only in spacing, case and
    /// punctuation.
    /// </summary>
    public enum BUISHP {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "No specific shape")]
        NoSpecificShape = 1,
        [EnumDisplayString(DisplayString = "Tower")]
        Tower = 2,
        [EnumDisplayString(DisplayString = "Spire")]
        Spire = 3,
        [EnumDisplayString(DisplayString = "Cupola (dome)")]
        CupolaDome = 4,
        [EnumDisplayString(DisplayString = "High-rise building")]
        HighRiseBuilding = 5,
        [EnumDisplayString(DisplayString = "Pyramid")]
        Pyramid = 6,
        [EnumDisplayString(DisplayString = "Cylindrical")]
        Cylindrical = 7,
        /// <summary>
        /// Spherical is 8 here, while BOYSHP.Spherical is 3. The same member name carries different
        /// numbers in different enums, so values must not be converted between these types by
        /// number.
        /// </summary>
        [EnumDisplayString(DisplayString = "Spherical")]
        Spherical = 8,
        [EnumDisplayString(DisplayString = "Cubic")]
        Cubic = 9,
    }

    /// <summary>
    /// Anchorage categories use codes 1 to 10; the last two describe time limits rather than the
    /// kind of vessel or cargo.
    /// </summary>
    public enum CATACH {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Unrestricted anchorage")]
        UnrestrictedAnchorage = 1,
        [EnumDisplayString(DisplayString = "Deep water anchorage")]
        DeepWaterAnchorage = 2,
        [EnumDisplayString(DisplayString = "Tanker anchorage")]
        TankerAnchorage = 3,
        [EnumDisplayString(DisplayString = "Explosives anchorage")]
        ExplosivesAnchorage = 4,
        [EnumDisplayString(DisplayString = "Quarantine anchorage")]
        QuarantineAnchorage = 5,
        [EnumDisplayString(DisplayString = "Sea-plane anchorage")]
        SeaPlaneAnchorage = 6,
        [EnumDisplayString(DisplayString = "Small craft anchorage")]
        SmallCraftAnchorage = 7,
        [EnumDisplayString(DisplayString = "Small craft mooring area")]
        SmallCraftMooringArea = 8,
        /// <summary>
        /// The member name drops the word "Anchorage" that its label keeps, as LimitedPeriodOfTime
        /// does below.
        /// </summary>
        [EnumDisplayString(DisplayString = "Anchorage for periods up to 24 hours")]
        PeriodsUpTo24Hours = 9,
        [EnumDisplayString(DisplayString = "Anchorage for a limited period of time")]
        LimitedPeriodOfTime = 10,
    }

    /// <summary>
    /// Airport and airfield categories use codes 1 to 8, with Unset for no value.
    /// </summary>
    public enum CATAIR {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Military aeroplance airport")]
        MilitaryAeroplaneAirport = 1,
        [EnumDisplayString(DisplayString = "Civil aeroplane airport")]
        CivilAeroplaneAirport = 2,
        [EnumDisplayString(DisplayString = "Military heliport")]
        MilitaryHeliport = 3,
        [EnumDisplayString(DisplayString = "Civil heliport")]
        CivilHeliport = 4,
        [EnumDisplayString(DisplayString = "Glider airfield")]
        GliderAirfield = 5,
        [EnumDisplayString(DisplayString = "Small planes airfield")]
        SmallPlanesAirfield = 6,
        [EnumDisplayString(DisplayString = "Helicopter platform")]
        HelicopterPlatform = 7,
        [EnumDisplayString(DisplayString = "Emergency airfield")]
        EmergencyAirfield = 8,
    }

    /// <summary>
    /// Bridge categories use codes 1 to 12, the widest range among these lists, so 12 is its last
    /// named value.
    /// </summary>
    public enum CATBRG {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Fixed bridge")]
        FixedBridge = 1,
        [EnumDisplayString(DisplayString = "Opening bridge")]
        OpeningBridge = 2,
        [EnumDisplayString(DisplayString = "Swing bridge")]
        SwingBridge = 3,
        [EnumDisplayString(DisplayString = "Lifting bridge")]
        LiftingBridge = 4,
        [EnumDisplayString(DisplayString = "Bascule bridge")]
        BasculeBridge = 5,
        [EnumDisplayString(DisplayString = "Pontoon bridge")]
        PontoonBridge = 6,
        [EnumDisplayString(DisplayString = "Draw bridge")]
        DrawBridge = 7,
        [EnumDisplayString(DisplayString = "Transporter bridge")]
        TransporterBridge = 8,
        [EnumDisplayString(DisplayString = "Footbridge")]
        Footbridge = 9,
        [EnumDisplayString(DisplayString = "Viaduct")]
        Viaduct = 10,
        [EnumDisplayString(DisplayString = "Aqueduc")]
        Aqueduct = 11,
        [EnumDisplayString(DisplayString = "Suspension bridge")]
        SuspensionBridge = 12,
    }

    /// <summary>
    /// Built-up area categories use codes 1 to 6.
    /// </summary>
    public enum CATBUA {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Urban area")]
        UrbanArea = 1,
        [EnumDisplayString(DisplayString = "Settlement")]
        Settlement = 2,
        [EnumDisplayString(DisplayString = "Village")]
        Village = 3,
        [EnumDisplayString(DisplayString = "Town")]
        Town = 4,
        [EnumDisplayString(DisplayString = "City")]
        City = 5,
        [EnumDisplayString(DisplayString = "Holiday village")]
        HolidayVillage = 6,
    }

    /// <summary>
    /// Cardinal directions are numbered clockwise from North = 1 to West = 4. (value - 1) * 90
    /// gives each one's bearing in degrees; for South, (3 - 1) * 90 = 180.
    /// </summary>
    public enum CATCAM {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "North")]
        North = 1,
        [EnumDisplayString(DisplayString = "East")]
        East = 2,
        [EnumDisplayString(DisplayString = "South")]
        South = 3,
        [EnumDisplayString(DisplayString = "West")]
        West = 4,
    }

    /// <summary>
    /// Canal categories use codes 1 to 3.
    /// </summary>
    public enum CATCAN {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Transportation")]
        Transportation = 1,
        [EnumDisplayString(DisplayString = "Drainage")]
        Drainage = 2,
        [EnumDisplayString(DisplayString = "Irrigation")]
        Irrigation = 3,
    }

    /// <summary>
    /// Cable categories use codes 1 to 6. Telephone (4) and Telegraph (5) are codes apart from the
    /// combined TelephoneTelegraph (2), so testing for one does not match the others.
    /// </summary>
    public enum CATCBL {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Power line")]
        PowerLine = 1,
        [EnumDisplayString(DisplayString = "Telephone/telegraph")]
        TelephoneTelegraph = 2,
        [EnumDisplayString(DisplayString = "Transmission line")]
        TransmissionLine = 3,
        [EnumDisplayString(DisplayString = "Telephone")]
        Telephone = 4,
        [EnumDisplayString(DisplayString = "Telegraph")]
        Telegraph = 5,
        [EnumDisplayString(DisplayString = "Mooring cable/chain")]
        MooringCableChain = 6,
    }

    /// <summary>
    /// Besides Unset, the only named category is Custom = 1.
    /// </summary>
    public enum CATCHP {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Custom")]
        Custom = 1,
    }

    /// <summary>
    /// Coastline categories use codes 1 to 11.
    /// </summary>
    public enum CATCOA {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Steep coast")]
        SteepCoast = 1,
        [EnumDisplayString(DisplayString = "Flat coast")]
        FlatCoast = 2,
        [EnumDisplayString(DisplayString = "Sandy shore")]
        SandyShore = 3,
        [EnumDisplayString(DisplayString = "Stony shore")]
        StonyShore = 4,
        [EnumDisplayString(DisplayString = "Shingly shore")]
        ShinglyShore = 5,
        [EnumDisplayString(DisplayString = "Glacier (seaward end)")]
        GlacierSeawardEnd = 6,
        [EnumDisplayString(DisplayString = "Mangrove")]
        Mangrove = 7,
        [EnumDisplayString(DisplayString = "Marshy shore")]
        MarshyShore = 8,
        [EnumDisplayString(DisplayString = "Coral reef")]
        CoralReef = 9,
        [EnumDisplayString(DisplayString = "Ice coast")]
        IceCoast = 10,
        [EnumDisplayString(DisplayString = "Shelly shore")]
        ShellyShore = 11,
    }

    public enum CATCON {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Aerial cableway (telepheric)")]
        AerialCablewayTelepheric = 1,
        [EnumDisplayString(DisplayString = "Belt conveyor")]
        BeltConveyor = 2,
    }

    /// <summary>
    /// Coverage has two real values and two aliases: Undefined equals Unset (-1) and NoCoverage
    /// equals NoCoverageAvailable (2).
    /// </summary>
    public enum CATCOV {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Coverage available")]
        CoverageAvailable = 1,
        [EnumDisplayString(DisplayString = "No coverage available")]
        NoCoverageAvailable = 2,

        // --- other names the parts use
        [EnumDisplayString(DisplayString = "Unset")]
        Undefined = Unset,
        /// <summary>
        /// Each alias carries the same label text as the member whose value it shares, so the two
        /// names for one value never show different labels.
        /// </summary>
        [EnumDisplayString(DisplayString = "No coverage available")]
        NoCoverage = NoCoverageAvailable,
    }

    /// <summary>
    /// Crane categories use codes 1 to 5.
    /// </summary>
    public enum CATCRN {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Crane without specific construction")]
        CraneWithoutSpecificConstruction = 1,
        [EnumDisplayString(DisplayString = "Container crane/gantry")]
        ContainerCraneGantry = 2,
        [EnumDisplayString(DisplayString = "Sheerlegs")]
        Sheerlegs = 3,
        [EnumDisplayString(DisplayString = "Travelling crane")]
        TravellingCrane = 4,
        [EnumDisplayString(DisplayString = "A-frame")]
        AFrame = 5,
    }

    /// <summary>
    /// Control point categories use codes 1 to 7; the last two split horizontal control stations
    /// into main (6) and secondary (7).
    /// </summary>
    public enum CATCTR {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Triangulation point")]
        TriangulationPoint = 1,
        [EnumDisplayString(DisplayString = "Observation spot")]
        ObservationSpot = 2,
        [EnumDisplayString(DisplayString = "Fixed point")]
        FixedPoint = 3,
        [EnumDisplayString(DisplayString = "Bench-mark")]
        BenchMark = 4,
        [EnumDisplayString(DisplayString = "Boundary mark")]
        BoundaryMark = 5,
        [EnumDisplayString(DisplayString = "Horizontal control, main station")]
        HorizontalControlMainStation = 6,
        [EnumDisplayString(DisplayString = "Horizontal control, secondary station")]
        HorizontalControlSecondaryStation = 7,
    }

    /// <summary>
    /// Dam categories use codes 1 to 3.
    /// </summary>
    public enum CATDAM {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Weir")]
        Weir = 1,
        [EnumDisplayString(DisplayString = "Dam")]
        Dam = 2,
        [EnumDisplayString(DisplayString = "Flood barrage")]
        FloodBarrage = 3,
    }

    /// <summary>
    /// Distance mark categories use codes 1 to 4. Code 1 is a distance with no physical mark; codes
    /// 2 to 4 are visible marks told apart by shape.
    /// </summary>
    public enum CATDIS {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Distance mark not physically installed")]
        DistanceMarkNotPhysicallyInstalled = 1,
        [EnumDisplayString(DisplayString = "Visible mark, pole")]
        VisibleMarkPole = 2,
        [EnumDisplayString(DisplayString = "Visible mark, board")]
        VisibleMarkBoard = 3,
        [EnumDisplayString(DisplayString = "Visible mark, unknown shape")]
        VisibleMarkUnknownShape = 4,
    }

    /// <summary>
    /// Dock categories: 1 is tidal and 2 is non-tidal (wet dock), plus Unset for no value.
    /// </summary>
    public enum CATDOC {
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Tidal")]
        Tidal = 1,
        [EnumDisplayString(DisplayString = "Non-tidal (wet dock)")]
        NonTidalWetDock = 2,
    }
}
