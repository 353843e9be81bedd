/*
 * Base for instruments holding a fix handler that push updates to one OnUpdate callback, both
 * after each property-change notification and every six seconds from a repeating timer until
 * ShutDown stops it.
 */
using Drasavo.IO.NMEA.AlarmHandling;
using System;
using System.ComponentModel;
using System.Timers;

namespace Drasavo.IO.NMEA.Instruments
{
    public abstract class AbstractTracker : AlertHandlerBase, INotifyPropertyChanged
    {
        private Timer refreshTimer;

        public AbstractTracker(IFixHandler getFix,string name, IAlertMonitor monitor) : base(name, monitor)
        {
            GetFix = getFix;

            refreshTimer = new Timer();
            refreshTimer.AutoReset = true;
            // The interval is in milliseconds, so the timer fires every six seconds.
            refreshTimer.Interval = 6000;
            refreshTimer.Elapsed += RefreshTimer_Elapsed;
            refreshTimer.Start();
        }

        public Action OnUpdate { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
            // OnUpdate runs after each notification, even when PropertyChanged has no subscribers.
            DoUpdate();
        }
        public void DoUpdate()
        {
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }

        public IFixHandler GetFix { get; private set; }

        public void ShutDown()
        {
            if (refreshTimer != null)
            {
                refreshTimer.Stop();
                // Clearing the field makes a second ShutDown call do nothing.
                refreshTimer = null;
            }
        }

        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so OnUpdate may run
            // concurrently with notifications from other threads.
            DoUpdate();
        }
    }
}
