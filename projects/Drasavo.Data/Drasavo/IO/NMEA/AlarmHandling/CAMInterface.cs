/*
 * Exchanges ALR sentences with a central alert monitor over UDP multicast, using the same socket
 * layout as BAMInterface: receive on port, send to the group at port+1. SetAlert, ResetAlert,
 * ClearAlert and AcknowledgeAlert format ALR sentences with their own active and acknowledged
 * flags, add a checksum with AddChecksum and enqueue the text. A background thread handles each
 * incoming datagram as it arrives: a known formatter with a valid checksum and a numeric first
 * field acknowledges the matching alarm. It then sends the queue raw and, tag-block encoded, to
 * the router's CAM1 and CAM2 outputs.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.NMEA.IEC61162;
using NMEA;
using Quamero.Data.IHO;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Drasavo.IO.NMEA.AlarmHandling
    {
    public class CAMInterface : ICAMInterface
        {
        /// <summary>
        /// Raised by SendMessage and AcknowlegeAlert; the thread resets them one below
        /// int.MaxValue.
        /// </summary>
        public int SentMsgCount;
        public int ReceivedMsgCount;

        /// <summary>
        /// UDP Client
        /// </summary>
        protected UdpClient udpc;
        protected UdpClient udpcOut;
        protected string ipAddress;
        protected int port;
        protected IPAddress ipAdd;
        private Thread t;
        public bool IsRunning;
        private IPEndPoint ep;
        private IPEndPoint oep;

        public CAMInterface(string ipAddress, int port, AlarmPanel alarmPanel)
            {
            this.ipAddress = ipAddress;
            this.port = port;
            this.AlarmPanel = alarmPanel;

            SentMsgCount = 0;
            ReceivedMsgCount = 0;
            InitialiseConnection();

            // Created after the sockets and before the thread starts, since ThreadCycle dequeues
            // from it.
            OutMessageQueue = new ConcurrentQueue<string>();
            t = new Thread(ThreadCycle);
            t.Start();
            }

        public AlarmPanel AlarmPanel { get; private set; }

        /// <summary>
        /// With no delegate assigned, CRC checking is off, unlike BAMInterface.
        /// </summary>
        public bool GetCrcCheck()
            {
            return OnGetCrcCheck != null && OnGetCrcCheck();
            }

        public CrcCheckDelegate OnGetCrcCheck { get; set; }

        public bool IsCRCCheckEnabled
            {
            get { return GetCrcCheck(); }
            }

        public ConcurrentQueue<string> OutMessageQueue { get; private set; }

        /// <summary>
        /// Sent only for Alarm or Warning priority in Set status while an instrument panel exists.
        /// The flags are written as " A, V". Instance is three digits, e.g. 7 gives "007", and a
        /// null message is sent as empty text.
        /// </summary>
        public void SetAlert(IAlert alert)
            {
            if (InstrumentPanel.TheInstrumentPanel != null)
                {
                if (alert.Priority == AlertPriority.Alarm || alert.Priority == AlertPriority.Warning)
                    {
                    if (alert.Status == AlertStatus.Set)
                        {
                        //Condition of Alert
                        string msg = string.Format(@"${0}ALR,{1},{2:000}, A, V, {3} ", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, alert.LastUpdate.ToString(@"HHmmss"), alert.Instance, alert.Message != null ? alert.Message : string.Empty);
                        msg = AddChecksum(msg);
                        OutMessageQueue.Enqueue(msg);
                        }
                    }
                }
            }

        /// <summary>
        /// IsResetting is set after queuing, so later calls for the same alert send nothing, and
        /// AcknowledgeAlert stays silent for it too.
        /// </summary>
        public void ResetAlert(IAlert alert)
            {
            if (alert.Priority == AlertPriority.Alarm || alert.Priority == AlertPriority.Warning)
                {
                if (!alert.IsResetting) //this was created to ensure only one reset is sent
                    {
                    string msg = string.Format(@"${0}ALR,{1},{2:000}, V, A, {3} ", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, alert.LastUpdate.ToString(@"HHmmss"), alert.Instance, alert.Message != null ? alert.Message : string.Empty);
                    msg = AddChecksum(msg);
                    OutMessageQueue.Enqueue(msg);
                    alert.IsResetting = true;
                    }
                }
            }

        /// <summary>
        /// Sent for every alert regardless of priority or status, with flags " V, V".
        /// </summary>
        public void ClearAlert(IAlert alert)
            {
            //Condition of Alert sending out the alarm that is not acknowledged to COASTS
            string msg = string.Format(@"${0}ALR,{1},{2:000}, V, V, {3} ", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, alert.LastUpdate.ToString(@"HHmmss"), alert.Instance, alert.Message != null ? alert.Message : string.Empty);
            msg = AddChecksum(msg);
            OutMessageQueue.Enqueue(msg);
            }

        /// <summary>
        /// Sent only for acknowledged alerts not yet reset, with flags " A, A".
        /// </summary>
        public void AcknowledgeAlert(IAlert alert)
            {
            //Condition of Alert acknowledged alarm received from COAST
            if (alert.Status == AlertStatus.Acknowledged && !alert.IsResetting)
                {
                //Condition of Alert
                string msg = string.Format(@"${0}ALR,{1},{2:000}, A, A, {3} ", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, alert.LastUpdate.ToString(@"HHmmss"), alert.Instance, alert.Message != null ? alert.Message : string.Empty);
                msg = AddChecksum(msg);
                OutMessageQueue.Enqueue(msg);
                }
            }

        /// <summary>
        /// Only clears IsRunning; the loop ends on its next pass and closes the sockets.
        /// ThreadCycle sets it true on start, so the call from InitialiseConnection does not stop
        /// it.
        /// </summary>
        public void ShutDown()
            {
            try
                {
                IsRunning = false;
                }
            catch (Exception e)
                {
                new ExceptionHandler(e);
                }
            }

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

        /// <summary>
        /// Same loop as BAMInterface, but with no inbound queue and a pause of one SleepTicks per
        /// pass.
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

                    if (SentMsgCount == (int.MaxValue - 1))
                        {
                        SentMsgCount = 0;
                        }

                    if (ReceivedMsgCount == (int.MaxValue - 1))
                        {
                        ReceivedMsgCount = 0;
                        }

                    Thread.Sleep(PortMessage.SleepTicks);
                    }
                catch (Exception e)
                    {
                    string str = string.Format("Error on CAM port, Error:{0}", e.Message);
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
        /// Drains the queue to the group at port+1 with no pacing between sentences.
        /// </summary>
        private void ProcessMessagesToDevice()
            {
            IPEndPoint ep = new IPEndPoint(ipAdd, port + 1);
            while (OutMessageQueue.Count() > 0)
                {
                if (OutMessageQueue.TryDequeue(out string str))
                    {
                    SendMessage(str, ep);
                    }
                }
            }

        /// <summary>
        /// Each datagram is handled immediately on the thread; nothing is buffered.
        /// </summary>
        private void ProcessMessagesFromDevice()
            {
            IPEndPoint ep = null;
            while (udpc.Available > 0)
                {
                Byte[] receiveBytes = udpc.Receive(ref ep);
                string str = Encoding.UTF8.GetString(receiveBytes); // The received data
                ProcessMessage(str);
                }
            }

        /// <summary>
        /// The tag block carries no fragment text, since every ALR here is one sentence.
        /// </summary>
        private void SendMessage(string strMessage, IPEndPoint ep)
            {
            try
                {
                Byte[] byteWrittenData = Encoding.UTF8.GetBytes(strMessage);   // NMEA message to send
                udpcOut.Send(byteWrittenData, byteWrittenData.Length, ep);
                if (InstrumentPanel.TheInstrumentPanel != null)
                    {
                    TagBlockHelper tagBlockHelper = new TagBlockHelper();
                    string tagBlockCorruptedMessage = tagBlockHelper.Encode(strMessage, true, "");

                    InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.CAM1.SendMessage(tagBlockCorruptedMessage);
                    InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.CAM2.SendMessage(tagBlockCorruptedMessage);
                    }
                this.SentMsgCount++;
                }
            catch (Exception e)
                {
                new ExceptionHandler(e);
                }
            }

        /// <summary>
        /// The formatter is chars 3–5 of the first field; the field after it is parsed as the alert
        /// instance, e.g. "007" gives 7. A non-numeric field is ignored.
        /// </summary>
        private void ProcessMessage(string strMessage)
            {
            try
                {
                NmeaHelper hlp = new NmeaHelper();
                int id = 0;
                string[] strNmea = strMessage.Split(",*".ToCharArray());
                string s = strNmea[0].Substring(3, 3);
                if (hlp.StringsCAM.Contains(s))
                    {
                    if (hlp.ValidateCheckSum(strMessage, IsCRCCheckEnabled))
                        {
                        if (int.TryParse(Convert.ToString(strNmea[1]), out id))
                            {
                            AcknowlegeAlert(id);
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
        /// Sets the status directly and sends no ALR from here. Unknown instances are only counted.
        /// </summary>
        private void AcknowlegeAlert(int id)
            {
            IAlert alert = this.AlarmPanel.Alarms.FirstOrDefault(a => a.Instance == id);
            if (alert != null)
                {
                if (!alert.IsCategoryA) //Category A will receive ARC sentence.
                    {
                    alert.Status = AlertStatus.Acknowledged;
                    }
                }
            ReceivedMsgCount++;
            }

        /// <summary>
        /// Computes the checksum over the text with line ends trimmed and the first char ('$')
        /// removed, so trailing spaces count. It appends "*" and two uppercase hex digits plus a
        /// newline to the untrimmed input, e.g. checksum 10 gives "*0A".
        /// </summary>
        private string AddChecksum(string inStr)
            {
            char[] endTrim = Environment.NewLine.ToCharArray();
            string tmp = inStr.Trim(endTrim);
            tmp = tmp.Substring(1, tmp.Length - 1);
            NmeaHelper hlp = new NmeaHelper();
            int chkSum = hlp.GetCheckSum(tmp);
            string strHex = chkSum.ToString("X2");
            return string.Format("{0}*{1}{2}", inStr, strHex, Environment.NewLine);
            }
        }
    }
