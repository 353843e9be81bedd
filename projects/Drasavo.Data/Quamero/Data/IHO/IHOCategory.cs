/*
 * Declares the category enumerations for chart features, each an integer-coded list of named
 * categories with a human-readable label attached through the EnumDisplayString attribute. Every
 * enum here starts with Unset = -1 and numbers its real members upward from 1 without gaps, so no
 * member has the value 0; a field of one of these types that is never assigned holds 0 rather than
 * Unset, and Unset has to be set explicitly. The types hold no state and call nothing; they only
 * fix the numbers and labels that other code stores, compares or shows. In CATLIT the upper-case
 * members reuse the values and labels of the Pascal-case ones, so two names map to one number, and
 * Enum.GetNames lists both names for each such value.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO
{
    // Dumping Ground
    public enum CATDPG { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "General dumping ground")] GeneralDumpingGround = 1, [EnumDisplayString(DisplayString = "Chemical waste dumping ground")] ChemicalWasteDumpingGround = 2, [EnumDisplayString(DisplayString = "Nuclear waste dumping ground")] NuclearWasteDumpingGround = 3, [EnumDisplayString(DisplayString = "Explosives dumping ground")] ExplosivesDumpingGround = 4, [EnumDisplayString(DisplayString = "Spoil ground")] SpoilGround = 5, [EnumDisplayString(DisplayString = "Vessel dumping ground")] VesselDumpingGround = 6 }
    /// <summary>
    /// Four categories numbered 1 to 4 after Unset. A C# cast from int to an enum does no range
    /// check, so (CATFIF)7 is accepted without error and simply carries the number 7, which matches
    /// no member and has no EnumDisplayString label. Code that reads raw category numbers and needs
    /// to reject such values has to test them itself, for example with Enum.IsDefined. Unset = -1
    /// is a member, so Enum.IsDefined(typeof(CATFIF), -1) is true; checking only for defined values
    /// does not separate a missing category from a real one.
    /// </summary>
    public enum CATFIF { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Fishing stake")] FishingStake = 1, [EnumDisplayString(DisplayString = "Fish trap")] FishTrap = 2, [EnumDisplayString(DisplayString = "Fish weir")] FishWeir = 3, [EnumDisplayString(DisplayString = "Tunny net")] TunnyNet = 4 }

    //Fence
    public enum CATFNC { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Fence")] Fence = 1, [EnumDisplayString(DisplayString = "Muir")] Muir = 2, [EnumDisplayString(DisplayString = "Hedge")] Hedge = 3, [EnumDisplayString(DisplayString = "Wall")] Wall = 4 }

    // Fog Signal
    public enum CATFOG { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Explosive")] Explosive = 1, [EnumDisplayString(DisplayString = "Diaphone")] Diaphone = 2, [EnumDisplayString(DisplayString = "Siren")] Siren = 3, [EnumDisplayString(DisplayString = "Nautophone")] Nautophone = 4, [EnumDisplayString(DisplayString = "Reed")] Reed = 5, [EnumDisplayString(DisplayString = "Tyfon")] Tyfon = 6, [EnumDisplayString(DisplayString = "Bell")] Bell = 7, [EnumDisplayString(DisplayString = "Whistle")] Whistle = 8, [EnumDisplayString(DisplayString = "Gong")] Gong = 9, [EnumDisplayString(DisplayString = "Horn")] Horn = 10 }

    // Fortified Structure
    public enum CATFOR { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Castle")] Castle = 1, [EnumDisplayString(DisplayString = "Fort")] Fort = 2, [EnumDisplayString(DisplayString = "Battery")] Battery = 3, [EnumDisplayString(DisplayString = "Blockhouse")] Blockhouse = 4, [EnumDisplayString(DisplayString = "Martello tower")] MartelloTower = 5, [EnumDisplayString(DisplayString = "Redoubt")] Redoubt = 6 }

    // Ferry Route
    public enum CATFRY { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Free-moving ferry")] FreeMovingFerry = 1, [EnumDisplayString(DisplayString = "Cable ferry")] CableFerry = 2, [EnumDisplayString(DisplayString = "Ice ferry")] IceFerry = 3 }

    // Gates, Caissons and Sluices
    public enum CATGAT { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Gate in general")] GateInGeneral = 1, [EnumDisplayString(DisplayString = "Flood barrage gate")] FloodBarrageGate = 2, [EnumDisplayString(DisplayString = "Caisson")] Caisson = 3, [EnumDisplayString(DisplayString = "Lock gate")] LockGate = 4, [EnumDisplayString(DisplayString = "Dyke gate")] DykeGate = 5, [EnumDisplayString(DisplayString = "Sluice")] Sluice = 6 }

    // Harbour Facility
    public enum CATHAF { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "RoRo-terminal")] RoRoTerminal = 1, [EnumDisplayString(DisplayString = "Timber yard")] TimberYard = 2, [EnumDisplayString(DisplayString = "Ferry terminal")] FerryTerminal = 3, [EnumDisplayString(DisplayString = "Fishing harbour")] FishingHarbour = 4, [EnumDisplayString(DisplayString = "Yacht harbour/marina")] YachtHarbourMarina = 5, [EnumDisplayString(DisplayString = "Naval base")] NavalBase = 6, [EnumDisplayString(DisplayString = "Tanker terminal")] TankerTerminal = 7, [EnumDisplayString(DisplayString = "Passenger terminal")] PassengerTerminal = 8, [EnumDisplayString(DisplayString = "Shipyard")] Shipyard = 9, [EnumDisplayString(DisplayString = "Container terminal")] ContainerTerminal = 10, [EnumDisplayString(DisplayString = "Bulk terminal")] BulkTerminal = 11, [EnumDisplayString(DisplayString = "Syncrolift")] Syncrolift = 12, [EnumDisplayString(DisplayString = "Staddler carrier")] StraddlerCarrier = 13 }

    // Hulk
    public enum CATHLK { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Floating restaurant")] FloatingRestaurant = 1, [EnumDisplayString(DisplayString = "Historic ship")] HistoricShip = 2, [EnumDisplayString(DisplayString = "Museum")] Museum = 3, [EnumDisplayString(DisplayString = "Accommodation")] Accommodation = 4, [EnumDisplayString(DisplayString = "Floating breakwater")] FloatingBreakwater = 5 }

    // Ice Area
    public enum CATICE { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Fast ice")] FastIce = 1, [EnumDisplayString(DisplayString = "Sea ice")] SeaIce = 2, [EnumDisplayString(DisplayString = "Growler area")] GrowlerArea = 3, [EnumDisplayString(DisplayString = "Pancake ice")] PancakeIce = 4, [EnumDisplayString(DisplayString = "Glacier")] Glacier = 5, [EnumDisplayString(DisplayString = "Ice peak")] IcePeak = 6, [EnumDisplayString(DisplayString = "Pack ice")] PackIce = 7, [EnumDisplayString(DisplayString = "Polar ice")] PolarIce = 8 }

    /// <summary>
    /// Only two categories, 1 and 2, after Unset. The labels keep parenthesised abbreviations that
    /// the member names drop: CatenaryAnchorLegMooring.ToString() gives "CatenaryAnchorLegMooring",
    /// while its label is "Catenary anchor leg mooring (CALM)". Code that matches text against
    /// these values has to compare with the label for display text and with the member name for
    /// Enum.Parse, because neither string can be derived from the other. Renaming a member changes
    /// what Enum.Parse accepts but leaves the label unchanged; editing a label changes only what is
    /// shown.
    /// </summary>
    public enum CATINB { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Catenary anchor leg mooring (CALM)")] CatenaryAnchorLegMooring = 1, [EnumDisplayString(DisplayString = "Single buoy mooring (SBM or SPM)")] SingleBuoyMooring = 2 }

    // Lateral Mark
    public enum CATLAM { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Port-hand lateral mark")] PortHand = 1, [EnumDisplayString(DisplayString = "Starboard-hand lateral mark")] StarboardHand = 2, [EnumDisplayString(DisplayString = "Preferred channel to starboard lateral mark")] PreferredChannelToStarboard = 3, [EnumDisplayString(DisplayString = "Preferred channel to port lateral mark")] PreferredChannelToPort = 4 }

    // Light
    public enum CATLIT { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Directional function")] DirectionalFunction = 1, [EnumDisplayString(DisplayString = "Rear/upper light")] RearUpperLight = 2, [EnumDisplayString(DisplayString = "Front/lower light")] FrontLowerLight = 3, [EnumDisplayString(DisplayString = "Leading light")] LeadingLight = 4, [EnumDisplayString(DisplayString = "Aero light")] AeroLight = 5, [EnumDisplayString(DisplayString = "Air obstruction light")] AirObstructionLight = 6, [EnumDisplayString(DisplayString = "Fog detector light")] FogDetectorLight = 7, [EnumDisplayString(DisplayString = "Flood light")] FloodLight = 8, [EnumDisplayString(DisplayString = "Strip light")] StripLight = 9, [EnumDisplayString(DisplayString = "Subsidiary light")] SubsidiaryLight = 10, [EnumDisplayString(DisplayString = "Spotlight")] Spotlight = 11, [EnumDisplayString(DisplayString = "Front")] Front = 12, [EnumDisplayString(DisplayString = "Rear")] Rear = 13, [EnumDisplayString(DisplayString = "Lower")] Lower = 14, [EnumDisplayString(DisplayString = "Upper")] Upper = 15, [EnumDisplayString(DisplayString = "Moiré effect")] MoireEffect = 16, [EnumDisplayString(DisplayString = "Emergency")] Emergency = 17, [EnumDisplayString(DisplayString = "Bearing light")] BearingLight = 18, [EnumDisplayString(DisplayString = "Horizontally disposed")] HorizontallyDisposed = 19, [EnumDisplayString(DisplayString = "Vertically disposed")] VerticallyDisposed = 20, [EnumDisplayString(DisplayString = "Aero light")] AERO = AeroLight, [EnumDisplayString(DisplayString = "Air obstruction light")] AIR_OBSTRUCTION = AirObstructionLight, [EnumDisplayString(DisplayString = "Directional function")] DIRECTIONAL = DirectionalFunction, [EnumDisplayString(DisplayString = "Flood light")] FLOOD = FloodLight, [EnumDisplayString(DisplayString = "Moiré effect")] MOIRE = MoireEffect, [EnumDisplayString(DisplayString = "Spotlight")] SPOT = Spotlight, [EnumDisplayString(DisplayString = "Strip light")] STRIP = StripLight }

    // Landmark
    public enum CATLMK { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Cairn")] Cairn = 1, [EnumDisplayString(DisplayString = "Cemetery")] Cemetery = 2, [EnumDisplayString(DisplayString = "Chimney")] Chimney = 3, [EnumDisplayString(DisplayString = "Dish aerial")] DishAerial = 4, [EnumDisplayString(DisplayString = "Flagstaff (flagpole)")] FlagstaffFlagpole = 5, [EnumDisplayString(DisplayString = "Flare stack")] FlareStack = 6, [EnumDisplayString(DisplayString = "Mast")] Mast = 7, [EnumDisplayString(DisplayString = "Windsock")] Windsock = 8, [EnumDisplayString(DisplayString = "Monument")] Monument = 9, [EnumDisplayString(DisplayString = "Column (pillar)")] ColumnPillar = 10, [EnumDisplayString(DisplayString = "Memorial plaque")] MemorialPlaque = 11, [EnumDisplayString(DisplayString = "Obelisk")] Obelisk = 12, [EnumDisplayString(DisplayString = "Statue")] Statue = 13, [EnumDisplayString(DisplayString = "Cross")] Cross = 14, [EnumDisplayString(DisplayString = "Dome")] Dome = 15, [EnumDisplayString(DisplayString = "Radar scanner")] RadarScanner = 16, [EnumDisplayString(DisplayString = "Tower")] Tower = 17, [EnumDisplayString(DisplayString = "Windmill")] Windmill = 18, [EnumDisplayString(DisplayString = "Windmotor")] Windmotor = 19, [EnumDisplayString(DisplayString = "Spire/minaret")] SpireMinaret = 20, [EnumDisplayString(DisplayString = "Large rock or boulder on land")] LargeRockOrBoulderOnLand = 21, [EnumDisplayString(DisplayString = "Rock pinnacle")] RockPinnacle = 22 }

    /// <summary>
    /// Twenty categories numbered 1 to 20, ending with Cay = 20. Any value above 20 is undefined.
    /// For example, (CATLND)21 formats through ToString as the digits "21" instead of a name, and
    /// it has no label. The enum carries no Flags attribute and its values are not powers of two,
    /// so OR-ing two categories does not record both: Fen (1) | Marsh (2) gives 3, which reads back
    /// as MoorBog. If a feature has several land categories, they have to be stored as separate
    /// values.
    /// </summary>
    public enum CATLND { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Fen")] Fen = 1, [EnumDisplayString(DisplayString = "Marsh")] Marsh = 2, [EnumDisplayString(DisplayString = "Moor/bog")] MoorBog = 3, [EnumDisplayString(DisplayString = "Heathland")] Heathland = 4, [EnumDisplayString(DisplayString = "Mountain range")] MountainRange = 5, [EnumDisplayString(DisplayString = "Lowlands")] Lowlands = 6, [EnumDisplayString(DisplayString = "Canyon lands")] CanyonLands = 7, [EnumDisplayString(DisplayString = "Paddy field")] PaddyField = 8, [EnumDisplayString(DisplayString = "Agricultural land")] AgriculturalLand = 9, [EnumDisplayString(DisplayString = "Savanna grassland")] SavannaGrassland = 10, [EnumDisplayString(DisplayString = "Parkland")] Parkland = 11, [EnumDisplayString(DisplayString = "Swamp")] Swamp = 12, [EnumDisplayString(DisplayString = "Landslide")] Landslide = 13, [EnumDisplayString(DisplayString = "Lava flow")] LavaFlow = 14, [EnumDisplayString(DisplayString = "Salt pan")] SaltPan = 15, [EnumDisplayString(DisplayString = "Moraine")] Moraine = 16, [EnumDisplayString(DisplayString = "Crater")] Crater = 17, [EnumDisplayString(DisplayString = "Cave")] Cave = 18, [EnumDisplayString(DisplayString = "Rock column or pinnacle")] RockColumnOrPinnacle = 19, [EnumDisplayString(DisplayString = "Cay")] Cay = 20 }

    // Mariculture Farm
    public enum CATMFA { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Crustaceans")] Crustaceans = 1, [EnumDisplayString(DisplayString = "Oysters/mussels")] OystersMussels = 2, [EnumDisplayString(DisplayString = "Fish")] Fish = 3, [EnumDisplayString(DisplayString = "Seaweed")] Seaweed = 4, [EnumDisplayString(DisplayString = "Pearl culture farm")] PearlCultureFarm = 5 }

    // Moorings
    public enum CATMOR { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Dolphin")] Dolphin = 1, [EnumDisplayString(DisplayString = "Deviation dolphin")] DeviationDolphin = 2, [EnumDisplayString(DisplayString = "Bollard")] Bollard = 3, [EnumDisplayString(DisplayString = "Tie-up wall")] TieUpWall = 4, [EnumDisplayString(DisplayString = "Post or pile")] PostOrPile = 5, [EnumDisplayString(DisplayString = "Chain/wire/cable")] ChainWireCable = 6, [EnumDisplayString(DisplayString = "Mooring buoy")] MooringBuoy = 7 }

    // Military
    public enum CATMPA { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Practice area in general")] PracticeAreaInGeneral = 1, [EnumDisplayString(DisplayString = "Torpedo exercise area")] TorpedoExerciseArea = 2, [EnumDisplayString(DisplayString = "Submarine exercise area")] SubmarineExerciseArea = 3, [EnumDisplayString(DisplayString = "Firing danger area")] FiringDangerArea = 4, [EnumDisplayString(DisplayString = "Mine-laying practice area")] MineLayingPracticeArea = 5, [EnumDisplayString(DisplayString = "Small arms firing range")] SmallArmsFiringRange = 6 }

    // Navigation Line
    public enum CATNAV { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Clearing line")] ClearingLine = 1, [EnumDisplayString(DisplayString = "Transit line")] TransitLine = 2, [EnumDisplayString(DisplayString = "Leading line")] LeadingLine = 3 }

    //Offshore Platform
    public enum CATOFP { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Oil derrick/rig")] OilDerrickRig = 1, [EnumDisplayString(DisplayString = "Production platform")] ProductionPlatform = 2, [EnumDisplayString(DisplayString = "Observation/research platform")] ObservationResearchPlatform = 3, [EnumDisplayString(DisplayString = "Articulated loading platform (ALP)")] ArticulatedLoadingPlatform = 4, [EnumDisplayString(DisplayString = "Single anchor leg mooring (SALM)")] SingleAnchorLegMooring = 5, [EnumDisplayString(DisplayString = "Mooring tower")] MooringTower = 6, [EnumDisplayString(DisplayString = "Artificial island")] ArtificialIsland = 7, [EnumDisplayString(DisplayString = "Floating production, storage and off-loading vessel (FPSO)")] FloatingProductionStorageAndOffloadingVessel = 8, [EnumDisplayString(DisplayString = "Accommodation platform")] AccommodationPlatform = 9, [EnumDisplayString(DisplayString = "Navigation, communication and control buoy (NCCB)")] NavigationCommunicationAndControlBuoy = 10 }

    // Oil Barrier
    public enum CATOLB { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Oil retention (high pressure pipe)")] OilRetentionHighPressurePipe = 1, [EnumDisplayString(DisplayString = "Floating oil barrier")] FloatingOilBarrier = 2 }

    // Pilot Boarding Place
    public enum CATPIL { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Boarding by pilot-cruising vessel")] BoardingByPilotCruisingVessel = 1, [EnumDisplayString(DisplayString = "Boarding by helicopter")] BoardingByHelicopter = 2, [EnumDisplayString(DisplayString = "Pilot comes out from shore")] PilotComesOutFromShore = 3 }

    // Pipeline
    public enum CATPIP { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Pipeline in general")] PipelineInGeneral = 1, [EnumDisplayString(DisplayString = "Outfall pipe")] OutfallPipe = 2, [EnumDisplayString(DisplayString = "Intake pipe")] IntakePipe = 3, [EnumDisplayString(DisplayString = "Sewer")] Sewer = 4, [EnumDisplayString(DisplayString = "Bubbler system")] BubblerSystem = 5, [EnumDisplayString(DisplayString = "Supply pipe")] SupplyPipe = 6 }

    // Pile
    public enum CATPLE { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Stake")] Stake = 1, [EnumDisplayString(DisplayString = "Snag")] Snag = 2, [EnumDisplayString(DisplayString = "Post")] Post = 3, [EnumDisplayString(DisplayString = "Tripodal")] Tripodal = 4 }

    /// <summary>
    /// Ten categories numbered 1 to 10. TimberYard here has the value 6, while CATHAF declares a
    /// TimberYard with the value 2 and the same label "Timber yard". Within C# the two are distinct
    /// types, but once they are stored as plain numbers or labels they stop lining up. Comparing
    /// the raw numbers across the two enums gives different codes for the same label, and comparing
    /// labels alone merges entries from two different category lists. The values are not bit flags,
    /// so Quarry (1) | Mine (2) gives 3, which reads back as Stockpile rather than as both
    /// categories.
    /// </summary>
    public enum CATPRA { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Quarry")] Quarry = 1, [EnumDisplayString(DisplayString = "Mine")] Mine = 2, [EnumDisplayString(DisplayString = "Stockpile")] Stockpile = 3, [EnumDisplayString(DisplayString = "Power station area")] PowerStationArea = 4, [EnumDisplayString(DisplayString = "Refinery area")] RefineryArea = 5, [EnumDisplayString(DisplayString = "Timber yard")] TimberYard = 6, [EnumDisplayString(DisplayString = "Factory area")] FactoryArea = 7, [EnumDisplayString(DisplayString = "Tank farm")] TankFarm = 8, [EnumDisplayString(DisplayString = "Wind farm")] WindFarm = 9, [EnumDisplayString(DisplayString = "Slag heaps/spoil heap")] SlagHeapsSpoilHeap = 10 }

    // Pylon
    public enum CATPYL { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Power transmission pylon/pole")] PowerTransmission = 1, [EnumDisplayString(DisplayString = "Telephone/telegraph pylon/pole")] TelephoneTelegraph = 2, [EnumDisplayString(DisplayString = "Aerial cableway/sky pylon")] AerialCableway = 3, [EnumDisplayString(DisplayString = "Bridge pylon/tower")] BridgePylon = 4, [EnumDisplayString(DisplayString = "Bridge pier")] BridgePier = 5 }

    //Radar Surveillance
    public enum CATRAS { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Radar surveillance station")] RadarSurveillanceStation = 1, [EnumDisplayString(DisplayString = "Coast radar station")] CoastRadarStation = 2 }

    // Chart Data Quality
    public enum CATQUA { [EnumDisplayString(DisplayString = "Unset")] Unset = -1, [EnumDisplayString(DisplayString = "Data quality A")] A = 1, [EnumDisplayString(DisplayString = "Data quality B")] B = 2, [EnumDisplayString(DisplayString = "Data quality C")] C = 3, [EnumDisplayString(DisplayString = "Data quality D")] D = 4, [EnumDisplayString(DisplayString = "Data quality E")] E = 5, [EnumDisplayString(DisplayString = "Quality not evaluated")] NotEvaluated = 6 }
}
