/*
 * Declares a callback type that receives one GeogPosition and returns nothing.
 */
using Drasavo.Data.Navigation;

namespace Drasavo.IO.NMEA
{
   public delegate void OnLog(GeogPosition gp);
}
