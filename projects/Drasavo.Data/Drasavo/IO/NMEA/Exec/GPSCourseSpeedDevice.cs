/*
 * Derives course and speed over ground from two successive GPS fixes and writes them back to the
 * receiver. Each timer tick runs Process on a new task. Process moves the stored sample into the
 * to fields and reads the latest fix into the from fields, so the to fields hold the older fix.
 * The first stored fix only primes the pair. Results are flagged on the receiver as a yellow,
 * cautionary VTG quality.
 */
using Drasavo.Data.Navigation;
using System;
using Drasavo.IO.NMEA.Instruments;
using System.Threading.Tasks;
using NMEA;

namespace Drasavo.IO.NMEA.Exec
{
    public class GPSCourseSpeedDevice : AbstractExecDevice
    {
        bool beginCalc = false;
        GeogPosition fromPostion;
        DateTime fromDateTime;
        GeogPosition toPostion;
        DateTime toDateTime;
        GPSReceiver gps;

        public GPSCourseSpeedDevice(int msInterval, GPSReceiver gps)
            : base(msInterval, "GPS Course/Speed")
        {
            this.gps = gps;
        }

        public override void ExecTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var taskFactory = new TaskFactory(TaskCreationOptions.PreferFairness, TaskContinuationOptions.None);

            taskFactory.StartNew(() =>
            {
                Process();
            });
        }

        private void Process()
        {
            // Any exception is swallowed, so a failed tick leaves the previously published course
            // and speed unchanged.
            try
            {
                toDateTime = fromDateTime;
                toPostion = fromPostion;

                if (gps.LastFix == null)
                    return;

                fromPostion = gps.LastFix.GeogPosition;
                fromDateTime = gps.LastFix.TimeStamp;

                // beginCalc becomes true only after one fix has been stored, so the first pass has
                // nothing to compare against.
                if (beginCalc && gps.IsReceiving)
                {
                    var delta = fromDateTime.Subtract(toDateTime);
                    // If the same fix is read twice, the timestamps are equal, and dividing by
                    // zero hours would give an infinite speed.
                    if (delta == TimeSpan.Zero)
                        return;

                    double cog = toPostion.RLCourseTo(fromPostion);
                    // The distance between fixes is divided by the elapsed hours, giving a rate
                    // per hour that is labelled knots below. For example, 0.5 over 30 minutes (0.5
                    // h) gives 1.
                    double sog = toPostion.RLDistTo(fromPostion) / delta.TotalHours;

                    gps.COG = cog;
                    gps.SOG = sog;
                    gps.COGType = "°T";
                    gps.SOGType = "kn";

                    gps.VTGLight = TrafficLight.Yellow;
                    gps.RaiseQualityIndicatorCaution(SentenceIdentifiers.VTG.ToString());
                }

                beginCalc = true;
            }
            catch { }
        }
    }
}
