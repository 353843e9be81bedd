/*
 * Logs which ENC cells are legally and illegally in use at the own ship's latest position. On each
 * tick the timer is stopped, Process runs on a task, and a continuation restarts the timer, so
 * runs do not overlap. Process queries the finder for permitted and unpermitted cells at the fix
 * point and logs them as Legal and Illegal. It does this only when the fix falls on the same day
 * of year as the database timestamp. Exceptions are passed to ExceptionHandler.
 */
using System;
using System.Linq;
using System.Timers;
using System.Threading.Tasks;
using Drasavo.Data.ENC;
using Drasavo.IO.Spatial;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;

namespace Drasavo.IO.NMEA.Exec
{
    public class PAYSDevice : AbstractExecDevice
    {
        private IFixHandler GetFix;
        private IENCSQLDBManager dbmanager;

        public PAYSDevice(int msInterval, IFixHandler onFix, IENCSQLDBManager dbmanager)
            : base(msInterval, "PAYS", null)
        {
            this.dbmanager = dbmanager;
            this.GetFix = onFix;
        }

        public override void ExecTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // ContinueWith runs whether Process finishes or faults, so the timer is always
            // restarted.
            ExecTimer.Stop();
            var udt = new TaskFactory(TaskCreationOptions.PreferFairness, TaskContinuationOptions.None);
            // Fire and forget ...
            udt.StartNew(() =>
            {
                Process();

            }).ContinueWith((t) =>
            {
                ExecTimer.Start();
            });
        }

        private void Process()
        {
            try
            {
                // The manager must also implement IENCFinder, otherwise nothing is logged.
                IENCFinder finder = dbmanager as IENCFinder;
                IFix f = null;
                if (GetFix != null)
                {
                    f = GetFix.GetLatest();
                }
                if (finder != null && f != null)
                {

                    // Only the day-of-year number is compared, so day 120 of one year also matches
                    // day 120 of another.
                    if (f.TimeStamp.DayOfYear == dbmanager.TimeStamp.DayOfYear)
                    {
                        // qry the DB.
                        var permits = finder.FindPermittedCellByPoint(new GPoint(f.GeogPosition.Longitude, f.GeogPosition.Latitude)).ToList();
                        // Walks the results from last to first, so cells are logged in reverse
                        // query order.
                        for (int i = permits.Count - 1; i >= 0; i--)
                        {
                            var p = permits[i];
                            this.dbmanager.LogENCAccess(p, ENCAccessType.Legal);
                        }

                        var unPermits = finder.FindUnPermittedCellByPoint(new GPoint(f.GeogPosition.Longitude, f.GeogPosition.Latitude)).ToList();
                        for (int i = unPermits.Count - 1; i >= 0; i--)
                        {
                            var p = unPermits[i];
                            this.dbmanager.LogENCAccess(p, ENCAccessType.Illegal);
                        }
                    }
                }
            }
            catch (Exception e) { new ExceptionHandler(e); }
        }
    }
}
