using Quamero.Media.Utils;
using Quamero.Media.Columns;

namespace Drasavo.IO.NMEA.Instruments
{
}
