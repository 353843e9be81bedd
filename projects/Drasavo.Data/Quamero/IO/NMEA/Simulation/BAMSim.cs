/*
 * Simulates a device linked to a BAM, receiving IEC 61162 sentences from a serial port or from the
 * BAM1 channel of an IEC61162_450 router, and sending commands back over both. Incoming text goes
 * through ProcessMessage, which dispatches by sentence type. ALF sentences are parsed into
 * alertListParts and merged into AlertList by ident and instance, ALC sentences are batched into
 * alcList, and ARC, HBT and EVE are handed to callbacks. SendHBT emits a heartbeat through the
 * same send path, and OnUpdateUI fires after every non-empty sentence is processed.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.IEC61162;
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;

namespace Quamero.IO.NMEA.Simulation
{
    public class BAMSim
    {
        private SerialPort selectedPort;
        /// <summary>
        /// Holds parsed ALF sentences under the key "sentenceNumber_ident" until ProcessMessage
        /// merges them into alertList.
        /// </summary>
        private ConcurrentDictionary<string, AlertAlf> alertListParts;
        /// <summary>
        /// Complete alerts keyed by ident followed directly by instance; for example, ident "3015"
        /// and instance "1" give "30151".
        /// </summary>
        private ConcurrentDictionary<string, AlertAlf> alertList;
        private ConcurrentDictionary<string, AlertAlc> alcList;
        /// <summary>
        /// Collects ALC sentences until five are queued, which triggers a rebuild of alcList.
        /// </summary>
        private ConcurrentQueue<AlertAlc> alcQueue = new ConcurrentQueue<AlertAlc>();
        /// <summary>
        /// Sequence number written into each HBT and advanced after sending.
        /// </summary>
        private int hbtCounter = 0;
        /// <summary>
        /// Interval value written into each HBT sentence.
        /// </summary>
        private int cycleSeconds = 30;
        private IEC61162_450 iec61162_450Sim;
        public BAMSim()
        {
            alertListParts = new ConcurrentDictionary<string, AlertAlf>();
            alertList = new ConcurrentDictionary<string, AlertAlf>();
            alcList = new ConcurrentDictionary<string, AlertAlc>();
        }

        public IEC61162_450 IEC61162_450Sim
        {
            get { return iec61162_450Sim; }
            // Routes incoming traffic from the router's BAM1 channel to this instance; BAM2 is
            // only ever written to.
            set
            {
                iec61162_450Sim = value;
                IEC61162_450Sim.Router.BAM1.OnDataRecieved = OnDataRecieved;
            }
        }


        public ConcurrentDictionary<string, AlertAlf> AlertList
        {
            get { return this.alertList; }
        }

        public SerialPort SelectedPort
        {
            get { return this.selectedPort; }
            // The previous port is unhooked and closed before the new one is hooked and opened;
            // assigning null only closes the old port.
            set
            {
                if (this.selectedPort != null)
                {
                    this.selectedPort.DataReceived -= new SerialDataReceivedEventHandler(this.DataReceivedHandler);
                    this.selectedPort.Close();
                }

                this.selectedPort = value;

                if (this.selectedPort != null)
                {
                    this.selectedPort.DataReceived += new SerialDataReceivedEventHandler(this.DataReceivedHandler);
                    this.selectedPort.Open();
                }
            }
        }

        /// <summary>
        /// With the defaults, the first call sends "$--HBT,30,A,0" followed by the checksum from
        /// NmeaHelper. The counter increments while it is at most 9, so it sends 0 through 10 and
        /// wraps to 0 after 10.
        /// </summary>
        public void SendHBT()
        {
            string AsHBT = String.Format("$--HBT,{0},{1},{2}", this.cycleSeconds, "A", this.hbtCounter);

            NmeaHelper encoder = new NmeaHelper();
            AsHBT = encoder.AddChecksum(AsHBT);

            this.Send_To_Bam(AsHBT);

            if (this.hbtCounter <= 9)
                this.hbtCounter++;
            else
                this.hbtCounter = 0;
        }

        /// <summary>
        /// The router path wraps the sentence in a tag block addressed to Constants.DestID and also
        /// queues it in OutMessages. The serial port receives the bare sentence, and both paths run
        /// when both are set.
        /// </summary>
        private void Send_To_Bam(string strMsg)
        {
            // Written as a divider into the received-message log before each send.
            this.IEC61162_450Sim?.AddReceivedMessage("-------------- COMMAND SENT   -------------------");

            if (this.IEC61162_450Sim != null)
            {
                TagBlockHelper iec61162 = new TagBlockHelper();
                string sendMsg = iec61162.Encode(strMsg, true, Constants.DestID, "");

                this.IEC61162_450Sim.Router.BAM1.SendMessage(sendMsg);

                if (this.SendToBothBams)
                    this.IEC61162_450Sim.Router.BAM2.SendMessage(sendMsg);

                this.IEC61162_450Sim.OutMessages.Enqueue(sendMsg);
            }
            if (this.SelectedPort != null)
            {
                this.SelectedPort.Write(strMsg);
            }
        }

        /// <summary>
        /// Reads exactly one line per DataReceived event and passes it on unchanged, even when it
        /// is empty.
        /// </summary>
        public void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            string receivedText = sp.ReadLine();
            this.ProcessMessage(receivedText);
        }

        private void OnDataRecieved(PortMessage portMessage)
        {
            // Only sentences whose tag block validates are parsed, but any tag block that is
            // present is logged raw.
            if (portMessage.TagBlock != null && portMessage.TagBlock.IsTagValid)
                ProcessMessage(portMessage.Message);
            if (this.IEC61162_450Sim != null && portMessage.TagBlock != null)
                this.IEC61162_450Sim.AddReceivedMessage(portMessage.TagBlock.Raw);
        }

        public Action OnUpdateUI { get; set; }
        public OnProcessMessage ProcessALCmsg { get; set; }
        public OnProcessMessage ProcessARC { get; set; }
        public OnProcessMessage ProcessHBT { get; set; }
        public OnProcessMessage ProcessEVE { get; set; }

        public void Clear()
        {
            this.alertList.Clear();
            this.alcList.Clear();
        }

        private void ProcessMessage(string receivedText)
        {
            // Checks run in order, and the first substring match anywhere in the text wins; a
            // sentence containing "ALF" is handled as ALF even if it also contains "ALC".
            if (receivedText.Length > 0)
            {
                if (receivedText.Contains("ALF"))
                    this.ProcessALF(receivedText);
                else if (receivedText.Contains("ALC"))
                    this.ProcessALC(receivedText);
                else if (receivedText.Contains("ARC"))
                    this.ProcessARC?.Invoke(receivedText);
                else if (receivedText.Contains("HBT"))
                    this.ProcessHBT?.Invoke(receivedText);
                else if (receivedText.Contains("EVE"))
                    this.ProcessEVE?.Invoke(receivedText);

                // A fragment numbered "1" replaces the alert under its Id and leaves the pending
                // set. A later fragment is appended to that alert's Description and Message,
                // unless its description text is already contained, and is then removed. Fragments
                // whose alert has no entry yet stay pending for a later pass.
                foreach (var listPart in alertListParts)
                {
                    string Id = listPart.Value.Ident + listPart.Value.Instance;
                    string keyValue = String.Format("{0}_{1}", listPart.Value.SentenceNumber, listPart.Value.Ident);

                    if (listPart.Value.SentenceNumber == "1")
                    {
                        alertList[Id] = listPart.Value;
                        AlertAlf aValue;
                        alertListParts.TryRemove(keyValue, out aValue);
                    }
                    else if (alertList.ContainsKey(Id))
                    {
                        if (!alertList[Id].Description.Contains(listPart.Value.Description))
                        {
                            alertList[Id].Description += listPart.Value.Description;
                            alertList[Id].Message += listPart.Value.Message;
                        }

                        AlertAlf aValue;
                        alertListParts.TryRemove(keyValue, out aValue);
                    }
                }

                UpdateUI();
            }
        }
        private void ProcessALF(string msg)
        {
            // Serializes ALF parsing on this instance when sentences arrive concurrently.
            lock (this)
            {

                try
                {
                    // Splitting on both ',' and '*' makes the checksum a separate field; index 0
                    // holds the talker and sentence type, index 2 the sentence number and index 13
                    // the description.
                    string[] values = msg.Split(",*".ToCharArray());
                    AlertAlf alert = new AlertAlf();

                    alert.Message = msg;
                    alert.SentenceNumber = values[2];
                    alert.Time = values[4];
                    alert.Category = values[5];
                    alert.Priority = values[6];
                    alert.Status = values[7];
                    alert.ManfactureCode = values[8];
                    alert.Ident = values[9];
                    alert.Instance = values[10];
                    alert.Revision = values[11];
                    alert.Escalation = values[12];
                    alert.Description = values[13];

                    string keyValue = String.Format("{0}_{1}", alert.SentenceNumber, alert.Ident);

                    alertListParts[keyValue] = alert;

                }
                catch (Exception ex)
                {
                    // A sentence with fewer than 14 fields throws an index error, which goes to
                    // ExceptionHandler, and nothing is stored for it.
                    ExceptionHandler eh = new ExceptionHandler(ex);
                }
            }
        }

        private void ProcessALC(string msg)
        {
            // Fields 1 to 4 are stored as text and together form the alcList key.
            string[] values = msg.Split(",*".ToCharArray());
            AlertAlc alert = new AlertAlc();
            alert.Message = msg;
            alert.SentenceFragments = values[1];
            alert.SentenceOrder = values[2];
            alert.SentenceSequence = values[3];
            alert.SentenceNumberOfAlerts = values[4];

            alcQueue.Enqueue(alert);

            // For example, the first four ALC sentences are added one at a time and also stay
            // queued. The fifth clears alcList and refills it with exactly those five (fewer if
            // keys repeat), then empties the queue so the next batch starts fresh.
            if (alcQueue.Count > 4)
            {
                this.alcList.Clear();
                while (alcQueue.Count > 0)
                {
                    alcQueue.TryDequeue(out alert);
                    string keyValue = String.Format("{0}_{1}_{2}_{3}", alert.SentenceFragments, alert.SentenceOrder, alert.SentenceSequence, alert.SentenceNumberOfAlerts);

                    alcList[keyValue] = alert;
                }
            }
            else
            {
                string keyValue = String.Format("{0}_{1}_{2}_{3}", alert.SentenceFragments, alert.SentenceOrder, alert.SentenceSequence, alert.SentenceNumberOfAlerts);

                alcList[keyValue] = alert;

            }

            // The raw sentence is passed on after alcList has been updated.
            this.ProcessALCmsg?.Invoke(msg);
        }


        private void UpdateUI()
        {
             OnUpdateUI?.Invoke();
        }

        /// <summary>
        /// When set, Send_To_Bam also sends every command on the router's BAM2 channel.
        /// </summary>
        public bool SendToBothBams { get; set; }
    }

    public class AlertAlf
    {
        public string SentenceNumber { get; set; }
        public string Message { get; set; }
        public string Time { get; set; }
        public string ManfactureCode { get; set; }
        public string Ident { get; set; }
        public string Instance { get; set; }
        public string Priority { get; set; }
        public string Category { get; set; }
        public string Status { get; set; }
        public string Revision { get; set; }
        public string Escalation { get; set; }
        public string Description { get; set; }

    }
    public class AlertAlc
    {
        public string SentenceFragments { get; set; }
        public string SentenceOrder { get; set; }
        public string SentenceSequence { get; set; }
        public string SentenceNumberOfAlerts { get; set; }
        public string Message { get; set; }
    }

}
