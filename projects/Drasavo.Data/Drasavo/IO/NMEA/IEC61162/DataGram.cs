/*
 * Pairs one byte fragment with its sequence number; the constructor stores the array reference
 * itself, and neither value is set outside the class.
 */
namespace Drasavo.IO.NMEA.IEC61162
{
    public class DataGram
    {
        # region Public Members

        public DataGram(byte[] dataGram, int sequenceId)
        {
            this.DataGramPart = dataGram;
            this.SequenceId = sequenceId;
        }

        public byte[] DataGramPart { get; private set; }

        public int SequenceId { get; private set; }

        # endregion Public Members
    }
}
