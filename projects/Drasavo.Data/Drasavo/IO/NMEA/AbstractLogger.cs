/*
 * Base for a logger that runs ThreadCycle on its own thread against the IDBManager it was given.
 * InitialiseLogger sets IsRunning and starts the thread, while ShutDown only clears the flag. An
 * override of ThreadCycle must therefore poll IsRunning to end.
 */
using System.Threading;
using Drasavo.IO.NMEA.DataModel;

namespace Drasavo.IO.NMEA
{
    public class AbstractLogger
    {
        public static int SleepTicks = 4000;
        private bool isRunning;
        private readonly IDBManager logDB;

        protected Thread thread;

        public AbstractLogger(IDBManager db)
        {
            logDB = db;
        }

        public virtual void InitialiseLogger()
        {
            isRunning = true;
            thread = new Thread(ThreadCycle);
            thread.Start();
        }

        public virtual void ThreadCycle()
        {
        }

        public virtual void ShutDown()
        {
            isRunning = false;
        }

        public IDBManager DB
        {
            get { return logDB; }
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }
    }
}
