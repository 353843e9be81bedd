namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Binary addressed message (message 6); read through AisReport.
    /// </summary>
    public class AISAddressed : AisReport
    {
        public AISAddressed(byte[] data)
        {
            this.data = data;
        }
    }
}
