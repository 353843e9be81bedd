using System.ComponentModel;
using System;
using System.Linq;
namespace Quamero.Data.IHO
{
#pragma warning disable CS0105
    using Quamero.Data.Utils; using System.ComponentModel;


    /// <summary>
    /// Category of production area from E210 Area Lookups
    /// Code Category of production area
    /// 1 Offshore safety zone
    /// 2 Anchoring prohibition area
    /// 3 Fishing prohibition area
    /// 4 Nature reserve
    /// 5 Bird sanctuary
    /// 6 Game reserve
    /// 7 Seal sanctuary
    /// 8 Degaussing range
    /// 9 Military area
    /// 10 Historic wreck area
    /// 11 Inshore traffic zone
    /// 12 Navigation aid safety zone
    /// 13 Danger of stranding area
    /// 14 Minefield
    /// 15 Diving prohibition area
    /// 16 Area to be avoided
    /// 17 Prohibited area
    /// 18 Swimming area
    /// 19 Waiting area
    /// 20 Research area
    /// 21 Dredging area
    /// 22 Fish sanctuary
    /// 23 Ecological reserve
    /// 24 No wake area
    /// 25 Swinging area
    /// 26 Water skiing area
    /// 27 Environmentally Sensitive Sea Area (ESSA)
    /// 28 Particularly Sensitive Sea Area (PSSA)
    /// </summary>
    public enum CATREA
    {
        /// <summary>
        /// Unset is -1, so it cannot collide with any coded value, because every code in these
        /// tables starts at 1. No member has the value 0, so default(CATREA), or an uninitialised
        /// field of this type, holds 0, which matches no member and is not Unset. Code that needs
        /// "no value" must assign Unset explicitly rather than rely on the default.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// The numeric values are the category codes from the lookup table in the summary, not
        /// positions. A stored or exchanged code of 1 must keep meaning Offshore safety zone. New
        /// members therefore take their listed code, and existing members must never be renumbered
        /// or reordered by value.
        /// </summary>
        [EnumDisplayString(DisplayString = "Offshore safety zone")]
        OffshoreSafetyZone = 1, 
        [EnumDisplayString(DisplayString = "Anchoring prohibition area")]
        AnchoringProhibitionArea = 2, 
        [EnumDisplayString(DisplayString = "Fishing prohibition area")]
        FishingProhibitionArea = 3, 
        [EnumDisplayString(DisplayString = "Nature reserve")]
        NatureReserve = 4, 
        [EnumDisplayString(DisplayString = "Bird sanctuary")]
        BirdSanctuary = 5, 
        [EnumDisplayString(DisplayString = "Game reserve")]
        GameReserve = 6, 
        [EnumDisplayString(DisplayString = "Seal sanctuary")]
        SealSanctuary = 7, 
        [EnumDisplayString(DisplayString = "Degaussing range")]
        DegaussingRange = 8, 
        [EnumDisplayString(DisplayString = "Military area")]
        MilitaryArea = 9, 
        [EnumDisplayString(DisplayString = "Historic wreck area")]
        HistoricWreckArea = 10, 
        [EnumDisplayString(DisplayString = "Inshore traffic zone")]
        InshoreTrafficZone = 11, 
        /// <summary>
        /// The member name says Navigational while the label and the table say Navigation aid. The
        /// label string is what users see, so renaming the member changes only code references, not
        /// the displayed text.
        /// </summary>
        [EnumDisplayString(DisplayString = "Navigation aid safety zone")]
        NavigationalAidSafetyZone = 12, 
        [EnumDisplayString(DisplayString = "Danger of stranding area")]
        DangerOfStrandingArea = 13, 
        [EnumDisplayString(DisplayString = "Minefield")]
        Minefield = 14, 
        [EnumDisplayString(DisplayString = "Diving prohibition area")]
        DivingProhibitionArea = 15, 
        [EnumDisplayString(DisplayString = "Area to be avoided")]
        AreaToBeAvoided = 16, 
        [EnumDisplayString(DisplayString = "Prohibited area")]
        ProhibitedArea = 17, 
        [EnumDisplayString(DisplayString = "Swimming area")]
        SwimmingArea = 18, 
        [EnumDisplayString(DisplayString = "Waiting area")]
        WaitingArea = 19, 
        [EnumDisplayString(DisplayString = "Research area")]
        ResearchArea = 20, 
        [EnumDisplayString(DisplayString = "Dredging area")]
        DredgingArea = 21, 
        [EnumDisplayString(DisplayString = "Fish sanctuary")]
        FishSanctuary = 22, 
        [EnumDisplayString(DisplayString = "Ecological reserve")]
        EcologicalReserve = 23, 
        [EnumDisplayString(DisplayString = "No wake area")]
        NoWakeArea = 24, 
        [EnumDisplayString(DisplayString = "Swinging area")]
        SwingingArea = 25, 
        [EnumDisplayString(DisplayString = "Water skiing area")]
        WaterSkiingArea = 26, 
        [EnumDisplayString(DisplayString = "Environmentally Sensitive Sea Area (ESSA)")]
        EnvironmentallySensitiveSeaArea = 27, 
        [EnumDisplayString(DisplayString = "Particularly Sensitive Sea Area (PSSA)")]
        ParticularlySensitiveSeaArea = 28,

        // --- other names the parts use for these codes
        [EnumDisplayString(DisplayString = "Bird sanctuary")]
        BIRD_SANCTUARY = BirdSanctuary,
        [EnumDisplayString(DisplayString = "Degaussing range")]
        DEGAUSSING_RANGE = DegaussingRange,
        [EnumDisplayString(DisplayString = "Dredging area")]
        DREDGING_AREA = DredgingArea,
        [EnumDisplayString(DisplayString = "Ecological reserve")]
        ECOLOGICAL_RESERVE = EcologicalReserve,
        [EnumDisplayString(DisplayString = "Fish sanctuary")]
        FISH_SANCTUARY = FishSanctuary,
        [EnumDisplayString(DisplayString = "Game reserve")]
        GAME_RESERVE = GameReserve,
        [EnumDisplayString(DisplayString = "Historic wreck area")]
        HISTORIC_WRECK_AREA = HistoricWreckArea,
        [EnumDisplayString(DisplayString = "Military area")]
        MILITARY_AREA = MilitaryArea,
        [EnumDisplayString(DisplayString = "Minefield")]
        MINEFIELD = Minefield,
        [EnumDisplayString(DisplayString = "Nature reserve")]
        NATURE_RESERVE = NatureReserve,
        [EnumDisplayString(DisplayString = "No wake area")]
        NO_WAKE_AREA = NoWakeArea,
        [EnumDisplayString(DisplayString = "Offshore safety zone")]
        OFFSHORE_SAFETY_ZONE = OffshoreSafetyZone,
        [EnumDisplayString(DisplayString = "Research area")]
        RESEARCH_AREA = ResearchArea,
        [EnumDisplayString(DisplayString = "Seal sanctuary")]
        SEAL_SANCTUARY = SealSanctuary,
        [EnumDisplayString(DisplayString = "Swimming area")]
        SWIMMING_AREA = SwimmingArea,
        [EnumDisplayString(DisplayString = "Swinging area")]
        SWINGING_AREA = SwingingArea,
        [EnumDisplayString(DisplayString = "Waiting area")]
        WAITING_AREA = WaitingArea,
        [EnumDisplayString(DisplayString = "Water skiing area")]
        WATER_SKIING_AREA = WaterSkiingArea,
        [EnumDisplayString(DisplayString = "Navigation aid safety zone")]
        NAVAID_SAFETY_ZONE = NavigationalAidSafetyZone,

    }
    /// <summary>
    /// Detailed road classification from E320 Communications lookups
    /// Code Type of road
    /// 1 Motorway
    /// 2 Major road
    /// 3 Minor road
    /// 4 Track/path
    /// 5 Major street
    /// 6 Minor street
    /// 7 Crossing
    /// </summary>
    public enum CATROD
    {
        /// <summary>
        /// Unset is -1 here as in every enum in this file. That gives callers one sentinel that
        /// means "no category" across all of them. Casting -1 from any of these enums yields its
        /// Unset member.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// The codes run 1 to 7 with no gaps. Any integer outside that range, or 0, still casts to
        /// CATROD without error, so a value read from data is only a real category if it is Unset
        /// or defined in this enum.
        /// </summary>
        [EnumDisplayString(DisplayString = "Motorway")]
        Motorway = 1, 
        [EnumDisplayString(DisplayString = "Major road")]
        MajorRoad = 2, 
        [EnumDisplayString(DisplayString = "Minor road")]
        MinorRoad = 3, 
        [EnumDisplayString(DisplayString = "Track/path")]
        TrackPath = 4, 
        [EnumDisplayString(DisplayString = "Major street")]
        MajorStreet = 5, 
        [EnumDisplayString(DisplayString = "Minor street")]
        MinorStreet = 6, 
        [EnumDisplayString(DisplayString = "Crossing")]
        Crossing = 7, 

    }
    /// <summary>
    /// Detailed radio direction finding stations from E320 Communications lookups
    /// Code Type of station
    /// 1 Circular (non-directional) marine or aero-marine radiobeacon
    /// 2 Directional radiobeacon
    /// 3 Rotating-pattern radiobeacon
    /// 4 Consol beacon
    /// 5 Radio direction-finding station
    /// 6 Coast radio station providing QTG service
    /// 7 Aeronautical radiobeacon
    /// 8 Decca
    /// 9 Loran C
    /// 10 Differential GPS
    /// 11 Toran
    /// 12 Omega
    /// 13 Syledis
    /// 14 Chaika (Chayka)
    /// </summary>
    public enum CATROS
    {
        /// <summary>
        /// Unset is the single member outside the coded range 1 to 14. It is there so code can tell
        /// a missing attribute apart from a real station type.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// The member name leaves out "non-directional", but the label keeps the full wording from
        /// the table. Display code should use the label, not a name built from the member
        /// identifier.
        /// </summary>
        [EnumDisplayString(DisplayString = "Circular (non-directional) marine or aero-marine radiobeacon")]
        CircularMarineOrAeroMarineRadiobeacon = 1, 
        [EnumDisplayString(DisplayString = "Directional radiobeacon")]
        DirectionalRadiobeacon = 2, 
        [EnumDisplayString(DisplayString = "Rotating-pattern radiobeacon")]
        RotatingPatternRadiobeacon = 3, 
        [EnumDisplayString(DisplayString = "Consol beacon")]
        ConsolBeacon = 4, 
        [EnumDisplayString(DisplayString = "Radio direction-finding station")]
        RadioDirectionFindingStation = 5, 
        /// <summary>
        /// The member name is shortened to CoastRadioStation while the label keeps "providing QTG
        /// service". The two are not interchangeable when matching text.
        /// </summary>
        [EnumDisplayString(DisplayString = "Coast radio station providing QTG service")]
        CoastRadioStation = 6, 
        [EnumDisplayString(DisplayString = "Aeronautical radiobeacon")]
        AeronauticalRadiobeacon = 7, 
        [EnumDisplayString(DisplayString = "Decca")]
        Decca = 8, 
        [EnumDisplayString(DisplayString = "Loran C")]
        LoranC = 9, 
        [EnumDisplayString(DisplayString = "Differential GPS")]
        DifferentialGps = 10, 
        [EnumDisplayString(DisplayString = "Toran")]
        Toran = 11, 
        [EnumDisplayString(DisplayString = "Omega")]
        Omega = 12, 
        [EnumDisplayString(DisplayString = "Syledis")]
        Syledis = 13, 
        /// <summary>
        /// The label "Chaika (Chayka)" gives both spellings. The member name joins them, so a
        /// lookup by either single spelling matches neither the name nor the label exactly.
        /// </summary>
        [EnumDisplayString(DisplayString = "Chaika (Chayka)")]
        ChaikaChayka = 14, 

    }
    /// <summary>
    /// Detailed rescue stations from E320 Communications lookups
    /// Code Type of rescue station
    /// 1 Rescue station with lifeboat
    /// 2 Rescue station with rocket
    /// 3 Rescue station with lifeboat and rocket
    /// 4 Refuge for shipwrecked mariners
    /// 5 Refuge for intertidal area walkers
    /// 6 Lifeboat lying at a mooring
    /// 7 Aid radio station
    /// 8 First aid equipment
    /// </summary>
    public enum CATRSC
    {
        /// <summary>
        /// Unset is -1. The rescue codes 1 to 8 are fixed by the table above, so values after 8 are
        /// for new entries only.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Code 3 combines what codes 1 and 2 describe. These are separate whole values, not bit
        /// flags, so they must not be combined with bitwise OR. For example, 1 | 2 gives 3 only by
        /// coincidence of the numbers.
        /// </summary>
        [EnumDisplayString(DisplayString = "Rescue station with lifeboat")]
        RescueStationWithLifeboat = 1, 
        [EnumDisplayString(DisplayString = "Rescue station with rocket")]
        RescueStationWithRocket = 2, 
        [EnumDisplayString(DisplayString = "Rescue station with lifeboat and rocket")]
        RescueStationWithLifeboatAndRocket = 3, 
        [EnumDisplayString(DisplayString = "Refuge for shipwrecked mariners")]
        RefugeForShipwreckedMariners = 4, 
        [EnumDisplayString(DisplayString = "Refuge for intertidal area walkers")]
        RefugeForIntertidalAreaWalkers = 5, 
        [EnumDisplayString(DisplayString = "Lifeboat lying at a mooring")]
        LifeboatLyingAtAMooring = 6, 
        [EnumDisplayString(DisplayString = "Aid radio station")]
        AidRadioStation = 7, 
        [EnumDisplayString(DisplayString = "First aid equipment")]
        FirstAidEquipment = 8, 

    }
    /// <summary>
    /// Radar transponder beacons from E320 Communications lookups
    /// Code Type of transponder
    /// 1 Ramark, radar beacon transmitting continuously
    /// 2 Racon radar transponder beacon
    /// 3 Leading racon/radar transponder beacon
    /// </summary>
    public enum CATRTB
    {
        /// <summary>
        /// Unset is -1. It is the only value here that the transponder table does not define.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Ramark, radar beacon transmitting continuously")]
        RamarkRadarBeaconTransmittingContinuously = 1, 
        [EnumDisplayString(DisplayString = "Racon radar transponder beacon")]
        RaconRadarTransponderBeacon = 2, 
        [EnumDisplayString(DisplayString = "Leading racon/radar transponder beacon")]
        LeadingRaconRadarTransponderBeacon = 3, 

    }
    /// <summary>
    /// Helicopter and aeroplane landing sites from E320 Communications lookups
    /// Code Airport designation
    /// 1 Aeroplane runway
    /// 2 Helicopter landing pad
    /// </summary>
    public enum CATRUN
    {
        /// <summary>
        /// Unset is -1. Only codes 1 and 2 are defined, so any other value read from data is
        /// outside the table.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Aeroplane runway")]
        AeroplaneRunway = 1, 
        [EnumDisplayString(DisplayString = "Helicopter landing pad")]
        HelicopterLandingPad = 2, 

    }
    /// <summary>
    /// Detailed information from E320 Communications lookups
    /// Code Signal station
    /// 1 Visitors berth
    /// 2 Nautical club
    /// 3 Boat hoist
    /// 4 Sailmaker
    /// 5 Boatyard
    /// 6 Public inn
    /// 7 Restaurant
    /// 8 Chandler
    /// 9 Provisions
    /// 10 Doctor
    /// 11 Pharmacy
    /// 12 Water tap
    /// 13 Fuel station
    /// 14 Electricity
    /// 15 Bottle gas
    /// 16 Showers
    /// 17 Launderette
    /// 18 Public toilets
    /// 19 Post box
    /// 20 Public telephone
    /// 21 Refuse bin
    /// 22 Car park
    /// 23 Parking for boats and trailers
    /// 24 Caravan site
    /// 25 Camping site
    /// 26 Sewerage pump-out station
    /// 27 Emergency telephone
    /// 28 Landing/launching place for boats
    /// 29 Visitors mooring
    /// 30 Scrubbing berth
    /// 31 Picnic area
    /// 32 Mechanics workshop
    /// 33 Guard and/or security service
    /// </summary>
    public enum CATSCF
    {
        /// <summary>
        /// Unset is -1. The facility codes run 1 to 33 without gaps. Each code is one facility, not
        /// a flag, so a feature with several facilities needs several values, not a combined
        /// number.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Visitors berth")]
        VisitorsBerth = 1, 
        [EnumDisplayString(DisplayString = "Nautical club")]
        NauticalClub = 2, 
        [EnumDisplayString(DisplayString = "Boat hoist")]
        BoatHoist = 3, 
        [EnumDisplayString(DisplayString = "Sailmaker")]
        Sailmaker = 4, 
        [EnumDisplayString(DisplayString = "Boatyard")]
        Boatyard = 5, 
        [EnumDisplayString(DisplayString = "Public inn")]
        PublicInn = 6, 
        [EnumDisplayString(DisplayString = "Restaurant")]
        Restaurant = 7, 
        [EnumDisplayString(DisplayString = "Chandler")]
        Chandler = 8, 
        [EnumDisplayString(DisplayString = "Provisions")]
        Provisions = 9, 
        [EnumDisplayString(DisplayString = "Doctor")]
        Doctor = 10, 
        [EnumDisplayString(DisplayString = "Pharmacy")]
        Pharmacy = 11, 
        [EnumDisplayString(DisplayString = "Water tap")]
        WaterTap = 12, 
        [EnumDisplayString(DisplayString = "Fuel station")]
        FuelStation = 13, 
        [EnumDisplayString(DisplayString = "Electricity")]
        Electricity = 14, 
        [EnumDisplayString(DisplayString = "Bottle gas")]
        BottleGas = 15, 
        [EnumDisplayString(DisplayString = "Showers")]
        Showers = 16, 
        [EnumDisplayString(DisplayString = "Launderette")]
        Launderette = 17, 
        [EnumDisplayString(DisplayString = "Public toilets")]
        PublicToilets = 18, 
        [EnumDisplayString(DisplayString = "Post box")]
        PostBox = 19, 
        [EnumDisplayString(DisplayString = "Public telephone")]
        PublicTelephone = 20, 
        [EnumDisplayString(DisplayString = "Refuse bin")]
        RefuseBin = 21, 
        [EnumDisplayString(DisplayString = "Car park")]
        CarPark = 22, 
        [EnumDisplayString(DisplayString = "Parking for boats and trailers")]
        ParkingForBoatsAndTrailers = 23, 
        [EnumDisplayString(DisplayString = "Caravan site")]
        CaravanSite = 24, 
        [EnumDisplayString(DisplayString = "Camping site")]
        CampingSite = 25, 
        [EnumDisplayString(DisplayString = "Sewerage pump-out station")]
        SeweragePumpOutStation = 26, 
        [EnumDisplayString(DisplayString = "Emergency telephone")]
        EmergencyTelephone = 27, 
        /// <summary>
        /// The slash in the label "Landing/launching" is dropped from the member name. Matching on
        /// text should use the label string.
        /// </summary>
        [EnumDisplayString(DisplayString = "Landing/launching place for boats")]
        LandingLaunchingPlaceForBoats = 28, 
        [EnumDisplayString(DisplayString = "Visitors mooring")]
        VisitorsMooring = 29, 
        [EnumDisplayString(DisplayString = "Scrubbing berth")]
        ScrubbingBerth = 30, 
        [EnumDisplayString(DisplayString = "Picnic area")]
        PicnicArea = 31, 
        [EnumDisplayString(DisplayString = "Mechanics workshop")]
        MechanicsWorkshop = 32, 
        /// <summary>
        /// "and/or" in the label becomes AndOr in the name. The label keeps the exact table
        /// wording.
        /// </summary>
        [EnumDisplayString(DisplayString = "Guard and/or security service")]
        GuardAndOrSecurityService = 33, 

    }
    /// <summary>
    /// Seabed/submarine area from E317 Hydrography data of E400 Feature identification lookups
    /// Code Seabed/submarine area
    /// 1 Sea area in general
    /// 2 Gat
    /// 3 Bank
    /// 4 Deep
    /// 5 Bay
    /// 6 Trench
    /// 7 Basin
    /// 8 Mud flats
    /// 9 Reef
    /// 10 Ledge
    /// 11 Canyon
    /// 12 Narrows
    /// 13 Shoal
    /// 14 Knoll
    /// 15 Ridge
    /// 16 Seamount
    /// 17 Pinnacle
    /// 18 Abyssal plain
    /// 19 Plateau
    /// 20 Spur
    /// 21 Shelf
    /// 22 Trough
    /// 23 Saddle
    /// 24 Abyssal hills
    /// 25 Apron
    /// 26 Archipelagic apron
    /// 27 Borderland
    /// 28 Continental margin
    /// 29 Continental rise
    /// 30 Escarpment
    /// 31 Fan
    /// 32 Fracture zone
    /// 33 Gap
    /// 34 Guyot
    /// 35 Hill
    /// 36 Hole
    /// 37 Levee
    /// 38 Median valley
    /// 39 Moat
    /// 40 Mountains
    /// 41 Peak
    /// 42 Province
    /// 43 Rise
    /// 44 Sea channel
    /// 45 Seamount chain
    /// 46 Shelf-edge
    /// 47 Sill
    /// 48 Slope
    /// 49 Terrace
    /// 50 Valley
    /// 51 Canal
    /// 52 Lake
    /// 53 River
    /// 54 Reach
    /// </summary>
    public enum CATSEA
    {
        /// <summary>
        /// Unset is -1. The codes cover 1 to 54, and 51 to 54 are inland water names, not seabed
        /// forms.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Sea area in general")]
        SeaAreaInGeneral = 1, 
        [EnumDisplayString(DisplayString = "Gat")]
        Gat = 2, 
        [EnumDisplayString(DisplayString = "Bank")]
        Bank = 3, 
        [EnumDisplayString(DisplayString = "Deep")]
        Deep = 4, 
        [EnumDisplayString(DisplayString = "Bay")]
        Bay = 5, 
        [EnumDisplayString(DisplayString = "Trench")]
        Trench = 6, 
        [EnumDisplayString(DisplayString = "Basin")]
        Basin = 7, 
        [EnumDisplayString(DisplayString = "Mud flats")]
        MudFlats = 8, 
        [EnumDisplayString(DisplayString = "Reef")]
        Reef = 9, 
        [EnumDisplayString(DisplayString = "Ledge")]
        Ledge = 10, 
        [EnumDisplayString(DisplayString = "Canyon")]
        Canyon = 11, 
        [EnumDisplayString(DisplayString = "Narrows")]
        Narrows = 12, 
        [EnumDisplayString(DisplayString = "Shoal")]
        Shoal = 13, 
        [EnumDisplayString(DisplayString = "Knoll")]
        Knoll = 14, 
        [EnumDisplayString(DisplayString = "Ridge")]
        Ridge = 15, 
        [EnumDisplayString(DisplayString = "Seamount")]
        Seamount = 16, 
        [EnumDisplayString(DisplayString = "Pinnacle")]
        Pinnacle = 17, 
        [EnumDisplayString(DisplayString = "Abyssal plain")]
        AbyssalPlain = 18, 
        [EnumDisplayString(DisplayString = "Plateau")]
        Plateau = 19, 
        [EnumDisplayString(DisplayString = "Spur")]
        Spur = 20, 
        [EnumDisplayString(DisplayString = "Shelf")]
        Shelf = 21, 
        [EnumDisplayString(DisplayString = "Trough")]
        Trough = 22, 
        [EnumDisplayString(DisplayString = "Saddle")]
        Saddle = 23, 
        [EnumDisplayString(DisplayString = "Abyssal hills")]
        AbyssalHills = 24, 
        [EnumDisplayString(DisplayString = "Apron")]
        Apron = 25, 
        [EnumDisplayString(DisplayString = "Archipelagic apron")]
        ArchipelagicApron = 26, 
        [EnumDisplayString(DisplayString = "Borderland")]
        Borderland = 27, 
        [EnumDisplayString(DisplayString = "Continental margin")]
        ContinentalMargin = 28, 
        [EnumDisplayString(DisplayString = "Continental rise")]
        ContinentalRise = 29, 
        [EnumDisplayString(DisplayString = "Escarpment")]
        Escarpment = 30, 
        [EnumDisplayString(DisplayString = "Fan")]
        Fan = 31, 
        [EnumDisplayString(DisplayString = "Fracture zone")]
        FractureZone = 32, 
        [EnumDisplayString(DisplayString = "Gap")]
        Gap = 33, 
        [EnumDisplayString(DisplayString = "Guyot")]
        Guyot = 34, 
        /// <summary>
        /// Hill is 35 here and 4 in CATSLO. A value must be read with the enum of the attribute it
        /// came from, because the same name has different codes in different tables.
        /// </summary>
        [EnumDisplayString(DisplayString = "Hill")]
        Hill = 35, 
        [EnumDisplayString(DisplayString = "Hole")]
        Hole = 36, 
        [EnumDisplayString(DisplayString = "Levee")]
        Levee = 37, 
        [EnumDisplayString(DisplayString = "Median valley")]
        MedianValley = 38, 
        [EnumDisplayString(DisplayString = "Moat")]
        Moat = 39, 
        [EnumDisplayString(DisplayString = "Mountains")]
        Mountains = 40, 
        [EnumDisplayString(DisplayString = "Peak")]
        Peak = 41, 
        [EnumDisplayString(DisplayString = "Province")]
        Province = 42, 
        [EnumDisplayString(DisplayString = "Rise")]
        Rise = 43, 
        [EnumDisplayString(DisplayString = "Sea channel")]
        SeaChannel = 44, 
        [EnumDisplayString(DisplayString = "Seamount chain")]
        SeamountChain = 45, 
        [EnumDisplayString(DisplayString = "Shelf-edge")]
        ShelfEdge = 46, 
        [EnumDisplayString(DisplayString = "Sill")]
        Sill = 47, 
        [EnumDisplayString(DisplayString = "Slope")]
        Slope = 48, 
        [EnumDisplayString(DisplayString = "Terrace")]
        Terrace = 49, 
        [EnumDisplayString(DisplayString = "Valley")]
        Valley = 50, 
        [EnumDisplayString(DisplayString = "Canal")]
        Canal = 51, 
        [EnumDisplayString(DisplayString = "Lake")]
        Lake = 52, 
        [EnumDisplayString(DisplayString = "River")]
        River = 53, 
        [EnumDisplayString(DisplayString = "Reach")]
        Reach = 54, 

    }
    /// <summary>
    /// Detailed storage tanks from E320 Communications lookups
    /// Code Type of storage and transfer tank
    /// 1 Silo in general
    /// 2 Tank in general
    /// 3 Grain elevator
    /// 4 Water tower
    /// </summary>
    public enum CATSIL
    {
        /// <summary>
        /// Unset is -1. The tank codes are 1 to 4.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Silo in general")]
        SiloInGeneral = 1, 
        [EnumDisplayString(DisplayString = "Tank in general")]
        TankInGeneral = 2, 
        [EnumDisplayString(DisplayString = "Grain elevator")]
        GrainElevator = 3, 
        [EnumDisplayString(DisplayString = "Water tower")]
        WaterTower = 4, 

    }
    /// <summary>
    /// Detailed traffic control situations from E320 Communications lookups
    /// Code Traffic control situation
    /// 1 Port control
    /// 2 Port entry and departure
    /// 3 International Port Traffic
    /// 4 Berthing
    /// 5 Dock
    /// 6 Lock
    /// 7 Flood barrage
    /// 8 Bridge passage
    /// 9 Dredging
    /// 10 Traffic control light
    /// </summary>
    public enum CATSIT
    {
        /// <summary>
        /// Unset is -1. The traffic situation codes are 1 to 10.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Port control")]
        PortControl = 1, 
        [EnumDisplayString(DisplayString = "Port entry and departure")]
        PortEntryAndDeparture = 2, 
        [EnumDisplayString(DisplayString = "International Port Traffic")]
        InternationalPortTraffic = 3, 
        [EnumDisplayString(DisplayString = "Berthing")]
        Berthing = 4, 
        [EnumDisplayString(DisplayString = "Dock")]
        Dock = 5, 
        [EnumDisplayString(DisplayString = "Lock")]
        Lock = 6, 
        [EnumDisplayString(DisplayString = "Flood barrage")]
        FloodBarrage = 7, 
        [EnumDisplayString(DisplayString = "Bridge passage")]
        BridgePassage = 8, 
        [EnumDisplayString(DisplayString = "Dredging")]
        Dredging = 9, 
        [EnumDisplayString(DisplayString = "Traffic control light")]
        TrafficControlLight = 10, 

    }
    /// <summary>
    /// Detailed warning information from E320 Communications lookups
    /// Code Event
    /// 1 Danger
    /// 2 Maritime obstruction
    /// 3 Cable
    /// 4 Military practice
    /// 5 Distress
    /// 6 Weather
    /// 7 Storm
    /// 8 Ice
    /// 9 Time
    /// 10 Tide
    /// 11 Tidal stream
    /// 12 Tide gauge
    /// 13 Tide scale
    /// 14 Diving
    /// 15 Water level gauge
    /// </summary>
    public enum CATSIW
    {
        /// <summary>
        /// Unset is -1. The warning codes are 1 to 15, and each code names one event type.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Danger")]
        Danger = 1, 
        [EnumDisplayString(DisplayString = "Maritime obstruction")]
        MaritimeObstruction = 2, 
        [EnumDisplayString(DisplayString = "Cable")]
        Cable = 3, 
        [EnumDisplayString(DisplayString = "Military practice")]
        MilitaryPractice = 4, 
        [EnumDisplayString(DisplayString = "Distress")]
        Distress = 5, 
        [EnumDisplayString(DisplayString = "Weather")]
        Weather = 6, 
        [EnumDisplayString(DisplayString = "Storm")]
        Storm = 7, 
        [EnumDisplayString(DisplayString = "Ice")]
        Ice = 8, 
        [EnumDisplayString(DisplayString = "Time")]
        Time = 9, 
        [EnumDisplayString(DisplayString = "Tide")]
        Tide = 10, 
        [EnumDisplayString(DisplayString = "Tidal stream")]
        TidalStream = 11, 
        [EnumDisplayString(DisplayString = "Tide gauge")]
        TideGauge = 12, 
        [EnumDisplayString(DisplayString = "Tide scale")]
        TideScale = 13, 
        [EnumDisplayString(DisplayString = "Diving")]
        Diving = 14, 
        [EnumDisplayString(DisplayString = "Water level gauge")]
        WaterLevelGauge = 15, 

    }
    /// <summary>
    /// Coastline construction situation from E215 Coastline data lookups
    /// Code Category of coastline construction
    /// 1 Breakwater
    /// 2 Groyne (groin)
    /// 3 Mole
    /// 4 Pier (jetty)
    /// 5 Promenade pier
    /// 6 Wharf (quay)
    /// 7 Training wall
    /// 8 Rip rap
    /// 9 Revetment
    /// 10 Sea wall
    /// 11 Landing steps
    /// 12 Ramp
    /// 13 Slipway
    /// 14 Fender
    /// 15 Solid face wharf
    /// 16 Open face wharf
    /// 17 Log ramp
    /// </summary>
    public enum CATSLC
    {
        /// <summary>
        /// Unset is -1. The coastline construction codes are 1 to 17.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Breakwater")]
        Breakwater = 1, 
        /// <summary>
        /// Bracketed alternative words in labels, such as "(groin)", are folded into the member
        /// name as GroyneGroin. The label keeps the brackets for display.
        /// </summary>
        [EnumDisplayString(DisplayString = "Groyne (groin)")]
        GroyneGroin = 2, 
        [EnumDisplayString(DisplayString = "Mole")]
        Mole = 3, 
        [EnumDisplayString(DisplayString = "Pier (jetty)")]
        PierJetty = 4, 
        [EnumDisplayString(DisplayString = "Promenade pier")]
        PromenadePier = 5, 
        [EnumDisplayString(DisplayString = "Wharf (quay)")]
        WharfQuay = 6, 
        [EnumDisplayString(DisplayString = "Training wall")]
        TrainingWall = 7, 
        [EnumDisplayString(DisplayString = "Rip rap")]
        RipRap = 8, 
        [EnumDisplayString(DisplayString = "Revetment")]
        Revetment = 9, 
        [EnumDisplayString(DisplayString = "Sea wall")]
        SeaWall = 10, 
        [EnumDisplayString(DisplayString = "Landing steps")]
        LandingSteps = 11, 
        [EnumDisplayString(DisplayString = "Ramp")]
        Ramp = 12, 
        [EnumDisplayString(DisplayString = "Slipway")]
        Slipway = 13, 
        [EnumDisplayString(DisplayString = "Fender")]
        Fender = 14, 
        [EnumDisplayString(DisplayString = "Solid face wharf")]
        SolidFaceWharf = 15, 
        [EnumDisplayString(DisplayString = "Open face wharf")]
        OpenFaceWharf = 16, 
        [EnumDisplayString(DisplayString = "Log ramp")]
        LogRamp = 17, 

    }
    /// <summary>
    /// Detailed slope types from E320 Communications lookups
    /// Code 
    /// 1 Cutting
    /// 2 Embankment
    /// 3 Dune
    /// 4 Hill
    /// 5 Pingo
    /// 6 Cliff
    /// 7 Scree
    /// </summary>
    public enum CATSLO
    {
        /// <summary>
        /// Unset is -1. The slope codes are 1 to 7, and the table heading above this enum names no
        /// column.
        /// </summary>
        [EnumDisplayString(DisplayString = "Unset")]
        Unset = -1,
        [EnumDisplayString(DisplayString = "Cutting")]
        Cutting = 1, 
        [EnumDisplayString(DisplayString = "Embankment")]
        Embankment = 2, 
        [EnumDisplayString(DisplayString = "Dune")]
        Dune = 3, 
        /// <summary>
        /// Hill is 4 here but 35 in CATSEA. Converting between the two by name, or comparing their
        /// integer values, gives wrong results.
        /// </summary>
        [EnumDisplayString(DisplayString = "Hill")]
        Hill = 4, 
        [EnumDisplayString(DisplayString = "Pingo")]
        Pingo = 5, 
        [EnumDisplayString(DisplayString = "Cliff")]
        Cliff = 6, 
        [EnumDisplayString(DisplayString = "Scree")]
        Scree = 7, 

    }
}
