namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Meteorological and hydrographic data (binary broadcast, message 8 with DAC 1 / FI 31); read through AisReport.
    /// </summary>
    public class AISMetHyd : AisReport
    {
        public AISMetHyd(byte[] data)
        {
            this.data = data;
        }
    }
}
