namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Binary broadcast message (message 8); read through AisReport.
    /// </summary>
    public class AISBroadcast : AisReport
    {
        public AISBroadcast(byte[] data)
        {
            this.data = data;
        }
    }
}
