/*
 * Sends an SRP message on each timer tick and shuts the device down once the count passes ten.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA.Exec
{
    public class IEC61162_450_SRP_Heartbeat : AbstractExecDevice
    {
        private int _txCount;

        public IEC61162_450_SRP_Heartbeat(int interval):base(interval, "SRP-450 Heartbeat")
        {
        }

        public override void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            new SRPMessage().SendSRP();

            _txCount++;
            // The count is incremented after each send, so ShutDown is called on the eleventh
            // tick, after eleven messages.
            if (_txCount > 10)
                ShutDown();
        }
    }
}
