/*
 * Replays recorded NMEA sentences through an NmeaIPRouter, keeping the spacing they had when
 * logged. Initialise records the file location and line spacing, then starts a background thread.
 * That thread loads either a SQLite .db log or a .txt file of raw sentences into ToSendQueue, and
 * sets up an AstrexSimulator when a bin.dat file sits in the same folder. Once a second it sends
 * every queued item whose recorded offset has elapsed, and it writes sent text and progress to
 * DisplayOutMessages. After the last sentence it reloads the file and starts again, until Stop
 * clears the running flag.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Drasavo.Data.General;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.Asterix;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.IEC61162;
using Microsoft.Data.Sqlite;

namespace Quamero.Sqlite
{
    public class NMEAReplayManager
    {
        /// <summary>
        /// Sentences sent in the current pass; comparing it with sentenceCount, which is set on
        /// every load, detects the end of the file.
        /// </summary>
        private int tally;
        private bool isRunning;
        private int sentenceCount;
        private Thread thread;
        /// <summary>
        /// Gap in milliseconds between consecutive .txt lines when their timestamps are
        /// synthesised; .db rows carry their own timestamps.
        /// </summary>
        private float txRate = 100;
        public string FileName { get; private set; }
        public string Folder { get; private set; }
        public NmeaIPRouter Router { get; private set; }
        public ConcurrentQueue<string> DisplayOutMessages { get; private set; }
        public ConcurrentQueue<NMEAHistory> ToSendQueue { get; private set; }

        public NMEAReplayManager(NmeaIPRouter router)
        {
            
            Router = router;
            DisplayOutMessages = new ConcurrentQueue<string>();
            ToSendQueue = new ConcurrentQueue<NMEAHistory>();
        }

        public void Initialise(string fileName, string srate = "")
        {
            var fi = new FileInfo(fileName);
            Folder = fi.DirectoryName;
            FileName = fi.Name;
            // A blank or unparsable srate, such as the default "", falls back to 100 ms; "250"
            // spaces text lines a quarter second apart.
            if(!Single.TryParse(srate, NumberStyles.Number, CultureInfo.InvariantCulture, out txRate))
            {
                //invalid try set to 100
                txRate = 100;
            }
            CreateThread();

        }

        private void CreateThread()
        {
            thread = new Thread(ThreadCycle);
            thread.Start();

        }

        private void ThreadCycle()
        {
            // With no file name the thread exits at once without loading or sending anything.
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                isRunning = true;
                var currentTime = DateTime.UtcNow;
                var referenceTime = currentTime;
                var downStreamClockInUse = false;
                NMEAHistory hint = null;
                try
                {

                    // The file is loaded only when the queue is empty, so a thread started again
                    // by Start continues with the items still queued instead of reloading them.
                    if (ToSendQueue.Count == 0)
                    {
                        QueueContentsOfFile();
                    }
                }
                catch (Exception ex)
                {
                    var q = new ExceptionHandler(ex);
                }

                AstrexSimulator aSim = null;

                // bin.dat is looked for beside the replay file; when it is absent aSim stays null
                // and the Cat240 step is skipped.
                var fnName = Path.Combine(Folder, "bin.dat");
                try
                {

                    if (File.Exists(fnName))
                    {
                        aSim = new AstrexSimulator("239.192.43.78", 4378,50);
                        aSim.Initialise(fnName);
                    }

                }
                catch (Exception ex)
                {
                    var q = new ExceptionHandler(ex);
                }
                try
                {
                    while (isRunning)
                    {
                        //send nmea
                        while (ToSendQueue.Count > 0)
                        {
                            if (ToSendQueue.TryPeek(out hint))
                            {
                                // The first item's timestamp becomes the reference, so replay time
                                // zero matches the earliest recorded sentence. The flag is cleared
                                // on each restart so the next pass takes a fresh reference.
                                if (!downStreamClockInUse)
                                {
                                    referenceTime = hint.Time_Stamp;
                                    downStreamClockInUse = true;
                                }

                                // The queue is in timestamp order, so stopping at the first item
                                // that is not yet due also holds back every later item.
                                if (!TrySendNMEAItem(currentTime, referenceTime, hint))
                                {
                                    //not yet due, so leave it at the head of the queue
                                    break;
                                }
                                else
                                {
                                    // The item is only peeked until it has been sent; removing it
                                    // here means an item that is not yet due stays at the head.
                                    ToSendQueue.TryDequeue(out hint);
                                    tally++;
                                }
                            }
                        }//send items till no more in the queue

                        //send Cat240
                        if (aSim != null)
                        {
                            while (aSim.BinaryMessageRecorder.PacketQueue.Count() > 0)
                            {
                                // Cat240 packets use the same start and reference times as the
                                // NMEA sentences, so both streams are aligned to the first NMEA
                                // timestamp.
                                if (!aSim.TrySendCat240(currentTime, referenceTime))
                                {
                                    break;
                                }
                            }
                        }
                        // For example, a tally of 50 with a sentenceCount of 200 prints 50%... no:
                        // it prints Sent 50 of 200 or 25%.
                        DisplayOutMessages.Enqueue(Environment.NewLine + "----------------------  " +
                            $"{DateTime.UtcNow} Sent {tally} of {sentenceCount} or {((float)tally / (float)sentenceCount * 100d):#.#}%" + Environment.NewLine);
                        // Because of this one-second pause, sentences go out in batches up to
                        // about a second after their offsets. It also limits how long Stop must
                        // wait for the loop to see the cleared flag.
                        Thread.Sleep(1000);//let others run...
                        if (tally == sentenceCount)
                        {
                            DisplayOutMessages.Enqueue("Finished file, restarting...");
                            QueueContentsOfFile();
                            tally = 0;
                            // Resetting currentTime and the reference flag restarts the replay
                            // clock, so the reloaded file plays from its start with its original
                            // spacing.
                            currentTime = DateTime.UtcNow;
                            downStreamClockInUse = false;
                        }
                    }// thread cycle
                }
                catch (Exception ex)
                {
                    var q = new ExceptionHandler(ex);
                }
            }
        }

        private void QueueContentsOfFile()
        {
            StringBuilder sb = new StringBuilder();
            tally = 0;
            // Rows are ordered by Time_Stamp ascending because the send loop relies on queue order
            // matching time order.
            sb.AppendLine(" select Sync_ID, Receiver_ID, Talker_ID, Sentence_ID, Sentence, Time_Stamp, Log_time from NMEAHistories order by Time_Stamp ASC");

            string sql = sb.ToString();
            NMEAHistory nh = null;
        
            // The extension is matched case-insensitively. Any other extension loads nothing.
            if (FileName.ToUpper().EndsWith(".DB"))
            {
                //database
                using (var connection = CreateSqlConnection())
                {
                    connection.Open();
                    using (SqliteCommand fmd = new SqliteCommand(sql, connection))
                    {
                        using (var reader = fmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                nh = ReadNMEAHistory(reader);
                                ToSendQueue.Enqueue(nh);
                            }
                        }
                    }
                }
            }
            else if (FileName.ToUpper().EndsWith(".TXT"))
            {
                //load file
                var ss = File.ReadAllLines(Path.Combine(Folder,FileName));
                // Synthetic timestamps start at load time and advance by txRate for each non-empty
                // line, so with a txRate of 100 the third sentence is stamped 300 ms after load.
                // Sync_ID uses the line index, so blank lines still leave gaps in it.
                var currentTS = DateTime.UtcNow;
                for (int i = 0; i < ss.Length; i++)
                {
                    if (!string.IsNullOrEmpty(ss[i]))
                    {
                        nh = new NMEAHistory();
                        nh.Sync_ID = i;
                        // For "$GPGGA,..." this takes "GP" as the talker and "GGA" as the sentence
                        // id. A non-empty line shorter than six characters makes Substring throw,
                        // and the caller's catch passes that exception to ExceptionHandler.
                        nh.Talker_ID = ss[i].Substring(1, 2);
                        nh.Sentence_ID = ss[i].Substring(3, 3);
                        // A newline is appended so each sentence is sent as a terminated line.
                        nh.Sentence = ss[i] + Environment.NewLine;
                        nh.Receiver_ID = "9010";
                        currentTS = currentTS.AddMilliseconds(txRate);
                        nh.Time_Stamp = currentTS;
                        nh.Log_Time = currentTS;
                        ToSendQueue.Enqueue(nh);
                    }
                }
            }
                // sentenceCount is the whole queue length, which includes any items already queued
                // before this load.
                sentenceCount = ToSendQueue.Count;
            DisplayOutMessages.Enqueue($"{DateTime.UtcNow.ToString()} Sentences loaded =  {sentenceCount}");
        }

        private bool TrySendNMEAItem(DateTime  simulationStartTime, DateTime referenceTime, NMEAHistory item)
        {
            // Example: with the reference at the first sentence and this item stamped 5 s later,
            // the item becomes due once more than 5 s of wall time have passed since
            // simulationStartTime.
            var offset = item.Time_Stamp.Subtract(referenceTime);
            var isDue = DateTime.UtcNow.Subtract(simulationStartTime) > offset;
            if (isDue)
            {

                // Each sentence is wrapped by TagBlockHelper.Encode before sending. Talker ids
                // starting with "AI" go to Router.TGTD, and all others go to Router.NAVD.
                string messageOut = new TagBlockHelper().Encode(item.Sentence, true, "", "");
                if (item.Talker_ID.StartsWith("AI"))
                {
                    Router.TGTD.SendMessage(messageOut);
                }
                else
                {
                    Router.NAVD.SendMessage(messageOut);
                }
                DisplayOutMessages.Enqueue(messageOut.Trim());
            }
            return isDue;

        }

        private bool TrySendCat240(DateTime  simulationStartTime, DateTime referenceTime, Packet packet, AstrexSimulator aSim)
        {
            // Uses the same due test as TrySendNMEAItem; a packet that is not yet due is enqueued
            // again at the tail of the recorder's queue.
            var offset = packet.TimeStamp.Subtract(referenceTime);
            var isDue = DateTime.UtcNow.Subtract(simulationStartTime) > offset;
             if (isDue)
            {
                aSim.SendPacket(packet);
                return isDue;
            }
            else
            {
                aSim.BinaryMessageRecorder.PacketQueue.Enqueue(packet);
            }
            return isDue;
        }

        private SqliteConnection CreateSqlConnection()
        {
            // The connection string joins the folder and file name with a backslash.
            return new SqliteConnection(string.Format("data source={0}\\{1}",Folder,FileName));
        }

        private NMEAHistory ReadNMEAHistory(SqliteDataReader reader)
        {
            var nh = new NMEAHistory();
            // Columns are read by position, so they must match the SELECT order. A NULL column
            // leaves the field at its default value.
            if (!reader.IsDBNull(0)) nh.Sync_ID = reader.GetInt32(0);
            if (!reader.IsDBNull(1)) nh.Receiver_ID = reader.GetString(1);
            if (!reader.IsDBNull(2)) nh.Talker_ID = reader.GetString(2);
            if (!reader.IsDBNull(3)) nh.Sentence_ID = reader.GetString(3);
            if (!reader.IsDBNull(4)) nh.Sentence = reader.GetString(4);
            try
            {
                // Timestamp conversion failures are swallowed, which leaves Time_Stamp or Log_Time
                // at the default DateTime.
                if (!reader.IsDBNull(5)) nh.Time_Stamp = reader.GetDateTime(5);
            }
            catch
            {}
            try
            {
                if (!reader.IsDBNull(6)) nh.Log_Time = reader.GetDateTime(6);
            }
            catch
            {}
          
            return nh;
        }

        public void Stop()
        {
            isRunning = false;
            // The two-second wait is longer than the loop's one-second sleep, so a thread that is
            // sleeping normally sees the cleared flag before the check. The thread reference is
            // dropped only if the thread has ended.
            Thread.Sleep(2000);
            if (!thread.IsAlive)
            {
                thread = null;
            }
        }
        public void Start()
        {
            // Starts a new thread on the same file and queue; ThreadCycle sets isRunning to true
            // again.
            CreateThread();
        }
    }
}
