/*
 * Receives NAVTEX sentences over UDP multicast, assembles multi-part messages and stores each
 * finished message as an unhandled event in the database. The constructor opens a duplex device on
 * port 9600, at the remote or local multicast address depending on configuration, and sends a CRQ
 * query for the receiver's NRM mask. DataRecieved filters by sentence type, checks the checksum
 * and parses the sentence. An NRM replaces Mask, while an NRX goes to ProcessSentence, which
 * handles a single part directly or buffers parts by SequentialID until enough have arrived.
 * ProcessMessage decodes caret escapes, clears that message's buffered parts, writes the record
 * and calls UpdateUI. A timer also calls UpdateUI every six seconds while a displayed entry is
 * over a day old.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.NMEA.DataModel;
using NMEA;


namespace Drasavo.IO.NMEA
{
    public class NavTextReceiver : AbstractReceiver
    {
        /// <summary>
        /// Used both as the interval passed to the base class and as the UI timer period.
        /// </summary>
        private const int pollIntervalMS = 6000;
        System.Timers.Timer timer;
        /// <summary>
        /// Holds parts waiting for the rest of their message; entries leave only when their message
        /// is processed.
        /// </summary>
        List<NRX> fragments = new List<NRX>();
        private readonly string workingFolder;

        public NavTextReceiver(string name, IDBManager db) : base(name, pollIntervalMS, null)
        {
            NmeaHelper = new NmeaHelper(null);
            workingFolder = db.Folder;
            DB = db;
            if (InstrumentPanel.TheInstrumentPanel.RouterConfig.NavTexRemoteEnabled)
            {
                Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.RemoteMulticastAddress, 9600, 1000, false);
            }
            else
            {
                Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9600, 1000, false);
            }
            Device.InitialiseConnection();
            // Duplex is switched on before QueryNRM, so it is already set when the query is sent.
            Device.IsDuplex = true;
            Device.OnDataRecieved += DataRecieved;
            // The reply arrives later as an NRM sentence through DataRecieved, which stores it in
            // Mask and updates the UI.
            QueryNRM();



            timer = new System.Timers.Timer { Interval = pollIntervalMS };
            timer.Elapsed += Timer_Tick;
            timer.Start();

        }

        public override void ShutDown()
        {
            // The handler is detached before the timer stops, so ticks that start after this line
            // no longer call UpdateUI.
            timer.Elapsed -= Timer_Tick;
            timer.Stop();
            base.ShutDown();
        }


        public Action UpdateUI { get; set; }

        public void DoUIUpdate()
        {
            // Copying to a local makes the null check and the call use the same delegate even if
            // UpdateUI changes in between.
            Action action = UpdateUI;
            if (action != null)
            {
                action();
            }
        }

        public NRM Mask { get; set; }
        public NmeaHelper NmeaHelper { get; private set; }

        public void QueryNRM()
        {
            try
            {
                // AddChecksum adds the '*' and the checksum itself.
                var queryMsg = "$EICRQ,NRM";
                queryMsg = NmeaHelper.AddChecksum(queryMsg);
                Device.SendMessage(queryMsg);
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        public IDBManager DB { get; private set; }

        public override bool GetCRCCheck()
        {
           return InstrumentPanel.TheInstrumentPanel.RouterConfig.NavTexCrcEnabled;
        }
        private void DataRecieved(PortMessage msg)
        {
            try
            {
                // Characters 3 to 5 of the first field are the sentence formatter, so "$EINRX"
                // gives "NRX"; a shorter first field throws and is caught below.
                string id = msg.Split[0].Substring(3, 3);
                if (!NmeaHelper.StringsNavTex.Contains(id))
                {
                    return;
                }

                // An accepted sentence clears the CRC caution only while CRC checking is enabled;
                // with checking disabled, the caution is raised for every accepted sentence.
                if (NmeaHelper.ValidateCheckSum(msg.Message, IsCRCCheckEnabled))
                {
                    if (IsCRCCheckEnabled)
                    {
                        ClearCautionCRC();
                    }
                    else
                    {
                        RaiseCautionCRC();
                    }

                    // The direct cast throws if Parse returns some other type, and the catch hands
                    // that to ExceptionHandler; a null result raises the incorrect-NMEA caution
                    // instead.
                    var sentence = (NMEAStandardSentence)NMEAParser.Parse(msg.Message);
                    if (sentence!=null)
                    {
                        ResetAlert(AlertType.InCorrectNMEA);
                        if (sentence.SentenceID == SentenceIdentifiers.NRX)
                        {
                            NRX nrx = new NRX(sentence);
                            ProcessSentence(nrx);
                        }
                        else if (sentence.SentenceID == SentenceIdentifiers.NRM)
                        {

                            // Each NRM reply replaces the whole mask.
                            Mask = new NRM(sentence);
                            DoUIUpdate();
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


            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        private void ProcessSentence(NRX msg)
        {
            // Only a part marked 1 of 1 skips the buffer; anything else goes through
            // ProcessMessageFragment, including counts that failed to parse and stayed 0.
            if (msg.NumberOfSentences == 1 && msg.SentenceNumber == 1)
            {
                ProcessMessage(msg);
            }
            else
            {
                ProcessMessageFragment(msg);
            }
            // Status "A" clears the NAVTEX caution and "V" raises it, once per received part;
            // other values leave it as it was.
            if (msg.Status.Equals("A"))
            {
                ResetAlert(AlertType.NAVTex, "Incomplete message received");
            }

            if (msg.Status.Equals("V"))
            {
                SetCaution(AlertType.NAVTex, "Incomplete message received");
            }

        }

        private void ProcessMessageFragment(NRX msg)
        {
            // A part is buffered only if its number is within the declared count and no part with
            // the same SequentialID and number is already held, so repeats are ignored.
            if (msg.SentenceNumber <= msg.NumberOfSentences && !fragments.Any(s => Equals(s.SequentialID, msg.SequentialID) && s.SentenceNumber == msg.SentenceNumber))
            {
                fragments.Add(msg);
            }
            // Completeness is judged by the count of distinct parts sharing this SequentialID.
            var group = fragments.Where(s => Equals(s.SequentialID, msg.SequentialID)).ToList();
            // Example: a three-part message arriving as 2, 1, 3 completes on part 3 with a group
            // of three, is ordered 1, 2, 3 and is combined into part 1. A count that stayed 0
            // passes this test at once.
            if (msg.NumberOfSentences == 1 || group.Count >= msg.NumberOfSentences)
            {
                var combination = group.OrderBy(s => s.SentenceNumber).ToList();

                var first = combination.FirstOrDefault();
                if (first != null)
                {
                    for (int i = 1; i < combination.Count(); i++)
                    {
                        // Combine edits the buffered first part in place, and that part then
                        // becomes the processed message.
                        first.Combine(combination[i]);
                    }

                    ProcessMessage(first);
                }
            }

        }

        private void ProcessMessage(NRX msg)
        {

            string message = msg.Msg;
            char CR = (char)0x0D;
            char LF = (char)0x0A;
            char DElta = (char)0xF8;
            char s1 = (char)0x24;
            char s2 = (char)0x2C;
            char s3 = (char)0x21;

            // Replaces caret-hex escapes with the characters built from them, so "A^0D^0AB"
            // becomes A, CR, LF, B. Only these six codes are decoded; anything else after a caret
            // stays as written.
            message = message.Replace(@"^0D", CR.ToString());
            message = message.Replace(@"^0A", LF.ToString());
            message = message.Replace(@"^F8", DElta.ToString());
            message = message.Replace(@"^24", s1.ToString());
            message = message.Replace(@"^2C", s2.ToString());
            message = message.Replace(@"^21", s3.ToString());
            msg.Msg = message;

            // Only buffered parts belonging to this message are removed from the buffer.
            fragments.RemoveAll(s => Equals(s.SequentialID, msg.SequentialID));

            // The lock covers building and storing the record; the fragment removal above runs
            // before it.
            lock (this)
            {
                try
                {
                    var nav = new NavTex
                    {
                        MessageCode = msg.MessageCode,
                        Frequency = msg.Frequency,
                        Time = msg.Time,
                        Message = msg.Msg
                    };

                    // Each stored message gets a fresh GUID, status Unhandled and the message's
                    // own time, which is the receive time when the sentence time did not parse.
                    var log = new OtherEventHistory
                    {
                        ID = Guid.NewGuid().ToString(),
                        ObjectType = typeof(NavTex).ToString(),
                        XML = nav.AsString(),
                        Status = (int)OtherLogEntryStatus.Unhandled,
                        Time_Stamp = msg.Time
                    };

                    DB.AddToOtherEventHistory(log);
                }
                catch (Exception e)
                {
                    // A failed write is only handed to ExceptionHandler, and the UI is still
                    // updated below.
                    new ExceptionHandler(e);
                }
            }

            DoUIUpdate();

        }



        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread. It stops at the first displayed
        /// entry older than one day by UTC and calls UpdateUI once. It removes nothing, so it
        /// repeats on every tick while such an entry remains.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            foreach (var item in InstrumentPanel.TheInstrumentPanel.NmeaDBManager.DisplayNavtexList)
            {
                if(item.Time < DateTime.UtcNow.AddDays(-1))
                {
                    DoUIUpdate();
                    return;
                }
            }
        }
    }
}
