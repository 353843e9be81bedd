/*
 * Checks power state whenever the base class's timeout handler runs: while the power supply
 * reports 24-volt operation an AC-power-lost alert is raised, otherwise it is cleared.
 */
using System.Timers;
using Drasavo.IO.NMEA.AlarmHandling;

namespace Drasavo.IO.NMEA.Instruments
{
    public class SComPowerMonitor : AbstractSignalTimeOutReceiver
    {
        public SComPowerMonitor(string name, int signalTimeOut) : base(name, signalTimeOut, null)
        {
        }

        public override void TimeOut_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The lock serialises this check with any other code that locks on the same instance.
            lock (this)
            {
                if (InstrumentPanel.TheInstrumentPanel.SCOM.QueryPSU_Is24Volts())
                {
                    // A configured priority of 2 makes the alert a warning; any other value makes
                    // it an alarm.
                    if (InstrumentPanel.TheInstrumentPanel.RouterConfig.AlarmOnACFailPriority == 2)
                        this.SetWarning(AlertType.ACPowerLost);
                    else
                        this.SetAlarm(AlertType.ACPowerLost);
                }
                else
                {
                    this.ResetAlert(AlertType.ACPowerLost);
                }
            }
        }

        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.AlarmOnACFailPriority;
        }
    }
}
