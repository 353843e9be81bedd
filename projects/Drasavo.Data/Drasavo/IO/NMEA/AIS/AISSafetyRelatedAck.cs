namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Safety related acknowledgement (message 13); read through AisReport.
    /// </summary>
    public class AISSafetyRelatedAck : AisReport
    {
        public AISSafetyRelatedAck(byte[] data)
        {
            this.data = data;
        }
    }
}
