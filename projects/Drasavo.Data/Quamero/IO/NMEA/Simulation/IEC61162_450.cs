/*
 * Bridges NMEA traffic between multicast groups and display callbacks, with four string queues
 * shared by the network receive handlers, a background send loop and the UI refresh. Sentences
 * from the router's MISC and SRP channels and from the RRT client go into InMessages or
 * RRTMessages. Sentences passed to OnSenderDataRecieved are tag-block encoded, sent on a router
 * channel chosen by sensor type, and logged as output. Start loops Cycle, which drains
 * OutMessages; UpdateUI pushes the newest queue contents to the ProcessMessage callbacks.
 */
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.IEC61162;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Drasavo.Data.General;

namespace Quamero.IO.NMEA.Simulation
{
    public class IEC61162_450
    {
        /// <summary>
        /// Queues are created before any handler is attached, since every handler enqueues into
        /// them.
        /// </summary>
        public IEC61162_450()
        {
            InMessages = new ConcurrentQueue<string>();
            OutMessages = new ConcurrentQueue<string>();
            RRTMessages = new ConcurrentQueue<string>();
            DisplayOutMessages = new ConcurrentQueue<string>();

            Router = new NmeaIPRouter(false);
            Router.InitialiseConnection("239.0.0.10");
            Router.MISC.OnDataRecieved += OnDataRecieved;
            Router.SRP.OnDataRecieved += OnDataRecieved;
            RRTClient = new NmeaUDPMultiCastClientDevice("239.192.0.21", 60021, 500, true);
            RRTClient.OnDataRecieved = OnRRTDataRecieved;
            RRTClient.InitialiseConnection();
        }

        /// <summary>
        /// Empties the input, output and display-output queues; RRTMessages and the counters keep
        /// their contents.
        /// </summary>
        public void Clean()
        {
            while (InMessages.TryDequeue(out var text)) ;
            while (OutMessages.TryDequeue(out var text)) ;
            while (DisplayOutMessages.TryDequeue(out var text)) ;
        }

        private ConcurrentQueue<string> InMessages;
        public ConcurrentQueue<string> OutMessages { get; private set; }
        public ConcurrentQueue<string> DisplayOutMessages { get; private set; }
        public ConcurrentQueue<string> RRTMessages { get; private set; }
        public NmeaIPRouter Router { get; private set; }
        public NmeaUDPMultiCastClientDevice RRTClient { get; private set; }
        private List<string> InMessageList = new List<string>();
        private int outMessageCount;

        private string _messageFilter = "";
        private int filteredOutMessageCount;

        /// <summary>
        /// The filter is stored lower-cased and compared with a lower-cased message, so filter
        /// "GGA" still matches "$GPGGA,...".
        /// </summary>
        public string MessageFilter
        {
            get { return _messageFilter; }
            set { _messageFilter = value.ToLower(); }
        }
        /// <summary>
        /// An empty filter accepts every message. A rejected message is only counted. An accepted
        /// one is added to InMessageList and enqueued as two entries, a timestamp and then the
        /// message.
        /// </summary>
        public void AddReceivedMessage(string msg)
        {
            if (!string.IsNullOrEmpty(_messageFilter) && (!msg.ToLower().Contains(_messageFilter)))
            {
                filteredOutMessageCount++;
                return;
            }
            InMessageList.Add(msg);
            InMessages.Enqueue(DateTime.Now.ToString("HH:mm:ss"));
            InMessages.Enqueue(msg);
        }

        private bool _isRunning = false;
        /// <summary>
        /// Cycle repeats on a thread-pool task until ShutDown clears _isRunning; each Start call
        /// launches its own loop over the same queue.
        /// </summary>
        public void Start()
        {
            _isRunning = true;
            Task.Run(() =>
            {
                while (_isRunning)
                {
                    Cycle();
                }
            });
        }
        /// <summary>
        /// The loop stops only after its current Cycle, including up to one second of sleep, while
        /// the connections close at once.
        /// </summary>
        public void ShutDown()
        {
            this._isRunning = false;
            this.RRTClient.Close();
            this.Router.ShutDown();
           
        }
        public OnProcessMessage ProcessMessageIn { get; set; }
        public OnProcessMessage ProcessMessageOut { get; set; }
        public OnProcessMessage ProcessMessageRRT { get; set; }

      
        private SerialPort selectedPort = null;
        /// <summary>
        /// Drains all queued outgoing text. When a port is set, it writes only the decoded NMEA
        /// part to that port; the full tagged text always goes to DisplayOutMessages. The sleep
        /// sets a one-second flush interval.
        /// </summary>
        private void Cycle()
        {
            while (OutMessages.Count > 0)
            {
                if (OutMessages.TryDequeue(out var text))
                {
                    TagBlockHelper decoded = new TagBlockHelper();
                    decoded.Decode(text);

                    if (selectedPort != null)
                    {
                        selectedPort.WriteLine(decoded.NMEA);
                    }
                    outMessageCount++;
                    DisplayOutMessages.Enqueue(text);
                }

            }
            Thread.Sleep(1000);
        }
        public void UpdateUI()
        {
            // A timestamped message takes two InMessages entries, so this keeps at most about 50
            // of them.
            var MaxMessagesSize = 100;
            Trim(InMessages, MaxMessagesSize);
            var sb = new System.Text.StringBuilder();
            foreach (var item in InMessages)
            {
                sb.AppendLine(item);
            }
            ProcessMessageIn?.Invoke(sb.ToString());
            Trim(DisplayOutMessages, MaxMessagesSize);
            sb = new System.Text.StringBuilder();
            foreach (var item in DisplayOutMessages)
            {
                sb.AppendLine(item);
            }
            ProcessMessageOut?.Invoke(sb.ToString());
            Trim(RRTMessages, MaxMessagesSize);
            sb = new System.Text.StringBuilder();
            foreach (var item in RRTMessages)
            {
                sb.AppendLine(item);
            }
            ProcessMessageRRT?.Invoke(sb.ToString());
        }
        /// <summary>
        /// Drops the oldest entries until count remain: 103 entries with count 100 lose the first
        /// three. On InMessages this can drop a timestamp but keep its message.
        /// </summary>
        private void Trim(ConcurrentQueue<string> q, int count)
        {
            while (q.Count() > count)
            {
                q.TryDequeue(out var text);
            }
        }
        /// <summary>
        /// Logs only a valid tag block whose SourceID differs from Constants.SrcID, as a timestamp
        /// entry followed by the raw text. A missing or invalid tag block increments the
        /// format-error counter instead.
        /// </summary>
        private void OnDataRecieved(PortMessage msg)
        {
            if ((null != msg.TagBlock) && (msg.TagBlock.IsTagValid))
            {
                if (msg.TagBlock.SourceID != Constants.SrcID)
                {
                    try
                    {
                        InMessages.Enqueue(DateTime.Now.ToString("HH:mm:ss"));
                        InMessages.Enqueue(msg.TagBlock.Raw);
                    }
                    catch (Exception exp)
                    {
                        new ExceptionHandler(exp);
                    }
                }
            }
            else
            {
                IEC450Counters.IncSentenceFormatError();
            }
        }

        /// <summary>
        /// A valid tag block adds tag plus message to RRTMessages. Any non-null tag block, even an
        /// invalid one, also adds its raw text to InMessages without a timestamp.
        /// </summary>
        private void OnRRTDataRecieved(PortMessage portMessage)
        {
            if ((null != portMessage.TagBlock) && (portMessage.TagBlock.IsTagValid))
            {
                AddRRTText(portMessage.TagBlock.TagOnly + portMessage.Message);
                
            }
            if (null != portMessage.TagBlock)
            
                AddInText(portMessage.TagBlock.Raw);
             
        }
        private void AddInText(string str)
        {
            InMessages.Enqueue(str);
        }
        private void AddOutText(string str)
        {
            DisplayOutMessages.Enqueue(str);
        }
        private void AddRRTText(string str)
        {
            RRTMessages.Enqueue(str);
        }
        public void OnSenderDataRecieved(object sender, PortMessage portMessage)
        {

            // Throws InvalidCastException before logging anything if the sender is not an
            // NmeaUDPClient.
            var myObject = (NmeaUDPClient)sender;
            var helper = new NmeaHelper((string)null);
            var nsen = helper.AutoDetecNmeaMessageType(portMessage.Message);

            AddInText(portMessage.Message);
            TagBlockHelper tbHelper = new TagBlockHelper();

            // The sensor type was detected from the untagged message; the encoded copy is
            // addressed to Constants.DestID.
            var newMessage = tbHelper.Encode(portMessage.Message, true, Constants.DestID, "");
            AddOutText(newMessage);
            // AIS and ARPA go to TGTD; GNSS, GNSS2, gyro, speed log and echo sounder go to NAVD;
            // NavTex and all other types go to MISC.
            switch (nsen)
            {
                case NmeaSensor.AIS:
                case NmeaSensor.ARPA:
                    Router.TGTD.SendMessage(newMessage);
                    break;
                case NmeaSensor.GNSS:
                case NmeaSensor.Gyro:
                case NmeaSensor.SpeedLog :
                case NmeaSensor.EchoSounder :
                case NmeaSensor.GNSS2:
                    Router.NAVD.SendMessage(newMessage);
                    break;
                case NmeaSensor.NavTex:
                    Router.MISC.SendMessage(newMessage);
                    break;
                default:
                    Router.MISC.SendMessage(newMessage);
                    break;
            }
        }
    }
}
