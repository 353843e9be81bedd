/*
 * Once a second, after a one-second delay, sends the cross-track APB sentence and the GPS RMC
 * sentence over a duplex multicast UDP device and writes each to the trace. The timer runs the
 * callback on thread-pool threads, and any exception is passed to ExceptionHandler so later ticks
 * still run. ShutDown disposes the timer first so no new ticks start, then closes the device.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    using System;
    using Drasavo.Data.General;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// </summary>
    public class AutoPilot
    {
        /// <summary>
        /// </summary>
        protected NmeaUDPMultiCastClientDevice Device;

        /// <summary>
        /// </summary>
        private Timer timer;

        /// <summary>
        /// </summary>
        public AutoPilot()
        {
            // The constructor dereferences InstrumentPanel.TheInstrumentPanel without a null
            // check, so the panel and its RouterConfig must exist first; the device uses the
            // configured multicast address on port 9080.
            this.Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9080, 1000, false);
            this.Device.InitialiseConnection();
            this.Device.IsDuplex = true;
            int initial = 1000;
            // The timer is created last, after the device is initialised and set to duplex; the
            // first tick comes after 1000 ms and then every 1000 ms.
            this.timer = new Timer(this.TimerCallBack, null, initial, 1000);
        }

        /// <summary>
        /// </summary>
        /// <param name="state">
        /// </param>
        public virtual void TimerCallBack(Object state)
        {
            try
            {
                // Both sentences depend on CrossTrack being present, so RMC is not sent either
                // while CrossTrack is null, even with a GPS receiver.
                if (InstrumentPanel.TheInstrumentPanel?.CrossTrack != null)
                {
                    var apbMsg = InstrumentPanel.TheInstrumentPanel.CrossTrack.GetAPBMmessage();
                    // An empty string means there is nothing to send this tick.
                    if (apbMsg != string.Empty)
                    {
                        this.Device.SendMessage(apbMsg);
                        Trace.WriteLine(apbMsg);
                    }

                    //RMC – Recommended Minimum Specific GPS/Transit Data
                    if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
                    {
                        var rmcMsg = InstrumentPanel.TheInstrumentPanel.GPSReceiver.GetRMCMessage();
                        if (rmcMsg != string.Empty)
                        {
                            this.Device.SendMessage(rmcMsg);
                            Trace.WriteLine(rmcMsg);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// </summary>
        public void ShutDown()
        {
            this.timer.Dispose();
            if (this.Device != null)
            {
                this.Device.Close();
            }
        }
    }
}
