/*
 * Replays logged NMEA sentences from the database over UDP multicast. Start opens one
 * NmeaUDPMultiCastServer per distinct receiver ID, using that ID as the port. A background thread
 * then broadcasts each sentence through its receiver's server, one every 100 ms. When it reaches
 * the end it wraps back to the start, and it loops until ShutDown clears isRunning.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;
using System.IO;
using Drasavo.IO.NMEA.Instruments;

namespace Drasavo.IO.NMEA.DataModel
{
    public class NMEALogReplay
    {
        public NMEALogReplay()
        {
            WorkingFolder = "C:\\Vesseldata\\Replay";
        }
        #region PrivateVariables
        /// <summary>
        /// Position in nmeaHistory; it resets to 0 after the last entry.
        /// </summary>
        private int index = 0;
        private bool isRunning = false;
        private Thread t;
        private List<INMEAHistory> nmeaHistory;
        /// <summary>
        /// Keyed by port number, which is the receiver ID converted to an integer.
        /// </summary>
        private Dictionary<int, NmeaUDPMultiCastServer> sensorDictionary = new Dictionary<int, NmeaUDPMultiCastServer>();
        #endregion
        #region PublicProperties
        public string WorkingFolder { get; private set; }
        #endregion
        #region PublicMethods
        public void Start()
        {
            Initialise();
        }
        public void ShutDown()
        {
            isRunning = false;
        }
        #endregion
        #region PrivateMethods
        private void Initialise()
        {
            string ipAddress = "239.0.0.1";
            if (Directory.Exists(WorkingFolder) == false)
            {
                Directory.CreateDirectory(WorkingFolder);
            }
            // Without a database manager, no servers or thread are created.
            if (InstrumentPanel.TheInstrumentPanel.NmeaDBManager != null)
            {
                IDBManager nmeaDBManager = InstrumentPanel.TheInstrumentPanel.NmeaDBManager;
                // The second OrderBy decides the final order: rows are sorted by Sync_ID. OrderBy
                // is stable, so rows with equal Sync_ID keep their Time_Stamp order.
                nmeaHistory = nmeaDBManager.NMEAHistory.OrderBy<INMEAHistory, DateTime>(nh => nh.Time_Stamp).OrderBy<INMEAHistory, int>(nh => nh.Sync_ID).ToList<INMEAHistory>();
                List<string> receivers = nmeaDBManager.NMEAHistory.Select<INMEAHistory, string>(nh=>nh.Receiver_ID).Distinct().ToList<string>();
                foreach (string receiver in receivers)
                {
                    // A Receiver_ID that is not numeric throws here.
                    int portNumber = Convert.ToInt32(receiver);
                    NmeaUDPMultiCastServer server = new NmeaUDPMultiCastServer(ipAddress, portNumber, 1000);
                    server.InitialiseConnection();
                    sensorDictionary[portNumber] = server;
                }
                t = new Thread(ThreadCycle);
                t.Start();
            }

        }
        private void ThreadCycle()
        {
            isRunning = true;
            // An empty history ends the thread at once.
            while (isRunning && index < nmeaHistory.Count())
            {
                INMEAHistory nh = nmeaHistory[index];
                int receiverID = Convert.ToInt32(nh.Receiver_ID);
                sensorDictionary[receiverID].BroadCastMessage(nh.Sentence);
                index = (index + 1);
                // For example, index 25 of 200 gives 12 percent, because the int cast truncates
                // 12.5.
                int percent = (int)((((decimal)index * 100) / (decimal)nmeaHistory.Count));
                Console.WriteLine(String.Format("Playing msg {0} of {1}  {2} Complete..", index, nmeaHistory.Count(), percent));
                Thread.Sleep(100);
                if (index == nmeaHistory.Count())
                {
                    index = 0;
                }
            }
        }
        #endregion

    }
}
