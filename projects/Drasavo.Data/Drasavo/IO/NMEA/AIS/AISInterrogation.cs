namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Interrogation (message 15); read through AisReport.
    /// </summary>
    public class AISInterrogation : AisReport
    {
        public AISInterrogation(byte[] data)
        {
            this.data = data;
        }
    }
}
