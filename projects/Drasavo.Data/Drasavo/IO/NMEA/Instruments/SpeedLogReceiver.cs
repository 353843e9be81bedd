/*
 * Receives speed-log sentences from a device, filters them, checks their checksum and decodes VHW
 * and VBW into WaterSpeed and VTG into GroundSpeed. Each reading gets a TrafficLight colour: green
 * when checksums are enforced, magenta when not, yellow for a rejected VBW status. When an INS
 * receiver is active, its integrity and plausibility results decide whether a reading counts as
 * valid; only valid water-speed readings mark the receiver as receiving and restart its timeout.
 * Decoding problems raise cautions instead of throwing.
 */
using System;
using System.Linq;
using Drasavo.IO.NMEA.AlarmHandling;
using global::NMEA;

namespace Drasavo.IO.NMEA.Instruments
{
    public class SpeedLogReceiver : AbstractSignalTimeOutReceiver
    {
        public SpeedLogReceiver(string name, int signalTimeOut, string ignoreList, bool immediateMode = false)
            : base(name, signalTimeOut, null, ignoreList, immediateMode)
        {
            // The device must exist before the next two lines use it; the remote-log setting is
            // passed when creating it.
            base.CreateDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.LogRemoteEnabled, NmeaSensor.SpeedLog);
            this.Device.InitialiseConnection();
            this.Device.OnDataRecieved += DataReceived;
        }

        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.LogAlarmPriority;
        }

        public override bool GetCRCCheck()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.LogCrcEnabled;
        }

        /// <summary>
        /// Only readings that implement IWaterSpeed are taken; anything else is ignored without
        /// touching alerts.
        /// </summary>
        public override void UpdateSensor(ISensorReading reading)
        {
            IWaterSpeed wSpeed = reading as IWaterSpeed;
            if (wSpeed != null)
            {
                this.WaterSpeed = wSpeed;
                this.ValidReadingReset();
                this.ResetAlert(AlertType.FixQuality, "");
            }
        }

        # region Private Methods

        private void DataReceived(PortMessage msg)
        {
            try
            {
                // Characters 3 to 5 of the first field give the sentence type, so "$VDVHW" gives
                // "VHW"; a shorter field throws and ends in the catch below.
                string key = msg.Split[0].Substring(3, 3);

                // The ignore list is matched against the whole first field, not just the type.
                if (this.NmeaHelper.IsInIgnoreList(msg.Split[0]))
                {
                    return;
                }

                // Types not listed in StringsLog are dropped silently, with no immediate-mode
                // update.
                if (this.NmeaHelper.StringsLog.Contains(key))
                {
                    if (this.NmeaHelper.ValidateCheckSum(msg.Message, this.IsCRCCheckEnabled))
                    {
                        // After a passing checksum the CRC caution is cleared only when checking
                        // is enabled; with checking off it is raised for every accepted sentence.
                        if (this.IsCRCCheckEnabled)
                            this.ClearCautionCRC();
                        
                        else
                            this.RaiseCautionCRC();
    
                        NMEAStandardSentence sentence = (NMEAStandardSentence)NMEAParser.Parse(msg.Message);
                        if (sentence != null)
                        {
                            this.ResetAlert(AlertType.InCorrectNMEA);

                            switch (sentence.SentenceID)
                            {
                                case SentenceIdentifiers.VHW:
                                    // VHW has no status field, so it goes straight to the
                                    // INS-gated validity check.
                                    this.WaterSpeed = new VHW(sentence);
                                    this.ValidReadingReset();
                                    break;
                                case SentenceIdentifiers.VBW:
                                    this.WaterSpeed = new VBW(sentence);
                                    string wSpeedSts = (this.WaterSpeed as VBW).WaterSpeedValid;
                                    // Only status "A" is accepted; any other value raises a
                                    // FixQuality caution and shows yellow without restarting the
                                    // timeout.
                                    if (VBW.AcceptStrings.Contains(wSpeedSts))
                                    {
                                        this.ValidReadingReset();
                                        this.ResetAlert(AlertType.FixQuality,sentence.SentenceID.ToString());
                                    }
                                    else
                                    {
                                        this.SetCaution(AlertType.FixQuality, sentence.SentenceID.ToString(), "Invalid speed data detected (VBW sentence rejected).");
                                        this.WaterSpeed.TrafficLight = TrafficLight.Yellow;
                                    }
                                    break;
                                case SentenceIdentifiers.VTG:
                                    // VTG only updates GroundSpeed and its colour; it never
                                    // restarts the timeout or changes IsReceiving.
                                    this.GroundSpeed = new VTG(sentence);

                                    if (this.AcceptVTG(this.GroundSpeed))
                                    {
                                        if (this.IsCRCCheckEnabled)
                                            this.GroundSpeed.TrafficLight = TrafficLight.Green;
                                        else
                                            this.GroundSpeed.TrafficLight = TrafficLight.Magenta;
                                    }
                                    else
                                    { 
                                        this.GroundSpeed.TrafficLight = TrafficLight.Magenta;
                                    }                  

                                    break;
                            }

                        }
                        else
                            this.SetCaution(AlertType.InCorrectNMEA);
                    }
                    else
                    {
                        this.RaiseCautionCRC();
                    }

                    // Immediate mode pushes an update after every listed sentence, including ones
                    // that failed the checksum or parse.
                    if (this.ImmediateMode)
                        this.DoUpdate();
                }
            }
            catch
            {
                // Any exception above, such as a short first field or a failed cast, becomes an
                // InCorrectNMEA caution.
                this.SetCaution(AlertType.InCorrectNMEA);
            }

        }

        /// <summary>
        /// With no active INS receiver every VTG is accepted; otherwise both its VTG integrity and
        /// plausibility checks must pass.
        /// </summary>
        bool AcceptVTG(IGroundSpeed vtg)
        {
            int fail = 0;
            if (InstrumentPanel.TheInstrumentPanel.INSReceiver != null && InstrumentPanel.TheInstrumentPanel.INSReceiver.IsActive)
            {
                if (InstrumentPanel.TheInstrumentPanel.INSReceiver.IntegrityVTG != NSRIngerity.Passed)
                    fail++;

                if (InstrumentPanel.TheInstrumentPanel.INSReceiver.PlausiblityVTG != NSRPlausibility.Yes)
                    fail++;
            }

            return (fail == 0);
        }

        /// <summary>
        /// Marks the receiver as not receiving and shows the current water-speed reading, if any,
        /// in yellow.
        /// </summary>
        private void InvalidReading()
        {
            this.IsReceiving = false;

            if (this.WaterSpeed != null)
                this.WaterSpeed.TrafficLight = TrafficLight.Yellow;
        }

        /// <summary>
        /// Applies the same INS gate using the log checks; when it fails nothing changes, so the
        /// timeout keeps running and the new reading keeps the TrafficLight it was created with.
        /// </summary>
        private void ValidReadingReset()
        {
            bool up = true;
            if (InstrumentPanel.TheInstrumentPanel.INSReceiver != null && InstrumentPanel.TheInstrumentPanel.INSReceiver.IsActive)
            {
                up = (InstrumentPanel.TheInstrumentPanel.INSReceiver.IntegrityLOG == NSRIngerity.Passed
                    && InstrumentPanel.TheInstrumentPanel.INSReceiver.PlausiblityLOG == NSRPlausibility.Yes);
            }

            if (up)
            {
                this.IsReceiving = true;
                this.ResetTimeOut();

                if (this.IsCRCCheckEnabled)
                    this.WaterSpeed.TrafficLight = TrafficLight.Green;
                else
                    this.WaterSpeed.TrafficLight = TrafficLight.Magenta;

            }
        }

        # endregion Private Methods
        
        # region Public Properties

        /// <summary>
        /// Latest water-speed reading from VHW, VBW or UpdateSensor; null until the first one
        /// arrives.
        /// </summary>
        public IWaterSpeed WaterSpeed { get;  private set; }
        public IGroundSpeed GroundSpeed { get;  set; }

        # endregion Public Properties

    }
}
