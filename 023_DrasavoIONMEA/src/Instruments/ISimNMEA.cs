using Drasavo.Data.Query;

namespace Drasavo.IO.NMEA.Instruments
{
    public partial interface ISimNMEA
    {
        /// <summary>
        /// One settable slot per AIS message kind, used to hold the latest simulated instance of
        /// each. This is a partial interface, so other members live in other partial declarations.
        /// </summary>
        AISStaticVoy AISStaticVoy { get; set; }
        AISPosition AISPosition { get; set; }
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
