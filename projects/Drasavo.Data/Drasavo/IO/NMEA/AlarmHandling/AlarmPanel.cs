/*
 * Collects the alerts of every non-null receiver, tracker and monitor held by the static
 * InstrumentPanel, plus this panel's own handler, and drives flashing indicators, the buzzer,
 * escalation and a database history from them. Two threads share the work: a timer calls DoFlash
 * every 2000 ms, which fires the on/off indicator callbacks and, through EnableBuzzerIfRequired,
 * decides whether a buzz is due. The panel thread in ThreadCycle then acts on those flags in
 * BuzzCycle, writes queued status changes through LogAlarm, returns silenced alerts to Set and
 * raises OnUpdate. Status changes reach the history only through LogStatusChange or LogRRT, which
 * enqueue them for that thread.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Instruments;
using Drasavo.IO.NMEA.SCOM;
using Drasavo.IO.Sound;
using Quamero.Data.IHO;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace Drasavo.IO.NMEA.AlarmHandling
{
    public class AlarmPanel : AbstractLogger, IAlertMonitor
    {
        /// <summary>
        /// Shared by all instances; starting at -1 makes LogAlarm's pre-increment give the first
        /// history row id 0.
        /// </summary>
        private static int sync_ID = -1;        

        /// <summary>
        /// Points at the newest constructed panel; ThreadCycle sets it back to null once its loop
        /// ends, so readers must check for null.
        /// </summary>
        public static AlarmPanel TheAlarmPanel { get; set; }
        /// <summary>
        /// Serialises the private buzzer pulse so two callers, such as TestBuzzer and the panel
        /// thread, cannot interleave enable and disable calls.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Status changes waiting to be written as history; any thread may enqueue through
        /// LogStatusChange or LogRRT, and only ThreadCycle dequeues.
        /// </summary>
        ConcurrentQueue<Alert> alertQueue = new ConcurrentQueue<Alert>();

        public AlarmPanel(IDBManager db) : base(db) 
        {

            TheAlarmPanel = this;
          
            const int flashTick = 2000;
            // Due time and period are both 2000 ms, so the first DoFlash runs two seconds after
            // construction; by then AlarmHandler, assigned on the next line, exists, which Alarms
            // needs because it reads that handler's dictionary.
            UIRefreshTimer = new Timer(FlashTimerCallBack, null, flashTick, flashTick);
            // The panel's own handler; its alerts, such as the buzzer failure warning, are
            // included in Alarms even when there is no instrument panel.
            AlarmHandler = new AlertHandlerBase("Alarm Panel", this);         
        }
        public IAlertHandler AlarmHandler { get; private set; }

        /// <summary>
        /// Called on each alarm panel cycle, used to update the alarm panel.
        /// </summary>
        public Action OnUpdate { get; set; }

        /// <summary>
        /// Converts to String based on dictionary
        /// </summary>
        public OnConvertToString ConvertToString { get; set; }

        /// <summary>
        /// Called once every two seconds to refresh the UI.
        /// </summary>
        public Timer UIRefreshTimer { get; private set; }

        public Action OnAlarmFlashOn { get; set; }

        public Action OnAlarmFlashOff { get; set; }

        public Action OnWarningFlashOn { get; set; }

        public Action OnWarningFlashOff { get; set; }

        public Action OnCautionFlashOn { get; set; }

        public Action OnCautionFlashOff { get; set; }

        public Action OnAlarmOrWarningFlashOn { get; set; }

        public Action OnAlarmOrWarningFlashOff { get; set; }

        /// <summary>
        /// CAM Communicator
        /// </summary>
        public ICAMInterface CAMInterface { get; set; }

        /// <summary>
        ///  BAM Communicator
        /// </summary>
        public IBAMInterface BAMInterface { get; set; }

        /// <summary>
        ///  SysLog Interface Communicator
        /// </summary>
        public ISysLogInterface SysLogInterface { get; set; }

        /// <summary>
        /// Number of cycles to run before buzz with a single warning or alarm & Caution.
        /// </summary>
        public int WarningCylceCount {
            get
            {
                // Integer division of the configured elevation: 60 gives 6 cycles, 25 gives 2, and
                // anything under 10 gives 0, so a single warning then re-buzzes on every check.
                return InstrumentPanel.TheInstrumentPanel == null ? 6 : InstrumentPanel.TheInstrumentPanel.RouterConfig.AlertElevation / 10;
            }
        }

        /// <summary>
        /// Number of cycles to run before buzz with a multiple warning or alarm & Caution.
        /// </summary>
        public int MultiWarningCylceCount
        {
            get
            {
                // Compared with buzzCycleCount using >=, so -1 without an instrument panel lets
                // multiple warnings buzz on every check; otherwise they wait 3 cycles.
                return InstrumentPanel.TheInstrumentPanel == null ? -1 : 3;
            }
        }

        /// <summary>
        /// Number of cycles to run before buzz with alarm.
        /// </summary>
        public int AlarmCylceCount
        {
            get
            {
                // Used as a modulus: x % -1 is always 0 in C#, so without an instrument panel
                // alarms buzz on every check, and with one only on even cycle counts.
                return InstrumentPanel.TheInstrumentPanel == null ? -1 : 2;
            }
        }

        /// <summary>
        /// increment cycle count by 1
        /// </summary>
        int buzzCycleCount;

        /// <summary>
        /// alarm buzz flag
        /// </summary>
        bool alarmBuzzFlag;
        
        /// <summary>
        /// warning buzz flag
        /// </summary>
        bool warningBuzzFlag;

        /// <summary>
        /// WaitForBuzz while a warning buzz is pending, ResetBuzz for the one cycle after it
        /// sounded, then Idle; only in Idle is the cycle counter wrapped.
        /// </summary>
        BuzzState warningBuzzState;

        /// <summary>
        /// Runs once per panel-thread cycle and consumes the flags that EnableBuzzerIfRequired sets
        /// on the timer thread. An alarm takes precedence over a warning; the alarm flag is left
        /// set here and only recomputed on the next flash tick, while the warning flag is cleared
        /// once it has sounded.
        /// </summary>
        private void BuzzCycle()
        {
            // Counts panel-thread cycles since the last warning buzz; the alarm and warning timing
            // in EnableBuzzerIfRequired is measured against this value.
            buzzCycleCount++;
            bool resetWarningState = false;

            if (BuzzerEnabled && alarmBuzzFlag)
            {
                // Three pulses block this thread for at least 450 ms because of the 150 ms sleep
                // after each one.
                this.DoBuzz(3);
            }
            else if (BuzzerEnabled && warningBuzzFlag)
            {
                this.DoBuzz(2);                
                warningBuzzFlag = false;
                resetWarningState = true;
                // Restarting the count makes a lasting warning wait WarningCylceCount or
                // MultiWarningCylceCount cycles before it buzzes again.
                buzzCycleCount = 0;
                warningBuzzState = BuzzState.ResetBuzz;
            }
            else
            {
                // The SCOM buzzer is switched off on every cycle in which no buzz is due.
                if (SCOM != null)
                {
                    this.SCOM.DisableBuzzer();
                }
            }

            // Alarms are escalated whenever the flag is set, even with BuzzerEnabled false, but
            // warnings are escalated only in a cycle where they actually buzzed.
            if (alarmBuzzFlag)
            {
                Escalate(AlertPriority.Alarm);
            }
            else if (resetWarningState)
            {
                Escalate(AlertPriority.Warning);
            }

            if (warningBuzzState == BuzzState.ResetBuzz)
            {
                warningBuzzState = BuzzState.Idle;
            }
            else if (warningBuzzState == BuzzState.Idle)
            {
                // Wrapping to zero while idle keeps the counter well inside the int range on a
                // panel that runs a long time.
                if (buzzCycleCount >= 1073741823)
                {
                    buzzCycleCount = 0;
                }
            }
        }

        /// <summary>
        /// Does nothing unless a BAM interface is set; then each alert of the given priority that
        /// Alarms currently reports is escalated and resent with SendALF, so alerts still held back
        /// by the 5 s filter in Alarms are not escalated yet.
        /// </summary>
        private void Escalate(AlertPriority priority)
        {
            foreach (IAlert alert in Alarms.Where(a => a.Priority == priority))
            {
                if (this.BAMInterface != null)
                {
                    alert.Escalate();
                    this.BAMInterface.SendALF(alert);
                }
            }
        }
       

        /// <summary>
        /// Blocks the calling thread: reading Task.Result waits until the one-shot timer fires and
        /// sets the result to true, so the loop ends at once and the task returned is already
        /// complete.
        /// </summary>
        public static Task Delay(double milliseconds)
        {
            var tcs = new TaskCompletionSource<bool>();
            var timer =new System.Timers.Timer();
            timer.Elapsed += (obj, args) =>
            {
                tcs.TrySetResult(true);
            };
            timer.Interval = milliseconds;
            timer.AutoReset = false;
            timer.Start();
            while (!tcs.Task.Result)
            {
                 
            }
            return tcs.Task;
        }
        /// <summary>
        /// Sends buzzCount pulses on whichever output is available and records buzzer failures as a
        /// SystemFail warning keyed "Buzzer", which the next good pulse clears again. BuzzerEnabled
        /// is not checked here, so TestBuzzer sounds even when automatic buzzing is off.
        /// </summary>
        public void DoBuzz(int buzzCount)
        {
            if (InstrumentPanel.SCOMIsAvailable)
            {
                for (int i = 0; i < buzzCount; i++)
                {
                    try
                    {
                        this.DoBuzz();
                        // Spaces the pulses so they are heard separately; the whole loop runs
                        // synchronously on the caller's thread.
                        Thread.Sleep(150);
                        AlarmHandler.ResetAlert(AlertType.SystemFail, "Buzzer");
                    }
                    catch (Exception ex)
                    {
                        // An exception on one pulse is logged and the remaining pulses are still
                        // tried.
                        new ExceptionHandler(ex);
                        AlarmHandler.SetWarning(AlertType.SystemFail, "Buzzer", "Buzzer failed");                        
                    }
                }
            }
            else
            {
                // With no instrument panel there is no configured port or hardware type, so a
                // plain beep is used.
                if (InstrumentPanel.TheInstrumentPanel != null && !string.IsNullOrEmpty(InstrumentPanel.TheInstrumentPanel.RouterConfig.SCOMPort))
                {
                    // A port is configured but SCOM is not available, so the buzzer is reported as
                    // failed and the count is played as beeps instead.
                    AlarmHandler.SetWarning(AlertType.SystemFail, "Buzzer", "Buzzer failed");
                    // Not awaited: the beeps play on a pool thread while DoBuzz returns at once.
                    Task.Run(async () => await AlertSound.DoBeep(buzzCount));
                } 
                else
                {
                    // With neither SCOM nor a configured port, this hardware type has its own
                    // buzzer interface, driven with the same pulse, sleep and failure handling as
                    // the SCOM loop.
                    if(InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel
                        .TheInstrumentPanel.RouterConfig.ECDISHardwareType==ECDISHardwareType.NorthInvent)
                    {
                        NorthInventInterface  northInventInterface
                            =new NorthInventInterface();
                        for (int i = 0; i < buzzCount; i++)
                        {
                            try
                            {
                                northInventInterface.DoBuzz();
                                Thread.Sleep(150);
                                AlarmHandler.ResetAlert(AlertType.SystemFail, "Buzzer");
                            }
                            catch (Exception ex)
                            {
                                new ExceptionHandler(ex);
                                AlarmHandler.SetWarning(AlertType.SystemFail, "Buzzer", "Buzzer failed");
                            }
                        }
                    }
                    else
                    {
                        Task.Run(async () => await AlertSound.DoBeep(buzzCount));
                    }
                }            
            }  
        }

        /// <summary>
        /// Callers must first make sure SCOM is not null; SpinWait(75) spins for 75 iterations, a
        /// very short busy wait rather than a delay in milliseconds, between switching on and off.
        /// </summary>
        private void DoBuzz()
        {                    
            lock (_lock)
            {
                this.SCOM.EnableBuzzer();
                System.Threading.Thread.SpinWait(75);
                this.SCOM.DisableBuzzer();
            }
        }


        /// <summary>
        /// This method is called by the Timer delegrate.
        /// </summary>
        /// <param name="state">state object</param>
        public virtual void FlashTimerCallBack(Object state)
        {
            // Runs on a thread-pool thread from UIRefreshTimer, so DoFlash can overlap the panel
            // thread's work on the same alert objects.
            DoFlash();
        }

        public AlertPriority OverallPriority
        {
            get
            {
                // One snapshot so all three checks see the same set; the enum's default value is
                // returned when there is no alarm, warning or caution.
                var alerts = Alarms.ToList();
                if (alerts.Where(a => a.Priority == AlertPriority.Alarm).Count() > 0)
                {
                    return AlertPriority.Alarm;
                }
                else
                {
                    if (alerts.Where(a => a.Priority == AlertPriority.Warning).Count() > 0)
                    {
                        return AlertPriority.Warning;
                    }
                    else
                    {
                        if (alerts.Where(a => a.Priority == AlertPriority.Caution).Count() > 0)
                        {
                            return AlertPriority.Caution;
                        }
                        else
                        {
                            return default(AlertPriority);
                        }

                    }
                }
            }
        }

        private bool AlarmFlashFlag;

        private bool WarningFlashFlag;

        private bool AlarmOrWarningFlashFlag;

        private bool CautionFlashFlag;
      
        /// <summary>
        /// Flasher
        /// </summary>

        public void DoFlash()
        {
            try
            {
                // One snapshot keeps the buzzer decision and all counts below in agreement;
                // EnableBuzzerIfRequired runs first so the panel thread sees fresh buzz flags.
                List<Alert> list = Alarms.ToList();

                EnableBuzzerIfRequired(list);

              
                var alarms = list.Where(a => a.Priority == AlertPriority.Alarm).Count();
                var warnings = list.Where(a => a.Priority == AlertPriority.Warning).Count();
                var cautions = list.Where(a => a.Priority == AlertPriority.Caution ).Count();

                var newAlarms = 0;
                var newWarnings = 0;
                var newCautions = 0;
                if (alarms > 0)
                {
                   // Alarms still Set or Rectified make the flag toggle on each 2 s tick; if
                   // alarms exist but none is in those states the indicator stays steadily on, and
                   // with no alarms it goes off.
                   newAlarms = list.Where(a => (a.Status == AlertStatus.Set || a.Status == AlertStatus.Rectified) && a.Priority == AlertPriority.Alarm).Count();
                    if (newAlarms > 0)
                    {
                        AlarmFlashFlag = !AlarmFlashFlag;
                    }
                    else
                    {
                        AlarmFlashFlag = true;
                    }
                }
                else
                {
                    AlarmFlashFlag = false;
                }
                if (warnings > 0)
                {

                    var newW = list.Where(a => (a.Status == AlertStatus.Set || a.Status == AlertStatus.Rectified) && a.Priority == AlertPriority.Warning);
                    newWarnings = newW.Count();
                    if (newW.Count() > 0)
                    {
                        WarningFlashFlag = !WarningFlashFlag;
                    }
                    else
                    {
                        WarningFlashFlag = true;
                    }
                }
                else
                {
                    WarningFlashFlag = false;
                }

                if(cautions > 0)
                {
                    // Cautions never flash: the indicator is steadily on while any caution is Set
                    // and off otherwise, even if cautions in other states are present.
                    newCautions = list.Where(a => a.Status == AlertStatus.Set  && a.Priority == AlertPriority.Caution).Count();
                    CautionFlashFlag = newCautions > 0;
                }
                else
                {
                    CautionFlashFlag = false;
                }

                // Each callback is invoked on every tick, not only on change, so handlers receive
                // repeated on or off calls for an unchanged state.
                if (AlarmFlashFlag)
                {
                    if (OnAlarmFlashOn != null)
                    {
                        OnAlarmFlashOn();
                    }
                }
                else
                {
                    if (OnAlarmFlashOff != null)
                    {
                        OnAlarmFlashOff();
                    }
                }

                if (WarningFlashFlag)
                {
                    if (OnWarningFlashOn != null)
                    {
                        OnWarningFlashOn();
                    }
                }
                else
                {
                    if (OnWarningFlashOff != null)
                    {
                        OnWarningFlashOff();
                    }
                }

                if(CautionFlashFlag)
                {
                    if(OnCautionFlashOn != null)
                    {
                        OnCautionFlashOn();
                    }
                }
                else
                {
                    if (OnCautionFlashOff != null)
                    {
                        OnCautionFlashOff();
                    }
                }

                // This flag counts only flashing alarms and warnings; cautions affect the combined
                // indicator only through CautionFlashFlag below. With one Set alarm, the first
                // tick toggles both flags to true and calls OnAlarmFlashOn and
                // OnAlarmOrWarningFlashOn; the next tick toggles both to false and calls the two
                // Off callbacks.
                bool cautionOrWarningOrAlarm = newAlarms > 0 || newWarnings > 0;
                if(cautionOrWarningOrAlarm)
                {
                    AlarmOrWarningFlashFlag = !AlarmOrWarningFlashFlag;
                }
                else
                {
                    AlarmOrWarningFlashFlag = false;
                }

                if (cautionOrWarningOrAlarm && AlarmOrWarningFlashFlag)
                {
                    if (OnAlarmOrWarningFlashOn != null)
                    {
                        OnAlarmOrWarningFlashOn();
                    }
                }
                else
                {
                    // With nothing flashing, the combined indicator is steady: on if any of the
                    // three flags is on, off otherwise.
                    if (cautionOrWarningOrAlarm == false)
                    {
                        if (AlarmFlashFlag || WarningFlashFlag || CautionFlashFlag)
                        {
                            if (OnAlarmOrWarningFlashOn != null)
                            {
                                OnAlarmOrWarningFlashOn();
                            }
                        }
                        else
                        {
                            if (OnAlarmOrWarningFlashOff != null)
                            {
                                OnAlarmOrWarningFlashOff();
                            }
                        }
                    }
                    else
                    {
                        if (OnAlarmOrWarningFlashOff != null)
                        {
                            OnAlarmOrWarningFlashOff();
                        }
                    }            

                    
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed so no error escapes the timer callback, and the next tick
                // simply tries again.
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Rebuilt on each read from the alarm dictionaries of the panel's devices, the BAM
        /// interface and this panel's own handler. The result is lazy: the filter and ordering run
        /// when it is enumerated, so callers take ToList for a stable snapshot.
        /// </summary>
        public IEnumerable<Alert> Alarms
        {
            get
            {
                List<Alert> list = null;
                list = new List<Alert>();
                if (InstrumentPanel.TheInstrumentPanel != null)
                {
                    if (InstrumentPanel.TheInstrumentPanel.GPSReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.GPSReceiver.AlarmDictionary.Values select k);
                    }
                    if(InstrumentPanel.TheInstrumentPanel.GPSReceiver2 != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.GPSReceiver2.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.HeadingReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.HeadingReceiver.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.SpeedLogReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.SpeedLogReceiver.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.AISReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.AISReceiver.AlarmDictionary.Values select k);
                        if (InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker != null)
                        {
                            list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.AISReceiver.AISTracker.AlarmDictionary.Values select k);
                        }
                    }
                    if (InstrumentPanel.TheInstrumentPanel.ARPAReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.ARPAReceiver.AlarmDictionary.Values select k);
                        if (InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker != null)
                        {
                            list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.ARPAReceiver.ARPATracker.AlarmDictionary.Values select k);
                        }
                    }
                    if (InstrumentPanel.TheInstrumentPanel.EchoSounderReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.EchoSounderReceiver.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.AnemometerReciever != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.AnemometerReciever.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.ManualFixingDevice != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.ManualFixingDevice.AlarmDictionary.Values select k);
                    }
                    if(InstrumentPanel.TheInstrumentPanel.INSReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.INSReceiver.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.CrossTrack != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.CrossTrack.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.RouteMonitoring != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.RouteMonitoring.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.PAYSDevice != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.PAYSDevice.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.SelfCenteringDevice != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.SelfCenteringDevice.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.RelativeMotionResetDevice != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.RelativeMotionResetDevice.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.HeadUpDevice != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.HeadUpDevice.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.AnchorWatch != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.AnchorWatch.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.NavTexReceiver != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.NavTexReceiver.AlarmDictionary.Values select k);
                    }
                    if (InstrumentPanel.TheInstrumentPanel.ScomPowerMonitor != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.ScomPowerMonitor.AlarmDictionary.Values select k);
                    }
                    if (this.BAMInterface != null)
                    {
                        // The cast requires BAMInterface to hold the concrete BAMInterface class;
                        // any other implementation throws InvalidCastException here rather than
                        // yielding null.
                        var ibam = (BAMInterface)this.BAMInterface;
                        if (ibam != null)
                        {
                            list.AddRange(from k in ibam.AlarmDictionary.Values select k);
                        }
                    }
                    if (InstrumentPanel.TheInstrumentPanel.SystemAlerts != null)
                    {
                        list.AddRange(from k in InstrumentPanel.TheInstrumentPanel.SystemAlerts.AlarmDictionary.Values select k);
                    }                          
                    
                }
                // Added even with no instrument panel, so buzzer failure warnings raised by DoBuzz
                // are always visible.
                list.AddRange(from k in ((AlertHandlerBase)AlarmHandler).AlarmDictionary.Values select k);

                var hasBamOrCam = BAMorCAMIsEnabled();
                // With a BAM or CAM interface set, alarms and warnings appear only 5 s after
                // CreatedAt while cautions appear at once; a warning created 3 s ago is left out
                // for 2 more seconds. Acknowledgeable alerts come first, then higher Priority
                // values.
                return list.Where(a => !hasBamOrCam || a.Priority == AlertPriority.Caution || (hasBamOrCam && a.CreatedAt <= DateTime.UtcNow.AddSeconds(-5))).OrderByDescending(a => a.CanAcknowledge).ThenByDescending(a => a.Priority);
            }
        }

        private bool BAMorCAMIsEnabled()
        {
            return this.BAMInterface != null || this.CAMInterface != null;
        }

        /// <summary>
        /// Null whenever InstrumentPanel reports SCOM unavailable, so callers check for null or for
        /// SCOMIsAvailable before use.
        /// </summary>
        public SCOM.Interface SCOM
        {
            get
            {
                if (InstrumentPanel.SCOMIsAvailable)
                {
                    return InstrumentPanel.TheInstrumentPanel.SCOM;
                }
                else
                {
                    return null;
                }
            }
        }

        bool buzzerEnabled;
        /// <summary>
        /// Gates only the automatic buzzing in BuzzCycle; it does not stop DoBuzz or TestBuzzer,
        /// and it is off until set.
        /// </summary>
        public bool BuzzerEnabled
        {
            get
            {
                return this.buzzerEnabled;
            }
            set
            {
                this.buzzerEnabled = value;
            }
        }

       

        public void TestBuzzer()
        {
                    
           
            // Two pulses, the warning pattern, on the caller's thread and through the same
            // fallbacks as automatic buzzing.
            this.DoBuzz(2);



        }

        /// <summary>
        /// Changes nothing and returns false when the status is unchanged, so repeated calls add no
        /// duplicate history rows. On a change it bumps the revision, restarts the silence count
        /// that ThreadCycle uses and stamps LastUpdate, which LogAlarm later stores as the raised
        /// time.
        /// </summary>
        public bool LogStatusChange(Alert alert, AlertStatus status)
        {
            if (alert.Status != status)
            {
                alert.Status = status;
                alert.IncrementRevision();
                alert.SilenceCycleCount = 0 ;
                alert.LastUpdate = DateTime.UtcNow;

                alertQueue.Enqueue(alert);
                return true;
            }
            else
            {
                return false;
            }            
           
        }

        public void LogRRT(String msg)
        {
                  
            // This alert is not added to any dictionary, so it never shows in Alarms; it only
            // produces a history row.
            Alert alert =  new Alert("RouteTransfer");

            // DeviceName takes the alert's Key so the history row names a source instead of the
            // placeholder device text.
            alert.DeviceName = alert.Key;
            alert.Message = msg;

            alert.LastUpdate = DateTime.UtcNow;

            alertQueue.Enqueue(alert);

        }

        public void DoUpdate()
        {

            // Runs on the panel thread once per loop, after the queue is written and silences are
            // checked.
            if (OnUpdate != null)
                OnUpdate();
        }

        public override void ShutDown()
        {
            base.ShutDown();

        }

        /// <summary>
        /// Loops on the panel thread until IsRunning turns false: buzz, write history, expire
        /// silences, notify, then sleep SleepTicks. A cycle therefore lasts SleepTicks plus any
        /// buzz time, and that is the unit all cycle counts here are measured in.
        /// </summary>
        public override void ThreadCycle()
        {
            thread.Priority = ThreadPriority.AboveNormal;
            while (IsRunning)
            {
                BuzzCycle();


                if (alertQueue.Count > 0)
                {
                    // Drains everything queued so far, including entries added while draining;
                    // each dequeued entry becomes one history row.
                    while (alertQueue.Count > 0)
                    {
                        Alert alert;
                        if (alertQueue.TryDequeue(out alert))
                        {
                            LogAlarm(alert);
                        }
                    }
                }


                var alerts = this.Alarms;
                foreach (var alert in alerts)
                {
                    
                    // A silenced alert returns to Set after 7 cycles; LogStatusChange resets its
                    // count to zero and queues a history row, and with a BAM interface the alert
                    // is sent again. With SleepTicks of 1000 and no buzzing, the silence lasts
                    // about 7 s.
                    if (alert.Status == AlertStatus.Silence)
                    {
                        alert.SilenceCycleCount++;
                        if (alert.SilenceCycleCount >= 7)
                        {
                            LogStatusChange(alert, AlertStatus.Set);
                            if (TheAlarmPanel.BAMInterface != null)
                            {
                                TheAlarmPanel.BAMInterface.SendALF(alert);
                            }
                        }                        
                    }
                }

                 
                DoUpdate();

                Thread.Sleep(SleepTicks);
            }
            // After the loop: stop flashing, turn off both possible buzzers, and clear the static
            // instance so other code stops using this panel.
            UIRefreshTimer.Dispose();
            if (this.SCOM != null)
            {
                this.SCOM.DisableBuzzer();  
            }

            if(InstrumentPanel.TheInstrumentPanel!= null)
            {
                if(InstrumentPanel
                    .TheInstrumentPanel.RouterConfig.ECDISHardwareType==ECDISHardwareType.NorthInvent)
                {
                    new NorthInventInterface().DisableBuzzer();
                }

            }
            TheAlarmPanel = null;
        }

        /// <summary>
        /// Called on every flash tick with the DoFlash snapshot to decide whether the panel thread
        /// should buzz. Set alarms take priority: while any exists, warnings are still counted but
        /// the warning flag is left unchanged.
        /// </summary>
        private void EnableBuzzerIfRequired(List<Alert> alerts)
        {
            bool newWarning = false;

            var alarms = 0;
            foreach (var alert in alerts)
            {
                if (alert.Priority == AlertPriority.Alarm && alert.Status == AlertStatus.Set)
                {
                    alarms++;
                    // Clearing NewAlert marks the alarm as seen; alarm buzzing itself depends only
                    // on the cycle count.
                    alert.NewAlert = false;
                }
            }

            // With an instrument panel, at buzzCycleCount 4, 4 % 2 is 0 and the alarm buzzes; at 5
            // it does not.
            alarmBuzzFlag = alarms > 0 && buzzCycleCount % AlarmCylceCount == 0;


            var warnings = 0;
            newWarning = false;
            foreach (var alert in alerts)
            {
                if (alert.Priority == AlertPriority.Warning && alert.Status == AlertStatus.Set)
                {
                    // A warning seen for the first time requests a buzz on the next cycle without
                    // waiting; NewAlert is then cleared so it counts as new only once.
                    if (alert.NewAlert)
                    {
                       newWarning = true;
                    }
                    warnings++;
                    alert.NewAlert = false;
                }

            }
            // The flag is only ever set here; BuzzCycle clears it once it has sounded, so with
            // BuzzerEnabled false a request stays pending and buzzCycleCount keeps rising.
            if (alarms == 0)
            {
                if (newWarning)
                {
                    warningBuzzFlag = true;
                    warningBuzzState = BuzzState.WaitForBuzz;
                }
                else
                {
                    // With AlertElevation 60 the limit is 6, so a single lasting warning re-buzzes
                    // 6 cycles after the last warning buzz reset the count; two or more wait only
                    // 3.
                    if (warnings == 1 && buzzCycleCount >= WarningCylceCount)
                    {
                        warningBuzzFlag = true;
                        warningBuzzState = BuzzState.WaitForBuzz;
                    }
                    else
                    {
                        if (warnings > 1 && buzzCycleCount >= MultiWarningCylceCount)
                        {
                            warningBuzzFlag = true;
                            warningBuzzState = BuzzState.WaitForBuzz;
                        }
                    }
                }
            }
            
           
        }

        /// <summary>
        /// Turns one queued alert into an AlarmHistory row; it is called only from the panel
        /// thread's loop, so sync_ID increments happen one at a time.
        /// </summary>
        private void LogAlarm(Alert alert)
        {
            try
            {
                sync_ID++;
                IAlarmHistory history = new AlarmHistory();

                history.Priority = (int)alert.Priority;
                history.Status = (int)alert.Status;
                history.Sync_ID = sync_ID;
                // Empty device names and messages are stored as fixed placeholder texts, so these
                // columns never receive null or empty strings.
                history.Device_ID = String.IsNullOrEmpty(alert.DeviceName) ? "UnKnow Device" : alert.DeviceName;

                history.Message = String.IsNullOrEmpty(alert.Message) ? "No Message" : alert.Message;

                history.RaisedTime = alert.LastUpdate;
                history.LogTime = DateTime.UtcNow;

                this.DB.AddToAlarmHistories(history);

                // Ids wrap: after the row with id 200000001 is written the counter returns to 0,
                // so the next row gets 1.
                if (sync_ID > 200000000)
                {
                    sync_ID = 0;
                }

            }
            catch (Exception ex)
            {
                // A failed write is logged and that entry is dropped, although its id has been
                // used; the loop in ThreadCycle keeps running.
                new ExceptionHandler(ex);
            }

        }


        #region Acknolage

        public void AcknowledgeAll()
        {
            try
            {
                // Acknowledges every alert currently reported, each through its own Ack object by
                // Key. Any exception ends the loop and is discarded, so alerts after the failing
                // one stay unacknowledged.
                foreach (var alarm in this.Alarms.ToList())
                {
                    alarm.Ack.AcknowledgeAlert(alarm.Key);
                }

            }
            catch
            {

            }
        }

        #endregion Acknolage
    }

}
