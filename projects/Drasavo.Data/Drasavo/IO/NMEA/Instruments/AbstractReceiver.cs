/*
 * Base for receivers: a System.Threading.Timer first fires after refreshTicks milliseconds and
 * then every refreshTicks, which is every 6 seconds by default, and each tick invokes OnUpdate.
 * Any exception from a handler goes to ExceptionHandler. ShutDown stops the timer and closes the
 * Device that derived classes may assign.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.AlarmHandling;
using System;
using System.Threading;

namespace Drasavo.IO.NMEA.Instruments
{
    public class AbstractReceiver : AlertHandlerBase
    {
        protected NmeaUDPMultiCastClientDevice Device;

        public object Locker = new Object();
        /// <summary>
        /// Static, so one value is shared by every receiver instance.
        /// </summary>
        public static int SignalTimeOut = 15000;

        /// <summary>
        /// Common implementation for receiving ports
        /// </summary>
        public AbstractReceiver(string name, int refreshTicks = 6000, IAlertMonitor monitor = null)
            : base(name, monitor)
        {
            // Set up timer for updated UI
            
            UIRefreshTimer = new Timer(TimerCallBack, null,
                                       refreshTicks, refreshTicks);
        }

        public String Name { get; private set;}

        /// <summary>
        /// Implementers and consumers can use this to attach to updates
        /// </summary>
        public Action OnUpdate { get; set; }

        public Timer UIRefreshTimer { get; private set; }

        /// <summary>
        /// Runs on a thread-pool thread; the empty catch keeps any exception from escaping into the
        /// pool, where an unhandled one would end the process.
        /// </summary>
        public virtual void TimerCallBack(object state)
        {
            try
            {
                DoUpdate();
            }
            catch { }
        }

        public void DoUpdate()
        {
            try
            {
                // Copied to a local so that a concurrent reset to null cannot slip in between the
                // check and the call.
                Action cb = OnUpdate;

                if (cb != null)
                    cb();
            }
            catch (Exception exception)
            {
                new ExceptionHandler(exception);
            }
        }
        public virtual void ShutDown()
        {
            UIRefreshTimer.Dispose();
            if (Device != null)
            {
                Device.Close();
            }
        }

		public virtual void UpdateSensor(ISensorReading reading)
		{}
    }
}
