/*
 * Receives AIS sentences over UDP multicast, validates and decodes them, and feeds the results
 * into an AISTracker that holds the vessel targets. Data arrives through the device's event
 * handler or InjectPortMessage. It is split into lines, checksum-checked, reassembled from
 * fragments and dispatched by message type. Position reports go to the tracker, while voyage,
 * safety and static-data messages only enrich targets it already holds. A timer callback runs the
 * tracker's target processing on a background task. Own-ship (VDO) data can be re-sent as GNS,
 * VTG, HDT and ROT sentences, and an own-ship VSD sentence can be transmitted out through the same
 * device.
 */
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AIS;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.Quamero;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Drasavo.IO.NMEA.Instruments
{
    public class AISReciever : AbstractReceiver
    {
        /// <summary>
        /// Shared parser helper that recognises AIS sentence identifiers and validates each line's
        /// checksum; AddChecksum builds its own instance instead of using this one.
        /// </summary>
        public NmeaHelper NmeaHelper { get; private set; }
        /// <summary>
        /// Builds the tracker before the device, because every dispatched message reaches it. The
        /// multicast group comes from the router configuration: the remote address when
        /// AisRemoteEnabled is set, otherwise the local one, both on port 9030. The data handler is
        /// attached after InitialiseConnection.
        /// </summary>
        public AISReciever(string name, int targetLostSeconds, AlarmHandling.IAlertMonitor monitor, IFixHandler getFix = null) : base(name, 6000)
        {
            NmeaHelper = new NmeaHelper();

            AISTracker = new AISTracker("AIS Vessel Tracker", targetLostSeconds, monitor, getFix);
            if (InstrumentPanel.TheInstrumentPanel.RouterConfig.AisRemoteEnabled)
            {
                Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.RemoteMulticastAddress, 9030, 1000, false);
            }
            else
            {
                Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9030, 1000, false);
            }

            Device.InitialiseConnection();
            Device.OnDataRecieved += DataRecieved;
        }

        /// <summary>
        /// Does nothing while PerformanceTuner.CanProcessAIS is false. Otherwise Process runs on a
        /// new task, so the timer thread only schedules the work and does not wait for it.
        /// </summary>
        public override void TimerCallBack(object state)
        {
            try
            {
                if (PerformanceTuner.CanProcessAIS)
                {
                    TaskFactory tf = new TaskFactory(TaskCreationOptions.PreferFairness, TaskContinuationOptions.None);
                    tf.StartNew(() => Process());
                }
            }
            catch (Exception x)
            { new ExceptionHandler(x); };
        }

        public override void ShutDown()
        {
            AISTracker.ShutDown();
            base.ShutDown();

        }

        private void Process()
        {
            AISTracker.ProcessTargets(DateTime.UtcNow);
            DoUpdate();
            AISTracker.DoUpdate();
        }

        public override int GetPriority()
        {
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.AisAlarmPriority;
        }

        /// <summary>
        /// Returns false while no instrument panel exists, so checksum checking stays off until the
        /// panel and its configuration are available.
        /// </summary>
        public override bool GetCRCCheck()
        {
            return InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouterConfig.AisCrcEnabled;
        }

        /// <summary>
        /// Set once by the constructor; Process, ShutDown and ProcessMessage all go through it.
        /// </summary>
        public AISTracker AISTracker { get; private set; } = null;

        /// <summary>
        /// Builds a VSD sentence from the given voyage data and sends it on the receive device.
        /// Only ship types 2, 4 and those above 6 carry the cargo digit: shipType 7 with cargo
        /// category 3 gives the type field "73", while shipType 5 gives "5" alone.
        /// </summary>
        public void TransmitOwnshipUpdate(int shipType, CargoCategory cargoCat, NavigationStatus navStatus, int shipDraft, string destination, DateTime? ETA)
        {
            string typeCargo = shipType.ToString();
            if (shipType > 6 || shipType == 2 || shipType == 4)
            {
                typeCargo = string.Format("{0}{1}", shipType.ToString(), ((int)cargoCat).ToString());
            }
            string etaHour = null;
            string etaMinutes = null;
            string etaMonth = null;
            // Without an ETA the three time fields stay null, which string.Format writes as empty
            // fields. With an ETA of 14:05 on day 9 of month 3 they become "140500.00", "9" and
            // "3".
            if (ETA.HasValue)
            {
                etaHour = string.Format("{0}{1}00.00", ETA.Value.Hour.ToString("00"), ETA.Value.Minute.ToString("00"));
                etaMinutes = ETA.Value.Day.ToString();
                etaMonth = ETA.Value.Month.ToString();
            }

            // The talker comes from RouterConfig.Src, and the third and last data fields are fixed
            // at 0. The result gets its checksum and line ending before it is sent.
            string s = string.Format("${0}VSD,{1},{2},{3},{4},{5},{6},{7},{8},{9}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, typeCargo, shipDraft, 0, destination, etaHour, etaMinutes, etaMonth, ((int)navStatus).ToString(), 0);
            s = AddChecksum(s);
            if(!string.IsNullOrEmpty(s))
            {
                Device.SendMessage(s);
            }
        }

        /// <summary>
        /// Returns the input unchanged, followed by '*', the checksum and a line ending. The
        /// checksum is computed on a copy with line-ending characters trimmed and the first
        /// character dropped. A checksum of 10 is written as "0A", so the sentence ends "...,0*0A"
        /// plus a newline.
        /// </summary>
        private string AddChecksum(string inStr)
        {
            // The checksum covers all the text after the leading '$'.
            char[] ss = Environment.NewLine.ToCharArray();
            string n = inStr.Trim(ss);
            n = n.Substring(1);
            NmeaHelper nmaHelper = new NmeaHelper();
            int checkSum = nmaHelper.GetCheckSum(n);
            // The checksum is formatted as two hex digits.
            string s1 = checkSum.ToString("X2");

            return string.Format("{0}*{1}{2}", inStr, s1, Environment.NewLine);
        }

        /// <summary>
        /// Feeds a message from another source through the same validation and dispatch path used
        /// for data from the multicast device.
        /// </summary>
        public void InjectPortMessage(PortMessage msg)
        {
            DataRecieved(msg);
        }

        /// <summary>
        /// Handles one received block, which may hold several sentences separated by line endings.
        /// Only blocks whose first field is a known AIS sentence identifier are examined.
        /// </summary>
        private void DataRecieved(PortMessage msg)
        {
            try
            {            
                if (NmeaHelper.StringsAIS.Contains(msg.Split[0]))
                {
                    char[] cc = Environment.NewLine.ToCharArray();
                    // RemoveEmptyEntries drops the blank pieces left between CR and LF, so each
                    // string is one sentence.
                    string[] aiss = msg.Message.Split(cc, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string s in aiss)
                    {
                        // A line that fails validation raises the CRC caution and is skipped. A
                        // line that passes still raises it when CRC checking is disabled, and
                        // clears it only when checking is enabled.
                        if (NmeaHelper.ValidateCheckSum(s, IsCRCCheckEnabled))
                        {
                            if (IsCRCCheckEnabled)
                            {
                                ClearCautionCRC();
                            }
                            else
                            {
                                RaiseCautionCRC();
                            }

                            // A decodable message clears the incorrect-NMEA alert; one that fails
                            // decoding sets it as a caution.
                            AISMsg aisMsg = new AISMsg(s);
                            if (aisMsg != null && aisMsg.IsValidMessage)
                            {
                                ResetAlert(AlarmHandling.AlertType.InCorrectNMEA);
                                // Own-ship (AIVDO) messages are tracked like any other. When
                                // OwnShipAisEnabled is set, their navigational block is also
                                // re-sent as GNS, VTG, HDT and ROT sentences, each wrapped by
                                // TagBlockHelper.EncodeLocal and sent through the router's TGTD
                                // channel.
                                if (aisMsg.AISMsgProtocol == AISMsgProtocol.AIVDO)
                                {
                                    ProcessCompleteMessage(aisMsg);
                                    if (InstrumentPanel.TheInstrumentPanel.RouterConfig.OwnShipAisEnabled)
                                    {
                                        string message = GetGNSMessage(aisMsg);
                                        string s1 = new TagBlockHelper().EncodeLocal(message, true);
                                        InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.TGTD.SendMessage(s1);

                                        message = GetVTGMessage(aisMsg);
                                        s1 = new TagBlockHelper().EncodeLocal(message, true);
                                        InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.TGTD.SendMessage(s1);

                                        message = GetHDTMessage(aisMsg);
                                        s1 = new TagBlockHelper().EncodeLocal(message, true);
                                        InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.TGTD.SendMessage(s1);

                                        message = GetRotMessage(aisMsg);
                                        s1 = new TagBlockHelper().EncodeLocal(message, true);
                                        InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.TGTD.SendMessage(s1);
                                    }
                                }
                                else
                                {
                                    ProcessCompleteMessage(aisMsg);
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
            }
            catch
            {}
        }

        /// <summary>
        /// Fills the position fields of a GNS sentence. Latitude and longitude go in as magnitudes
        /// with their hemisphere letters, so latitude -33.5 becomes 33.5 with "S", and longitude
        /// 151.2 stays 151.2 with "E". The mode field is "A", index 12 is "S", and every other
        /// field is left null.
        /// </summary>
        public string GetGNSMessage(AISMsg aisMsg)
        {
            object[] arg = new object[13];
            arg[0] = DateTime.UtcNow;
            arg[1] = Math.Abs(aisMsg.CommonNavigationalBlock.Latitude);
            arg[2] = aisMsg.CommonNavigationalBlock.Latitude < 0 ? "S" : "N";
            arg[3] = Math.Abs(aisMsg.CommonNavigationalBlock.Longitude);
            arg[4] = aisMsg.CommonNavigationalBlock.Longitude < 0 ? "W" : "E";
            arg[5] = "A";
            arg[12] = "S";
            return global::NMEA.NMEAParser.BuildSentence(global::NMEA.TalkerIdentifiers.GN, global::NMEA.SentenceIdentifiers.GNS, arg);
        }

        /// <summary>
        /// Builds a VTG sentence from the course and speed over ground. The second course and
        /// second speed fields are fixed at 0, and the mode field is "A".
        /// </summary>
        public string GetVTGMessage(AISMsg aisMsg)
        {
            object[] arg = new object[9];
            arg[0] = aisMsg.CommonNavigationalBlock.COG;
            arg[1] = "T";
            arg[2] = 0d;
            arg[3] = "T";
            arg[4] = aisMsg.CommonNavigationalBlock.SpeedOverGround;
            arg[5] = "nk/h";
            arg[6] = 0d;
            arg[7] = "Km/h";
            arg[8] = "A";
            return global::NMEA.NMEAParser.BuildSentence(global::NMEA.TalkerIdentifiers.GN, global::NMEA.SentenceIdentifiers.VTG, arg);
        }

        public string GetHDTMessage(AISMsg aisMsg)
        {
            object[] arg = new object[2];
            arg[0] = (double)aisMsg.CommonNavigationalBlock.HeadingTrue;
            arg[1] = "T";
            return global::NMEA.NMEAParser.BuildSentence(global::NMEA.TalkerIdentifiers.HE, global::NMEA.SentenceIdentifiers.HDT, arg);
        }

        /// <summary>
        /// Builds a ROT sentence with the reported rate of turn and status "A".
        /// </summary>
        public string GetRotMessage(AISMsg aisMsg)
        {
            object[] arg = new object[2];
            arg[0] = aisMsg.CommonNavigationalBlock.RateOfTurn;
            arg[1] = "A";
            return global::NMEA.NMEAParser.BuildSentence(global::NMEA.TalkerIdentifiers.TI, global::NMEA.SentenceIdentifiers.ROT, arg);
        }

        /// <summary>
        /// Only a message marked as fragment 1 of 1 goes straight to ProcessMessage; anything else
        /// goes through reassembly.
        /// </summary>
        private void ProcessCompleteMessage(AISMsg aisMsg)
        {
            if (aisMsg.FragmentNumber == 1 && aisMsg.FragmentCount == 1)
            {
                ProcessMessage(aisMsg);
            }
            else
            {
                ProcessMessageFragment(aisMsg);
            }
        }

        /// <summary>
        /// Holds the multi-part message being assembled. Fragment 1 replaces it and later fragments
        /// are combined into it. One slot serves every source, so the parts of one message have to
        /// arrive in order and not mixed with another message's parts.
        /// </summary>
        AISMsg fragment=null;

        /// <summary>
        /// For a three-part message, part 1 becomes the held fragment and part 2 is combined into
        /// it. Part 3 is combined, and then the whole message is processed. A fragment number above
        /// the count is ignored.
        /// </summary>
        private void ProcessMessageFragment(AISMsg aisMsg)
        {

            if (aisMsg.FragmentNumber <= aisMsg.FragmentCount)
            {
                if (aisMsg.FragmentNumber == 1)
                {
                    fragment = aisMsg;
                }
                else
                {
                    fragment.Combine(aisMsg);
                }
                
            }

            if (aisMsg.FragmentNumber == aisMsg.FragmentCount)
            {
                ProcessMessage(fragment);
            }
        }

        /// <summary>
        /// Position-type messages are handed to AISTracker.Track. Types 5, 12, 14 and 24 only
        /// update a target already held with the same MMSI, so they are dropped when no such target
        /// exists. Any other type falls through the switch unhandled, after the incorrect-NMEA
        /// alert is reset.
        /// </summary>
        private void ProcessMessage(AISMsg aisMsg)
        {
            try
            { 
                AISTarget target = null;
                ResetAlert(AlarmHandling.AlertType.InCorrectNMEA);
                switch (aisMsg.AISMsgType)
                {
                    case AISMsgType.Type01: //Position report (Class A)					
                    case AISMsgType.Type02: //Position report (Class A)
                    case AISMsgType.Type03: //Position report (Class A)
                    case AISMsgType.Type04: //Base Station Report
                    case AISMsgType.Type06: //Binary Addressed Message
                    case AISMsgType.Type09: //Standard SAR aircraft position report
                    case AISMsgType.Type18: //Position report (Class B)
                    case AISMsgType.Type19: //Extended Position report (Class B)
                    case AISMsgType.Type21:
                        AISTracker.Track(aisMsg);
                        break;
                    case AISMsgType.Type05:
                        target = (AISTarget)AISTracker.Targets.FirstOrDefault(v => v.MMSI == aisMsg.VoyagerReport.MMSI);
                        if (target != null)
                        {
                            // Strips '@', '/', NUL, newline and space from both ends of each text
                            // field, which removes the padding left in fixed-width AIS text.
                            char[] cc = "@/\0\n ".ToCharArray();
                            target.VesselName = aisMsg.VoyagerReport.VesselName.Trim(cc);
                            target.Destination = aisMsg.VoyagerReport.Destination.Trim(cc);
                            target.CallSign = aisMsg.VoyagerReport.CallSign.Trim(cc);
                            target.ToBow = aisMsg.VoyagerReport.ToBow;
                            target.ToStern = aisMsg.VoyagerReport.ToStern;
                            target.ToPort = aisMsg.VoyagerReport.ToPort;
                            target.ToStarboard = aisMsg.VoyagerReport.ToStarBoard;
                            // Ship type 51 marks the target as search and rescue; any other type
                            // clears the flag.
                            if (aisMsg.VoyagerReport.ShipType == 51)
                            {
                                target.IsSar = true;
                            }
                            else
                            {
                                target.IsSar = false;
                            }

                            target.Draught = aisMsg.VoyagerReport.Draught;
                            target.CargoCategory = (CargoCategory)aisMsg.VoyagerReport.CargoCategory;
                            target.ShipType = aisMsg.VoyagerReport.ShipType;
                            target.DTE = aisMsg.VoyagerReport.DTE;
                            target.ImoNumber = aisMsg.VoyagerReport.IMONumber.ToString();

                            try
                            {
                                // The ETA carries no year. In December, a reported month from 1 to
                                // 10 is taken as next year, so month 3 reported in December lands
                                // in the following March. Months 11 and 12 stay in the current
                                // year.
                                int year = DateTime.UtcNow.Year;
                                if (DateTime.UtcNow.Month == 12 && aisMsg.VoyagerReport.Month >= 1 && aisMsg.VoyagerReport.Month < 11)
                                {
                                    year++;
                                }

                                // Month 0 or day 0 leaves the previous ETA in place. The day test
                                // allows up to 365, so a day the month lacks, such as 31 in month
                                // 4, makes the DateTime constructor throw, and the catch keeps the
                                // old value.
                                if (aisMsg.VoyagerReport.Month > 0 && aisMsg.VoyagerReport.Month <= 12 && aisMsg.VoyagerReport.Day > 0 && aisMsg.VoyagerReport.Day <= 365)
                                {
                                    target.ETA = new DateTime(year, aisMsg.VoyagerReport.Month, aisMsg.VoyagerReport.Day, aisMsg.VoyagerReport.Hour, aisMsg.VoyagerReport.Minutes, 0);
                                }
                            }
                            catch (Exception)
                            {}
                        }
                        break;
                    case AISMsgType.Type12: //Addressed safety related message
                        target = (AISTarget)AISTracker.Targets.FirstOrDefault(v => v.MMSI == aisMsg.SafetyRelatedMessage.MMSI);
                        if(target!=null)
                        {
                            try
                            {
                                char[] cc = "@/\0\n ".ToCharArray();
                                target.SafetyMessage = aisMsg.SafetyRelatedMessage.Text.Trim(cc);
                                target.SafetyMessageReceivedAt = aisMsg.SafetyRelatedBroadcast.ReceivedAt;
                                target.SafteyMessageType = AISMsgType.Type12.ToString();
                                target.SafetyDestinationMMSI = aisMsg.SafetyRelatedMessage.DestinationMMSI;
                            }
                            catch
                            { }
                        }
                        break;
                    case AISMsgType.Type14:
                        target = (AISTarget)AISTracker.Targets.FirstOrDefault(v => v.MMSI == aisMsg.SafetyRelatedBroadcast.MMSI);
                        if (target != null)
                        {
                            try
                            {
                                char[] cc = "@/\0\n ".ToCharArray();
                                target.SafetyMessage = aisMsg.SafetyRelatedBroadcast.Text.Trim(cc);
                                target.SafetyMessageReceivedAt = aisMsg.SafetyRelatedBroadcast.ReceivedAt;
                                target.SafteyMessageType = AISMsgType.Type14.ToString();
                            }
                            catch
                            { }
                        }
                        break;
                    case AISMsgType.Type24: //Static Data Report
                        target = (AISTarget)AISTracker.Targets.FirstOrDefault(v => v.MMSI == aisMsg.StaticDataReport.MMSI);
                        if (target != null)
                        {
                            char[] cc = "@/\0\n ".ToCharArray();
                            // Part 0 carries the vessel name and any other part carries the call
                            // sign. The dimension fields are copied from either part.
                            if (aisMsg.StaticDataReport.PartNumber == 0)
                            {
                                target.VesselName = aisMsg.StaticDataReport.VesselName.Trim(cc);
                            }
                            else
                            {
                                target.CallSign = aisMsg.StaticDataReport.CallSign.Trim(cc);
                            }

                            target.ToBow = aisMsg.StaticDataReport.ToBow;
                            target.ToStern = aisMsg.StaticDataReport.ToStern;
                            target.ToPort = aisMsg.StaticDataReport.ToPort;
                            target.ToStarboard = aisMsg.StaticDataReport.ToStarBoard;
                        }
                        break;
                }
            }
            catch (Exception x)
            { new ExceptionHandler(x); }
        }
    }
}
