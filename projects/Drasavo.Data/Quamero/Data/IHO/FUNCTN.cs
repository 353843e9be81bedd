/*
 * Names the forty-two function codes, 1 to 42, that say what a building or site serves as, plus
 * Unset at -1, and attaches an EnumDisplayString label to each member. The list has no aliases, so
 * every value maps to exactly one name and Enum.ToString gives that name.
 */
using Quamero.Data.Utils;

namespace Quamero.Data.IHO {
    /// <summary>
    /// The type has no Flags attribute and its values are not powers of two, so each variable holds
    /// one code and several functions cannot be combined into one value with bitwise or.
    /// </summary>
    public enum FUNCTN {
        [EnumDisplayString (DisplayString = "Unset")]
        Unset = -1,
        /// <summary>
        /// Code 1 states that there is no function of major interest; it is a real value and
        /// differs from Unset (-1), which means none was given.
        /// </summary>
        [EnumDisplayString (DisplayString = "No function / service of major interest")]
        NoFunctionServiceOfMajorInterest = 1,
        [EnumDisplayString (DisplayString = "Harbour-masters office")]
        HarbourMastersOffice = 2,
        [EnumDisplayString (DisplayString = "Custom office")]
        CustomOffice = 3,
        [EnumDisplayString (DisplayString = "Health office")]
        HealthOffice = 4,
        [EnumDisplayString (DisplayString = "Hospital")]
        Hospital = 5,
        [EnumDisplayString (DisplayString = "Post office")]
        PostOffice = 6,
        [EnumDisplayString (DisplayString = "Hotel")]
        Hotel = 7,
        [EnumDisplayString (DisplayString = "Railway station")]
        RailwayStation = 8,
        [EnumDisplayString (DisplayString = "Police station")]
        PoliceStation = 9,
        [EnumDisplayString (DisplayString = "Water-police station")]
        WaterPoliceStation = 10,
        [EnumDisplayString (DisplayString = "Pilot office")]
        PilotOffice = 11,
        [EnumDisplayString (DisplayString = "Pilot lookout")]
        PilotLookout = 12,
        [EnumDisplayString (DisplayString = "Bank office")]
        BankOffice = 13,
        [EnumDisplayString (DisplayString = "Headquarters for district control")]
        HeadquartersForDistrictControl = 14,
        [EnumDisplayString (DisplayString = "Transit shed/warehouse")]
        TransitShedWarehouse = 15,
        [EnumDisplayString (DisplayString = "Factory")]
        Factory = 16,
        [EnumDisplayString (DisplayString = "Power station")]
        PowerStation = 17,
        [EnumDisplayString (DisplayString = "Administrative")]
        Administrative = 18,
        [EnumDisplayString (DisplayString = "Educational facility")]
        EducationalFacility = 19,
        /// <summary>
        /// Church through Marabout, codes 20 to 27, form one contiguous run, so the range check 20
        /// &lt;= code &lt;= 27 selects exactly these eight.
        /// </summary>
        [EnumDisplayString (DisplayString = "Church")]
        Church = 20,
        [EnumDisplayString (DisplayString = "Chapel")]
        Chapel = 21,
        [EnumDisplayString (DisplayString = "Temple")]
        Temple = 22,
        [EnumDisplayString (DisplayString = "Pagoda")]
        Pagoda = 23,
        [EnumDisplayString (DisplayString = "Shinto shrine")]
        ShintoShrine = 24,
        [EnumDisplayString (DisplayString = "Buddhist temple")]
        BuddhistTemple = 25,
        [EnumDisplayString (DisplayString = "Mosque")]
        Mosque = 26,
        [EnumDisplayString (DisplayString = "Marabout")]
        Marabout = 27,
        [EnumDisplayString (DisplayString = "Lookout")]
        Lookout = 28,
        [EnumDisplayString (DisplayString = "Communication")]
        Communication = 29,
        [EnumDisplayString (DisplayString = "Television")]
        Television = 30,
        [EnumDisplayString (DisplayString = "Radio")]
        Radio = 31,
        [EnumDisplayString (DisplayString = "Radar")]
        Radar = 32,
        [EnumDisplayString (DisplayString = "Light support")]
        LightSupport = 33,
        [EnumDisplayString (DisplayString = "Microwave")]
        Microwave = 34,
        [EnumDisplayString (DisplayString = "Cooling")]
        Cooling = 35,
        [EnumDisplayString (DisplayString = "Observation")]
        Observation = 36,
        [EnumDisplayString (DisplayString = "Timeball")]
        Timeball = 37,
        [EnumDisplayString (DisplayString = "Clock")]
        Clock = 38,
        [EnumDisplayString (DisplayString = "Control")]
        Control = 39,
        [EnumDisplayString (DisplayString = "Airship mooring")]
        AirshipMooring = 40,
        [EnumDisplayString (DisplayString = "Stadium")]
        Stadium = 41,
        /// <summary>
        /// BusStation is the highest code, 42; any int above it casts without error but has no name
        /// or label.
        /// </summary>
        [EnumDisplayString (DisplayString = "Bus station")]
        BusStation = 42
    }
}
