/*
 * Links this alert source to an alert management system over UDP multicast. It receives on one
 * socket bound to port and sends to the group at port+1 from a second socket. A background thread
 * reads incoming datagrams, answers ACN commands and HBT heartbeats, then sends every sentence
 * queued in OutMessageQueue. Each sent sentence is also copied, tag-block encoded, to the router's
 * BAM1 and BAM2 outputs and, except heartbeats, to RepeatMessageToVDR. One timer sends the ALC
 * alert list and an HBT every cycleSeconds. A second, 120 s timer raises ConnectionLost unless
 * valid input keeps restarting it. The Send methods build and checksum sentences, then enqueue
 * them with sentence count, part and group code for the tag block.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.NMEA.IEC61162;
using NMEA;
using Quamero.Data.IHO;
using Quamero.Media;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Timers;
using Timer = System.Timers.Timer;

namespace Drasavo.IO.NMEA.AlarmHandling
    {
    public class BAMInterface : AlertHandlerBase, IBAMInterface
        {      
        /// <summary>
        /// Written as the manufacturer field of ALF and ALC sentences; an incoming ACN whose
        /// manufacturer differs from it is refused with ARC.
        /// </summary>
        public const string ManufacturersCode = "JTD";
        /// <summary>
        /// The constructor reads this once for the ALC timer period, and SendHBT writes it into
        /// every HBT; changing it later alters the HBT field but not the timer.
        /// </summary>
        public int cycleSeconds { get; set; } = 30;
        /// <summary>
        /// Makes ResetTimeOut's stop, start and ConnectionLost reset run as one step when the
        /// receive thread and timer threads overlap.
        /// </summary>
        private readonly object _lock = new object();
        private readonly int signalTimeOut;
        /// <summary>
        /// Sequential identifier shared by all ALC sentences of one SendALC call; it runs 0 to 99
        /// and then wraps to 0.
        /// </summary>
        private int sentenceSequence;
        /// <summary>
        /// HBT sequence number; SendHBT steps it through 0..10 and then back to 0.
        /// </summary>
        private int hbtCounter;
        /// <summary>
        /// Created on demand by InitialiseActionTimer and dropped again by OnActionTimeout after it
        /// fires.
        /// </summary>
        private Timer actionTimer;
        /// <summary>
        /// UDP Client
        /// </summary>
        protected UdpClient udpc;
        /// <summary>
        /// Sending socket, bound to port+1 and joined to the same multicast group.
        /// </summary>
        protected UdpClient udpcOut;
        protected string ipAddress;
        protected int port;
        protected IPAddress ipAdd;
        private IPEndPoint ep;
        private IPEndPoint oep;
        /// <summary>
        /// Last group code handed out; GetNextGroupCode increments before returning, so the first
        /// multi-sentence group gets 2.
        /// </summary>
        private int groupCode = 1;
     
        /// <summary>
        /// Order matters here: sockets are bound before anything can send, and both queues exist
        /// before the ALC timer and thread start, because their handlers enqueue and dequeue. The
        /// thread starts last.
        /// </summary>
        public BAMInterface(string ipAddress, int port, AlarmPanel alarmPanel)
            : base("BAM", alarmPanel)
            {
            this.ipAddress = ipAddress;
            this.port = port;
            this.AlarmPanel = alarmPanel;

            SentMsgCount = 0;
            ReceivedMsgCount = 0;
            InitialiseConnection();

            // Seconds without a valid heartbeat or ACN before the connection is treated as lost.
            signalTimeOut = 120;
            int signalTOMS = signalTimeOut * 1000;
            TimeOut = new Timer(signalTOMS);
            TimeOut.Elapsed += TimeOut_Elapsed;
            TimeOut.AutoReset = true;
            TimeOut.Start();

            InMessageQueue = new ConcurrentQueue<string>();
            OutMessageQueue = new ConcurrentQueue<MessagePart>();

            ALCTimer = new Timer(cycleSeconds * 1000);
            ALCTimer.Elapsed += ALCTimer_Elapsed;
            ALCTimer.AutoReset = true;
            ALCTimer.Start();

            Thread t = new Thread(ThreadCycle);
            t.Start();
            }

        /// <summary>
        /// Handed the text of every sent sentence except HBT, after it has gone out on the socket.
        /// </summary>
        public OnRepeat RepeatMessageToVDR { get; set; }

        /// <summary>
        /// Runs on a timer thread; ToList takes a snapshot so the panel's list can change while the
        /// ALC is built.
        /// </summary>
        private void ALCTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
            List<Alert> alertList = AlarmPanel.TheAlarmPanel.Alarms.ToList();
            SendALC(alertList);
            SendHBT();
            }

        public int SignalTimeOut { get { return signalTimeOut; } }

        /// <summary>
        /// Called after every processed ACN and every HBT; restarting the timer moves the 120 s
        /// deadline forward and clears any ConnectionLost caution.
        /// </summary>
        public void ResetTimeOut()
            {
            lock (_lock)
                {
                TimeOut.Stop();
                TimeOut.Start();
                ResetAlert(AlertType.ConnectionLost);
                }
            }

        /// <summary>
        /// Repeats every 120 s while nothing valid arrives, since AutoReset is true. Each
        /// Transferred alarm is logged back to Set and republished with ALF, so handling returns to
        /// this side.
        /// </summary>
        public virtual void TimeOut_Elapsed(object sender, ElapsedEventArgs e)
            {            
            SetCaution(AlertType.ConnectionLost).Message = "Data connection lost.";
            IsReceiving = false;
            foreach (Alert alarm in this.AlarmPanel.Alarms)
                {
                if (alarm.Status == AlertStatus.Transferred)
                    {
                    AlarmPanel.TheAlarmPanel.LogStatusChange(alarm, AlertStatus.Set);
                    SendALF(alarm);
                    }
                }
            }

        public System.Timers.Timer ALCTimer { get; private set; }

        public Timer TimeOut { get; private set; }

        public bool IsReceiving { get; set; }

        public int SentMsgCount { get; set; }

        public int ReceivedMsgCount { get; set; }

        public AlarmPanel AlarmPanel { get; private set; }

        /// <summary>
        /// With no delegate assigned, CRC checking counts as enabled; CAMInterface defaults the
        /// other way.
        /// </summary>
        public override bool GetCRCCheck()
            {
            return OnGetCrcCheck == null || OnGetCrcCheck();
            }

        public CrcCheckDelegate OnGetCrcCheck { get; set; }

        public ConcurrentQueue<string> InMessageQueue { get; private set; }

        public ConcurrentQueue<MessagePart> OutMessageQueue { get; private set; }

        /// <summary>
        /// Builds one or two ALF sentences. The text is Definition, else the display name of Type,
        /// else device name plus object ID, followed by "-message ". Example: "GPS lost" plus
        /// message "No fix" gives "GPS lost-No fix " (16 chars), one sentence with group code 0.
        /// Longer text goes in two sentences sharing a new group code. The first holds the part
        /// before the first '-' (or the first 16 chars if there is none); the second holds the
        /// rest, with time, category, priority and status left blank.
        /// </summary>
        public void SendALF(IAlert alert)
            {
            try
                {
                int nSCount = 0;
                int nSeq = 1;
                int nPart = 1;
                int nCode = 0;

                // Category A alerts are written as "A", all others as "B".
                string ackCatCode = (alert.IsCategoryA) ? "A" : "B";
                string prioCode;
                // Any priority other than Warning and Alarm is sent as "C".
                switch (alert.Priority)
                    {
                    case AlertPriority.Warning: prioCode = "W"; break;
                    case AlertPriority.Alarm: prioCode = "A"; break;
                    default: prioCode = "C"; break;
                    }
                // A status not listed below leaves the status field empty.
                string statusCode = string.Empty;
                switch (alert.Status)
                    {
                    case AlertStatus.Set: statusCode = "V"; break;
                    case AlertStatus.Acknowledged: statusCode = "A"; break;
                    case AlertStatus.Clear: statusCode = "N"; break;
                    case AlertStatus.Silence: statusCode = "S"; break;
                    case AlertStatus.Rectified: statusCode = "U"; break;
                    case AlertStatus.Transferred: statusCode = "O"; break;
                    }

                // The talker is "--" when no instrument panel exists, otherwise the router's Src.
                string src = "--";
                if (InstrumentPanel.TheInstrumentPanel != null)
                    {
                    src = InstrumentPanel.TheInstrumentPanel.RouterConfig.Src;
                    }

                string alertDefinition = Data.ValueConverters.ValueConverter.EnumToDisplayNameConverter(alert.Type, typeof(string));
                string subStr = string.Format("-{0} ", alert.Message);
                // The type's display name is used only when Definition is empty.
                alertDefinition = string.IsNullOrEmpty(alert.Definition) ? string.Format("{0}", alertDefinition) : alert.Definition;
                if (string.IsNullOrEmpty(alertDefinition))
                    {
                    alertDefinition = alert.DeviceName + " " + alert.ObjectID;
                    }
                alertDefinition += subStr;

                // Sixteen characters is the limit for a single-sentence text.
                if (alertDefinition.Length <= 16) //Max Char Count should be 16
                    {
                    nSCount = 1; // One Sentence
                    }
                else
                    {
                    // Split Sentence Definition Coded
                    nSCount = 2;
                    nCode = GetNextGroupCode();
                    }

                string firstPartText;
                // Fields: sentence count, sequence, part, time from LastUpdate, category,
                // priority, status, manufacturer, identifier and instance (both zero-padded to six
                // digits), revision and escalation counter.
                string strPart1 = string.Format("${0}ALF,{1},{2},{3},{4},{5},{6},{7},{8},{9:000000},{10:000000},{11},{12},",
                        src,
                        nSCount,
                        nSeq,
                        nPart,
                        alert.LastUpdate.ToString("HHmmss"),
                        ackCatCode,
                        prioCode,
                        statusCode,
                        ManufacturersCode,
                        alert.StandardIdentifier,
                        alert.Instance,
                        alert.Revision,
                        alert.EscalationCounter);

                // Chooses the text of the first sentence; short text is sent whole.
                if (!string.IsNullOrEmpty(alertDefinition) && alertDefinition.Length > 16)
                    {
                    if (alertDefinition.IndexOf("-") >= 0)
                        {
                        firstPartText = alertDefinition.Substring(0, alertDefinition.IndexOf("-"));
                        }
                    else
                        {
                        firstPartText = alertDefinition.Substring(0, 16);
                        }
                    }
                else
                    {
                    firstPartText = alertDefinition;
                    }

                strPart1 = strPart1 + firstPartText;

                NmeaHelper hlp = new NmeaHelper();
                strPart1 = hlp.AddChecksum(strPart1);

                AddToOutQueue(strPart1, nSCount, nPart, nCode);

                if (!string.IsNullOrEmpty(alertDefinition))
                    {
                    // Replace removes every occurrence of the first part; after that, and after
                    // dropping a leading '-', only the text for a second sentence is left. For
                    // short text nothing remains, so no second sentence is sent.
                    alertDefinition = alertDefinition.Replace(firstPartText, string.Empty);
                    if (alertDefinition.StartsWith("-"))
                        {
                        alertDefinition = alertDefinition.Substring(1, alertDefinition.Length - 1);
                        }
                    }

                if (!string.IsNullOrEmpty(alertDefinition))
                    {
                    // send part 2
                    nSeq = nSeq + 1;

                    strPart1 = string.Format("${0}ALF,{1},{2},{3},{4},{5},{6},{7},{8},{9:000000},{10:000000},{11},{12},",
                            src,
                            nSCount,
                            nSeq,
                            nPart,
                            "",
                            "",
                            "",
                            "",
                            ManufacturersCode,
                            alert.StandardIdentifier,
                            alert.Instance,
                            alert.Revision,
                            alert.EscalationCounter);

                    strPart1 = strPart1 + alertDefinition;

                    hlp = new NmeaHelper();
                    strPart1 = hlp.AddChecksum(strPart1);
                    // The second sentence is queued as part 2 (nSeq); the first was queued as part
                    // 1.
                    AddToOutQueue(strPart1, nSCount, nSeq, nCode);
                    }

                }
            catch (Exception ex)
                {
                // An exception ends the method; a first sentence already queued stays queued.
                new ExceptionHandler(ex);
                }
            }

        /// <summary>
        /// Always one sentence, using the caller's talker and alert.Definition as the text, with
        /// blank category, priority and status, instance 0, revision 1 and escalation 1.
        /// </summary>
        public void SendALF_AggrigationHeader(string src, IAlert alert)
            {
            int nSCount = 1;
            int nSeq = 1;
            int nPart = 1;
            int nCode = 0;

            string alertDefinition = alert.Definition;

            string strPart1 = string.Format("${0}ALF,{1},{2},{3},{4},{5},{6},{7},{8},{9:000000},{10:000000},{11},{12},",
                    src,
                    nSCount,
                    nSeq,
                    nPart,
                    alert.LastUpdate.ToString("HHmmss"),
                    "",
                    "",
                    "",
                    ManufacturersCode,
                    alert.StandardIdentifier,
                    0,
                    1,
                    1);

            strPart1 = strPart1 + alertDefinition;

            NmeaHelper hlp = new NmeaHelper();
            strPart1 = hlp.AddChecksum(strPart1);

            AddToOutQueue(strPart1, nSCount, nPart, nCode);

            }

        /// <summary>
        /// Packs alerts four per ALC sentence as manufacturer, identifier, instance and revision.
        /// Example: nine alerts give sentences of 4, 4 and 1 entries, count 3, with one group code
        /// shared by all three. An empty list sends nothing but still advances sentenceSequence.
        /// </summary>
        public void SendALC(List<Alert> alertList)
            {
            int seq = 1;
            int nSentCount = 0;
            List<string> strSentences = new List<string>();
            List<int> sentenceAlarmCountList = new List<int>();
            StringBuilder strVarPart = new StringBuilder();
            string msg;
            int nCount = 0, nMaxPerSentence = 4;
            string str;

            foreach (Alert itm in alertList)
                {
                // nCount counts every alert so far; nSentCount counts only those in the sentence
                // being built.
                nCount++;
                nSentCount++;

                str = string.Format("{0},{1},{2},{3},",
                                        ManufacturersCode,
                                        itm.StandardIdentifier,
                                        itm.Instance,
                                        itm.Revision);

                strVarPart.Append(str);

                if (nCount % nMaxPerSentence == 0)
                    {
                    // Drops the comma left after the last entry.
                    strSentences.Add(strVarPart.ToString().TrimEnd(@",".ToCharArray()));
                    sentenceAlarmCountList.Add(nSentCount);
                    strVarPart = new StringBuilder();
                    nSentCount = 0;
                    }
                }

            // Flushes a last, partly filled sentence; a multiple of four leaves nothing here.
            if (!string.IsNullOrEmpty(strVarPart.ToString()))
                {
                strSentences.Add(strVarPart.ToString().TrimEnd(@",".ToCharArray()));
                sentenceAlarmCountList.Add(nSentCount);
                }

            int nGroupCode = 0;
            // Only a multi-sentence ALC needs a group code; a single one is tagged 0.
            if (strSentences.Count > 1)
                {
                nGroupCode = GetNextGroupCode();
                }

            for (int i = 0; i < strSentences.Count; i++)
                {
                seq = i + 1;
                str = strSentences[i];
                int alarmCount = sentenceAlarmCountList[i];

                // Two-digit fields: total sentences, this sentence's number, the sequential
                // identifier and then the alert count of this sentence before its entries.
                msg = string.Format(@"${0}ALC,{1:00},{2:00},{3:00},{4},{5}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, strSentences.Count, seq, sentenceSequence, alarmCount, str);
                NmeaHelper helper = new NmeaHelper();
                msg = helper.AddChecksum(msg);
                AddToOutQueue(msg, strSentences.Count, i + 1, nGroupCode);
                }

            sentenceSequence++;
            if (sentenceSequence > 99)
                {
                sentenceSequence = 0;
                }
            }

        /// <summary>
        /// Refuses a command for a known alert, writing the alert's Type and Instance with the
        /// current UTC time; a null alert sends nothing.
        /// </summary>
        public void SendARC(IAlert alert, string refusedCommand)
            {
            if (alert != null)
                {
                try
                    {
                    string msg = string.Format(@"${0}ARC,{1},{2},{3},{4},{5}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, DateTime.UtcNow.ToString(@"HHmmss"), ManufacturersCode, alert.Type, alert.Instance, refusedCommand);
                    NmeaHelper helper = new NmeaHelper();
                    msg = helper.AddChecksum(msg);
                    AddToOutQueue(msg, 1, 1, 0);
                    }
                catch (Exception ex)
                    {
                    new ExceptionHandler(ex);
                    }
                }
            }

        /// <summary>
        /// Echoes the fields of a received command back unchanged, for commands that match no alert
        /// or come from another manufacturer.
        /// </summary>
        public void SendARC(string manufacturersCode, string alertType, string alertID, string refusedCommand)
            {
            try
                {
                string msg = string.Format(@"${0}ARC,{1},{2},{3},{4},{5}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, DateTime.UtcNow.ToString(@"HHmmss"), manufacturersCode, alertType, alertID, refusedCommand);
                NmeaHelper helper = new NmeaHelper();
                msg = helper.AddChecksum(msg);
                AddToOutQueue(msg, 1, 1, 0);
                }
            catch (Exception ex)
                {
                new ExceptionHandler(ex);
                }
            }

        /// <summary>
        /// Interval is cycleSeconds, followed by "A" and the rolling counter.
        /// </summary>
        public void SendHBT()
            {
            string msg;
            msg = string.Format(@"${0}HBT,{1},{2},{3}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, cycleSeconds, "A", hbtCounter);
            NmeaHelper helper = new NmeaHelper();
            msg = helper.AddChecksum(msg);
            AddToOutQueue(msg, 1, 1, 0);

            if (hbtCounter <= 9)
                {
                hbtCounter = hbtCounter + 1;
                }
            else
                {
                hbtCounter = 0;
                }
            }

        /// <summary>
        /// Does not send at once: each call restarts a 500 ms timer, so a burst of calls yields one
        /// EVE sentence 500 ms after the last call.
        /// </summary>
        public void SendEVE()
            {
            InitialiseActionTimer();
            }

        private void InitialiseActionTimer()
            {
            if (actionTimer == null)
                {
                actionTimer = new Timer
                    {
                    Interval = 500
                    };
                actionTimer.Elapsed += OnActionTimeout;
                }

            // Stop then Start restarts the 500 ms wait when the timer already exists.
            actionTimer.Stop();
            actionTimer.Start();
            }

        /// <summary>
        /// The timer is unsubscribed and dropped before the sentence is built, so the next SendEVE
        /// creates a new one. The time carries hundredths, and "EI" is prefixed to DesignationID.
        /// </summary>
        private void OnActionTimeout(object sender, EventArgs e)
            {
            actionTimer.Stop();
            actionTimer.Elapsed -= OnActionTimeout;
            actionTimer = null;
            string msg;
            msg = string.Format(@"${0}EVE,{1},{2}{3},{4}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, DateTime.UtcNow.ToString(@"HHmmss.ss"), "EI", InstrumentPanel.TheInstrumentPanel.RouterConfig.DesignationID, "Operator activity");
            NmeaHelper helper = new NmeaHelper();
            msg = helper.AddChecksum(msg);
            AddToOutQueue(msg, 1, 1, 0);
            }

        /// <summary>
        /// Clears IsRunning so the thread loop ends and then closes the sockets. The null checks
        /// matter because InitialiseConnection calls this from the constructor before either timer
        /// exists.
        /// </summary>
        public void ShutDown()
            {
            try
                {
                ResetAlert(AlertType.ConnectionLost);

                if (TimeOut != null)
                    {
                    TimeOut.Stop();
                    }

                if (ALCTimer != null)
                    {
                    ALCTimer.Stop();
                    }

                // ThreadCycle sets this back to true when it starts, so the call made during
                // construction does not stop the later thread.
                IsRunning = false;
                }
            catch (Exception e)
                {
                new ExceptionHandler(e);
                }
            }

        /// <summary>
        /// The receive socket binds any local address on port; the send socket binds port+1. Both
        /// join the group parsed from ipAddress, which throws on a malformed address.
        /// ExclusiveAddressUse false lets other sockets share the ports.
        /// </summary>
        protected void InitialiseConnection()
            {
            ShutDown();

            udpc = new UdpClient();
            ipAdd = IPAddress.Parse(ipAddress);
            udpc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
            ep = new IPEndPoint(IPAddress.Any, port);
            udpc.ExclusiveAddressUse = false;
            udpc.Client.Bind(ep);
            udpc.JoinMulticastGroup(ipAdd);

            udpcOut = new UdpClient();
            udpcOut.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);
            oep = new IPEndPoint(IPAddress.Any, port + 1);
            udpcOut.ExclusiveAddressUse = false;
            udpcOut.Client.Bind(oep);
            udpcOut.JoinMulticastGroup(ipAdd);
            }

        ///
        /// Thread Cycle 
        ///
        public bool IsRunning { get; set; }

        /// <summary>
        /// Reading comes before sending in each pass, so ALF or ARC replies queued by incoming
        /// commands go out in the same pass. Exceptions are logged and the loop continues; the
        /// sockets close only after IsRunning turns false.
        /// </summary>
        private void ThreadCycle()
            {
            IsRunning = true;
            while (IsRunning)
                {
                try
                    {
                    ProcessMessagesFromDevice();

                    ProcessMessagesToDevice();

                    // Counters are reset one below int.MaxValue so the increments never overflow.
                    if (SentMsgCount == (int.MaxValue - 1))
                        {
                        SentMsgCount = 0;
                        }

                    if (ReceivedMsgCount == (int.MaxValue - 1))
                        {
                        ReceivedMsgCount = 0;
                        }

                    // This loop waits three times as long per pass as the CAM loop.
                    Thread.Sleep(PortMessage.SleepTicks * 3);
                    }
                catch (Exception e)
                    {
                    string str = string.Format("Error on BAM port, Error:{0}", e.Message);
                    new ExceptionHandler(e, str);
                    }
                }

            try
                {
                if (udpc != null)
                    {
                    udpc.Close();
                    }
                udpcOut.Close();
                }
            catch (Exception e)
                {
                new ExceptionHandler(e);
                }
            }

        /// <summary>
        /// Yields 2..99 and then 1, so group codes stay within 1..99.
        /// </summary>
        private int GetNextGroupCode()
            {
            groupCode = groupCode + 1;
            if (groupCode == 100)
                {
                groupCode = 1;
                }

            return groupCode;
            }

        /// <summary>
        /// MessagePart keeps the count, part and group code that SendMessage turns into tag block
        /// fragment text.
        /// </summary>
        private void AddToOutQueue(string msg, int sentenceCount = 1, int part = 1, int code = 0)
            {
            MessagePart nMsg = new MessagePart(msg, sentenceCount, part, code);
            OutMessageQueue.Enqueue(nMsg);
            }

        /// <summary>
        /// Sends to the multicast group at port+1. The running byte total pauses only when it lands
        /// exactly on a multiple of 300, e.g. two 150-char sentences pause before the second send.
        /// </summary>
        private void ProcessMessagesToDevice()
            {
            IPEndPoint ep = new IPEndPoint(ipAdd, port + 1);

            int length = 0;

            while (OutMessageQueue.Count > 0)
                {
                if (OutMessageQueue.TryDequeue(out MessagePart msg))
                    {
                    length = length + msg.Message.Length;
                    if (length % 300 == 0)
                        {
                        Thread.Sleep(PortMessage.SleepTicks); // Pause to allow message to be sent out
                        }

                    SendMessage(msg, ep);

                    // Heartbeats are recognised by the "$" + Src + "HBT" prefix and are not
                    // repeated to the VDR.
                    if (!msg.Message.StartsWith("$" + InstrumentPanel.TheInstrumentPanel.RouterConfig.Src + "HBT"))
                        {
                        if (RepeatMessageToVDR != null)
                            {
                            RepeatMessageToVDR(msg.Message);
                            }
                        }

                    }
                }
            }

        /// <summary>
        /// Receive is only called while data is available, so the thread is not blocked; all
        /// pending datagrams are queued before any is processed.
        /// </summary>
        private void ProcessMessagesFromDevice()
            {
            IPEndPoint ep = null;
            while (udpc.Available > 0)
                {
                Byte[] receiveBytes = udpc.Receive(ref ep);
                string str = Encoding.UTF8.GetString(receiveBytes); // The received data
                InMessageQueue.Enqueue(str);
                }

            ProcessMessagesIn();
            }

        /// <summary>
        /// Sends the raw sentence to the group, then a tag-block copy to both router BAM outputs.
        /// Multi-sentence parts carry "part-count-group", e.g. "2-2-5"; single sentences carry
        /// none. SentMsgCount rises only if nothing threw.
        /// </summary>
        private void SendMessage(MessagePart msgPart, IPEndPoint ep)
            {
            try
                {
                Byte[] byteWrittenData = Encoding.UTF8.GetBytes(msgPart.Message);   // NMEA message to send
                udpcOut.Send(byteWrittenData, byteWrittenData.Length, ep);
                if (InstrumentPanel.TheInstrumentPanel != null)
                    {
                    string fragmentNumberStr = (msgPart.SentenceCount == 1) ? "" : $"{msgPart.Part}-{msgPart.SentenceCount}-{msgPart.GroupCode}";
                    TagBlockHelper tagBlockHelper = new TagBlockHelper();
                    string tagBlockCorruptedMessage = tagBlockHelper.Encode(msgPart.Message, true, "", fragmentNumberStr);

                    InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.BAM1.SendMessage(tagBlockCorruptedMessage);
                    InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.BAM2.SendMessage(tagBlockCorruptedMessage);
                    }
                this.SentMsgCount++;
                }
            catch (Exception e)
                {
                new ExceptionHandler(e);
                }
            }

        private void ProcessMessagesIn()
            {
            while (InMessageQueue.Count > 0)
                {
                if (InMessageQueue.TryDequeue(out string str))
                    {
                    ProcessMessage(str);
                    }
                }
            }

        /// <summary>
        /// The formatter is chars 3–5 of the text before the first ',' or '*', e.g. "ACN" from
        /// "$SDACN". Only formatters in StringsBAM with a valid checksum go on. A string shorter
        /// than six chars throws in Substring and is logged.
        /// </summary>
        private void ProcessMessage(string strMessage)
            {
            try
                {
                NmeaHelper hlp = new NmeaHelper();
                //$SDACN,INGYO,0,,A,QYO
                string shortInMessage = strMessage.Split(",*".ToCharArray())[0];
                string s = shortInMessage.Substring(3, 3);
                if (hlp.StringsBAM.Contains(s))
                    {
                    if (hlp.ValidateCheckSum(strMessage, IsCRCCheckEnabled))
                        {
                        if (!strMessage.EndsWith(Environment.NewLine))
                            {
                            strMessage += Environment.NewLine;
                            }
                        // Heartbeats reset the timeout so that no ConnectionLost alert is raised.
                        if (s.Contains("ACN"))
                            {
                            AlertCommandReceived(strMessage);
                            }
                        if (s.Contains("HBT"))
                            {
                            HBTReceived(strMessage);
                            }
                        }
                    }
                }
            catch (Exception ex)
                {
                new ExceptionHandler(ex);
                }
            }


        /// <summary>
        /// Fields 1–4 are read as manufacturer, alert identifier, instance and command. A numeric
        /// instance targets one alarm. An empty instance with manufacturer "   " and identifier "0"
        /// targets all alarms: "S" and "Q" resend or silence them, "A" and "O" are refused with
        /// ARC.
        /// </summary>
        private void AlertCommandReceived(string msg)
            {
            try
                {
                NmeaHelper hlp = new NmeaHelper();
                if (hlp.ValidateCheckSum(msg, IsCRCCheckEnabled))
                    {
                    NMEAStandardSentence s = (NMEAStandardSentence)NMEAParser.Parse(msg);
                    if (s != null)
                        {
                        //$SDACN,INGYO,0,,A,QYO
                        int id = 0;
                        string mc = Convert.ToString(s.parameters[1]);
                        string at = Convert.ToString(s.parameters[2]);
                        string ai = Convert.ToString(s.parameters[3]);
                        string cr = Convert.ToString(s.parameters[4]);
                        if (int.TryParse(Convert.ToString(ai), out id))
                            {
                            Alert alert = this.AlarmPanel.Alarms.FirstOrDefault(a => a.Instance == id);
                            // An unknown instance or a foreign manufacturer is refused by echoing
                            // the command's own fields.
                            if (alert == null || !string.Equals(mc, ManufacturersCode))
                                {
                                SendARC(mc, at, ai, cr);
                                }
                            else if (cr == "A")
                                {
                                // Only non–category A alerts can be acknowledged here; category A
                                // gets an ARC refusal.
                                if (alert != null && !alert.IsCategoryA)
                                    {
                                    if (AlarmPanel.TheAlarmPanel.LogStatusChange(alert, AlertStatus.Acknowledged))
                                        {
                                        SendALF(alert);
                                        }
                                    }
                                else
                                    {
                                    SendARC(alert, cr);
                                    }
                                }
                            else if (cr == "Q")
                                {
                                // Request for the alert detail, answered with an ALF sentence
                                SendALF(alert);
                                }
                            else if (cr == "O")
                                {
                                // Only a Set alert can be transferred; other states ignore "O"
                                // without reply.
                                if (alert.Status == AlertStatus.Set)
                                    {
                                    // remote alarm has been transferred to another location
                                    if (AlarmPanel.TheAlarmPanel.LogStatusChange(alert, AlertStatus.Transferred))
                                        {
                                        SendALF(alert);
                                        }
                                    }
                                }
                            else if (cr == "S")
                                {
                                if (alert != null)
                                    {
                                    if (alert.Status == AlertStatus.Set)
                                        {
                                        if (AlarmPanel.TheAlarmPanel.LogStatusChange(alert, AlertStatus.Silence))
                                            {
                                            //Log Silence
                                            SendALF(alert);
                                            }
                                        }
                                    }
                                else
                                    {
                                    //if we are getting this then we need an update to The ECDIS's list of alerts somehow. It's possible that the ECDIS came on AFTER the alert is set,
                                    //and the owning instrument is not telling the ECDIS about the alert.					
                                    SendARC(alert, cr);
                                    }
                                }
                            }
                        else
                            {
                            if (mc == "   " && at == "0" && ai == "")
                                {
                                if (cr == "S" || cr == "Q")
                                    {
                                    foreach (Alert a in this.AlarmPanel.Alarms)
                                        {
                                        // Set alarms are silenced for "S" and answered with ALF
                                        // either way; for "Q" they are just resent.
                                        if (a.Status == AlertStatus.Set)
                                            {
                                            if (cr == "S" && AlarmPanel.TheAlarmPanel.LogStatusChange(a, AlertStatus.Silence))
                                                {
                                                SendALF(a);
                                                }
                                            else
                                                {
                                                SendALF(a);
                                                }
                                            }
                                        else
                                            {
                                            //If station requests silenced alerts then we need to resend the ALF.
                                            if (InstrumentPanel.TheInstrumentPanel.IsInCommissionMode())
                                                {
                                                SendALF(a);
                                                }
                                            }
                                        }
                                    } //"All Clear for Silence", or  "Interrogation for All ALF Sentences"
                                else if (cr == "A" || cr == "O")
                                    {
                                    SendARC(mc, at, ai, cr);
                                    }
                                }
                            }
                        }
                    // Counts ACNs that passed the checksum; ResetTimeOut below runs for any ACN
                    // that got this far, valid or not.
                    ReceivedMsgCount++;
                    }
                // An exception skips this reset and is swallowed by the empty catch, so the
                // timeout is not restarted.
                ResetTimeOut();
                }
            catch
                {
                // ignored
                }
            }

        /// <summary>
        /// Any heartbeat that passed the checks restarts the timeout; its content is not read.
        /// </summary>
        public void HBTReceived(string msg)
            {
            ResetTimeOut();
            }
        }
    }
