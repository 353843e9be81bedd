/*
 * Holds one received fragment's bytes with its block and sequence.
 */
namespace Drasavo.IO.NMEA.IEC61162
{
    public class MessageFragment
    {
        public long BlockID { get; set; }
        public long SequenceID { get; set; }
        public byte[] Data { get; set; }
    }
}
