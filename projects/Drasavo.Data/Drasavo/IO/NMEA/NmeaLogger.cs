/*
 * Records NMEA sentences into the database as NMEAHistory rows. InitialiseLogger opens one
 * multicast listener on the router address for each enabled sensor flag. Every listener pushes
 * into LogNmeaMessage, which queues only while IsEnabled is true. ThreadCycle runs while IsRunning
 * and drains the queue through WriteDB, yielding to user interaction and to
 * PerformanceTuner.CanLog. ShutDown detaches and closes the listeners and discards anything still
 * queued.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.Quamero;
using NMEA;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Logs all NMEA messages entering the router
    /// </summary>
    public class NmeaLogger : AbstractLogger
    {
        #region Constructor

        public NmeaLogger(IDBManager db)
            : base(db)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gate checked on every incoming message; while false nothing is queued. ShutDown resets
        /// it to false and InitialiseLogger does not set it, so it must be enabled again after a
        /// restart.
        /// </summary>
        public bool IsEnabled { get; set; }

        #endregion Properties

        #region Members

        /// <summary>
        /// Filled from listener callbacks and drained by ThreadCycle, hence the concurrent queue;
        /// ShutDown swaps in a new empty one.
        /// </summary>
        private ConcurrentQueue<PortMessage> messageQueue = new ConcurrentQueue<PortMessage>();
        /// <summary>
        /// Running row number given to each stored sentence, starting at 1 and wrapping as
        /// described in WriteDB.
        /// </summary>
        private int sync_ID = 0;
        private List<NmeaUDPMultiCastClientDevice> nmeaDevices = new List<NmeaUDPMultiCastClientDevice>();

        #endregion Members

        #region sensors input

        public void LogNmeaMessage(PortMessage msg)
        {
            if (!IsEnabled) return;

            messageQueue.Enqueue(msg);
        }

        #endregion sensors input

        #region Initialize

        /// <summary>
        /// Reads the global instrument panel without a null check, so TheInstrumentPanel must be
        /// set; a null RouterConfig opens no listeners, but base.InitialiseLogger still runs.
        /// </summary>
        public override void InitialiseLogger()
        {
            RouterConfig routerConfig = InstrumentPanel.TheInstrumentPanel.RouterConfig;
            if (routerConfig != null)
            {
                // Each enabled flag adds a listener on the router multicast address at its own
                // fixed port; with all flags off none are added.
                if (routerConfig.GPSEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9010);
                if (routerConfig.GPS2Enabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9210);
                if (routerConfig.GyroEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9020);
                if (routerConfig.LogEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9050);
                if (routerConfig.EchoSounderEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9070);
                if (routerConfig.AisEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9030);
                if (routerConfig.ARPAEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9040);
                if (routerConfig.NavTexEnabled)
                    AddNmeaDevice(routerConfig.MulticastAddress, 9600);
            }

            base.InitialiseLogger();
        }

        private void AddNmeaDevice(string multicastAddress, int port)
        {
            NmeaUDPMultiCastClientDevice navDevice = new NmeaUDPMultiCastClientDevice(multicastAddress, port, 1000, false);
            navDevice.InitialiseConnection();
            navDevice.OnDataRecieved += LogNmeaMessage;
            nmeaDevices.Add(navDevice);
        }

        #endregion Initialize

        #region shutdown

        /// <summary>
        /// Detaches LogNmeaMessage before closing each listener, then disables and stops the base
        /// logger; replacing the queue discards messages not yet written.
        /// </summary>
        public override void ShutDown()
        {
            foreach (NmeaUDPMultiCastClientDevice Device in nmeaDevices)
            {
                Device.OnDataRecieved -= LogNmeaMessage;
                Device.Close();
            }
            IsEnabled = false;
            base.ShutDown();
            nmeaDevices.Clear();
            messageQueue = new ConcurrentQueue<PortMessage>();
            Thread.Sleep(SleepTicks);
            thread = null;
        }

        #endregion shutdown

        #region thread

        /// <summary>
        /// The inner loop drains the queue until it is empty or the user interacts; remaining
        /// messages then wait for the next pass after the sleep. When CanLog is false or a dequeue
        /// fails, it sleeps through PerformanceTuner and retries without discarding anything.
        /// </summary>
        public override void ThreadCycle()
        {
            while (IsRunning)
            {
                while (messageQueue.Count > 0)
                {
                    if (PerformanceTuner.IsUserInteracting) break;

                    PortMessage msg;
                    if (PerformanceTuner.CanLog && messageQueue.TryDequeue(out msg))
                        WriteDB(msg);
                    else
                        PerformanceTuner.Sleep("Nmea Logger");
                }
                Thread.Sleep(SleepTicks);
            }
        }

        #endregion thread

        #region write to db

        /// <summary>
        /// AIVDM sentences are stored directly with talker AI and sentence VDM; all others must
        /// parse as an NMEAStandardSentence. A parse failure raising ArgumentException is dropped
        /// silently without using a sync ID; other errors are reported.
        /// </summary>
        private void WriteDB(PortMessage msg)
        {
            try
            {

                if (msg.Message.TrimStart(new[] { '\r', '\n' }).Contains("!AIVDM"))
                {
                    sync_ID++;

                    NMEAHistory n = new NMEAHistory();

                    n.Sync_ID = sync_ID;
                    n.Receiver_ID = msg.Port.ToString();
                    n.Talker_ID = "AI";
                    n.Sentence_ID = "VDM";
                    n.Sentence = msg.Message;
                    n.Time_Stamp = DateTime.UtcNow;
                    DB.AddToNMEAHistories(n);
                }
                else
                {
                    try
                    {

                        var ss = NMEAParser.Parse(msg.Message);

                        NMEAStandardSentence nss = (NMEAStandardSentence)ss;

                        if (nss != null)
                        {
                            sync_ID++;

                            NMEAHistory n = new NMEAHistory();

                            n.Sync_ID = sync_ID;
                            n.Receiver_ID = msg.Port.ToString();
                            n.Talker_ID = nss.TalkerID.ToString();
                            n.Sentence_ID = nss.SentenceID.ToString();
                            n.Sentence = msg.Message;
                            n.Time_Stamp = DateTime.UtcNow;
                            DB.AddToNMEAHistories(n);
                        }
                    }
                    catch (ArgumentException)
                    {
                    }

                }
                // Once the ID passes 200000000 it resets to 0: row 200000001 is written, then the
                // next stored row gets 1 again.
                if (sync_ID > 200000000) sync_ID = 0;
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        #endregion write to db
    }
}
