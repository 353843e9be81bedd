/*
 * Central hub that owns every NMEA router, sensor receiver, logical navigation device, logger and
 * alarm interface, and exposes the running instance through the static TheInstrumentPanel. Callers
 * construct it, which shuts down any previous instance, then call Initialise to build RouterConfig
 * from the configuration folder. Next comes StartUP, which brings up routers, sensors and logical
 * devices and, when full, loggers, the alarm panel and SCOM, in that order. Each StartUp method
 * shuts down its own component before recreating it, and the receiver ShutDown methods also clear
 * their references, so null means not running. Position and vector properties choose between the
 * two GNSS receivers and dead reckoning, and ShutDown tears everything down in roughly reverse
 * order before saving the configuration.
 */
using Quamero.Data.IHO;
using System;
using System.Collections.Generic;
using System.IO;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.Exec;
using Drasavo.IO.NMEA.SCOM;
using Drasavo.IO.Spatial;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Asterix;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.Utils;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// Implements the fix, target and vessel-info interfaces by answering from whichever receivers
    /// are currently running. Most public members assume Initialise has already created
    /// RouterConfig.
    /// </summary>
    public class InstrumentPanel : IFixHandler, ITargetHandler, IVesseInfo
    {
        /// <summary>
        /// Set by StartUpSCOM: true when SCOM came up or no SCOM port is configured, false when
        /// SCOM failed. GetIsCalibrated reads it except on IME700 hardware.
        /// </summary>
        private bool IsCalibrated;
        /// <summary>
        /// Set in Initialise. When true, StartUpSensors also starts the SRP heartbeat.
        /// </summary>
        private bool EcdisMode;
        /// <summary>
        /// Set in Initialise and passed to the IP router and to the GNSS, gyro, log and echo
        /// sounder receivers. It also chooses the autopilot type.
        /// </summary>
        private bool IsWecdisEnabled;
        /// <summary>
        /// Backing field for QuameroSyncEnabled, whose setter starts or stops the sync instance as
        /// a side effect.
        /// </summary>
        private bool quameroSyncEnabled;

        /// <summary>
        /// The one live panel. The constructor replaces it and ShutDown clears it, so while no
        /// panel exists the static helpers below return false or leave their input alone.
        /// </summary>
        public static InstrumentPanel TheInstrumentPanel { get; set; }

        /// <summary>
        /// Short-circuit order matters here: IsHeadingAvailable guarantees a panel exists before
        /// RouterConfig is read. The result is true only while the gyro is receiving with a reading
        /// and head-up is enabled.
        /// </summary>
        public static bool ApplyHeading
        {
            get { return IsHeadingAvailable && TheInstrumentPanel.RouterConfig.HeadUpEnabled; }
        }

        public static bool IsHeadingRecieverAvailable
        {
            get { return TheInstrumentPanel != null && TheInstrumentPanel.HeadingReceiver != null; }
        }

        /// <summary>
        /// Needs a heading receiver that has produced a Heading and still reports IsReceiving. A
        /// receiver that has stopped receiving makes this false even though it keeps its last
        /// reading.
        /// </summary>
        public static bool IsHeadingAvailable
        {
            get { return IsHeadingRecieverAvailable && TheInstrumentPanel.HeadingReceiver.Heading != null && TheInstrumentPanel.HeadingReceiver.IsReceiving; }
        }

        public static bool IsSpeedLogRecieverAvailable
        {
            get { return TheInstrumentPanel != null && TheInstrumentPanel.SpeedLogReceiver != null; }
        }

        public static bool IsEchoSOunderRecieverAvailable
        {
            get { return TheInstrumentPanel != null && TheInstrumentPanel.EchoSounderReceiver != null; }
        }

        public static bool IsAnemometerRecieverAvailable
        {
            get { return TheInstrumentPanel != null && TheInstrumentPanel.AnemometerReciever != null; }
        }

        public static bool SCOMIsAvailable
        {
            get { return TheInstrumentPanel != null && TheInstrumentPanel.SCOM != null; }
        }

        /// <summary>
        /// Subtracts heading plus offset only when ApplyHeading holds, then wraps once past 360.
        /// With heading 90 and offset 0, rotation 120 becomes 30. Without head-up, rotation 370
        /// becomes 10, and 360 itself is returned unchanged.
        /// </summary>
        public static double ApplyHeadUpRotation(double rotation, double offset = 0d)
        {
            if (ApplyHeading)
            {
                rotation -= TheInstrumentPanel.HeadingReceiver.Heading.Reading + offset;
            }
            if (!(rotation > 360d)) return rotation;
            return rotation - 360d;
        }

        #region Constructors

        /// <summary>
        /// Creates the instrument panel.
        /// </summary>
        /// <param name="encDBManager"></param>
        /// <param name="autoCentre"></param>
        /// <param name="onConnectLoggers"></param>
        /// <param name="onDisConnectLoggers"></param>
        public InstrumentPanel(  IENCSQLDBManager encDBManager, AutoCentreAction autoCentre = null, Action onConnectLoggers = null, Action onDisConnectLoggers = null )
        {

            // Only one panel may run at a time. The previous instance is shut down, which stops
            // its devices and saves its config, before this one becomes TheInstrumentPanel.
            if (TheInstrumentPanel != null) TheInstrumentPanel.ShutDown();
            TheInstrumentPanel = this;
            this.ENCDBManager = encDBManager;
            this.AutoCentre = autoCentre;
            this.OnConnectLoggers = onConnectLoggers;
            this.OnDisConnectLoggers = onDisConnectLoggers;         

            // SystemAlerts exists from construction on. StartAlarmPanel later attaches the alarm
            // panel to it as its Monitor.
            this.SystemAlerts = new AlertHandlerBase("System", null);
        }
        #endregion 

        #region ExternalCallbacks

        /// <summary>
        /// Invoked at the end of StartUpLoggers, after a new VesselTrackLogger exists, so
        /// subscribers can attach to it.
        /// </summary>
        public Action OnConnectLoggers { get; set; }

        /// <summary>
        /// Invoked after the loggers are shut down, in ShutDown, ResetToDefaults and
        /// ArchiveEventLog.
        /// </summary>
        public Action OnDisConnectLoggers { get; set; }

        public Action OnLaunchConfigurationReport { get; set; }

        public Action OnDisplayTrackLogReplay { get; set; }
        public OnConvertToString ConvertAlarmToString { get; set; }

        public Action OnUpdate { get; set; }

        public Func<bool> IsInCommissionMode { get; set; }

        #endregion

        #region ReceiverConfiguration

        /// <summary>
        /// Static hooks supplied by the host. GetLatestManual calls OnGetLogbookItem and casts its
        /// result to LogbookItem.
        /// </summary>
        public static OnGetLogbookItem OnGetLogbookItem { get; set; }
        public static OnGetZone OnGetCrossTrackZone { get; set; }
        public static OnGetAnchorPosition OnGetAnchorPosition { get; set; }
        public static OnGetRoute OnGetSelectedRoute { get; set; }
        public static OnGetRoute OnGetMainRoute { get; set; }
        public static OnImportRTZFile OnImportRTZFile { get; set; }
        public static OnGetMarinerObjectValidation OnGetMarinerObjects { get; set; }
        public static OnGetRouteTransferHeader OnGetRouteTransferHeader {get; set;}

        #endregion

        #region VesselvalidationVariables

        public double VesselLength { get; set; }
        public double VesselBeam { get; set; }
        public double VesselHeight { get; set; }
        public double VesselDraught { get; set; }

        #endregion

        #region InstallationConfigurationAndSetuo

        /// <summary>
        /// Maps TargetFolder to the event log file path. GetEventLogFileInfo calls it without a
        /// null check, so it must be assigned before use.
        /// </summary>
        public static Func<string, string> GetTargetPath { get; set; }

        public IDBManager NmeaDBManager { get; set; }

        /// <summary>
        /// Created only by Initialise. LastFix returns null while it is missing, but most start,
        /// reset and configuration members read it directly.
        /// </summary>
        public RouterConfig RouterConfig { get; private set; }

        /// <summary>
        /// Must run before StartUP. Stores the mode flags, then builds RouterConfig inside logged
        /// checkpoints. Initialise has no catch of its own, so a failure is logged and rethrown to
        /// the caller.
        /// </summary>
        public void Initialise(string targetFolder, bool isEcdisMode = false, bool isInterMarine = false, bool isWecdisEnabled = false)
        {
            this.TargetFolder = targetFolder;
            this.EcdisMode = isEcdisMode;
            this.IsWecdisEnabled = isWecdisEnabled;

            Checkpoint("initialise", () => {

                RouterConfig = new RouterConfig();
                this.RouterConfig.ConfigFolder = Path.Combine(targetFolder, "Instrumentation");
                this.RouterConfig.Src = isEcdisMode
                    ? "EI"
                    : "EC";

                if (isInterMarine) { this.RouterConfig.ECDISHardwareType = ECDISHardwareType.IME700; }
                Checkpoint("loading config", () => { this.RouterConfig.LoadFromFile(); });
                // The IEC 61162 source and destination identifiers and the binary transfer header
                // version are static, process-wide values. They are taken from the configuration
                // only after it has been loaded.
                IEC61162.Constants.SrcID = RouterConfig.GetSrcID();
                IEC61162.Constants.DestID = IEC61162.Constants.NoIDentifier;
                BinaryMessageHeader.Version = (ushort)RouterConfig.BinaryFileTransferHeaderVersion;
            });
        }

        /// <summary>
        /// Restores display and tracking defaults, then cycles the loggers. It shuts them down,
        /// waits, archives the track database, notifies disconnection, and starts fresh loggers and
        /// a fresh alarm panel. ArchiveEventLog runs the same cycle.
        /// </summary>
        public void ResetToDefaults()
        {
            this.RouterConfig.HeadUpEnabled = false;
            // Turning head-up off also stops the device and fires AutoRotateReset.
            ShutDownHeadUpDevice();

            this.RouterConfig.AisDisplaySleeping = false;
            this.RouterConfig.AisActivateRange = 6d;

            this.RouterConfig.IsTrackingAISTargets = false;

            this.RouterConfig.OwnVesselScaled = false;
            this.RouterConfig.OwnVesselTrackingEnabled = true;
            this.RouterConfig.OwnVesselTracking2Enabled = false;

            this.RouterConfig.IsTrackingTimeStampEnabled = true;
            this.RouterConfig.TrackLogMinutes = 1;

            this.RouterConfig.VectorLengthInMinutes = 6;

            this.RouterConfig.AlertElevation = 60;
            this.RouterConfig.AutoCentreX = 10;
            this.RouterConfig.AutoCentreY = 10;

            ShutDownLoggers();

            // Waits twice PortMessage.SleepTicks after shutdown before archiving. The old
            // VesselTrackLogger object is still referenced, so its DB is the one archived.
            System.Threading.Thread.Sleep(PortMessage.SleepTicks * 2);

            if (this.VesselTrackLogger != null) this.VesselTrackLogger.DB.Archive();

            if (this.OnDisConnectLoggers != null) this.OnDisConnectLoggers();

            // StartAlarmPanel uses the new VesselTrackLogger's database, so it must follow
            // StartUpLoggers.
            this.StartUpLoggers();
            this.StartAlarmPanel();
            this.RouterConfig.AutoCentreEnabled = false;
        }
#endregion

        #region LoggingFramework

        /// <summary>
        /// Dispatches on the runtime config type: serial configs go to the serial router, IP
        /// configs to the IP router, and anything else is ignored. Both routers are created in
        /// StartUpRouters, so this must follow it.
        /// </summary>
        public void AddRouting(NmeaSensorRoutingConfig nmeaSensorRoutingConfig)
        {
            if (nmeaSensorRoutingConfig is NmeaSerialPortConfig)
            {
                NmeaSerialRouter.AddConfigItem(nmeaSensorRoutingConfig as NmeaSerialPortConfig);
            }
            else if (nmeaSensorRoutingConfig is NmeaIPRoutingConfigItem)
            {
                this.NmeaIPRouter.AddRouting(nmeaSensorRoutingConfig as NmeaIPRoutingConfigItem);
            }
        }

        /// <summary>
        /// Each stage runs in a Checkpoint that logs and rethrows. The outer catch hands the first
        /// failure to ExceptionHandler, so every later stage is skipped. For example, an
        /// AutoCentreRefreshInterval below 1000 aborts the remaining logical devices and, with
        /// them, the loggers, alarm panel and SCOM.
        /// </summary>
        public void StartUP(bool full = true)
        {
            try
            {
                Checkpoint("starting routers", () => StartUpRouters());
                // The system-clock TimeReceiver is created outside any checkpoint, between the
                // routers and the sensors.
                this.TimeReceiver = new TimeReceiver("SystemClock");

                Checkpoint("starting sensors", () => StartUpSensors());

                Checkpoint("starting logical devices", () => StartUpLogicalDevices());

                // When full is false, the loggers, NAVTEX, alarm panel, SCOM and the interception
                // manager are not created.
                if (full)
                {
                    Checkpoint("starting loggers", () => StartUpLoggers());
                    // NAVTEX stores through the loggers' database.
                    if (this.RouterConfig.NavTexEnabled)
                    {
                        Checkpoint("starting navtex", () => StartupNavTex());
                    }
                    // The alarm panel comes after sensors and logical devices so it can attach
                    // itself as Monitor to the ones that exist. SCOM comes after it because a
                    // failed SCOM start raises an alert through AlarmPanel.
                    Checkpoint("starting alarm panel", () => StartAlarmPanel());
                    Checkpoint("starting SCOM", () => StartUpSCOM());
                    this.InterceptionManager = new InterceptionManager();
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Starts devices in a fixed order. Unlike StartUpSensors it has no catch, so a failing
        /// device stops the rest and the exception reaches StartUP.
        /// </summary>
        private void StartUpLogicalDevices()
        {
            Checkpoint("starting manual fixing", () => StartUpManualFixing());
            Checkpoint("starting PAYS", () => StartUpPAYS());
            Checkpoint("starting self-centring", () => StartUpSelfCenteringDevice());
            // Apart from sync, head-up is the only conditional stage in this sequence.
            if (this.RouterConfig.HeadUpEnabled) Checkpoint("starting heads up", () => StartUpHeadUpDevice());
            Checkpoint("starting crosstrack", () => StartUpCrossTrackDevice());
            Checkpoint("starting route monitoring", () => StartUpRouteMonitoringDevice());
            Checkpoint("starting anchor watch", () => StartupAnchorWatch());

            // An assigned sync instance is started when QuameroSyncEnabled is set, so this stage
            // runs only if sync was enabled and no sync instance has been assigned; StartSnyc then
            // has none to start.
            if (this.QuameroSyncEnabled && this.QuameroSync == null)
            {
                Checkpoint("starting sync", () => StartSnyc());
            }
        }

        /// <summary>
        /// Failures here are caught locally. A failing sensor skips the sensors listed after it,
        /// but StartUP still goes on to the logical devices.
        /// </summary>
        private void StartUpSensors()
        {
            try
            {
                if (this.RouterConfig.GPSEnabled) Checkpoint("starting GPS", () => StartUpGPS());
                if (this.RouterConfig.GPS2Enabled) Checkpoint("starting GPS2", () => StartUpGPS2());
                if (this.RouterConfig.AisEnabled) Checkpoint("starting AIS", () => StartUpAIS());
                if (this.RouterConfig.ARPAEnabled) Checkpoint("starting ARPA", () => StartUpARPA());
                if (this.RouterConfig.GyroEnabled) Checkpoint("starting gyro", () => StartUpGyro());
                if (this.RouterConfig.LogEnabled) Checkpoint("starting log", () => StartUpLog());
                if (this.RouterConfig.EchoSounderEnabled) Checkpoint("starting echo sounder", () => StartUpEchoSounder());
                if (this.RouterConfig.AnemometerEnabled) Checkpoint("starting anemometer", () => StartUpAnemometer());
                // The multiplexer is started regardless of configuration.
                Checkpoint("starting multiplexer", () => StartUpMultiplexer());
                if (this.RouterConfig.RadarVideoOverlayEnabled) Checkpoint("starting radar video display", () => StartUpRadarVideoDisplay());
                if (this.RouterConfig.AutoPilotEnabled) Checkpoint("starting autopilot", () => StartUpAutoPilot());
                // The SRP heartbeat follows the ECDIS mode flag from Initialise, not a
                // RouterConfig switch.
                if (EcdisMode) Checkpoint("starting SRP heart", () => StartupSRPHeartbeat());
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Gate for AutomaticSensorStartup. While false, detected sensors are not started.
        /// </summary>
        public bool AutoConnctSensors { get; set; }


        /// <summary>
        /// Starts the receiver for a detected sensor and marks it enabled in RouterConfig, so the
        /// choice is saved when ShutDown writes the config. Each StartUp call replaces any running
        /// receiver of that kind. MultiPlex starts all seven sensor types handled individually
        /// above. Any other value does nothing.
        /// </summary>
        public static void AutomaticSensorStartup(NmeaSensor nmeaSensor)
        {
            if (TheInstrumentPanel == null) return;
            if (!TheInstrumentPanel.AutoConnctSensors) return;
            switch (nmeaSensor)
            {
                case NmeaSensor.GNSS:
                    // The receiver starts before the flag is set, so an exception in StartUpGPS
                    // leaves the flag unchanged.
                    TheInstrumentPanel.StartUpGPS();
                    TheInstrumentPanel.RouterConfig.GPSEnabled = true;
                    break;
                case NmeaSensor.GNSS2:
                    TheInstrumentPanel.StartUpGPS2();
                    TheInstrumentPanel.RouterConfig.GPS2Enabled = true;
                    break;
                case NmeaSensor.Gyro:
                    TheInstrumentPanel.StartUpGyro();
                    TheInstrumentPanel.RouterConfig.GyroEnabled = true;
                    break;
                case NmeaSensor.SpeedLog:
                    TheInstrumentPanel.StartUpLog();
                    TheInstrumentPanel.RouterConfig.LogEnabled = true;
                    break;
                case NmeaSensor.EchoSounder:
                    TheInstrumentPanel.StartUpEchoSounder();
                    TheInstrumentPanel.RouterConfig.EchoSounderEnabled = true;
                    break;
                case NmeaSensor.Anemometer:
                    TheInstrumentPanel.StartUpAnemometer();
                    TheInstrumentPanel.RouterConfig.AnemometerEnabled = true;
                    break;
                case NmeaSensor.AIS:
                    TheInstrumentPanel.StartUpAIS();
                    TheInstrumentPanel.RouterConfig.AisEnabled = true;
                    break;
                case NmeaSensor.MultiPlex:
                    TheInstrumentPanel.StartUpGPS();
                    TheInstrumentPanel.RouterConfig.GPSEnabled = true;
                    TheInstrumentPanel.StartUpGPS2();
                    TheInstrumentPanel.RouterConfig.GPS2Enabled = true;
                    TheInstrumentPanel.StartUpGyro();
                    TheInstrumentPanel.RouterConfig.GyroEnabled = true;
                    TheInstrumentPanel.StartUpLog();
                    TheInstrumentPanel.RouterConfig.LogEnabled = true;
                    TheInstrumentPanel.StartUpEchoSounder();
                    TheInstrumentPanel.RouterConfig.EchoSounderEnabled = true;
                    TheInstrumentPanel.StartUpAnemometer();
                    TheInstrumentPanel.RouterConfig.AnemometerEnabled = true;
                    TheInstrumentPanel.StartUpAIS();
                    TheInstrumentPanel.RouterConfig.AisEnabled = true;
                    break;
                default:
                    return;
            }
        }


        /// <summary>
        /// Does not take into account nametag in GNSS hard-coded. First signal comes first.
        /// </summary>
        public IFix LastFix
        {
            get
            {
                // Locking on the panel serialises this selection with LastFixSecondary.
                // RouterConfig and ManualFixingDevice must both exist, otherwise the result is
                // null. GNSSIsPrimary decides which receiver is tried first, and a receiver counts
                // only if present, receiving and holding a fix. As a side effect, the manual
                // device's DR flag is set to show whether a GNSS position was found.
                lock (this)
                {
                    if (this.RouterConfig != null && ManualFixingDevice != null)
                    {
     
                        if (this.RouterConfig.GNSSIsPrimary)
                        {
                            if (this.GPSReceiver != null && this.GPSReceiver.IsReceiving && this.GPSReceiver.LastFix != null)
                            {
                                ManualFixingDevice.IsRunningDRMode = false ;
                                return this.GPSReceiver.LastFix;
                            }
                            else if (GPSReceiver2 != null && GPSReceiver2.IsReceiving && GPSReceiver2.LastFix != null)
                            {
                                ManualFixingDevice.IsRunningDRMode = false ;
                                return GPSReceiver2.LastFix;
                            }
                            else
                            {
                                // With neither receiver usable, the dead-reckoned position from
                                // LastFixManual is returned, and that may still be null.
                                ManualFixingDevice.IsRunningDRMode = true;
                                return this.LastFixManual;
                            }
                        }
                        else
                        {
                            // Secondary-primary mode mirrors the branch above with the two
                            // receivers swapped.
                            if (GPSReceiver2 != null && GPSReceiver2.IsReceiving && GPSReceiver2.LastFix != null)
                            {
                                ManualFixingDevice.IsRunningDRMode = false;
                                return GPSReceiver2.LastFix;
                            }
                            else if (this.GPSReceiver != null && this.GPSReceiver.IsReceiving && this.GPSReceiver.LastFix != null)
                            {
                                ManualFixingDevice.IsRunningDRMode = false;
                                return this.GPSReceiver.LastFix;
                            }
                            else
                            {
                                ManualFixingDevice.IsRunningDRMode = true;
                                return this.LastFixManual;
                            }
                        }
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Stops only the syslog interface, leaving the alarm panel, BAM and CAM running.
        /// </summary>
        public void ShutDownSysLog()
        {
            if (this.AlarmPanel != null && this.AlarmPanel.SysLogInterface != null)
            {
                this.AlarmPanel.SysLogInterface.ShutDown();
            }
        }




        public IFix LastFixSecondary
        {
            get
            {
                // Returns the position of the receiver that LastFix would not try first, and only
                // if that receiver is usable. There is no DR fallback and no DR flag change.
                // RouterConfig is read without a null check, so Initialise must have run.
                lock (this)
                {
                    if (this.RouterConfig.GNSSIsPrimary)
                    {
                        if (GPSReceiver2 != null && GPSReceiver2.IsReceiving && GPSReceiver2.LastFix != null)
                        {
                            return GPSReceiver2.LastFix;
                        }
                        else return null;
                    }
                    else
                    {
                        if (this.GPSReceiver != null && this.GPSReceiver.IsReceiving && this.GPSReceiver.LastFix != null)
                        {
                            return this.GPSReceiver.LastFix;
                        }
                        else return null;
                    }
                }
            }
        }

        public IFix LastFixManual
        {
            // Unlocked. Prefers the manual fixing device's DR. Otherwise it dead-reckons from the
            // last own-ship track point along a rhumb line. Example: Sog 12 and a point stamped 30
            // minutes ago give a distance of 12 × 0.5 = 6 along Cog, stamped now with source "DR"
            // and an amber light. The result is null when neither source exists or no track point
            // is logged.
            get
            {
                if (ManualFixingDevice != null && ManualFixingDevice.DR != null)
                {
                    return ManualFixingDevice.DR;
                }
                if (this.VesselTrackLogger != null)
                {
                    var trackPoint = this.VesselTrackLogger.LastTrackPoint(VesselTrackLogger.csOwnShip);
                    if (trackPoint == null) return null;
                    var time = DateTime.UtcNow;
                    var timeSpan = time.Subtract(trackPoint.TimeStamp);
                    // Elapsed time is measured against UtcNow, so the track point's TimeStamp must
                    // be UTC for the distance to come out right.
                    double distance = trackPoint.Sog * timeSpan.TotalHours;
                    var geog = trackPoint.GeogPosition.RLDestination(trackPoint.Cog, distance);
                    return new Fix()
                    {
                        FixSource = "DR",
                        TimeStamp = time,
                        GeogPosition = geog,
                        TrafficLight = TrafficLight.Amber
                    };
                }
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh vector on each read. GPSReceiver is always tried before GPSReceiver2
        /// here, whatever GNSSIsPrimary says, then the manual device's current vector. If none
        /// applies, a default VesselVector is returned.
        /// </summary>
        public VesselVector VesselVector
        {
            get
            {
                VesselVector v = new VesselVector();
                if (this.GPSReceiver != null && this.GPSReceiver.IsReceiving && this.GPSReceiver.LastFix != null)
                {
                    // If the receiver has no COG, heading (once there is a reading) is used as
                    // course, but CourseType is still taken from the receiver.
                    if (this.GPSReceiver.HasCOG) v.Course = this.GPSReceiver.COG;
                    else if (this.HeadingReceiver != null && this.HeadingReceiver.Heading != null)
                    {
                        //Else use heading
                        v.Course = this.HeadingReceiver.Heading.Reading;
                    }
                    v.CourseType = this.GPSReceiver.COGType;
                    v.Speed = this.GPSReceiver.SOG;
                    v.SpeedType = this.GPSReceiver.SOGType;
                    v.TrafficLight = this.GPSReceiver.VTGLight;
                }
                else if (GPSReceiver2 != null && GPSReceiver2.IsReceiving && GPSReceiver2.LastFix != null)
                {
                    if (GPSReceiver2.HasCOG) v.Course = GPSReceiver2.COG;
                    else if (this.HeadingReceiver != null && this.HeadingReceiver.Heading != null)
                    {
                        //Else use heading
                        v.Course = this.HeadingReceiver.Heading.Reading;
                    }
                    v.CourseType = GPSReceiver2.COGType;
                    v.Speed = GPSReceiver2.SOG;
                    v.SpeedType = GPSReceiver2.SOGType;
                    v.TrafficLight = GPSReceiver2.VTGLight;
                }
                else
                {
                    // The manual fallback copies all five fields, and only when a current vector
                    // exists.
                    if (ManualFixingDevice != null && ManualFixingDevice.CurrentVector != null)
                    {
                        v.Course = ManualFixingDevice.CurrentVector.Course;
                        v.CourseType = ManualFixingDevice.CurrentVector.CourseType;
                        v.Speed = ManualFixingDevice.CurrentVector.Speed;
                        v.SpeedType = ManualFixingDevice.CurrentVector.SpeedType;
                        v.TrafficLight = ManualFixingDevice.CurrentVector.TrafficLight;
                    }
                }


                return v;
            }
        }

        /// <summary>
        /// Second-receiver view. It uses GPSReceiver2's COG even without HasCOG, has no heading
        /// substitute and sets no traffic light. When that receiver is unusable it falls back to
        /// the manual vector.
        /// </summary>
        public VesselVector VesselVector2
        {
            get
            {
                VesselVector v = new VesselVector();

                if (GPSReceiver2 != null && GPSReceiver2.IsReceiving && GPSReceiver2.LastFix != null)
                {
                    v.Course = GPSReceiver2.COG;

                    v.CourseType = GPSReceiver2.COGType;
                    v.Speed = GPSReceiver2.SOG;
                    v.SpeedType = GPSReceiver2.SOGType;
                }
                else if (this.ManualFixingDevice != null && ManualFixingDevice.CurrentVector != null)
                {
                    if (ManualFixingDevice.CurrentVector != null)
                    {
                        v.Course = ManualFixingDevice.CurrentVector.Course;
                        v.CourseType = ManualFixingDevice.CurrentVector.CourseType;
                        v.Speed = ManualFixingDevice.CurrentVector.Speed;
                        v.SpeedType = ManualFixingDevice.CurrentVector.SpeedType;
                    }
                }


                return v;
            }
        }

        /// <summary>
        /// Interface entry point that just reads LastFix, so calling it also updates the manual
        /// device's DR flag.
        /// </summary>
        public IFix GetLatest()
        {
            return this.LastFix;
        }

        public IFix GetLastestFixSecondary()
        {
            return this.LastFixSecondary;
        }

        /// <summary>
        /// Builds a manual position from the host's logbook hook. The result is null when the hook
        /// is missing or returns nothing. An explicit cast of another type to LogbookItem throws
        /// InvalidCastException.
        /// </summary>
        public IFix GetLatestManual()
        {
            ManualFix fix = null;
            if (OnGetLogbookItem != null)
            {
                var item = (LogbookItem)OnGetLogbookItem();
                if (item != null)
                {
                    fix = new ManualFix(new GPoint(item.Position.Longitude, item.Position.Latitude));
                    fix.TimeStamp = item.DateTime;
                }
            }
            return fix;
        }

        /// <summary>
        /// Own ship as a target, with LastFix and VesselVector read separately. VesselVector
        /// ignores GNSSIsPrimary, so with GNSS 2 primary the position and the vector can come from
        /// different receivers.
        /// </summary>
        public ITarget GetOwnLatest()
        {
            var f = new VesselTarget()
            {
                ID = "Own Ship",
                Fix = this.LastFix,
                Vector = this.VesselVector
            };
            return f;
        }

        /// <summary>
        /// Always a new, empty list. This panel supplies no other targets.
        /// </summary>
        public IEnumerable<ITarget> GetOtherTargets()
        {
            return new List<ITarget>();
        }

        /// <summary>
        /// Both routers take their settings from RouterConfig, so Initialise must run first.
        /// </summary>
        public void StartUpRouters()
        {
            NmeaSerialRouter = new NmeaRouter();
            NmeaSerialRouter.StartUp(this.RouterConfig);

            this.NmeaIPRouter = new NmeaIPRouter(IsWecdisEnabled);
            this.NmeaIPRouter.StartRouter(this.RouterConfig);
        }

        /// <summary>
        /// Returns the database folder only when the ENC volume loader is a FolderLookUp, and an
        /// empty string for any other loader.
        /// </summary>
        public string GetDBWorkingFolder()
        {
            if (ENCDBManager.VolumeLoader is FolderLookUp)
            {
                FolderLookUp volumeLoader = (ENCDBManager.VolumeLoader as FolderLookUp);
                return volumeLoader.DatabaseFolder;
            }
            return "";
        }

        /// <summary>
        /// Creates a new track logger on NmeaDBManager, which the host must assign. It does not
        /// stop a previous logger, so callers shut the loggers down first, as ResetToDefaults and
        /// ArchiveEventLog do.
        /// </summary>
        public void StartUpLoggers()
        {
            var dbfolderPath = GetDBWorkingFolder();

            // The track log interval is capped at one minute. A configured 5 becomes 1 and is
            // written back to RouterConfig, while 1 or less is kept.
            if (this.RouterConfig.TrackLogMinutes > 1) this.RouterConfig.TrackLogMinutes = 1;
            this.VesselTrackLogger = new VesselTrackLogger( NmeaDBManager, this.RouterConfig.TrackLogMinutes);
            this.VesselTrackLogger.InitialiseLogger();
            // Own-ship tracking is always on. AIS and ARPA target tracking follow RouterConfig.
            this.VesselTrackLogger.IsTrackingOwnVessel = true;
            this.VesselTrackLogger.IsTrackingAISTargets = this.RouterConfig.IsTrackingAISTargets;
            this.VesselTrackLogger.IsTrackingARPATargets = this.RouterConfig.IsTrackingARPATargets;



            if (this.OnConnectLoggers != null) this.OnConnectLoggers();
        }

        /// <summary>
        /// Replaces any running NMEA logger with one that writes to the track logger's database, so
        /// StartUpLoggers must have run.
        /// </summary>
        public void StartNMEALogger()
        {
            if (this.NmeaLogger != null) this.NmeaLogger.ShutDown();
            this.NmeaLogger = new NmeaLogger(TheInstrumentPanel.VesselTrackLogger.DB);
            this.NmeaLogger.InitialiseLogger();
            this.NmeaLogger.IsEnabled = true;
        }

        public void ShutDownNMEALogger()
        {
            if (this.NmeaLogger != null)
            {
                this.NmeaLogger.ShutDown();
            }
        }

        /// <summary>
        /// Starts SCOM only when a port is configured. With no port, noSCOM stays false and the
        /// panel counts as calibrated. If Initialise returns false or anything throws, a
        /// ConnectionLost alert goes out through the alarm panel, CAM and BAM. The SCOM reference
        /// is then dropped, calibration cleared and the power monitor stopped, so AlarmPanel must
        /// exist before this runs.
        /// </summary>
        public void StartUpSCOM()
        {
            bool noSCOM = false;
            try
            {
                if (!string.IsNullOrEmpty(TheInstrumentPanel.RouterConfig.SCOMPort))
                {
                    this.SCOM = new Interface();
                    noSCOM = !SCOM.Initialise();
                    this.SCOM.SetBacklightMinDefault();
                    // The AC-fail power monitor starts only with a working SCOM.
                    if (TheInstrumentPanel.RouterConfig.AlarmOnACFail && !noSCOM)
                    {
                        this.StartupPowerMonitor();
                    }
                    new WindowsEventLog("SCOM startup state: " + (!noSCOM).ToString());
                }
            }
            catch
            {
                noSCOM = true;
            }

            if (noSCOM)
            {
                var alert = new Alert(AlertType.ConnectionLost.ToString());
                alert.ObjectID = "No SCOM service";
                alert.DeviceName = "SCOM";
                AlarmPanel.LogStatusChange(alert, AlertStatus.Set);
                this.SCOM = null;

                if (AlarmPanel.CAMInterface != null)
                {
                    AlarmPanel.CAMInterface.SetAlert(alert);
                }
                if (AlarmPanel.BAMInterface != null) AlarmPanel.BAMInterface.SendALF(alert);


                IsCalibrated=false;
                ShutDownPowerMonitor();
            }
            else
            {
                IsCalibrated = true;
            }
        }

        /// <summary>
        /// On IME700 hardware, calibration means the configured colour calibration path exists as a
        /// directory. Otherwise it is the flag set by StartUpSCOM. The hardware type is read from
        /// TheInstrumentPanel, while the flag comes from this instance.
        /// </summary>
        public bool GetIsCalibrated()
        {
            if (TheInstrumentPanel != null && TheInstrumentPanel.RouterConfig != null)
            {
            if ( TheInstrumentPanel.RouterConfig.ECDISHardwareType == ECDISHardwareType.IME700)
            {
                    return System.IO.Directory.Exists(TheInstrumentPanel.RouterConfig.IME700ColourCalibrationFilePath);
            }
            else
            {
                    return this.IsCalibrated;
            }
            }
            return IsCalibrated;
        }

        /// <summary>
        /// Each CRC switch is read live from the static panel's config on every call. StartCAM and
        /// StartBAM register the first two as OnGetCrcCheck handlers.
        /// </summary>
        public bool GetCAMCrcCheck()
        {
            return TheInstrumentPanel.RouterConfig.CAMCrcEnabled;
        }
        public bool GetBAMCrcCheck()
        {
            return TheInstrumentPanel.RouterConfig.BAMCrcEnabled;
        }
        public bool GetNavTexCrcCheck()
        {
            return TheInstrumentPanel.RouterConfig.NavTexCrcEnabled;
        }

        /// <summary>
        /// Creates a new alarm panel on the track logger's database, so the loggers must be started
        /// first. It does not shut down a previous panel; ShutDownLoggers does that. It then
        /// attaches itself as Monitor to every receiver and device present now, and ones started
        /// later are not wired here. An exception stops the wiring partway and goes to
        /// ExceptionHandler.
        /// </summary>
        public void StartAlarmPanel()
        {
            try
            {
                AlarmPanel = new AlarmPanel(  TheInstrumentPanel.VesselTrackLogger.DB);
                AlarmPanel.ConvertToString = this.ConvertAlarmToString;
                AlarmPanel.BuzzerEnabled = true;
                AlarmPanel.InitialiseLogger();

              
                // Apply monitoring functionality to expecting classes
                
                if (this.GPSReceiver != null) this.GPSReceiver.Monitor = AlarmPanel;
                if (GPSReceiver2 != null) GPSReceiver2.Monitor = AlarmPanel;
                if (this.HeadingReceiver != null) this.HeadingReceiver.Monitor = AlarmPanel;
                if (this.SpeedLogReceiver != null) this.SpeedLogReceiver.Monitor = AlarmPanel;
                if (this.EchoSounderReceiver != null) this.EchoSounderReceiver.Monitor = AlarmPanel;
                if (AISReceiver != null)
                {
                    AISReceiver.Monitor = AlarmPanel;
                    if (AISReceiver.AISTracker != null) AISReceiver.AISTracker.Monitor = AlarmPanel;
                }
                if (this.ARPAReceiver != null)
                {
                    this.ARPAReceiver.Monitor = AlarmPanel;
                    if (this.ARPAReceiver.ARPATracker != null)
                    {
                        this.ARPAReceiver.ARPATracker.Monitor = AlarmPanel;
                    }
                }
                if (ManualFixingDevice != null) ManualFixingDevice.Monitor = AlarmPanel;
                if (PAYSDevice != null) PAYSDevice.Monitor = AlarmPanel;
                if (SelfCenteringDevice != null) SelfCenteringDevice.Monitor = AlarmPanel;
                if (this.RelativeMotionResetDevice != null) RelativeMotionResetDevice.Monitor = AlarmPanel;
                if (this.HeadUpDevice != null) HeadUpDevice.Monitor = AlarmPanel;
                if (CrossTrack != null) CrossTrack.Monitor = AlarmPanel;
                if (RouteMonitoring != null) RouteMonitoring.Monitor = AlarmPanel;
                if (AnchorWatch != null) AnchorWatch.Monitor = AlarmPanel;

                // Every non-null entry of the multiplexer list is wired.
                if (this.MultiplexReceivers != null)
                    foreach (MultiplexReceiver multiplex in MultiplexReceivers)
                    {
                        if (multiplex != null) multiplex.Monitor = AlarmPanel;
                    }
                if (this.INSReceiver != null) this.INSReceiver.Monitor = AlarmPanel;
                if (this.NavTexReceiver != null) this.NavTexReceiver.Monitor = AlarmPanel;
                
                if (this.ScomPowerMonitor != null) this.ScomPowerMonitor.Monitor = AlarmPanel;
                this.SystemAlerts.Monitor = AlarmPanel;
                // BAM, CAM and syslog are recreated last, each after the monitors are set and each
                // checking its own enable flag.
                this.StartBAM();
                this.StartCAM();
                this.StartSysLog();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Stops any existing BAM interface, then creates a new one only when enabled, on the
        /// shared multicast address at port 9100; CAM uses port 9090. With BAMEnabled off, the old
        /// interface stays shut down but remains assigned.
        /// </summary>
        public void StartBAM()
        {
            if (AlarmPanel.BAMInterface != null)
            {
                AlarmPanel.BAMInterface.ShutDown();
            }
            if (this.RouterConfig.BAMEnabled)
            {
                var bam = new BAMInterface(RouterConfig.MulticastAddress, 9100, AlarmPanel);
                bam.OnGetCrcCheck += GetBAMCrcCheck;
                AlarmPanel.BAMInterface = bam;
            }
        }

        /// <summary>
        /// Same pattern for syslog, with its own multicast address and port from RouterConfig.
        /// </summary>
        public void StartSysLog()
        {
            if (AlarmPanel.SysLogInterface != null)
            {
                AlarmPanel.SysLogInterface.ShutDown();
            }
            if (this.RouterConfig.SysLogEnabled)
            {
                var log = new SysLogInterface(RouterConfig.SysLogMulticastAddress, RouterConfig.SysLogPort, AlarmPanel);
                AlarmPanel.SysLogInterface = log;
            }
        }

        /// <summary>
        /// Unsubscribes the CRC callback before shutdown. The cast expects the concrete
        /// BAMInterface created in StartBAM.
        /// </summary>
        public void ShutDownBAM()
        {
            if (AlarmPanel != null && AlarmPanel.BAMInterface != null)
            {
                var bam = (BAMInterface)AlarmPanel.BAMInterface;
                bam.OnGetCrcCheck -= GetBAMCrcCheck;
                AlarmPanel.BAMInterface.ShutDown();
            }
        }

        public void StartCAM()
        {
            if (AlarmPanel.CAMInterface != null)
            {
                AlarmPanel.CAMInterface.ShutDown();
            }
            if (this.RouterConfig.CAMEnabled)
            {
                var cam = new CAMInterface(RouterConfig.MulticastAddress, 9090, AlarmPanel);
                cam.OnGetCrcCheck += GetCAMCrcCheck;
                AlarmPanel.CAMInterface = cam;
            }
        }

        /// <summary>
        /// Mirror of ShutDownBAM for the CAM interface.
        /// </summary>
        public void ShutDownCAM()
        {
            if (AlarmPanel != null && AlarmPanel.CAMInterface != null)
            {
                var cam = (CAMInterface)AlarmPanel.CAMInterface;
                cam.OnGetCrcCheck -= GetCAMCrcCheck;
                AlarmPanel.CAMInterface.ShutDown();
            }
        }

        /// <summary>
        /// RouteTransferDevice is assigned from outside and never created here. Both methods do
        /// nothing while it is null.
        /// </summary>
        public void StartUpRouteTransfer()
        {
            if (this.RouteTransferDevice != null)
            {
                this.RouteTransferDevice.StartUp();
            }
        }

        public void ShutDownRouteTransfer()
        {
            if (this.RouteTransferDevice != null)
            {
                this.RouteTransferDevice.ShutDown();
            }
        }

        /// <summary>
        /// Notifies OnGPSShutDown before stopping, then clears the reference so the position and
        /// vector members treat GNSS 1 as absent.
        /// </summary>
        public void ShutDownGPS()
        {
            if (this.GPSReceiver != null)
            {
                if (this.OnGPSShutDown != null) this.OnGPSShutDown();
                this.GPSReceiver.ShutDown();
                this.GPSReceiver = null;

            }
        }

        public void ShutDownGPS2()
        {
            if (GPSReceiver2 != null)
            {
                if (OnGPS2ShutDown != null) OnGPS2ShutDown();
                GPSReceiver2.ShutDown();
                GPSReceiver2 = null;
            }
        }

        /// <summary>
        /// Replaces any running GNSS 1 receiver using the config timeout and ignore list. The alarm
        /// priority is converted to the IHO AlertPriority enum by a plain numeric cast, so the two
        /// enums' values must match.
        /// </summary>
        public void StartUpGPS()
        {
            this.ShutDownGPS();
            this.GPSReceiver = new GPSReceiver(1, "GNSS", this.RouterConfig.GNSSSignalTimeout, this.RouterConfig.GNSSIgnoreList, IsWecdisEnabled);
            this.GPSReceiver.AlertPriority = (global::Quamero.Data.IHO.AlertPriority)this.RouterConfig.GNSSAlarmPriority;
            if (OnGPSEnabled != null) OnGPSEnabled();
        }

        /// <summary>
        /// Same as StartUpGPS for receiver 2, with the GNSS2 settings.
        /// </summary>
        public void StartUpGPS2()
        {
            this.ShutDownGPS2();
            GPSReceiver2 = new GPSReceiver(2, "GNSS 2", this.RouterConfig.GNSS2SignalTimeout, this.RouterConfig.GNSS2IgnoreList, IsWecdisEnabled);
            GPSReceiver2.AlertPriority = (global::Quamero.Data.IHO.AlertPriority)this.RouterConfig.GNSS2AlarmPriority;
            if (OnGPS2Enabled != null) OnGPS2Enabled();
        }

        /// <summary>
        /// PAYS, self-centring, cross-track, route monitoring, anchor watch and manual fixing each
        /// receive the panel itself in their constructor.
        /// </summary>
        public void StartUpPAYS()
        {
            this.ShutDownPAYS();
            PAYSDevice = new PAYSDevice(60000, this, ENCDBManager);
        }

        public void ShutDownPAYS()
        {
            if (PAYSDevice != null)
            {
                PAYSDevice.ShutDown();
            }
        }

        /// <summary>
        /// Throws for a refresh interval below 1000, and inside StartUP that aborts the remaining
        /// startup stages. A value of exactly 1000 passes.
        /// </summary>
        public void StartUpSelfCenteringDevice()
        {
            int autoCentreRefreshMilliseconds = this.RouterConfig.AutoCentreRefreshInterval;
            if (autoCentreRefreshMilliseconds < 1000)
                throw new InvalidOperationException("Invalid AutoCentreRefreshInterval configurtion. Value must be >= 1000");

            SelfCenteringDevice = new SelfCenteringDevice(autoCentreRefreshMilliseconds, this, AutoCentre);
        }

        public void ShutDownSelfCenteringDevice()
        {
            if (SelfCenteringDevice != null)
            {
                SelfCenteringDevice.ShutDown();
            }
        }

        /// <summary>
        /// InitialAutoRotate runs once before the device is created, and AutoRotate is handed to
        /// the device, so the host must assign both before head-up starts.
        /// </summary>
        public void StartUpHeadUpDevice()
        {

            if (this.InitialAutoRotate != null)
                this.InitialAutoRotate();
            this.HeadUpDevice = new HeadUpDevice(4000, AutoRotate);
        }

        public Action InitialAutoRotate;

        public Action AutoRotate;
        public Action AutoRotateReset;
        public IEC61162_450_SRP_Heartbeat Srp_Heartbeat;

        /// <summary>
        /// AutoRotateReset runs whenever it is assigned, even when no head-up device exists.
        /// </summary>
        public void ShutDownHeadUpDevice()
        {
            if (HeadUpDevice != null)
            {
                HeadUpDevice.ShutDown();
            }
            if (this.AutoRotateReset != null) this.AutoRotateReset();
        }

        public void StartUpCrossTrackDevice()
        {
            ShutDownCrossTrackDevice();

            CrossTrack = new CrossTrackDevice(6000, this, 100d, null);
        }

        /// <summary>
        /// Chooses the WECDIS autopilot when that mode is enabled, then fires OnAutoPilotEnabled.
        /// </summary>
        public void StartUpAutoPilot()
        {
            this.ShutDownAutoPilot();
            if (this.IsWecdisEnabled)
                this.AutoPilot = new WecdisAutoPilot();
            else this.AutoPilot = new AutoPilot();
            if (OnAutoPilotEnabled != null) OnAutoPilotEnabled();
        }

        public void ShutDownAutoPilot()
        {
            if (this.AutoPilot != null)
            {
                if (this.OnAutoPilotShutDown != null) this.OnAutoPilotShutDown();
                 this.AutoPilot.ShutDown();
            }
        }

        /// <summary>
        /// FindByBounds is copied when the device is created, so a later change to the panel's
        /// FindByBounds does not reach it until it is recreated. No previous device is shut down
        /// here.
        /// </summary>
        public void StartUpRouteMonitoringDevice()
        {
            RouteMonitoring = new RouteMonitoringDevice(6000, this, null);
            RouteMonitoring.FindByBounds = this.FindByBounds;
        }

        /// <summary>
        /// The manual fixing device backs the DR fallback, and LastFix returns null until it
        /// exists.
        /// </summary>
        public void StartUpManualFixing()
        {
            this.ShutDownManualFixing();
            ManualFixingDevice = new ManualFixingDevice(this, null);
        }

        public void StartupAnchorWatch()
        {
            this.ShutDownAnchorWatch();
            AnchorWatch = new AnchorWatch(6000, this, null);
        }

        /// <summary>
        /// Restarts the assigned sync instance. With none assigned, both calls do nothing.
        /// </summary>
        public void StartSnyc()
        {
            ShutDownSync();
            if (QuameroSync != null) QuameroSync.StartUp();
        }

        public void ShutDownSync()
        {
            if (QuameroSync != null) QuameroSync.ShutDown();
        }

        public void ShutDownAnchorWatch()
        {
            if (AnchorWatch != null) AnchorWatch.ShutDown();
        }

        public void ShutDownManualFixing()
        {
            if (this.ManualFixingDevice != null)
            {
                this.ManualFixingDevice.ShutDown();
            }
        }



        public void ShutDownCrossTrackDevice()
        {
            if (CrossTrack != null)
            {
                CrossTrack.ShutDown();
            }
        }

        public void ShutDownAIS()
        {
            if (this.AISReceiver != null )
            {
                if (this.OnAISShutDown != null) this.OnAISShutDown();
                this.AISReceiver.ShutDown();
                this.AISReceiver = null;
            }
        }

        public void ShutDownARPA()
        {
            if (this.ARPAReceiver != null  )
            {
                if (this.OnARPAShutDown != null) this.OnARPAShutDown();
                this.ARPAReceiver.ShutDown();
                 this.ARPAReceiver = null;
            }
        }

        /// <summary>
        /// The current AlarmPanel is passed in. During the first StartUP it has not been created
        /// yet, and StartAlarmPanel later sets the receiver's Monitor.
        /// </summary>
        public void StartUpAIS()
        {
            this.ShutDownAIS();
            this.AISReceiver = new AISReciever("AIS", this.RouterConfig.AisTargetLostSeconds, AlarmPanel, this);
            if (OnAISEnabled != null) OnAISEnabled();
        }

        public void StartUpARPA()
        {
            this.ShutDownARPA();
            this.ARPAReceiver = new ARPAReceiver("ARPA", AlarmPanel, this);
            if (OnARPAEnabled != null) OnARPAEnabled();
        }

        public void ShutDownLog()
        {
            if (this.SpeedLogReceiver != null)
            {
                this.SpeedLogReceiver.ShutDown();
                this.SpeedLogReceiver = null;

            }
        }

        public void StartUpLog()
        {
            this.ShutDownLog();
            this.SpeedLogReceiver = new SpeedLogReceiver("Log", this.RouterConfig.LogSignalTimeout, this.RouterConfig.LogIgnoreList, IsWecdisEnabled);
        }



        public void ShutDownPowerMonitor()
        {
            if (this.ScomPowerMonitor != null)
            {
                this.ScomPowerMonitor.ShutDown();
                this.ScomPowerMonitor = null;

            }
        }

        /// <summary>
        /// The power monitor polls on RouterConfig's AC-fail schedule. StartUpSCOM starts it only
        /// when SCOM works.
        /// </summary>
        public void StartupPowerMonitor()
        {
            ShutDownPowerMonitor();
            this.ScomPowerMonitor = new SComPowerMonitor("Power", this.RouterConfig.AlarmOnACFailPollSchedule);
        }

        /// <summary>
        /// Needs VesselTrackLogger, so it must run after the loggers, as it does within StartUP.
        /// </summary>
        public void StartupNavTex()
        {
            // Always stops the old receiver first, so calling this with NavTexEnabled off removes
            // NAVTEX.
            ShutDownNavTex();
            if (this.RouterConfig.NavTexEnabled)
            {
                NavTexReceiver = new NavTextReceiver("NavTex", TheInstrumentPanel.VesselTrackLogger.DB);
                if (OnNavTexEnabled != null) OnNavTexEnabled();
            }
        }

        public void ShutDownNavTex()
        {
            if (this.NavTexReceiver != null)
            {
                if (this.OnNavtexShutdown != null) this.OnNavtexShutdown();
                this.NavTexReceiver.ShutDown();
                this.NavTexReceiver = null;
            }
        }

        public void ShutDownGyro()
        {
            if (this.HeadingReceiver != null)
            {
                this.HeadingReceiver.ShutDown();
                this.HeadingReceiver = null;

            }
        }

        public void StartUpGyro()
        {
            this.ShutDownGyro();
            this.HeadingReceiver = new HeadingReceiver("Gyro", this.RouterConfig.GyroSignalTimeout, this.RouterConfig.GyroIgnoreList, IsWecdisEnabled);


        }

        public void ShutDownEchoSounder()
        {
            if (this.EchoSounderReceiver != null)
            {
                this.EchoSounderReceiver.ShutDown();
                this.EchoSounderReceiver = null;
            }
        }

        public void ShutDownAnemometer()
        {
            if (this.AnemometerReciever != null)
            {
                this.AnemometerReciever.ShutDown();
                this.AnemometerReciever = null;
            }
        }

        public void StartUpEchoSounder()
        {
            this.ShutDownEchoSounder();
            this.EchoSounderReceiver = new EchoSounderReceiver("EchoSounder", this.RouterConfig.EchoSounderSignalTimeout, this.RouterConfig.EchoSounderIgnoreList, IsWecdisEnabled);
        }

        public void StartUpAnemometer()
        {
            this.ShutDownAnemometer();
            // Unlike the other instrument receivers, the anemometer receiver takes no WECDIS flag.
            this.AnemometerReciever = new AnemometerReciever("Anemometer", this.RouterConfig.AnemometerSignalTimeout, this.RouterConfig.AnemometerIgnoreList);
        }

        /// <summary>
        /// ShutDownMultiplexer sets the list to null, so a fresh list always gets exactly two
        /// receivers sharing the generic ignore list. The cast on null fixes the argument's static
        /// type for overload selection.
        /// </summary>
        public void StartUpMultiplexer()
        {
            this.ShutDownMultiplexer();
            try
            {
                if (this.MultiplexReceivers == null) this.MultiplexReceivers = new List<MultiplexReceiver>();
                MultiplexReceivers.Add(new MultiplexReceiver("Multiplex", 1000, (IAlertMonitor)null, this.RouterConfig.GenericNmeaIgnoreList));
                MultiplexReceivers.Add(new MultiplexReceiver2("Multiplex2", 1000, null, this.RouterConfig.GenericNmeaIgnoreList));
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Neither StartUP nor ShutDown calls the INS methods. A failed construction is reported
        /// and leaves INSReceiver null.
        /// </summary>
        public void StartUpINS()
        {
            this.ShutDownINS();
            try
            {
                this.INSReceiver = new INSReceiver("INS", 1000);
            }
            catch ( Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Stops every receiver, empties the list, then drops the list itself.
        /// </summary>
        public void ShutDownMultiplexer()
        {
            if (this.MultiplexReceivers != null)
            {
                foreach (MultiplexReceiver multiplex in this.MultiplexReceivers)
                {
                    multiplex.ShutDown();
                }
                this.MultiplexReceivers.Clear();
            }
            this.MultiplexReceivers = null;
        }

        public void ShutDownINS()
        {
            if (this.INSReceiver != null)
            {
                this.INSReceiver.ShutDown();
            }
            this.INSReceiver = null;
        }

        /// <summary>
        /// The connection is opened before the image encoder starts, and only then is
        /// OnRadarVideoDisplayEnabled fired.
        /// </summary>
        public void StartUpRadarVideoDisplay()
        {
            this.ShutDownRadarVideoDisplay();
            this.VideoReceiver = new VideoReceiver(RouterConfig.RadarVideoOverlayIpAddress, this.RouterConfig.RadarVideoOverlayPort, 1000);
            VideoReceiver.InitialiseConnection();
            VideoReceiver.RadarVideoImageEncoder.StartUp();
            if (this.OnRadarVideoDisplayEnabled != null) this.OnRadarVideoDisplayEnabled();
        }

        public void ShutDownRadarVideoDisplay()
        {
            if (this.VideoReceiver != null)
            {
                if (this.OnRadarVideoDisplayShutdown != null) this.OnRadarVideoDisplayShutdown();
                this.VideoReceiver.Shutdown();
                this.VideoReceiver = null;
            }
        }

        public Action DisconnectDebugListner { get; set; }

        /// <summary>
        /// The host's DisconnectDebugListner is called before the listener stops.
        /// </summary>
        public void ShutDownDebug()
        {
            if (this.DebugListener != null)
            {
                if (this.DisconnectDebugListner != null)
                    this.DisconnectDebugListner();

                this.DebugListener.ShutDown();
                this.DebugListener = null;
            }
        }
        /// <summary>
        /// Writes under TargetFolder/OutputText, so Initialise must have set TargetFolder.
        /// </summary>
        public void StartUpDebug()
        {
            var outputTextFolder = Path.Combine(TargetFolder, "OutputText");
            this.ShutDownDebug();
            this.DebugListener = new DebugReceiver();
            this.DebugListener.StartUp(outputTextFolder);
        }

        /// <summary>
        /// Private: started only from StartUpSensors in ECDIS mode, and stopped in ShutDownSensors.
        /// </summary>
        private void StartupSRPHeartbeat()
        {
           Srp_Heartbeat = new IEC61162_450_SRP_Heartbeat(60000);
        }

        private void ShutDownSRPHeartbeat()
        {
            if (Srp_Heartbeat != null)
            {
                Srp_Heartbeat.ShutDown();
                Srp_Heartbeat = null;
            }
        }

        /// <summary>
        /// Tears down in roughly reverse start order: loggers and alarm panel, logical devices,
        /// sensors, debug, time, routers. RouterConfig is saved afterwards, keeping flags changed
        /// by AutomaticSensorStartup or ResetToDefaults. The static instance is then cleared, so
        /// the static helpers report nothing available.
        /// </summary>
        public void ShutDown()
        {
            ShutDownLoggers();
            if (this.OnDisConnectLoggers != null) this.OnDisConnectLoggers();
            ShutDownLogicalDevices();
            ShutDownSensors();

            ShutDownDebug();
            if (this.TimeReceiver != null) this.TimeReceiver.ShutDown();
            ShutDownRouters();
            if (this.RouterConfig != null) this.RouterConfig.SaveToFile();
            TheInstrumentPanel = null;
        }

        private void ShutDownLogicalDevices()
        {
            this.ShutDownPAYS();
            this.ShutDownHeadUpDevice();
            this.ShutDownSelfCenteringDevice();
            this.ShutDownCrossTrackDevice();

            this.ShutDownManualFixing();
            this.ShutDownAnchorWatch();
            this.ShutDownSync();
        }

        /// <summary>
        /// Stops every sensor receiver plus NAVTEX, radar video, autopilot, SRP heartbeat and power
        /// monitor. Each call does nothing for a component that was never started.
        /// </summary>
        private void ShutDownSensors()
        {
            this.ShutDownGPS();
            this.ShutDownGPS2();
            this.ShutDownAIS();
            this.ShutDownARPA();
            this.ShutDownLog();
            this.ShutDownGyro();
            this.ShutDownEchoSounder();
            this.ShutDownAnemometer();
            this.ShutDownMultiplexer();
            this.ShutDownNavTex();

            ShutDownRadarVideoDisplay();
            this.ShutDownAutoPilot();
            this.ShutDownSRPHeartbeat();

            this.ShutDownPowerMonitor();
        }

        private void ShutDownRouters()
        {
            if (this.NmeaIPRouter != null)
            {
                this.NmeaIPRouter.ShutDown();
            }

            if (NmeaSerialRouter != null)
            {
                NmeaSerialRouter.ShutDown();
            }
        }

        /// <summary>
        /// The alarm panel with its CAM and BAM goes first, then the NMEA and track loggers, and
        /// any track log replay is stopped. Logger references are kept, which ResetToDefaults and
        /// ArchiveEventLog rely on to archive the old database.
        /// </summary>
        public void ShutDownLoggers()
        {
            ShutDownAlarmPanel();
            if (this.NmeaLogger != null) this.NmeaLogger.ShutDown();
            if (this.VesselTrackLogger != null) this.VesselTrackLogger.ShutDown();
            if (this.TrackLogReplayManager != null) this.TrackLogReplayManager.StopReplay();
        }

        /// <summary>
        /// Returns null when the computed event log file does not exist.
        /// </summary>
        public FileInfo GetEventLogFileInfo()
        {
            FileInfo fileInfo = null;
            var dst = GetTargetPath(TargetFolder);
            if (File.Exists(dst))
            {
                fileInfo = new FileInfo(dst);
            }
            return fileInfo;
        }

        /// <summary>
        /// Same shutdown, wait, archive and restart cycle as ResetToDefaults, without changing
        /// settings. It then fires VesselTrackLogger.OnUpdate when assigned.
        /// </summary>
        public void ArchiveEventLog()
        {
            ShutDownLoggers();
            System.Threading.Thread.Sleep(PortMessage.SleepTicks * 2);
            if (this.VesselTrackLogger != null) this.VesselTrackLogger.DB.Archive();
            if (this.OnDisConnectLoggers != null)
                this.OnDisConnectLoggers();

            this.StartUpLoggers();
            this.StartAlarmPanel();
            if (VesselTrackLogger.OnUpdate != null) VesselTrackLogger.OnUpdate();
        }

        /// <summary>
        /// CAM and BAM are unsubscribed and stopped before the panel they report to.
        /// </summary>
        private void ShutDownAlarmPanel()
        {
            ShutDownCAM();
            ShutDownBAM();
            if (this.AlarmPanel != null)
            {
                this.AlarmPanel.ShutDown();
            }
        }
        public string TargetFolder { get; private set; }

        /// <summary>
        /// Components with private setters are created and cleared only through the StartUp and
        /// ShutDown methods. Those with public setters, such as the GNSS, AIS, ARPA, route transfer
        /// and replay members, can also be swapped by the host.
        /// </summary>
        public NmeaRouter NmeaSerialRouter{ get; private set; }

        public NmeaIPRouter NmeaIPRouter { get; private set; }

        public AlarmPanel AlarmPanel { get; private set; }
        public AlertHandlerBase SystemAlerts { get; private set; }

        public NmeaLogger NmeaLogger { get; private set; }

        public VesselTrackLogger VesselTrackLogger { get; private set; }

        public ITrackLogReplay TrackLogReplayManager {  get;  set; }

        public IENCSQLDBManager ENCDBManager { get; private set; }

        public GPSReceiver GPSReceiver { get; set; }
        public GPSReceiver GPSReceiver2 { get; set; }
        public HeadingReceiver HeadingReceiver { get; private set; }
        public SpeedLogReceiver SpeedLogReceiver { get; private set; }
        public EchoSounderReceiver EchoSounderReceiver { get; private set; }
        public AnemometerReciever AnemometerReciever { get; private set; }
        public AISReciever AISReceiver { get; set; }
        public ARPAReceiver ARPAReceiver { get; set; }
        public List<MultiplexReceiver> MultiplexReceivers { get; private set; }
        public INSReceiver INSReceiver { get; private set; }
        public NavTextReceiver NavTexReceiver { get; private set; }
        public RouteTransferDevice RouteTransferDevice { get; set; }

        public VideoReceiver VideoReceiver { get; private set; }

        public TimeReceiver TimeReceiver { get; private set; }
       public DebugReceiver DebugListener { get; private set; }

        public ManualFixingDevice ManualFixingDevice{ get; private set; }

        public AnchorWatch AnchorWatch { get; private set; }

        public PAYSDevice PAYSDevice { get; private set; }

        public SelfCenteringDevice SelfCenteringDevice { get; private set; }

        public RelativeMotionResetDevice RelativeMotionResetDevice { get; private set; }

        public HeadUpDevice HeadUpDevice { get; private set; }

        /// <summary>
        /// Setting true restarts the assigned sync instance and false stops it. Assigning
        /// QuameroSync after enabling does not start it by itself.
        /// </summary>
        public bool QuameroSyncEnabled
        {
            get { return quameroSyncEnabled; }
            set
            {
                quameroSyncEnabled = value;
                if (quameroSyncEnabled)
                {
                    StartSnyc();
                }
                else
                {
                    ShutDownSync();
                }
            }
        }
        public IQuameroSync QuameroSync { get; set; }

        public Interface SCOM { get; private set; }

        public SComPowerMonitor ScomPowerMonitor { get; private set; }

        /// <summary>
        /// AutoCentre is handed to the self-centring device when it is created.
        /// </summary>
        public AutoCentreAction AutoCentre { get; set; }
        public AutoCentreAction RelativeAutoCentre { get; set; }

        public CrossTrackDevice CrossTrack { get; private set; }
        public RouteMonitoringDevice RouteMonitoring { get; private set; }
        public AutoPilot AutoPilot { get; private set; }


        public InterceptionManager InterceptionManager { get; private set; }




        #endregion

        #region Events


        /// <summary>
        /// Host callbacks. The StartUp methods that use them fire the Enabled group after creating
        /// the component, and the ShutDown methods fire the ShutDown group before stopping it.
        /// </summary>
        public Action OnGPSEnabled { get; set; }
        public Action OnGPS2Enabled { get; set; }
        public Action OnAutoPilotEnabled { get; set; }
        public Action OnAISEnabled { get; set; }
        public Action OnARPAEnabled { get; set; }
        public Action OnNavTexEnabled { get; set; }
        public Action OnRadarVideoDisplayEnabled { get; set; }
        public Action OnRouteTransferEnabled { get; set; }

        public Action OnGPSShutDown { get; set; }
        public Action OnGPS2ShutDown { get; set; }
        public Action OnAISShutDown { get; set; }
        public Action OnARPAShutDown { get; set; }
        public Action OnNavtexShutdown { get; set; }
        public Action OnRadarVideoDisplayShutdown { get; set; }
        public Action OnAutoPilotShutDown { get; set; }
        public Action OnRouteTransferShutDown { get; set; }

        public FindByBounds FindByBounds { get; set; }


        #endregion

        /// <summary>
        /// Wraps a startup stage with entry and exit log lines. An exception is logged with the
        /// stage name and rethrown unchanged, and the exit line is written either way. Nested
        /// stages therefore log an error line at every level the exception passes through.
        /// </summary>
        private static void Checkpoint(string stage, Action action)
        {
            try
            {
                DrasavoLogger.LogInformation("IPANEL: {stage} entry", stage);
                action();
            }
            catch (Exception ex)
            {
                DrasavoLogger.LogError(ex, "IPANEL: {stage} error", stage);
                throw;
            }
            finally
            {
                DrasavoLogger.LogInformation("IPANEL: {stage} exit", stage);
            }
        }

        /// <summary>
        /// Logs a single stage marker without running anything.
        /// </summary>
        private static void Checkpoint(string stage)
        {
            DrasavoLogger.LogInformation("IPANEL: {stage}", stage);
        }
    }
}
