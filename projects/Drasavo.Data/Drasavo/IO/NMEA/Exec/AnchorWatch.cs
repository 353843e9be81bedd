using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using System.Timers;

namespace Drasavo.IO.NMEA.Exec
{
    /// <summary>
    /// While the anchor watch is on, compares the own-ship fix with the anchor position (from
    /// InstrumentPanel.OnGetAnchorPosition, shifted by AnchorOffsetX east and AnchorOffsetY north,
    /// in metres) and raises the anchor watch alarm when the ship is further than AnchorZoneRange
    /// metres from it.
    /// </summary>
    public class AnchorWatch : AbstractExecDevice
    {
        public AnchorWatch(int msInterval, IFixHandler fixHandler, IAlertMonitor monitor)
            : base(msInterval, "Anchor Watch", monitor)
        {
            FixHandler = fixHandler;
        }

        public IFixHandler FixHandler { get; private set; }

        /// <summary>
        /// Metres from the anchor at the last check.
        /// </summary>
        public double DistanceFromAnchor { get; private set; }

        public bool AlarmSet { get; private set; }

        public override void ExecTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Check();
        }

        public void Check()
        {
            RouterConfig config = InstrumentPanel.TheInstrumentPanel?.RouterConfig;
            GeogPosition anchor = InstrumentPanel.OnGetAnchorPosition?.Invoke();
            IFix fix = FixHandler?.GetLatest();
            if (config == null || !config.AnchorWatchEnabled || anchor == null || fix == null || fix.GeogPosition == null)
            {
                if (AlarmSet)
                {
                    ResetAlert(AlertType.AnchorWatch, Name);
                    AlarmSet = false;
                }
                return;
            }
            if (config.AnchorOffsetX != 0 || config.AnchorOffsetY != 0)
            {
                anchor = anchor.RLDestination(90.0, config.AnchorOffsetX / GeogPosition.METERSinNAUTICALMILE).RLDestination(0.0, config.AnchorOffsetY / GeogPosition.METERSinNAUTICALMILE);
            }
            DistanceFromAnchor = anchor.GCDistTo(fix.GeogPosition) * GeogPosition.METERSinNAUTICALMILE;
            if (DistanceFromAnchor > config.AnchorZoneRange)
            {
                SetAlarm(AlertType.AnchorWatch, Name, "Anchor watch: outside the anchor zone");
                AlarmSet = true;
            }
            else if (AlarmSet)
            {
                ResetAlert(AlertType.AnchorWatch, Name);
                AlarmSet = false;
            }
            OnUpdate?.Invoke();
        }
    }
}
