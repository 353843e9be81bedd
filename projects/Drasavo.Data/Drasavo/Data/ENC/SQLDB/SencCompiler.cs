/*
 * Compiles chart cells on a background thread from a queue of cell IDs. Callers add IDs to
 * CompileQueue, and may store per-cell import result lists in ResultsDictionary. Roughly every 15
 * seconds the worker thread moves all queued IDs into a private batch queue and compiles them one
 * by one through DBManager. State ties the worker to the control calls. StartUp only starts a
 * thread from Idle, ThreadCycle moves it to Running, ProcessQueue sets Compiling while there is
 * work, and ShutDown sets ShuttingDown and then waits about five seconds for Idle. Run can also
 * start a one-off indexing pass on a BackgroundWorker, and SyncEvent lets a waiter learn that a
 * pass found nothing to compile.
 */
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.ENC.SQLite;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.Quamero;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace Drasavo.Data.ENC.SQLDB
{
    public class SencCompiler : ISencCompiler
    {
        /// <summary>
        /// CompileENC saves changes after every tenth compiled cell as well as at the end of a
        /// batch; with 25 cells it saves at 10, at 20 and once more when the batch finishes.
        /// </summary>
        const int progressMax = 10;
        /// <summary>
        /// Set only after UpgradeSENC has checked every cell without throwing, so the scan runs
        /// once per instance and is retried if a scan fails partway.
        /// </summary>
        private bool upgradeRun;

        /// <summary>
        /// Links the compiler and the manager both ways and publishes this instance through the
        /// static TheSencCompiler, so the last instance built is the one reached that way.
        /// </summary>
        public SencCompiler(IENCSQLDBManager dbManger)
        {
            DBManager = dbManger;
            dbManger.SencCompiler = this;
            TheSencCompiler = this;
            CompileQueue = new ConcurrentQueue<long>();
            ResultsDictionary = new ConcurrentDictionary<long, List<S63ImportResult>>();
        }

        public static SencCompiler TheSencCompiler;
        /// <summary>
        /// The batch being compiled. Only ProcessQueue fills it, from CompileQueue, so IDs added
        /// during a batch wait for the next pass, while IDs left over when CompileENC stops early
        /// are handled first.
        /// </summary>
        private ConcurrentQueue<long> processQueue = new ConcurrentQueue<long>();
        
        private Thread t;


        /// <summary>
        /// Null until SignalWait creates it. ProcessQueue sets it when a pass finds no batch to
        /// compile, and ClearWait disposes it.
        /// </summary>
        public ManualResetEvent SyncEvent { get; private set; }
        public IENCSQLDBManager DBManager { get; set; }
        public ConcurrentQueue<long> CompileQueue { get; private set; }
        public ConcurrentDictionary<long, List<S63ImportResult>> ResultsDictionary { get; private set; }
        public CompilerState State { get; private set; }
        public string CompileStage = "Verifying";
        public OnCompileENCCompleted OnCompileENCCompleted { get; set; }
        public OnComileENC OnCompileENC { get; set; }
        public Action OnCompileCycleStart { get; set; }
        public Action OnCompileCycleComplete { get; set; }
        /// <summary>
        /// Set to the batch size, then lowered by one for each dequeued ID, including IDs for which
        /// GetENC returns null. ShutDown resets it to zero.
        /// </summary>
        public int TotalLeftToDo;
        public string ProgressMessage = "";

        /// <summary>
        /// When the flag is set, State is forced to Idle before StartUp. Because StartUp only acts
        /// from Idle, this makes it abort and replace any running worker thread. The indexing work
        /// runs on its own in parallel with the new thread.
        /// </summary>
        public void Run(bool compileIndexFlag)
        {
            if (compileIndexFlag)
            {
                BackgroundWorker buildCompileListWorker = new BackgroundWorker();
                buildCompileListWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(buildCompileListWorker_RunWorkerCompleted);
                buildCompileListWorker.DoWork += new DoWorkEventHandler(buildCompileListWorker_DoWork);
                CompilerState prevState = this.State;
                this.State = CompilerState.Idle;
                buildCompileListWorker.RunWorkerAsync(prevState);
            }
            this.StartUp();
        }

        /// <summary>
        /// Runs on a pool thread: it raises OnCompileCycleStart, checks the .senc files once, then
        /// updates all cells. DBManager must be an AbstractSQLDBManager here, or the cast throws.
        /// </summary>
        private void buildCompileListWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            CompilerState prevState = (CompilerState)e.Argument;
            CompileStage = "Indexing";
            DoStartCycle();
            UpgradeSENC();
            ((AbstractSQLDBManager)DBManager).UpdateALLJeix();
            this.State = this.State;
        }

        /// <summary>
        /// For each cell, the file path is SENCFolder, CellName and ".senc". If that file exists
        /// but has a version older than IHOENCDataModel.FileVersion, the cell is updated without
        /// results. If the file does not exist, the reader reads the cell instead.
        /// </summary>
        private void UpgradeSENC()
        {
            if (upgradeRun == false)
            {
                var cells = ((AbstractSQLDBManager)DBManager).MyENCs;
                IHOModelReader reader = new IHOModelReader(DBManager.VolumeLoader.RootFolder, IHOENCDataModel.FileVersion);
                foreach (var c in cells)
                {
                    string sencFile = Path.Combine(DBManager.SENCFolder, c.CellName) + ".senc";
                    if (File.Exists(sencFile))
                    {
                        var ver = reader.ReadFileVersion(sencFile);
                        if (ver < IHOENCDataModel.FileVersion)
                        {
                            DBManager.UpdateJeix(c, null, false);
                        }
                    }
                    else
                    {
                        reader.Read(c.CellName, true, true);
                    }
                }
                upgradeRun = true;
            }
        }

        /// <summary>
        /// RunWorkerCompleted is raised even when DoWork threw, so listeners always get the
        /// cycle-complete call.
        /// </summary>
        private void buildCompileListWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.OnCompileCycleComplete?.Invoke();
        }

        public void Reset()
        {
            this.ShutDown();
            this.StartUp();
        }

        /// <summary>
        /// Only acts when State is Idle. The finally block starts a new thread even if aborting the
        /// old one throws. The old thread stops looping once it sees that t no longer refers to it.
        /// </summary>
        private void StartUp()
        {
            this.CompileStage = "Starting";
            if (this.State == CompilerState.Idle)
            {
                try
                {
                    if (this.t != null)
                    {
                        this.t.Abort();
                    }
                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
                finally
                {
                    this.t = new Thread(new ThreadStart(this.ThreadCycle));
                    this.t.IsBackground = true;
                    this.t.Start();
                }
            }
        }

        /// <summary>
        /// Polls once a second for up to five seconds. After that, whether or not the worker
        /// reached Idle, it clears both queues, forces Idle and drops the thread reference.
        /// ResultsDictionary is kept.
        /// </summary>
        public void ShutDown()
        {
            this.CompileStage = "Shutdown";
            if (this.State != CompilerState.Idle)
            {
                this.State = CompilerState.ShuttingDown;
                int i = 0;
                while (this.State != CompilerState.Idle)
                {
                    i++;
                    Thread.Sleep(1000);
                    if (i >= 5)
                    {
                        break;
                    }
                }
                this.ClearProcessQueue();
                this.CompileQueue = new ConcurrentQueue<long>();
                this.TotalLeftToDo = 0;
                this.State = CompilerState.Idle;
                this.t = null;
            }
        }
        /// <summary>
        /// Replaces SyncEvent with a new unsignalled event, which the next pass that finds no batch
        /// will set.
        /// </summary>
        public void SignalWait()
        {
            this.SyncEvent = new ManualResetEvent(false);
        }

        public void ClearWait()
        {
            if (this.SyncEvent != null)
            {
                this.SyncEvent.Dispose();
                this.SyncEvent = null;
            }
        }

        /// <summary>
        /// Called from the onboard exchange set import routines
        /// </summary>
        public void AddExchangeSetENCToCompileQueue(IS57ENC enc, S63ImportSummary importSummary = null)
        {
            // IDs offered while shutting down are ignored. When importSummary is given, it must
            // contain an entry for enc.CellName or the lookup throws.
            if (this.State != CompilerState.ShuttingDown)
            {
                if (importSummary != null)
                {
                    var results = importSummary.CellsUpdateResultsDictionary[enc.CellName].ImportResults;
                    this.ResultsDictionary[enc.ID] = results;
                }
                this.CompileQueue.Enqueue(enc.ID);
            }
        }

        /// <summary>
        /// Called from the permit updater routines
        /// </summary>
        public void AddENCToCompileQueue(IS57ENC enc, List<S63ImportResult> cellResults)
        {
            // Unlike the exchange-set path, this raises OnCompileCycleStart straight away, and it
            // always overwrites the stored result list, even with null.
            if (this.State != CompilerState.ShuttingDown)
            {
                this.OnCompileCycleStart?.Invoke();
                this.ResultsDictionary[enc.ID] = cellResults;
                this.CompileQueue.Enqueue(enc.ID);
            }
        }

        private void ThreadCycle()
        {
            // A thread started while State is not Idle skips the loop entirely.
            if (this.State == CompilerState.Idle)
            {
                this.State = CompilerState.Running;
                // Loops until ShutDown sets ShuttingDown, or drops or replaces this thread (when its
                // 5 s wait ends before the thread wakes); each pass of ProcessQueue ends with a 15
                // second sleep, so shutdown can take that long to be seen.
                while (this.State != CompilerState.ShuttingDown && this.t == Thread.CurrentThread)
                {
                    this.ProcessQueue();
                }
            }
            // A replaced thread leaves State to the thread that took its place.
            if (this.t == null || this.t == Thread.CurrentThread)
                this.State = CompilerState.Idle;
        }
        public void DoStartCycle()
        {
            this.OnCompileCycleStart?.Invoke();
        }
        /// <summary>
        /// Every ID moved from CompileQueue sets Compiling and raises OnCompileCycleStart, so three
        /// queued IDs raise it three times. State returns to Running only if no new IDs arrived
        /// during the batch; otherwise the next pass picks them up as Compiling.
        /// </summary>
        private void ProcessQueue()
        {
            while (CompileQueue.Count > 0)
            {                
                this.State = CompilerState.Compiling;
                DoStartCycle();
                if (this.CompileQueue.TryDequeue(out long enCell))
                {
                    processQueue.Enqueue(enCell);
                }
            }
            if (this.processQueue.Count > 0)
            {
                CompileENC();
                this.OnCompileCycleComplete?.Invoke();
            }
            else
            {
                SyncEvent?.Set();
            }

            if (CompileQueue.Count == 0)
            {
                State = CompilerState.Running;
                CompileStage = "Running";
            }
            Thread.Sleep(15000);
        }

        /// <summary>
        /// Stops early while the user is interacting and leaves the rest in processQueue. When
        /// compiling is not allowed it sleeps through PerformanceTuner and retries. It also stops
        /// once State leaves Compiling, for example after ShutDown sets ShuttingDown.
        /// </summary>
        private void CompileENC()
        {
            int pct = 0;
            int n = 0;

            int total = this.processQueue.Count;
            TotalLeftToDo = total;
            while (processQueue.Count > 0)
            {
                if (PerformanceTuner.IsUserInteracting) break;
                if (PerformanceTuner.CanCompile &&
                    this.processQueue.TryDequeue(out long encellid))
                {
                    CompileStage = "Compiling";
                    var enc = this.DBManager.GetENC(encellid);
                    if (enc != null)
                    {
                        n++;
                        // Integer percentage of the batch; with a total of 4 the values run 25,
                        // 50, 75, 100.
                        pct = n * 100 / total;
                        string message = $"{CompileStage} {enc.Product.Name} cell {enc.BaseCellLocation} {enc.CellName} ... {n} of {total}.";
                        this.DBManager.NotifyProgressChanged(this,
                            new ProgressChangedEventArgs(pct, message));
                        this.ProgressMessage = message;
                        this.CompileENC(enc);
                        if (n % progressMax == 0)
                        {
                            this.DBManager.SaveChanges();
                        }
                    }
                    TotalLeftToDo--;
                }
                else
                {
                    PerformanceTuner.Sleep("Senc Compiler");
                }
                if (this.State != CompilerState.Compiling)
                {
                    break;
                }
            }
            // Clears the progress display and saves any changes not covered by the every-ten
            // saves.
            this.DBManager.NotifyProgressChanged(this, new ProgressChangedEventArgs(0, string.Empty));
            this.DBManager.SaveChanges();
        }
        /// <summary>
        /// Compiles a cell only when it is on board and the manager reports it needs an update.
        /// Permit checks run only when a result list was stored for the cell, which happens through
        /// the queue methods. Exceptions go to ExceptionHandler, so one failing cell does not stop
        /// the batch.
        /// </summary>
        private void CompileENC(IS57ENC nextEnc)
        {
            try
            {
                if (nextEnc.IsOnBoard && this.DBManager.ENCRequiresUpdate(nextEnc))
                {
                    this.ResultsDictionary.TryGetValue(nextEnc.ID, out List<S63ImportResult> results);

                    if (nextEnc.IsEncrypted == true || (nextEnc.Permit != null && 
                        !String.IsNullOrWhiteSpace(nextEnc.Permit.PermitString)))
                    {
                        // only need to process permits which were actually updated from server
                        if (results != null)
                        {
                            var permit = new Drasavo.Data.ENC.ENCPermit(nextEnc.Permit.PermitString);
                            permit.Validate(new S63Value(S63ProtectionScheme.HWID));
                            permit.ValidateExpiry(this.DBManager.TimeStamp);
                            results.Add(new S63ImportResult(
                                $"Permit validation for {nextEnc.CellName}", permit.Validity));
                            results.Add(new S63ImportResult(
                                $"Permit expiry check for {nextEnc.CellName}", permit.ExpiryStatus));
                        }
                    }

                    this.DBManager.UpdateJeix(nextEnc, results, true);

                    this.OnCompileENCCompleted?.Invoke(nextEnc, results);
                }
                else if (nextEnc.OnBoardEdition != null &&
                         nextEnc.Edition != nextEnc.OnBoardEdition &&
                         this.ResultsDictionary.TryGetValue(nextEnc.ID, out List<S63ImportResult> r2))
                {
                    // Cells that need no compile but whose on-board edition differs from their
                    // edition get an SSE23 decode entry, provided a result list exists.
                    r2?.Add(new S63ImportResult($"Decode {nextEnc.CellName}", S63ErrorCode.SSE23));
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Empties the batch queue one item at a time, discarding the IDs.
        /// </summary>
        private void ClearProcessQueue()
        {
            while (this.processQueue.Count > 0)
            {
                this.processQueue.TryDequeue(out long t);
            }
        }
    }
}
