/*
 * Keeps the chart centred on the own ship by passing the latest fix point to a recentre delegate.
 * This happens once during construction and then on each tick that PerformanceTuner allows. Tick
 * work runs on a task that is not awaited, and the timer keeps running meanwhile. Recentring is
 * skipped while the user is interacting, and exceptions go to ExceptionHandler.
 */
using System;
using System.Timers;
using Drasavo.IO.Spatial;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Data.General;
using Drasavo.Quamero;

namespace Drasavo.IO.NMEA.Exec
{
    public class RelativeMotionResetDevice : AbstractExecDevice
    {
        private IFixHandler onFix;
        private AutoCentreAction recentreAction;

        public RelativeMotionResetDevice(int msInterval, IFixHandler onFix, AutoCentreAction recentreAction) : base(msInterval, "Relative Motion Reset", null)
        {
            // Do first run.

            this.onFix = onFix;
            this.recentreAction = recentreAction;
            // This first run is synchronous on the constructing thread, after both fields are
            // assigned.
            DoRecenter();

        }

        public override void ExecTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // CanAutoReCentre is checked on the timer thread; user interaction is checked later,
            // inside the task.
            if (PerformanceTuner.CanAutoReCentre)
            {
                var udt = new System.Threading.Tasks.TaskFactory(System.Threading.Tasks.TaskCreationOptions.PreferFairness, System.Threading.Tasks.TaskContinuationOptions.None);
                //Fire and forget ...
                udt.StartNew(() =>
                {
                    DoRecenter();
                });
            }
        }

        private void DoRecenter()
        {
            try
            {
                // Placing the check here also covers the constructor's first run.
                if (PerformanceTuner.IsUserInteracting)
                {
                    return;
                }

                IFix f = null;
                if (onFix != null)
                {
                    f = onFix.GetLatest();
                }

                if (f != null)
                {
                    if (recentreAction != null)
                    {
                        // GPoint takes longitude first, then latitude.
                        recentreAction(new GPoint(f.GeogPosition.Longitude, f.GeogPosition.Latitude));
                    }
                }
            }
            catch (Exception e) { new ExceptionHandler(e); }
        }
    }
}
