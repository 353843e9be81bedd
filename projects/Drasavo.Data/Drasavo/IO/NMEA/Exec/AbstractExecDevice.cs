using Drasavo.Data.General;
using Drasavo.IO.NMEA.AlarmHandling;
using System;
using System.Timers;

namespace Drasavo.IO.NMEA.Exec
{
    /// <summary>
    /// Base of the devices that run a job on a timer (cross track, heading up, anchor watch ...):
    /// ExecTimer fires ExecTimer_Elapsed every interval until ShutDown; alerts go through the
    /// AlertHandlerBase of the device.
    /// </summary>
    public abstract class AbstractExecDevice : AlertHandlerBase
    {
        public AbstractExecDevice(int msInterval, string name, IAlertMonitor monitor = null)
            : base(name, monitor)
        {
            ExecTimer = new Timer(msInterval);
            ExecTimer.Elapsed += OnElapsed;
            ExecTimer.AutoReset = true;
            ExecTimer.Start();
        }

        public Timer ExecTimer { get; private set; }

        /// <summary>
        /// Raised by the devices after they have new results.
        /// </summary>
        public Action OnUpdate { get; set; }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                ExecTimer_Elapsed(sender, e);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, Name);
            }
        }

        public abstract void ExecTimer_Elapsed(object sender, ElapsedEventArgs e);

        /// <summary>
        /// Clears what the device has worked out so far.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Stops the timer and drops it; devices that restart the timer check it for null.
        /// </summary>
        public virtual void ShutDown()
        {
            Timer timer = ExecTimer;
            ExecTimer = null;
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }
    }
}
