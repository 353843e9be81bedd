
namespace Drasavo.IO.NMEA.Instruments
{
}
