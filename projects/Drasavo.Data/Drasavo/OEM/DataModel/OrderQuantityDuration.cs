/*
 * Enumerates order durations whose integer values equal their month counts, each with a display
 * string.
 */
using Drasavo.Data.Utils;
using Quamero.Data.Utils;

namespace Drasavo.OEM.DataModel
{
  public enum OrderQuantityDuration
  {
    [EnumDisplayString(DisplayString = "3 Months")]
    ThreeMonths = 3,
    [EnumDisplayString(DisplayString = "6 Months")]
    SixMonths = 6,
    [EnumDisplayString(DisplayString = "12 Months")]
    TwelveMonths = 12
  }
}
