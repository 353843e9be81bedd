/*
 * Handles one GNSS input. Each incoming line is filtered, checksum-checked, parsed and dispatched
 * by sentence type. Position sentences become fix objects that pass through quality, jump and INS
 * checks, and the outcome is shown as traffic lights and cautions. lastFix holds the last accepted
 * fix, while COG and SOG come from RMC or VTG and are written under one lock. A VTG timer, created
 * by the first VTG sentence and restarted by each later one, raises a caution when VTG stops
 * arriving, and GetRMCMessage rebuilds an RMC sentence from the stored fix, COG and SOG.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Exec;
using NMEA;
using Quamero.Data.IHO;
using System;
using System.Linq;
using System.Timers;

namespace Drasavo.IO.NMEA.Instruments
{
    public class GPSReceiver : AbstractSignalTimeOutReceiver
    {
        /// <summary>
        /// Created on the first VTG sentence, so it is null until then.
        /// </summary>
        private Timer vtgTimer;
        /// <summary>
        /// Written by UpdateSensor and AcceptFix. AcceptFix sets it to null after five rejected
        /// jumps in a row.
        /// </summary>
        private IFix lastFix;
        /// <summary>
        /// Carries over between fixes. It counts consecutive position jumps plus INS failures, and
        /// a fix is accepted only when it ends at zero.
        /// </summary>
        private int errorCount;
        private double cog;
        public string cogType;
        private double sog;
        private string sogtype;
        private readonly object _Lock = new object();

        /// <summary>
        /// With immediateMode set, DataReceived calls DoUpdate after each handled GNSS sentence.
        /// </summary>
        public GPSReceiver(int id, string name, int signalTimeOut, string ignoreList, bool immediateMode = false)
            : base(name, signalTimeOut, null, ignoreList, immediateMode)
        {
            Name = name;
            ID = id;
            // ID must already be set here, because IsPrimary compares RouterConfig.PrimaryGnss
            // with ID.
            NmeaSensor sensor = IsPrimary ? NmeaSensor.GNSS : NmeaSensor.GNSS2;
            if (sensor == NmeaSensor.GNSS)
            {
                CreateDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.GPSRemoteEnabled, sensor);
            }
            else if (sensor == NmeaSensor.GNSS2)
            {
                CreateDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.GPS2RemoteEnabled, sensor);
            }
            Device.InitialiseConnection();
            Device.OnDataRecieved += DataReceived;
            IsTrueNorth = true;
            IsMetric = false;
            IsVTGAvaialble = false;
            // Because IsVTGAvaialble starts false, the first VTG sentence creates the timer. The
            // light stays red until a VTG sentence is accepted with CRC checking on.
            VTGLight = TrafficLight.Red; //Switch off to begin with.
        }

        /// <summary>
        /// Returns an empty string when no fix is stored. lastFix is read once into a local because
        /// AcceptFix can set it to null.
        /// </summary>
        public string GetRMCMessage()
        {
            string result = string.Empty;
            IFix fix = lastFix;
            if (fix != null)
            {
                string timeUTC = string.Format("{0:HHmmss.ff}", fix.TimeStamp);
                // Status is always "A" and the magnetic variation is always 0 W. The date is
                // today's UTC date, not the date of the fix.
                string positionFix = "A";
                string latitude = fix.GeogPosition.LatitudeAs61162Format;
                string north = string.Empty;
                if (fix.GeogPosition.IsNorth)
                {
                    north = "N";
                }
                else
                {
                    north = "S";
                }
                string longitude = fix.GeogPosition.LongitudeAs61162Format;
                string east = string.Empty;
                if (fix.GeogPosition.IsEast)
                {
                    east = "E";
                }
                else
                {
                    east = "W";
                }
                double speedKnots = sog;
                // Speed and course keep at most one decimal, so 12.34 becomes "12.3" and 12.0
                // becomes "12".
                string sogString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}", speedKnots);
                double cogTrue = cog;
                string cogString = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}", cogTrue);
                string date = string.Format("{0:ddMMyy}", DateTime.UtcNow.Date);
                double magVariationTrue = 0;
                string magvartrue = "W";
                string intergiryfactor = "A";
                // A missing mode defaults to "A" and a missing navigational status defaults to
                // "S".
                if (fix.Mode != null)
                {
                    intergiryfactor = fix.Mode;
                }
                string navstatus = "S";
                if (fix.NavigationalStatus != null)
                {
                    navstatus = fix.NavigationalStatus;
                }
                result = string.Format("$GPRMC,{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12}", timeUTC, positionFix, latitude, north, longitude, east, sogString, cogString, date, magVariationTrue, magvartrue, intergiryfactor, navstatus);
                result = NmeaHelper.AddChecksum(result);
            }
            return result;
        }

        public void Update(ManualFixingDevice manudalFixingDevice)
        {
        }

        /// <summary>
        /// Takes any IFix reading as the new last fix without the jump and INS checks that
        /// AcceptFix applies. Readings that are not IFix are ignored.
        /// </summary>
        public override void UpdateSensor(ISensorReading reading)
        {
            IFix fixPosition = reading as IFix;
            if (fixPosition != null)
            {
                lastFix = fixPosition;
                IsReceiving = true;
                ResetTimeOut();
                ClearQualityIndicatorCaution("");
            }
        }

        public bool HasCOG { get; set; } = true;

        public bool IsVTGAvaialble { get; set; }

        /// <summary>
        /// Needs vtgTimer, which InitialiseVTG creates. Stopping and starting restarts the full
        /// countdown, so the lost-VTG caution fires only after a whole interval without VTG.
        /// </summary>
        public void VTGReset()
        {
            IsVTGAvaialble = true;
            ResetAlert(AlertType.VTGLost, "VTG");
            vtgTimer.Stop();
            vtgTimer.Start();
        }

        private void InitialiseVTG()
        {
            // Runs once, because both this method and VTGReset set IsVTGAvaialble and nothing here
            // clears it.
            if (!IsVTGAvaialble)
            {
                // SignalTimeOut is in seconds, so 5 gives a 5000 ms interval. AutoReset repeats
                // the caution every interval until VTGReset restarts the count.
                vtgTimer = new Timer(SignalTimeOut * 1000); // ceate a new instance of the timer and initalise it
                vtgTimer.Elapsed += VTGTimer_Elapsed; // declare it elapsed event 
                vtgTimer.AutoReset = true; // ensure timer will be reset
                vtgTimer.Start(); // start the timer
                IsVTGAvaialble = true;
            }
        }

        /// <summary>
        /// Runs on a System.Timers thread-pool thread, not on the thread that handles incoming
        /// data.
        /// </summary>
        private void VTGTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            VTGLight = TrafficLight.Red;
            SetCaution(AlertType.VTGLost, "VTG", "COG / SOG data connection lost (VTG sentence).");
        }

        public int ID { get; private set; }

        /// <summary>
        /// Keyed on ID rather than IsPrimary. ID 1 uses the GNSS alarm priority and every other ID
        /// uses the GNSS2 one, whichever receiver is primary.
        /// </summary>
        public override int GetPriority()
        {
            if (ID == 1)
            {
                return InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSSAlarmPriority;
            }
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSS2AlarmPriority;
        }

        /// <summary>
        /// As in GetPriority, ID 1 selects the GNSS setting and any other ID selects the GNSS2
        /// setting.
        /// </summary>
        public override bool GetCRCCheck()
        {
            if (ID == 1)
            {
                return InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSSCrcEnabled;
            }
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.GNSS2CrcEnabled;
        }

        /// <summary>
        /// Passed to every fix built in DataReceived. These default to 0 and are not set in this
        /// class.
        /// </summary>
        public double OffsetFwdAft { get; set; }

        public double OffsetCentre { get; set; }

        public static string[] AcceptedModes = { "A", "D", "P", "F", "R" }; //Standard ones from NMEA. Also R and F are dGPS.

        /// <summary>
        /// Checked only for PPP fixes from GNS and RMC, whose navigational status must be one of
        /// these values to pass the quality test.
        /// </summary>
        public static string[] AcceptedStatus = { "V", "S", "C", "U" }; //Offically S, C and V but UKOOA P2170 spec uses "U" too

        /// <summary>
        /// Re-read on every access, so changing PrimaryGnss switches which configured offsets the
        /// next fixes use.
        /// </summary>
        public bool IsPrimary
        {
            get
            {
                return InstrumentPanel.TheInstrumentPanel.RouterConfig.PrimaryGnss == ID;
            }
        }

        public string Name { get; private set; }

        /// <summary>
        /// Unassigned makes the fix constructors skip their status checks, and it turns every
        /// accepted fix red.
        /// </summary>
        public AlertPriority AlertPriority { get; set; }

        public IFix LastFix
        {
            get
            {
                return lastFix;
            }
        }

        /// <summary>
        /// Returns true only when errorCount is zero after this call. A missing position or one
        /// outside the latitude and longitude limits leaves lastFix and errorCount unchanged and is
        /// rejected; a fix that the INS check rejects leaves lastFix unchanged.
        /// </summary>
        private bool AcceptFix(IFix fix, string sentenceID)
        {
            // Latitude must lie strictly inside ±90, while longitude may equal ±180.
            if (fix.GeogPosition != null && fix.GeogPosition.Latitude > -90 && fix.GeogPosition.Latitude < 90
                && fix.GeogPosition.Longitude >= -180 && fix.GeogPosition.Longitude <= 180)
            {
                IFix previousFix = lastFix;
                double distance = 0;
                // Identical positions skip GCDistTo and count as distance 0.
                if (lastFix != null)
                {
                    if (!lastFix.GeogPosition.Equals(fix.GeogPosition))
                    {
                        distance = lastFix.GeogPosition.GCDistTo(fix.GeogPosition);
                    }
                }
                // The first fix, or the first after a reset, is taken without a jump check. Later,
                // a move of 10 or more in GCDistTo units is a jump, measured from the last
                // accepted fix. Five jumps in a row clear lastFix, so the sixth fix becomes a new
                // starting point. INS failures add to the same count, so fewer jumps can then
                // reach five.
                if (lastFix == null)
                {
                    lastFix = fix;
                    errorCount = 0;
                }
                else if (distance < 10)
                {
                    lastFix = fix;
                    errorCount = 0;
                }
                else
                {
                    errorCount++;
                    if (errorCount >= 5)
                    {
                        lastFix = null;
                    }
                }
                // When an active INS reports GNSS integrity or plausibility not passed, the count
                // goes up so this fix is rejected, and if it was stored above the previous fix is
                // put back.
                if (InstrumentPanel.TheInstrumentPanel.INSReceiver != null)
                {
                    if (InstrumentPanel.TheInstrumentPanel.INSReceiver.IsActive)
                    {
                        if (InstrumentPanel.TheInstrumentPanel.INSReceiver.IntegrityGNSS != NSRIngerity.Passed)
                        {
                            errorCount++;
                        }
                        if (InstrumentPanel.TheInstrumentPanel.INSReceiver.PlausiblityGNSS != NSRPlausibility.Yes)
                        {
                            errorCount++;
                        }
                    }
                }
                if (errorCount != 0 && lastFix == fix)
                {
                    lastFix = previousFix;
                }
            }
            else
            {
                return false;
            }
            bool result = errorCount == 0;
            if (result)
            {
                IsReceiving = true;
                ResetTimeOut();
                ClearQualityIndicatorCaution(sentenceID);
            }
            return result;
        }

        public double COG
        {
            get
            {
                return this.cog;
            }
            set
            {
                SetCOG(value);
            }
        }

        /// <summary>
        /// Each setter takes _Lock, but the getters read the fields without it.
        /// </summary>
        private void SetCOG(double value)
        {
            lock (_Lock)
            {
                this.cog = value;
            }
        }

        public string COGType
        {
            get
            {
                return this.cogType;
            }
            set
            {
                SetCOGType(value);
            }
        }

        private void SetCOGType(string value)
        {
            lock (_Lock)
            {
                this.cogType = value;
            }
        }

        public double SOG
        {
            get
            {
                return this.sog;
            }
            set
            {
                SetSOG(value);
            }
        }

        private void SetSOG(double value)
        {
            lock (_Lock)
            {
                this.sog = value;
            }
        }

        public string SOGType
        {
            get
            {
                return this.sogtype;
            }
            set
            {
                SetSOGType(value);
            }
        }

        private void SetSOGType(string value)
        {
            lock (_Lock)
            {
                this.sogtype = value;
            }
        }

        public TrafficLight VTGLight { get; set; }

        private void DataReceived(PortMessage msg)
        {
            try
            {
                // Characters 3 to 5 of the first field give the sentence type, so "$GPGLL" gives
                // "GLL". A first field shorter than six characters throws, and the catch below
                // drops it.
                string messageIdentifier = msg.Split[0].Substring(3, 3);
                if (NmeaHelper.IsInIgnoreList(msg.Split[0]))
                {
                    return;
                }
                // Only sentence types listed in NmeaHelper.StringsGNSS are handled. Others are
                // ignored, with no alerts and no DoUpdate.
                if (NmeaHelper.StringsGNSS.Contains(messageIdentifier))
                {
                    if (NmeaHelper.ValidateCheckSum(msg.Message, IsCRCCheckEnabled))
                    {
                        // After the checksum step passes, the CRC caution is cleared only when CRC
                        // checking is enabled. When checking is disabled, the caution is raised
                        // instead.
                        if (IsCRCCheckEnabled)
                        {
                            ClearCautionCRC();
                        }
                        else
                        {
                            RaiseCautionCRC();
                        }
                        NMEAStandardSentence sentence = (NMEAStandardSentence)NMEAParser.Parse(msg.Message);
                        if (sentence != null)
                        {
                            // A successful parse clears the incorrect-NMEA caution, and a null
                            // parse result raises it further down.
                            ResetAlert(AlertType.InCorrectNMEA);
                            switch (sentence.SentenceID)
                            {
                                case SentenceIdentifiers.DTM:
                                    DTM = new DTM(sentence, this);
                                    break;

                                case SentenceIdentifiers.GLL:
                                    GLLFix fix = new GLLFix(sentence, IsPrimary, OffsetCentre, OffsetFwdAft, AlertPriority);
                                    // GLL accepts a null quality or any quality containing "GPS",
                                    // so "DGPS" passes and "No Fix" fails. After that, the
                                    // receiver status must be "Valid".
                                    if (fix.FixQuality == null || fix.FixQuality.Contains("GPS")) // GLL is a GNSS no other.
                                    {
                                        if (fix.RecieverStatus == "Valid")
                                        {
                                            if (AcceptFix(fix, sentence.SentenceID.ToString()))
                                            {
                                                // After acceptance LastFix is this same fix, so its
                                                // FixSource of "GNSS" is replaced by the receiver
                                                // name.
                                                LastFix.FixSource = Name;
                                                // Green needs both CRC checking and an assigned
                                                // priority. For example, CRC off or an unassigned
                                                // priority gives red even for an accepted fix.
                                                if (IsCRCCheckEnabled && AlertPriority != AlertPriority.Unassigned)
                                                {
                                                    fix.TrafficLight = TrafficLight.Green;
                                                }
                                                else
                                                {
                                                    fix.TrafficLight = TrafficLight.Red;
                                                }
                                            }
                                            else
                                            {
                                                InvalidReading(fix, sentence.SentenceID.ToString());

                                            }
                                        }
                                        else
                                        {
                                            BadQuality(fix, sentence.SentenceID.ToString());
                                        }
                                    }
                                    else
                                    {
                                        BadQuality(fix, sentence.SentenceID.ToString());
                                    }
                                    break;
                                case SentenceIdentifiers.GNS:
                                    IFix gnsFix = new GNSFix(sentence, IsPrimary, OffsetCentre, OffsetFwdAft, this, AlertPriority);
                                    // GPS and DGPS pass whatever their status, while PPP passes
                                    // only with a status in AcceptedStatus. A null FixQuality,
                                    // left when GNSFix threw early, throws here, and the catch
                                    // drops the sentence.
                                    if (gnsFix.FixQuality.Contains("GPS") || (gnsFix.FixQuality.Contains("PPP") && AcceptedStatus.ToList().Contains(gnsFix.NavigationalStatus)))
                                    {
                                        if (AcceptFix(gnsFix, sentence.SentenceID.ToString()))
                                        {
                                            LastFix.FixSource = Name;
                                            if (IsCRCCheckEnabled && AlertPriority != AlertPriority.Unassigned)
                                            {
                                                // Statuses S and V give green and clear the quality
                                                // caution. Any other status, including C or U that
                                                // passed the PPP check, turns red and raises that
                                                // caution.
                                                if (String.Equals(gnsFix.NavigationalStatus, "S"))
                                                {
                                                    gnsFix.TrafficLight = TrafficLight.Green;

                                                    ClearQualityIndicatorCaution(SentenceIdentifiers.GNS.ToString());
                                                }
                                                else if (String.Equals(gnsFix.NavigationalStatus, "V"))
                                                {
                                                    gnsFix.TrafficLight = TrafficLight.Green;
                                                    ClearQualityIndicatorCaution(SentenceIdentifiers.GNS.ToString());
                                                }
                                                else
                                                {
                                                    gnsFix.TrafficLight = TrafficLight.Red;
                                                    RaiseQualityIndicatorCaution(SentenceIdentifiers.GNS.ToString());
                                                }
                                            }
                                            else
                                            {
                                                gnsFix.TrafficLight = TrafficLight.Red;
                                            }
                                        }
                                        else
                                        {
                                            InvalidReading(gnsFix, sentence.SentenceID.ToString());
                                        }
                                    }
                                    else
                                    {
                                        BadQuality(gnsFix, sentence.SentenceID.ToString());
                                    }
                                    break;
                                case SentenceIdentifiers.GGA:
                                    IFix ggaFix = new GGAFix(sentence, IsPrimary, OffsetCentre, OffsetFwdAft, this, AlertPriority);
                                    // GGA uses the same quality test without the navigational
                                    // status check.
                                    if (ggaFix.FixQuality.Contains("GPS") || ggaFix.FixQuality.Contains("PPP"))
                                    {
                                        if (AcceptFix(ggaFix, sentence.SentenceID.ToString()))
                                        {
                                            LastFix.FixSource = Name;
                                            if (IsCRCCheckEnabled && AlertPriority != AlertPriority.Unassigned)
                                            {
                                                ggaFix.TrafficLight = TrafficLight.Green;
                                            }
                                            else
                                            {
                                                ggaFix.TrafficLight = TrafficLight.Red;
                                            }
                                        }
                                        else
                                        {
                                            InvalidReading(ggaFix, sentence.SentenceID.ToString());
                                        }
                                    }
                                    else
                                    {
                                        BadQuality(ggaFix, sentence.SentenceID.ToString());
                                    }
                                    break;
                                case SentenceIdentifiers.RMC:
                                    RMCFix rmcFix = new RMCFix(sentence, IsPrimary, OffsetCentre, OffsetFwdAft, AlertPriority);
                                    if (rmcFix.FixQuality.Contains("GPS") || (rmcFix.FixQuality.Contains("PPP") && AcceptedStatus.ToList().Contains(rmcFix.NavigationalStatus)))
                                    {
                                        if (AcceptFix(rmcFix, sentence.SentenceID.ToString()))
                                        {
                                            LastFix.FixSource = Name;
                                            // COG and SOG are taken from RMC only once its
                                            // position is accepted, and a later VTG that the INS
                                            // allows overwrites them.
                                            COG = rmcFix.COG;
                                            COGType = "° (true)";
                                            SOG = rmcFix.SOG;
                                            SOGType = "kn";
                                            if (IsCRCCheckEnabled && AlertPriority != AlertPriority.Unassigned)
                                            {
                                                if (String.Equals(rmcFix.NavigationalStatus, "S"))
                                                {
                                                    rmcFix.TrafficLight = TrafficLight.Green;

                                                    ClearQualityIndicatorCaution(SentenceIdentifiers.RMC.ToString());
                                                }
                                                else if (String.Equals(rmcFix.NavigationalStatus, "V"))
                                                {
                                                    rmcFix.TrafficLight = TrafficLight.Green;
                                                    ClearQualityIndicatorCaution(SentenceIdentifiers.RMC.ToString());
                                                }
                                                else
                                                {
                                                    rmcFix.TrafficLight = TrafficLight.Red;
                                                    RaiseQualityIndicatorCaution(SentenceIdentifiers.RMC.ToString());
                                                }
                                            }
                                            else
                                            {
                                                rmcFix.TrafficLight = TrafficLight.Red;
                                            }
                                        }
                                        else
                                        {
                                            InvalidReading(rmcFix, sentence.SentenceID.ToString());
                                        }
                                    }
                                    else
                                    {
                                        BadQuality(rmcFix, sentence.SentenceID.ToString());
                                    }
                                    break;
                                case SentenceIdentifiers.VTG:
                                    VTG vtg = new VTG(sentence);
                                    // AcceptVTG always restarts the VTG timer, and stores COG and
                                    // SOG only when it accepts the sentence.
                                    if (AcceptVTG(vtg))
                                    {

                                        // A mode outside VTG.AcceptStrings keeps the COG and SOG
                                        // that were just stored but turns the light red. An empty
                                        // mode raises a caution and any other mode raises a
                                        // warning.
                                        if (VTG.AcceptStrings.Contains(vtg.Mode))
                                        {
                                            ResetAlert(AlertType.VTG, "VTG");
                                            if (IsCRCCheckEnabled)
                                            {
                                                VTGLight = TrafficLight.Green;
                                            }
                                            else
                                            {
                                                VTGLight = TrafficLight.Red;
                                            }
                                        }
                                        else
                                        {
                                            if (string.IsNullOrEmpty(vtg.Mode))
                                            {
                                                VTGLight = TrafficLight.Red;
                                                SetCaution(AlertType.VTG, "VTG", "Invalid COG / SOG detected (no mode indicator).");
                                            }
                                            else
                                            {
                                                VTGLight = TrafficLight.Red;
                                                SetWarning(AlertType.VTG, "VTG", "Invalid COG / SOG detected (VTG sentence rejected).");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // An INS rejection only turns the light red. COG, SOG and
                                        // the existing VTG alerts are left as they were.
                                        VTGLight = TrafficLight.Red;
                                    }
                                    break;
                                case SentenceIdentifiers.ZDA:
                                    ZDA = new ZDA(sentence);
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            SetCaution(AlertType.InCorrectNMEA);
                        }
                    }
                    else
                    {
                        RaiseCautionCRC();
                    }
                    // Runs for every handled GNSS sentence type, including ones whose checksum
                    // failed or whose parse returned null.
                    if (ImmediateMode)
                    {
                        DoUpdate();
                    }
                }
            }
            catch
            {
                //To maintain stable functioning
            }
        }

        /// <summary>
        /// Used for fixes that AcceptFix rejected, while BadQuality below is used for fixes that
        /// failed the quality or status test. Both turn the fix red but raise different cautions.
        /// </summary>
        private void InvalidReading(IFix fix,string sentenceID)
        {
            fix.TrafficLight = TrafficLight.Red;
            RaiseInvalidSensorCaution(sentenceID);
        }

        private void BadQuality(IFix fix, string sentenceID)
        {
            fix.TrafficLight = TrafficLight.Red;
            RaiseQualityIndicatorCaution(sentenceID);
        }

        /// <summary>
        /// Returns false when an active INS reports VTG integrity or plausibility not passed, and
        /// then leaves COG and SOG unchanged. This local errorCount hides the field and does not
        /// affect fix acceptance.
        /// </summary>
        private bool AcceptVTG(VTG vtg)
        {
            // InitialiseVTG must run before VTGReset, which restarts vtgTimer and would otherwise
            // find it null on the first VTG sentence.
            InitialiseVTG();
            int errorCount = 0;
            if (InstrumentPanel.TheInstrumentPanel.INSReceiver != null)
            {
                if (InstrumentPanel.TheInstrumentPanel.INSReceiver.IsActive)
                {
                    if (InstrumentPanel.TheInstrumentPanel.INSReceiver.IntegrityVTG != NSRIngerity.Passed)
                    {
                        errorCount++;
                    }
                    if (InstrumentPanel.TheInstrumentPanel.INSReceiver.PlausiblityVTG != NSRPlausibility.Yes)
                    {
                        errorCount++;
                    }
                }
            }
            // The timer restarts even when the INS rejects the sentence, so the lost-VTG caution
            // tracks whether VTG arrives, not whether it is accepted.
            VTGReset();
            if (errorCount == 0)
            {
                COG = vtg.TrackMadeGood; COGType = "° (true)";
                SOG = vtg.GroundSpeedKnots; SOGType = "kn";
            }
            return errorCount == 0;
        }

        public bool IsMetric { get; set; }

        public bool IsTrueNorth { get; set; }

        public IZDA ZDA { get; set; }

        public IDTM DTM { get; set; }
    }
}
