namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Distance and speed units of an ARPA target (TTM field 10: N, S or K).
    /// </summary>
    public enum UnitType
    {
        Nautical,
        Statute,
        Metric
    }
}
