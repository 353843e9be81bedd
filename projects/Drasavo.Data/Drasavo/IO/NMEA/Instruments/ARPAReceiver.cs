/*
 * Receives ARPA radar target sentences over UDP multicast and hands them to an ARPATracker. TLL
 * and TTM sentences are checksum-checked, parsed and tracked as they arrive, while the timer
 * callback asks the tracker to process its targets and then publishes the update. Settings come
 * from the static InstrumentPanel, which must exist when the receiver is built.
 */
using Drasavo.IO.Spatial;
using Drasavo.Quamero;

using System;
using System.Linq;

namespace Drasavo.IO.NMEA.Instruments
{
    public class ARPAReceiver : AbstractReceiver
    {
        public ARPAReceiver(string name, Drasavo.IO.NMEA.AlarmHandling.IAlertMonitor monitor, IFixHandler getFix = null)
            : base(name, 6000)
        {
            this.NmeaHelper = new NmeaHelper(null);

            this.ARPATracker = new ARPATracker("Arpa Tracker", monitor, getFix);

            // Remote mode selects the remote multicast group; either way the port is 9040. The
            // connection is opened before the data handler is attached.
            if (InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPARemoteEnabled)
            {
                Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.RemoteMulticastAddress, 9040, 1000);
            }
            else
            {
                Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9040, 1000);
            }
            Device.InitialiseConnection();
            Device.OnDataRecieved += DataRecieved;
        }

        public NmeaHelper NmeaHelper { get; private set; }

        public ARPATracker ARPATracker { get; private set; }

        public override void TimerCallBack(Object state)
        {
            // Processing runs on a new task so the timer callback returns at once, and only while
            // PerformanceTuner allows ARPA work.
            if (PerformanceTuner.CanProcessArpa)
            {
                System.Threading.Tasks.TaskFactory scheduler = new System.Threading.Tasks.TaskFactory(
                      System.Threading.Tasks.TaskCreationOptions.PreferFairness,
                      System.Threading.Tasks.TaskContinuationOptions.None);

                scheduler.StartNew(() => { this.Process(); });
            }
        }

        private void Process()
        {
            // Targets are processed against the current UTC time before DoUpdate publishes the
            // result.
            this.ARPATracker.ProcessTargets(DateTime.UtcNow);
            this.DoUpdate();
        }

        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.ArpaAlarmPriority;
        }

        public override bool GetCRCCheck()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.ARPACrcEnabled;
        }

        public override void ShutDown()
        {
            // The tracker is stopped before the base receiver.
            this.ARPATracker.ShutDown();
            base.ShutDown();
        }

        private void DataRecieved(PortMessage msg)
        {
            try
            {
                // Characters 3 to 5 of the first field give the sentence type, e.g. "$RATTM" gives
                // "TTM"; types outside StringsARPA are ignored without any caution.
                string dataType = msg.Split[0].Substring(3, 3);

                if (this.NmeaHelper.StringsARPA.Contains(dataType))
                {
                    if (this.NmeaHelper.ValidateCheckSum(msg.Message, IsCRCCheckEnabled))
                    {
                        // A passing checksum clears the CRC caution only while checking is
                        // enabled; with checking off the caution is raised instead.
                        if (IsCRCCheckEnabled)
                        {
                            ClearCautionCRC();
                        }
                        else
                        {
                            RaiseCautionCRC();
                        }

                        // If the parser returns a sentence that is not a standard one, this cast
                        // throws and the outer catch drops the message.
                        var sentence = (global::NMEA.NMEAStandardSentence)global::NMEA.NMEAParser.Parse(msg.Message);
                        if (sentence != null)
                        {
                            ResetAlert(AlarmHandling.AlertType.InCorrectNMEA);
                            switch (sentence.SentenceID)
                            {
                                case global::NMEA.SentenceIdentifiers.TLL:
                                    var tllSentence = new TLL(sentence);
                                    this.ARPATracker.Track(tllSentence);
                                    break;

                                case global::NMEA.SentenceIdentifiers.TTM:
                                    var ttmSentence = new TTM(sentence);
                                    this.ARPATracker.Track(ttmSentence);
                                    break;

                                // Other standard sentence types set the incorrect-NMEA caution
                                // again right after it was reset above.
                                default: SetCaution(AlarmHandling.AlertType.InCorrectNMEA); break;
                            }
                        }
                        else
                        {
                            SetCaution(AlarmHandling.AlertType.InCorrectNMEA);
                        }
                    }
                    else
                    {
                        RaiseCautionCRC();
                    }
                }
            }
            catch { }
        }
    }
}
