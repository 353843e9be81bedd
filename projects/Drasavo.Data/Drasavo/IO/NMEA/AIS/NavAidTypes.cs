namespace Drasavo.IO.NMEA.AIS
{
    public enum NavAidTypes
    {
        /// <summary>
        /// The numbers match a 5-bit aid-type field, so 31 is the highest value it can hold.
        /// </summary>
        NotSpecified = 00, // 00,unspecifiedtypeofaid
        ReferencePoint = 01, // 01,Referencepoint 
        RACON = 02,//   02,RACON(radarbeacon)
        FixedStructure = 03, //  03,Fixedstructureoff-shore
        Emergency = 04,//   04,Emergencywreckmarking
        LightWithoutSectors = 05, //  05,Lightwithoutsectors
        LightWithSectors = 06, //  06,Lightwithsectors
        LeadingLightFront = 07,// 07,Leadinglightfront
        LeadingLightRear = 08,//  08,Leadinglightrear
        BeaconCardinalN = 09,//   09,Beacon,Cardinal N
        BeaconCardinalE = 10,//   10,Beacon,Cardinal E
        BeaconCardinalS = 11,//   11,Beacon,Cardinal S
        BeaconCardinalW = 12,//   12,Beacon,Cardinal W
        BeaconPort = 13,//   13,Beacon,Port hand
        BeaconStarboard = 14,//   14,Beacon,Starboard hand
        BeaconPreferredChannelPort = 15,//   15,Beacon,Preferredchannelportthand
        BeaconPreferredChannelStarboard = 16,//   16,Beacon,Preferredchannelscharboardhand
        BeaconIsolatedDanger = 17,//   17,Beacon,Isolateddanger
        BeaconSafeWater = 18,//   18,Beacon,Safewater
        BeaconSpecialMark = 19,//   19,Beacon,Specialmark
        CardinalN = 20,//   20,Cardinal mark N
        CardinalE = 21,//   21,Cardinal mark E
        CardinalS = 22,//   22,Cardinal mark S
        CardinalW = 23,//   23,Cardinal mark W
        PortHandMark = 24,//   24,Port hand mark
        StarboardHandMark = 25,//   25,Starboard hand mark
        PreferredChannelPortHand = 26,//   26,Preferred channel port hand
        PreferredChannelStarboardHand = 27,//   27,Preferred channel starboard hand
        IsolatedDanger = 28,//   28,Isolated danger
        SafeWater = 29,//   29,Safewater
        SpecialMark = 30, //  30,Specialmark
        LightVessel = 31 //   31,Lightvessel/LANBY/Rigs
        
    }
}
