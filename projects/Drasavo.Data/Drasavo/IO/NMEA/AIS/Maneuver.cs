using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.IO.NMEA.AIS
{
    /// <summary>
    /// Zero is NotAvailable, so an unset field reads as no information.
    /// </summary>
    public enum Maneuver
    {
        /// <summary>
        /// Not available (default)
        /// </summary>
        [EnumDisplayString(DisplayString = "Not available ")]
        NotAvailable = 0, 
        /// <summary>
        /// No special maneuver 
        /// </summary>
        [EnumDisplayString(DisplayString = "No special maneuver ")]
        NoSpecial = 1,
        /// <summary>
        /// Special maneuver, such aregional passing arrangement 
        /// </summary>
        [EnumDisplayString(DisplayString = "Special maneuver ")]
        Special =2
    }
}
