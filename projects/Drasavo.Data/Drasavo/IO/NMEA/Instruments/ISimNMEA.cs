/*
 * Holds one settable object per AIS message kind. Seven of the property types are written through
 * the aliases below. Those aliases apply only within this compilation unit, so elsewhere the types
 * appear under their real names, for example AISPosition as CommonNavigationalBlock.
 */
using Drasavo.Data.Query;
using Drasavo.IO.NMEA.AIS;
// The AIS message kinds that have a decoder under another name.
using AISPosition = Drasavo.IO.NMEA.AIS.CommonNavigationalBlock;
using AISStaticVoy = Drasavo.IO.NMEA.AIS.VoyagerReport;
using AISAidToNav = Drasavo.IO.NMEA.AIS.AidToNavigatonReport;
using AISSafetyRelated = Drasavo.IO.NMEA.AIS.SafetyRelatedMessage;
using AISStaticData = Drasavo.IO.NMEA.AIS.StaticDataReport;
using AISClsBPositionReport = Drasavo.IO.NMEA.AIS.PositionReportClassB;
using AISClsBStaticData = Drasavo.IO.NMEA.AIS.PositionReportClassBExtended;

namespace Drasavo.IO.NMEA.Instruments
{
    public partial interface ISimNMEA
    {
        /// <summary>
        /// AISStaticVoy resolves to VoyagerReport; each aliased property shares its name with its
        /// alias, which C# allows.
        /// </summary>
        AISStaticVoy AISStaticVoy { get; set; }
        AISPosition AISPosition { get; set; }
        /// <summary>
        /// AISMetHyd, AISSafetyRelatedAck, AISVSD, AISInterrogation, AISAddressed and AISBroadcast
        /// have no alias and are found under their own type names.
        /// </summary>
        AISMetHyd AISMetHyd { get; set; }
        AISAidToNav AISAidToNav { get; set; }
        AISSafetyRelated AISSafetyRelated { get; set; }
        AISSafetyRelatedAck AISSafetyRelatedAck { get; set; }
        AISVSD AISVSD { get; set; }
        AISStaticData AISStaticData { get; set; }
        AISClsBPositionReport AISClsBPositionReport { get; set; }
        AISClsBStaticData AISClsBStaticData { get; set; }
        AISInterrogation AISInterrogation { get; set; }
        AISAddressed AISAddressed { get; set; }
        AISBroadcast AISBroadcast { get; set; }
    }
}
