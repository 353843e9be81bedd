namespace Drasavo.IO.NMEA.SCOM
{
    /// <summary>
    /// Power supply state reported by the display (GPI): mains (AC) and battery (DC) inputs.
    /// </summary>
    public enum SCOMPowerEnum
    {
        AC_ON_DC_OFF,
        AC_OFF_DC_ON_MoreThan17v,
        AC_ON_DC_ON_LessThan_17v,
        AC_ON_DC_ON_MoreThan_17v
    }
}
