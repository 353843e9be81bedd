/*
 * Lists vessel kinds by numeric code, each with a display label given through EnumDisplayString.
 * Only 20, 30 to 40, 50 to 60, 70, 80 and 90 have members, so a code such as 61 cast to ShipType
 * gives an unnamed value with no label.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.IO.NMEA.AIS
{
    public enum ShipType
    {
        [EnumDisplayString(DisplayString = "Unspecified")]
        Unspecified = 0,
        [EnumDisplayString(DisplayString = "Wing In Ground")]
        WIG = 20,
        [EnumDisplayString(DisplayString = "Fishing")]
        Fishing = 30,
        [EnumDisplayString(DisplayString = "Towing")]
        Towing = 31,
        [EnumDisplayString(DisplayString = "Towing Length > 200m")]
        Towing200 = 32,
        [EnumDisplayString(DisplayString = "Vessel Dredging")]
        Dredging = 33,
        [EnumDisplayString(DisplayString = "Diving Vessel")]
        Diving = 34,
        [EnumDisplayString(DisplayString = "Military")]
        Military = 35,
        [EnumDisplayString(DisplayString = "Sailing")]
        Sailing = 36,
        [EnumDisplayString(DisplayString = "Pleasure")]
        Pleasure = 37,
        /// <summary>
        /// Unkown1 (38) and Unkown2 (39) share the label UnKnown, so the text alone does not show
        /// which code arrived.
        /// </summary>
        [EnumDisplayString(DisplayString = "UnKnown")]
        Unkown1 = 38,
        [EnumDisplayString(DisplayString = "UnKnown")]
        Unkown2 = 39,
        [EnumDisplayString(DisplayString = "HSC")]
        HSC = 40,
        [EnumDisplayString(DisplayString = "Pilot Vessel")]
        PilotVessel = 50,
        [EnumDisplayString(DisplayString = "Search and Rescue")]
        SearchRescue = 51,
        [EnumDisplayString(DisplayString = "Tug")]
        Tug = 52,
        [EnumDisplayString(DisplayString = "Port Tender")]
        PortTender = 53,
        [EnumDisplayString(DisplayString = "Vessel with anti-pollution facilities")]
        AntiPollution = 54,
        [EnumDisplayString(DisplayString = "Law Enforcement")]
        LawEnforcement = 55,
        /// <summary>
        /// Spare1 (56) and Spare2 (57) likewise share one label.
        /// </summary>
        [EnumDisplayString(DisplayString = "Spare")]
        Spare1 = 56,
        [EnumDisplayString(DisplayString = "Spare")]
        Spare2 = 57,
        [EnumDisplayString(DisplayString = "Medical Transport")]
        MedicalTransport = 58,
        [EnumDisplayString(DisplayString = "Ships and Aircraft (Resolution18)")]
        Resolution18 = 59,
        /// <summary>
        /// Passenger, Cargo, Tanker and Other each name only the first code of their decade, for
        /// example 60, 70, 80 and 90.
        /// </summary>
        [EnumDisplayString(DisplayString = "Passenger Ship")]
        Passenger = 60,
        [EnumDisplayString(DisplayString = "Cargo Ship")]
        Cargo = 70,
        [EnumDisplayString(DisplayString = "Tanker")]
        Tanker = 80,
        [EnumDisplayString(DisplayString = "Other")]
        Other = 90,
    }
}
