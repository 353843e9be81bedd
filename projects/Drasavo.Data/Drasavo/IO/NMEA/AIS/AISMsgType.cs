namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// The AISMsgType enum classs definrs the various kinds of messages sent or recieved from the AIS sensor 
    /// </summary>
    public enum AISMsgType
    {

        /// <summary>
        /// Values equal the AIS message type number read from the top 6 bits of the first payload
        /// byte; UnKnown is 0 because no message uses type 0.
        /// </summary>
        UnKnown = 0,

        /// <summary>
        /// Position Report with SOTDMA
        /// </summary>
        Type01 = 1,

        /// <summary>
        /// Position Report with SOTDMA
        /// </summary>
        Type02 = 2,

        /// <summary>
        /// Position Report with ITDMA
        /// </summary>
        Type03 = 3,

        /// <summary>
        /// Base Station Reporta
        /// </summary>
        Type04 = 4,

        /// <summary>
        /// //type 5 messages are sent by SOTDMA to inform listeners about name callsign, destination, draft and cargo.
        /// </summary>
        Type05 = 5,

        /// <summary>
        /// Only the message types listed here have names; any other number still casts to the enum
        /// but has no named member.
        /// </summary>
        Type06 = 6,

        Type07 = 7,

        Type08 = 8,

        Type09 = 9,

        Type12 = 12,

        Type14 = 14,

        Type18 = 18,

        Type19 = 19,

        Type20 = 20,

        Type21 = 21,

        Type24 = 24
    }
}
