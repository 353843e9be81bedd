using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// The NavigationStatus enum class defines various navigation status states
    /// </summary>
    public enum NavigationStatus
    {
        /// <summary>
        /// The numbers match the 4-bit navigation status field; 15 is the default when nothing is
        /// defined.
        /// </summary>
        [EnumDisplayString(DisplayString = "Under way using engine")]
        UnderWay = 0, //00,Under way using engine
        [EnumDisplayString(DisplayString = "At anchor")]
        AtAnchor = 1,//01,At anchor
        [EnumDisplayString(DisplayString = "Not under command")]
        NotUnderCommand = 2,//02,Not under command
        [EnumDisplayString(DisplayString = "Restricted maneuverability")]
        RestrictedManoeuverability = 3,//03,Restricted manoeuverability
        [EnumDisplayString(DisplayString = "Constrained by her draught")]
        ConstrainedByDraught = 4, //04,Constrained by her draught
        [EnumDisplayString(DisplayString = "Moored")]
        Moored = 5,//05,Moored
        [EnumDisplayString(DisplayString = "Aground")]
        Aground = 6,//06,Aground
        [EnumDisplayString(DisplayString = "Engaged in Fishing")]
        Fishing = 7, //07,Engaged in Fishing
        [EnumDisplayString(DisplayString = "Under way sailing")]
        Sailing = 8, //08,Under way sailing
        [EnumDisplayString(DisplayString = "Reserved for future amendment of Navigational Status for HSC")]
        Reserved01 = 9,//09,Reserved for future amendment of Navigational Status for HSC
        [EnumDisplayString(DisplayString = "Reserved for future amendment of Navigational Status for WIG")]
        Reserved02 = 10,// 10,Reserved for future amendment of Navigational Status for WIG
        [EnumDisplayString(DisplayString = "Reserved for future use")]
        Reserved03 = 11,// 11,Reserved for future use
        [EnumDisplayString(DisplayString = "Reserved for future use")]
        Reserved04 = 12, //12,Reserved for future use
        [EnumDisplayString(DisplayString = "Reserved for future use")]
        Reserved05 = 13,// 13,Reserved for future use
        [EnumDisplayString(DisplayString = "Reserved for future use")]
        Reserved06 = 14, //14,Reserved for future use
        [EnumDisplayString(DisplayString = "Not defined")]
        NotDefined = 15     // 	15,Not defined(default) 

        
    }
}
