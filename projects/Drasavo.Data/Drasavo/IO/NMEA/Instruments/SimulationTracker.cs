/*
 * Adds nothing to AbstractTracker beyond passing the fix handler, name and alert monitor to its
 * constructor.
 */
using Drasavo.Data;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AIS;
namespace Drasavo.IO.NMEA.Instruments
{
    public class SimulationTracker : AbstractTracker
    {
        public SimulationTracker(string name, AlarmHandling.IAlertMonitor monitor, IFixHandler getFix = null) :
            base(getFix, name, monitor)
        {
        }
    }
}
