/*
 * Receives echo sounder sentences from the configured device, drops ignored or non-echo ones,
 * checks the checksum and parses the rest. DBT, DBS, DBK and DPT sentences, and the SKP
 * proprietary DPT, become a depth object whose traffic light depends on the CRC setting and the
 * INS depth checks. Standard sentences also push their meters into Readings. In immediate mode
 * DoUpdate runs after every echo sentence, and any exception in handling is silently dropped.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    using Drasavo.IO.NMEA.AlarmHandling;
    using global::NMEA;
    using System;

    /// <summary>
    /// </summary>
    public class EchoSounderReceiver : AbstractSignalTimeOutReceiver
    {
        /// <summary>
        /// Echo Sounder 
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="signalTimeOut">signalTimeOut</param>
        /// <param name="ignoreList">ignoreList</param>
        /// <param name="immediateMode">immediateMode</param>
        public EchoSounderReceiver(string name,    int signalTimeOut, string ignoreList, bool immediateMode)
            : base(name, signalTimeOut, null, ignoreList, immediateMode)
        {
            // Init Hardware Device
            this.CreateDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.EchoSounderRemoteEnabled, NmeaSensor.EchoSounder);
            // The handler is attached after the connection is initialised.
            this.Device.InitialiseConnection();
            this.Device.OnDataRecieved += this.DataRecieved;
        }

        /// <summary>
        /// Gets the basic Priority 1,2,3
        /// </summary>
        /// <returns>Priority</returns>
        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.EchoSounderAlarmPriority;
        }

        /// <summary>
        /// Gets CRC Enabled
        /// </summary>
        /// <returns></returns>
        public override bool GetCRCCheck()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.EchoCrcSounderEnabled;
        }

        /// <summary>
        /// Device Data Received
        /// </summary>
        /// <param name="msg">Port Message</param>
        private void DataRecieved(PortMessage msg)
        {
            try
            {
                var split = msg.Split;
                // talkerId holds characters 3 to 5 of the first field, so "$SDDPT" gives "DPT"; a
                // shorter field throws and the message is dropped by the empty catch.
                string talkerId = split[0].Substring(3, 3);
              
                // The ignore list is matched against the whole first field, not against talkerId.
                if (this.NmeaHelper.IsInIgnoreList(msg.Split[0]))
                {
                    return;
                }

                if (this.NmeaHelper.StringsEcho.Contains(talkerId))
                {
                    if (this.NmeaHelper.ValidateCheckSum(msg.Message, this.IsCRCCheckEnabled))
                    {
                        // Once the checksum check passes, enabling CRC clears the CRC caution and
                        // disabling it raises the caution, so CRC off keeps the caution active on
                        // every accepted message.
                        if (this.IsCRCCheckEnabled)
                        {
                            this.ClearCautionCRC();
                        }
                        else
                        {
                            this.RaiseCautionCRC();
                        }

                        // A null parse result raises the InCorrectNMEA caution below and leaves
                        // the previous depth in place.
                        var sentence = NMEAParser.Parse(msg.Message);
                        if (sentence != null)
                        {
                            if (sentence is NMEAStandardSentence)
                            {
                                var stdSentence = (NMEAStandardSentence)sentence;
                                this.ResetAlert(AlertType.InCorrectNMEA);

                                // standard
                                switch (stdSentence.SentenceID)
                                {
                                    case SentenceIdentifiers.DBT:
                                    case SentenceIdentifiers.DBS:
                                    case SentenceIdentifiers.DBK:
                                        this.Dpt = new DBx(stdSentence);
                                        // ValidReadingReset must run after Dpt is replaced,
                                        // because it sets the traffic light on the new object.
                                        Readings.Push(this.Dpt.Meters);
                                        this.ValidReadingReset();
                                        break;
                                    // DPT
                                    case SentenceIdentifiers.DPT:
                                        this.Dpt = new Dpt(stdSentence);
                                        Readings.Push(this.Dpt.Meters);
                                        this.ValidReadingReset();
                                        break;
                                    default:

                                        {
                                            break;
                                        }
                                }
                            }
                            else if (sentence is NMEAProprietarySentence)
                            {
                                var prSentence = sentence as NMEAProprietarySentence;
                                // Unlike standard sentences, this path does not push into Readings
                                // or reset the InCorrectNMEA alert.
                                if (prSentence.Manufacturer == ManufacturerCodes.SKP && prSentence.SentenceIDString == "DPT")
                                {
                                    this.Dpt = new Dpt(prSentence.ConvertToNmeaStandardSentence());
                                    this.ValidReadingReset();
                                }
                            }
                        }
                        else
                        {
                            this.SetCaution(AlertType.InCorrectNMEA);
                        }
                    }
                    else
                    {
                        // A checksum failure raises the CRC caution and keeps the previous depth.
                        this.RaiseCautionCRC();
                    }

                    // Runs for every sentence that passed the talker filter, including those that
                    // failed the checksum or parse.
                    if (this.ImmediateMode)
                    {
                        this.DoUpdate();
                    }
                }
            }
            catch
            {
            }
        }

      

        /// <summary>
        /// </summary>
        private void InvalidReading()
        {
            this.IsReceiving = false;
            if (this.Dpt != null)
            {
                this.Dpt.TrafficLight = TrafficLight.Red;
            }
        }

        /// <summary>
        /// </summary>
        private void ValidReadingReset()
        {
             var isvalid = true;
            // The INS check applies only when an INS receiver exists and is active, and both the
            // integrity (Passed) and plausibility (Yes) results are needed; otherwise the reading
            // counts as valid.
            if (InstrumentPanel.TheInstrumentPanel.INSReceiver != null && InstrumentPanel.TheInstrumentPanel.INSReceiver.IsActive)
            {
                isvalid = InstrumentPanel.TheInstrumentPanel.INSReceiver.IntegrityDEPTH == NSRIngerity.Passed && InstrumentPanel.TheInstrumentPanel.INSReceiver.PlausiblityDEPTH == NSRPlausibility.Yes;
            }
            // On a failed INS check nothing changes here: IsReceiving and the timeout keep their
            // previous state, and the new Dpt keeps its default TrafficLight.
            if (isvalid)
            {
                this.IsReceiving = true;
                this.ResetTimeOut();
                // Green marks a CRC-checked reading and yellow one taken without a CRC check.
                if (this.IsCRCCheckEnabled)
                {
                    this.Dpt.TrafficLight = TrafficLight.Green;
                }
                else
                {
                    this.Dpt.TrafficLight = TrafficLight.Yellow;
                }
            }
        }

        /// <summary>
        /// </summary>
        public IDpt Dpt { get; private set; }
    }
}
