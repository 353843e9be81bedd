using Drasavo.IO.NMEA.AlarmHandling;
using NMEA;
using System;
using System.Globalization;
using System.Linq;
using System.Timers;
using System.Xml.Serialization;
using Quamero.Data.IHO;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Receives gyro heading sentences (HDG, HDM, HDT, THS) and ROT sentences. ROT has its own loss
    /// timer, separate from the base signal timeout.
    /// </summary>
    public class HeadingReceiver : AbstractSignalTimeOutReceiver
    {
        Timer rotTimer;
        /// <summary>
        /// The constructor for HeadingReceiver. This creates an instance of HeadingReceiver and handles
        /// all of the variable intialisation for this class and its parent class. The device is then Intialised
        /// and its OnDataReceived routine assigned before resetting the ROT indicator
        /// </summary>
        /// <param name="name"></param>
        /// <param name="signalTimeOut"></param>
        /// <param name="ignoreList"></param>
        /// <param name="immediateMode"></param>
        public HeadingReceiver(string name, int signalTimeOut, string ignoreList, bool immediateMode = false)
            : base(name, signalTimeOut, null, ignoreList, immediateMode)
        {
            // The device must exist before its connection is opened and before the handler is
            // attached.
            CreateDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.GyroRemoteEnabled, NmeaSensor.Gyro);
            Device.InitialiseConnection();
            Device.OnDataRecieved += DataReceived;
            IsROTAvailable = false;
        }

      
        /// <summary>
        /// This routine sets up the ROT timer and starts it
        /// </summary>
        private void InitialiseROT()
        {
            // Builds the timer only on the first ROT sentence. IsROTAvailable is the guard, so the
            // timer interval is fixed at the timeout in force at that moment.
            if (!IsROTAvailable)
            {
                // SignalTimeOut is in seconds; for example, 5 gives a 5000 ms interval.
                rotTimer = new System.Timers.Timer(SignalTimeOut * 1000);
                rotTimer.Elapsed += ROTTimer_Elapsed;
                rotTimer.AutoReset = true;
                rotTimer.Start();
                IsROTAvailable = true;
            }
        }

        /// <summary>
        /// When the instance of HeadingReceiver is shutdown the shuttdown routine in the base class is
        /// called and then any routines that deal with the clean up of the ROT instance being stopped 
        /// are called
        /// </summary>
        public override void ShutDown()
        {
            base.ShutDown();
            // Runs after the base shutdown. The Elapsed handler stays attached, but the timer is
            // stopped and the reference dropped.
            ShuttDownRot();
        }

        /// <summary>
        /// This routine deals with the stopping of the Rot instance of the HeadiongReceiver
        /// </summary>
        private void ShuttDownRot()
        {
                       
            if (rotTimer != null)
            {
                rotTimer.Stop();
            }
            rotTimer = null;
        }

        /// <summary>
        /// This resets the ROT action by setting the IsROTAvailable flag to true as well as reseting the
        /// rate of turn alarm and then stoping and starting the ROT timer instance
        /// </summary>
        public void ROTReset()
        {
            // This assumes InitialiseROT has already created the timer. Stopping and then starting
            // the timer restarts the full interval, so the caution fires only after a whole
            // timeout with no valid ROT.
            IsROTAvailable = true;    
            ResetAlert(AlertType.ROT,"ROT");
            rotTimer.Stop();
            rotTimer.Start(); 
        }


        /// <summary>
        /// This is the elapsed event handler of the ROT Timer. It iss called when the timer elapsed event is
        /// fired and it sets the ROT traffic light to red  (data missing) and raises a caution against the 
        /// gyro indicating there is a traffic light rule violation (data missing for the receiver)
        /// Document 239 p11/175 of Traffic Light rules 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ROTTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // With AutoReset on, this handler repeats every interval until a valid ROT calls
            // ROTReset. It runs on a thread-pool thread, alongside DataReceived.
            ROTTrafficLight = TrafficLight.Red;
            SetCaution(AlertType.ROT, "ROT", "Rate of Turn data lost (ROT sentence).");
        }
    
        /// <summary>
        /// This indicates whether there is Rate of Turn Data available.
        /// </summary>
        public bool IsROTAvailable
        {
            get;
            set;
        }

        /// <summary>
        /// Is a public double property indictating the rate of turn in decimal degrees per minute.
        /// </summary>
        public double ROT
        {
            get;
            set;
        }


        public bool ROTISValid
        {
            get;
            set;
        }

        public TrafficLight ROTTrafficLight
        {
            get;
            set;
        }

        /// <summary>
        /// This is the receiver signal timeout function where the ROT and Heading signals
        /// are checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void TimeOut_Elapsed(object sender, ElapsedEventArgs e)
        {
            base.TimeOut_Elapsed(sender, e);
        }
        #region IAbstractReceiver implementation
        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.GyroAlarmPriority;            
        }

        public override bool GetCRCCheck()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.GyroCrcEnabled;
        }
        #endregion

        /// <summary>
        /// This is the data received routine for the Heading receiver.
        /// </summary>
        /// <param name="msg"></param>
        private void DataReceived(PortMessage msg)
        {
            try
            {
                // The three-letter sentence code sits after the "$" and the two-letter talker ID,
                // as in "$HEHDT" → "HDT". A short first field throws, and the catch drops the
                // message.
                string strID = msg.Split[0].Substring(3, 3);
             
                //Checks the ignore nmea list, dont want to process NMEA messages in this list
                if (NmeaHelper.IsInIgnoreList(msg.Split[0]))
                    return;
             


                // Sentences outside the heading list are ignored silently, with no alert.
                if (this.NmeaHelper.StringsHeading.Contains(strID))// if nmea sentence's start with map it, scanning it.
                {
                    if (this.NmeaHelper.ValidateCheckSum(msg.Message, this.IsCRCCheckEnabled))//Checks if checsum is valid
                    {
                        // This branch is reached only when the checksum passed validation. With
                        // CRC checking disabled, it still raises the CRC caution to show that
                        // checksums are not being verified.
                        if (IsCRCCheckEnabled)
                            ClearCautionCRC();
                        else
                            RaiseCautionCRC();
                       
                       
                        NMEAStandardSentence sentence = (NMEAStandardSentence)NMEAParser.Parse(msg.Message);

                        if (sentence != null)
                        {
                            // Any parsed sentence clears the incorrect-NMEA alert, even a type the
                            // switch below ignores.
                            ResetAlert(AlertType.InCorrectNMEA);                           

                            double dblRot;
                            switch (sentence.SentenceID)
                            {
                                case SentenceIdentifiers.HDG:

                                    Heading = new HDG(sentence); ValidReadingReset();
                                    break;
                                case SentenceIdentifiers.HDM:

                                    var hdm = new HDM(sentence);
                                    if (hdm.ReadingType != null) { Heading = hdm; ValidReadingReset(); }
                                    break;
                                case SentenceIdentifiers.HDT:
                                    // An HDT whose heading field did not parse (ReadingType left
                                    // null) is not taken, so the last heading and its timeout stay.
                                    var hdt = new HDT(sentence);
                                    if (hdt.ReadingType != null) { Heading = hdt; ValidReadingReset(); }
                                    break;
                                case SentenceIdentifiers.THS:
                                    Heading = new THS(sentence);
                                    // Only THS mode "A" counts as valid. Any other mode sets the
                                    // reading to amber and raises a caution, and the heading
                                    // timeout is not reset.
                                    if (((THS)Heading).Mode == "A")
                                    {
                                        ValidReadingReset();
                                        ResetAlert(AlertType.HDG, "THS");
                                    }
                                    else
                                    { 
                                        Heading.TrafficLight = TrafficLight.Amber;
                                        SetCaution(AlertType.HDG, "THS", "Invalid heading data detected (sentence rejected).");
                                    }
                                    break;
                                case SentenceIdentifiers.ROT:
                                     double.TryParse(Convert.ToString(sentence.parameters[0],
                                     CultureInfo.InvariantCulture), NumberStyles.Number,
                                     CultureInfo.InvariantCulture, out dblRot);
                                    // The ROT timer is started on the first ROT sentence, whether
                                    // or not that sentence is valid.
                                    InitialiseROT();
                                    string validity =  Convert.ToString(sentence.parameters[1]);
                                    ROTISValid = string.Equals(validity, "A", StringComparison.OrdinalIgnoreCase);
                                    
                                    // An invalid ROT keeps the last valid value in ROT and does
                                    // not restart the loss timer.
                                    if (ROTISValid)
                                    {
                                        ROT = dblRot;
                                        ROTTrafficLight = TrafficLight.Green;
                                        ROTReset();    
                                    }
                                    else
                                    {
                                        ROTTrafficLight = TrafficLight.Red;
                                        SetCaution(AlertType.ROT, "ROT", "Invalid heading data detected (ROT sentence rejected).");
                                    }
                                    break;
                                default: break;

                            }

                         
                        }
                        else { SetCaution(AlertType.InCorrectNMEA); }
                        // In immediate mode the update runs after every sentence that passed the
                        // checksum, including ones that did not parse.
                        if (ImmediateMode)
                            DoUpdate();
                    }
                    else
                    {
                        RaiseCautionCRC();
                    }           
                } 
            }
            catch { }
        }

        /// <summary>
        /// Updates the sensor with the IHeading readings
        /// </summary>
        /// <param name="reading"></param>
        public override void UpdateSensor(ISensorReading reading)
        {
            // Accepts a heading from another source. A reading that is not an IHeading is ignored.
            var headingReceiver = reading as IHeading;
            if (headingReceiver != null)
            {
                Heading = headingReceiver;
                 ValidReadingReset();
                ResetAlert(AlertType.HDG, "");
            }
        }

        /// <summary>
        /// This method restes all the flags and indicator lights in the the HDG receiver for when an invalid reading is recieved
        /// </summary>
        private void InvalidReading()
        {
            IsReceiving = false;
            if (Heading != null)
            {
                Heading.TrafficLight = TrafficLight.Red;
            }
        }

        private void ValidReadingReset()
        {
            // Without an active INS receiver the reading is accepted as is. With one, the heading
            // is accepted only if the INS reports HDG integrity Passed and plausibility Yes.
            bool okFromIns = true;
            if(InstrumentPanel.TheInstrumentPanel.INSReceiver != null && InstrumentPanel.TheInstrumentPanel.INSReceiver.IsActive)
            {
                okFromIns =  InstrumentPanel.TheInstrumentPanel.INSReceiver.IntegrityHDG == NSRIngerity.Passed && InstrumentPanel.TheInstrumentPanel.INSReceiver.PlausiblityHDG == NSRPlausibility.Yes;
            }

            // When the INS rejects the heading, the timeout is not reset and the traffic light
            // stays as it was, so the signal timeout can still fire.
            if(okFromIns)
            {
                IsReceiving = true;
                ResetTimeOut();

                if (IsCRCCheckEnabled)
                {
                    // Green only when checksums are verified; otherwise amber.
                    Heading.TrafficLight = TrafficLight.Green;
                }
                else
                {
                    Heading.TrafficLight = TrafficLight.Amber;
                }
            }
        }

        public IHeading Heading
        {
            get;
            private set;
        }
    }
}
