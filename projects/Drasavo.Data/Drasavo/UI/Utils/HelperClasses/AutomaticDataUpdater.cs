/*
 * Runs a background loop that, roughly once per UTC day, pulls online chart updates through the
 * OnlineDataUpdateManager. It then waits for any running SencCompiler to finish and checks an
 * ENCStatusReport to decide whether the update really completed. The loop is a small state machine
 * over AutomaticDataUpdaterStatus (Intialise, Waiting, Processing, Complete, Idle, then back to
 * Waiting), paced by Task.Delay, and it pushes its status text to the manager's ProgressChanged
 * after every step. Startup launches the loop once, RunImmediately or the static RunNow force a
 * run now, and ShutDown clears the running flag and waits briefly for the loop to report ShutDown.
 * Each loop run takes a generation number, so a newer run makes any older one stop without
 * reporting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Net.NetworkInformation;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Utils.SQLite;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class AutomaticDataUpdater
    {
        #region Rolling Background Update Fields
        public AutomaticDataUpdaterStatus AutomaticDataUpdaterStatus { get; private set; } 

        public OnlineDataUpdateManager OnlineDataUpdateManager { get; private set; }

        /// <summary>
        /// Set by each constructor call, so RunNow acts on the most recently created instance;
        /// while it is still null, RunNow does nothing.
        /// </summary>
        public static AutomaticDataUpdater automaticDataUpdater;

        /// <summary>
        /// Invoked at the start of every loop run, including each run that RunImmediately starts
        /// while no loop is running.
        /// </summary>
        public static Action OnStartup;

        private bool running = false;
        /// <summary>
        /// Read at the top of every loop iteration; while true it keeps lastDayRun at 0, so the
        /// Waiting step moves to Processing whatever the hour. It is cleared after a successful run
        /// or when retries give out.
        /// </summary>
        private bool immediateOverride = false;
        /// <summary>
        /// Incremented by every TryAndUpdateAsync call; a loop keeps going only while its own
        /// number is still the latest.
        /// </summary>
        private int loopGeneration = 0;
        private Thread t = null;

        /// <summary>
        /// UTC day of year of the last successful run; 0 means no successful run yet, or a forced
        /// run, and makes Waiting start processing at once.
        /// </summary>
        private int lastDayRun = 0;
        #endregion

        #region Standard Functions

        public AutomaticDataUpdater( OnlineDataUpdateManager onlineDataUpdateManager )
        {
            this.OnlineDataUpdateManager = onlineDataUpdateManager;
            automaticDataUpdater = this;
        }

        public static void RunNow()
        {
            if ( automaticDataUpdater != null )
            {
                automaticDataUpdater.RunImmediately();
            }
        }

        /// <summary>
        /// Starts the automatic update checking and installation service
        /// </summary>
        public void Startup()
        {                    
            // Only the first call creates a thread; ShutDown resets t so that Startup can launch
            // the loop again later.
            if ( t == null )
            {
                t = new Thread( ThreadCycle );
                t.Start();
            }
        }

        /// <summary>
        /// Terminates the background update service
        /// </summary>
        public void ShutDown()
        {     
            running = false;

            // Only a non-Idle status is waited for. The loop checks running only after its current
            // delay, which can be 30 seconds while Waiting, so the polling below stops after five
            // one-second checks and ShutDown returns whether or not the ShutDown status was
            // reached.
            if ( this.AutomaticDataUpdaterStatus != AutomaticDataUpdaterStatus.Idle )
            {     
                int count = 0;

                while ( this.AutomaticDataUpdaterStatus != AutomaticDataUpdaterStatus.ShutDown )
                {     
                    count++;
                    Thread.Sleep( 1000 );

                    if ( count >= 5 )
                    {
                        break;
                    }
                }
            }

            t = null;
        }
        #endregion

        public async void RunImmediately()
        {
            // While a loop is running, no second loop is started; setting the flag makes the
            // running loop treat its next Waiting step as due.
            if ( running )
            {
                immediateOverride = true;
                return;
            }

            await TryAndUpdateAsync( true );
        }

        #region status machine

        // checks once per day but starts up every 30 second if needed
        private async void ThreadCycle()
        {
            // Being async void, this returns at the first incomplete await, which ends the
            // dedicated thread; the rest of the loop continues on task continuations.
            await TryAndUpdateAsync();
        }

        private void ReportProgress()
        {
            // The percentage is always 0 here; only OnCheckCompileComplete reports 100.
            this.OnlineDataUpdateManager.ProgressChanged( this, new ProgressChangedEventArgs( 0, "Automatic Updates " + this.AutomaticDataUpdaterStatus.ToString() ) );
        }

        private async Task TryAndUpdateAsync( bool immediately = false )
        {
            running = true;
            // Interlocked keeps the generation numbers distinct even if two loops are started at
            // the same time.
            int generation = Interlocked.Increment( ref loopGeneration );
            int retryCount = 0;
            immediateOverride = immediately;

            this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Intialise;

            // Copied to a local so that a concurrent reassignment to null between the check and
            // the call cannot cause a NullReferenceException.
            Action onStartup = OnStartup;
            if ( onStartup != null ) { onStartup(); }

            do
            {      
                ReportProgress();

                if ( immediateOverride )
                {
                    lastDayRun = 0;
                }
                else if ( lastDayRun > DateTime.UtcNow.DayOfYear )
                {
                    // Handles the year wrap. If the last run was on day 365 and today is day 2,
                    // lastDayRun is reset to 0 and the Waiting step processes at once; otherwise
                    // it would wait for a day number above 365.
                    lastDayRun = 0;
                }
                                                  
                switch ( AutomaticDataUpdaterStatus )
                {
                    // The first pass goes straight to Waiting, and the 30-second delay follows it,
                    // so the first Processing step starts about 30.5 seconds after the loop
                    // begins.
                    case AutomaticDataUpdaterStatus.Intialise :
                        this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Waiting;
                        break;

                    case AutomaticDataUpdaterStatus.Processing :
                        {
                            if ( await Process() )
                            {
                                this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Complete;
                                retryCount = 0;
                                immediateOverride = false;
                                // Only a successful run records the day. The next scheduled run is
                                // therefore on a later day, once the UTC hour exceeds 12, that is
                                // from 13:00.
                                lastDayRun = DateTime.UtcNow.DayOfYear;
                            }
                            else
                            {
                                // Failures are retried every half second. retryCount climbs from 0
                                // to 11 over eleven failures, and the twelfth failure gives up.
                                // Giving up leaves lastDayRun as it was, so if it is still 0,
                                // Waiting starts processing again straight away.
                                if ( retryCount > 10 )
                                {
                                    this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Complete;
                                    retryCount = 0;
                                    immediateOverride = false;
                                }
                                else
                                {
                                    retryCount++;
                                }
                            }
                        }
                        break;

                    case AutomaticDataUpdaterStatus.Complete :
                        this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Idle;
                        break;

                    case AutomaticDataUpdaterStatus.Idle :           
                        this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Waiting;
                        break;

                    case AutomaticDataUpdaterStatus.Waiting :
                        {
                            // Example: with lastDayRun 40, at day 41 14:00 UTC this moves to
                            // Processing; at day 41 10:00 it stays Waiting and checks again every
                            // 30 seconds.
                            if ( ( ( DateTime.UtcNow.DayOfYear > lastDayRun ) && ( DateTime.UtcNow.Hour > 12 ) ) || lastDayRun == 0 )
                            {
                                this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.Processing;
                            }
                        }
                        break;
                }

                // Waiting polls every 30 seconds; every other state advances after half a second.
                if ( this.AutomaticDataUpdaterStatus == AutomaticDataUpdaterStatus.Waiting )
                {
                    await Task.Delay( 30*1000 );
                }
                else
                {
                    await Task.Delay( 500 );
                }

            } while ( running && generation == Volatile.Read( ref loopGeneration ) );

            // Reached only after ShutDown clears running, or after a newer loop has started.
            if ( generation == Volatile.Read( ref loopGeneration ) )
            {
                // Only the newest loop reports ShutDown, so a loop replaced by a later run does
                // not overwrite its successor's status.
                this.AutomaticDataUpdaterStatus = AutomaticDataUpdaterStatus.ShutDown;
                ReportProgress();
            }
        }

        private async Task< bool > Process()
        {
            bool complete = false;

            // Without a network the download is skipped and complete stays false, which counts as
            // a failed attempt.
            if ( NetworkInterface.GetIsNetworkAvailable() )
            {   
                complete = await this.OnlineDataUpdateManager.UpdateAsync( );
            }

            SencCompiler sencCompiler = SencCompiler.TheSencCompiler;
            if ( sencCompiler != null )
            {
                // Blocks the current thread until the compiler's SyncEvent is signalled; this
                // happens whether or not the download ran.
                sencCompiler.SignalWait();
                sencCompiler.SyncEvent.WaitOne();
                sencCompiler.ClearWait();
            }

            // The status report is consulted only when the download itself succeeded.
            if ( complete )
            {
                complete = await OnCheckCompileComplete();
            }

            return complete;
        }

        private async Task< bool > OnCheckCompileComplete()
        {
            bool ret = false;
            ENCStatusReport report = ENCStatusReport.RunENCStatusReport();
  
            // A null report counts as success. Any chart reported as not up to date triggers
            // Cleanup and a false result, so the Processing step retries.
            if ( report != null && report.OnBoardNotUptodateCount > 0 )
            {
                OnlineDataUpdateManager.Cleanup();
                ret = false;
            }
            else
            {
                ret = true;
                this.OnlineDataUpdateManager.ProgressChanged( this, new ProgressChangedEventArgs( 100, "Automatic Updates completed @ " + DateTime.UtcNow.ToShortDateString() ) );
            }

            return ret;
        }
        #endregion
    }
}
