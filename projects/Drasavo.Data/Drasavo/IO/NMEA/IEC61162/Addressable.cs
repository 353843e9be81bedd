using Drasavo.Data.Utils;

namespace Drasavo.IO.NMEA.IEC61162
{
    //<ADR> - (Talker) - Starts with a ‘!’, end-of-message character is the line feed mark. Use -1, 0x0d, 0x0a
    //0x21 = ! 0x24 = $
    public enum HeaderToken // \u0021 \u0024
    {
        /// <summary>
        /// Rough token forms are given beside each member; the bytes 0x21 and 0x24 are '!' and '$'.
        /// </summary>
        RaUdP, //Request a Unit to UDP   !XX --- !QU
        RrUdP, //Request Replay UDP $XX (ADR) --- $RA,TTT,S,S,C
        UdPbC, //UDP by Category TYPE $PGPR,CCC,
        BIM    //Re-transmittable binary image message between Quamero Sync stations (QuameroSync)
    }

    /// <summary>
    /// Byte-sized unit address. 0xFF addresses all units and 0xFE marks an unknown talker.
    /// </summary>
    public enum Address : byte
    {
        Unknown = 0xFE, //Talker Unknown
        AllUnits = 0xFF,
        Unit00 = 0x00,
        Unit01 = 0x01,
        Unit02 = 0x02,
        Unit03 = 0x03,
        Unit04 = 0x04,
        Unit05 = 0x05,
        Unit06 = 0x06,
        Unit07 = 0x07,
        Unit08 = 0x08,
        Unit09 = 0x09,
        Unit10 = 0x0a,
        Unit11 = 0x0b,
        Unit12 = 0x0c,
        Unit13 = 0x0d,
        Unit14 = 0x0e,
        /// <summary>
        /// Unit15 is 0x1F rather than 0x0F, breaking the run; check the peer protocol before
        /// changing it.
        /// </summary>
        Unit15 = 0x1F,
    }

    //XX --- QU  !XX,Q,ACK  ACK - 06 ? NACK - 21 -
    public enum ATTN : byte
    {
        Unknown = 0x00,
        Command = 0x07,
        Ack = 0x06,
        Nack = 0x15,
    }

    public enum MessageType
    {
        Data = 1,
        Query = 2,
        ACK = 3
    }
}
