/*
 * Holds the instrumentation settings as public read/write properties with initializer defaults,
 * persisted as XML through XmlSerializer. SaveToFile creates the folder, writes the whole object
 * and then raises OnSave. LoadFromFile deserialises a second instance and copies its serialisable
 * properties onto this one, so code holding a reference to this object sees the loaded values.
 * Properties marked XmlIgnore stay out of both the file and that copy. ConfigFolder must be set
 * before either call, or the file is looked for relative to the current directory.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Drasavo.IO.NMEA.Instruments
{
    /// <summary>
    /// The instrumentation settings: which sensors run, their CRC checks, time-outs, ignore lists
    /// and alert priorities, the multicast groups and the display options. Saved as XML in
    /// ConfigFolder (&lt;target&gt;/Instrumentation) by SaveToFile and read back by LoadFromFile.
    /// </summary>
    [Serializable]
    public partial class RouterConfig
    {
        // --- File

        public const string FileName = "RouterConfig.xml";

        /// <summary>
        /// Raised after every SaveToFile.
        /// </summary>
        public event Action OnSave;

        /// <summary>
        /// Not serialised: it says where the file is, so the owner supplies it and it cannot come
        /// from the file itself.
        /// </summary>
        [XmlIgnore]
        public string ConfigFolder { get; set; }

        /// <summary>
        /// With no ConfigFolder this is the bare "RouterConfig.xml", which resolves against the
        /// current directory.
        /// </summary>
        [XmlIgnore]
        public string FilePath { get { return Path.Combine(ConfigFolder ?? string.Empty, FileName); } }

        /// <summary>
        /// Reads the saved settings over the current ones; a missing file keeps the defaults.
        /// </summary>
        public void LoadFromFile()
        {
            try
            {
                // A missing file is not an error: every property keeps its current value, which on
                // a new object is its initializer default.
                if (!File.Exists(FilePath))
                {
                    return;
                }
                RouterConfig loaded;
                using (FileStream stream = File.OpenRead(FilePath))
                {
                    // XmlSerializer builds a fresh RouterConfig, so a setting absent from an older
                    // file keeps its initializer default in loaded, and the copy below then writes
                    // that default over the current value.
                    loaded = (RouterConfig)new XmlSerializer(typeof(RouterConfig)).Deserialize(stream);
                }
                // Only readable, writable, non-indexed properties without XmlIgnore are copied, so
                // Src, ConfigFolder and the get-only RoutedDictionary keep their session values
                // across a load.
                foreach (PropertyInfo property in typeof(RouterConfig).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0
                        && property.GetCustomAttribute<XmlIgnoreAttribute>() == null)
                    {
                        // Collection properties are copied by reference, so after a load this
                        // object holds the lists created by the deserialiser.
                        property.SetValue(this, property.GetValue(loaded));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure such as malformed XML goes to ExceptionHandler instead of being
                // thrown; when deserialising fails, no property has been changed yet.
                new ExceptionHandler(ex, "RouterConfig.LoadFromFile " + FilePath);
            }
        }

        public void SaveToFile()
        {
            try
            {
                // GetFullPath comes first so that a bare file name, with no folder part, still
                // yields a directory to create.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                // File.Create truncates an existing file, so the saved settings are replaced, not
                // merged.
                using (FileStream stream = File.Create(FilePath))
                {
                    new XmlSerializer(typeof(RouterConfig)).Serialize(stream, this);
                }
                // Listeners hear about a save only when the write succeeded; on an exception
                // OnSave is not raised.
                OnSave?.Invoke();
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "RouterConfig.SaveToFile " + FilePath);
            }
        }

        // --- IEC 61162-450 identity

        /// <summary>
        /// Talker of our own sentences: "EI" (ECDIS) or "EC"; set from the mode at every start,
        /// so it is not saved.
        /// </summary>
        [XmlIgnore]
        public string Src { get; set; } = "EC";

        /// <summary>
        /// The four digits that follow the talker in the system function ID.
        /// </summary>
        public string DesignationID { get; set; } = "0001";

        /// <summary>
        /// Derived from DesignationID and not saved separately: any DesignationID other than "0001"
        /// reads as false, and setting false stores "0002".
        /// </summary>
        [XmlIgnore]
        public bool IsPrimaryDesignation
        {
            get { return DesignationID == "0001"; }
            set { DesignationID = value ? "0001" : "0002"; }
        }

        /// <summary>
        /// The system function ID of this station, for example "EI0001".
        /// </summary>
        public string GetSrcID()
        {
            // Example: Src "EI" with DesignationID "0001" gives "EI0001"; after
            // IsPrimaryDesignation is set to false it gives "EI0002".
            return Src + DesignationID;
        }

        public string VDRImageDest { get; set; } = "VR0001";

        public string GetVDRImageDest()
        {
            return VDRImageDest;
        }

        public int BinaryFileTransferHeaderVersion { get; set; } = 2;

        public ECDISHardwareType ECDISHardwareType { get; set; } = ECDISHardwareType.None;

        // --- Network

        public string MulticastAddress { get; set; } = "238.0.0.1";
        public string RemoteMulticastAddress { get; set; } = "238.0.0.2";
        public string BAM1_IEC_61162_450_IPAddress { get; set; } = "239.192.0.17";
        public string BAM2_IEC_61162_450_IPAddress { get; set; } = "239.192.0.18";
        public string CAM1_IEC_61162_450_IPAddress { get; set; } = "239.192.0.19";
        public string CAM2_IEC_61162_450_IPAddress { get; set; } = "239.192.0.20";
        public string QuameroSyncMulticastAddress { get; set; } = "239.0.0.20";
        public int DataTransferPort { get; set; } = 60100;
        public bool SysLogEnabled { get; set; }
        public string SysLogMulticastAddress { get; set; } = "239.192.0.56";
        public int SysLogPort { get; set; } = 514;
        public bool RadarVideoOverlayEnabled { get; set; }
        public string RadarVideoOverlayIpAddress { get; set; } = "239.192.43.78";
        public int RadarVideoOverlayPort { get; set; } = 4378;
        public string SignalKToken { get; set; }
        public string SignalKRequestID { get; set; }

        // --- Serial ports and routing

        public string SCOMPort { get; set; }
        public string HattelandPort { get; set; }
        public string IME700ColourCalibrationFilePath { get; set; } = string.Empty;
        public string GenericNmeaIgnoreList { get; set; } = string.Empty;

        /// <summary>
        /// Starts as an empty collection, so AvailableSensors and LookUpNmeaSerailPortConfig have a
        /// list to search before any file is loaded.
        /// </summary>
        public NmeaSerialPortConfigCollection NmeaSerialPortConfigList { get; set; } = new NmeaSerialPortConfigCollection();

        public NmeaIPRoutingConfigCollection NmeaIPRoutingConfigCollection { get; set; } = new NmeaIPRoutingConfigCollection();

        /// <summary>
        /// The sensors that the saved serial ports are mapped to.
        /// </summary>
        [XmlIgnore]
        public NmeaSensor[] AvailableSensors
        {
            // Computed on each read from the saved ports, with ports mapped to unKnown left out
            // and each sensor listed once, so it follows every change to NmeaSerialPortConfigList.
            get { return NmeaSerialPortConfigList.Select(c => c.SensorMapping).Where(s => s != NmeaSensor.unKnown).Distinct().ToArray(); }
        }

        /// <summary>
        /// Sensors that a router has found and routed in this session.
        /// </summary>
        [XmlIgnore]
        public Dictionary<NmeaSensor, bool> RoutedDictionary { get; } = new Dictionary<NmeaSensor, bool>();

        /// <summary>
        /// Exact, case-sensitive match on the port name; returns null when no saved port has that
        /// name, and the first entry wins when names repeat.
        /// </summary>
        public NmeaSerialPortConfig LookUpNmeaSerailPortConfig(string port)
        {
            return NmeaSerialPortConfigList.FirstOrDefault(c => c.Name == port);
        }

        // --- GNSS

        public bool GPSEnabled { get; set; }
        public bool GPSRemoteEnabled { get; set; }
        public bool GNSSCrcEnabled { get; set; } = true;
        /// <summary>
        /// Signal time-outs are whole seconds; the system configuration report prints them with an
        /// "s" unit.
        /// </summary>
        public int GNSSSignalTimeout { get; set; } = 10;
        public string GNSSIgnoreList { get; set; } = string.Empty;
        public int GNSSAlarmPriority { get; set; } = 2;
        public double GNSSOffsetX { get; set; }
        public double GNSSOffsetY { get; set; }
        public bool GNSSIsPrimary { get; set; } = true;
        public int PrimaryGnss { get; set; } = 1;
        public bool GPS2Enabled { get; set; }
        public bool GPS2RemoteEnabled { get; set; }
        public bool GNSS2CrcEnabled { get; set; } = true;
        public int GNSS2SignalTimeout { get; set; } = 10;
        public string GNSS2IgnoreList { get; set; } = string.Empty;
        public int GNSS2AlarmPriority { get; set; } = 2;
        public double GNSS2OffsetX { get; set; }
        public double GNSS2OffsetY { get; set; }
        public bool SecondaryPostionEnabled { get; set; }
        public bool DisplayPositionSourceEnabled { get; set; }

        // --- Gyro, log, echo sounder, anemometer

        public bool GyroEnabled { get; set; }
        public bool GyroRemoteEnabled { get; set; }
        public bool GyroCrcEnabled { get; set; } = true;
        public int GyroSignalTimeout { get; set; } = 10;
        public string GyroIgnoreList { get; set; } = string.Empty;
        public int GyroAlarmPriority { get; set; } = 2;

        public bool LogEnabled { get; set; }
        public bool LogRemoteEnabled { get; set; }
        public bool LogCrcEnabled { get; set; } = true;
        public int LogSignalTimeout { get; set; } = 10;
        public string LogIgnoreList { get; set; } = string.Empty;
        public int LogAlarmPriority { get; set; } = 2;

        public bool EchoSounderEnabled { get; set; }
        public bool EchoSounderRemoteEnabled { get; set; }
        public bool EchoCrcSounderEnabled { get; set; } = true;
        public int EchoSounderSignalTimeout { get; set; } = 10;
        public string EchoSounderIgnoreList { get; set; } = string.Empty;
        public int EchoSounderAlarmPriority { get; set; } = 2;

        public bool AnemometerEnabled { get; set; }
        public bool AnemometerRemoteEnabled { get; set; }
        public bool AnemometerCrcEnabled { get; set; } = true;
        public int AnemometerSignalTimeout { get; set; } = 10;
        public string AnemometerIgnoreList { get; set; } = string.Empty;
        public int AnemometerAlarmPriority { get; set; } = 1;

        // --- AIS

        public bool AisEnabled { get; set; }
        public bool AisRemoteEnabled { get; set; }
        public bool AisCrcEnabled { get; set; } = true;
        public int AisAlarmPriority { get; set; } = 2;
        /// <summary>
        /// The system configuration report shows this value in the AIS row's time-out column.
        /// </summary>
        public int AisTargetLostSeconds { get; set; } = 360;
        public bool AisLostTargetEnabled { get; set; } = true;
        public int AisMaxActiveTargetCount { get; set; } = 200;
        public int AisMaxSleepingTargetCount { get; set; } = 1000;
        public double AisActivateRange { get; set; } = 6d;
        public bool AisActivationZoneEnabled { get; set; }
        public bool AisFilterEnabled { get; set; }
        public bool AisDisplaySleeping { get; set; }
        public bool AisDisplaySleepingClassA { get; set; } = true;
        public bool AisDisplaySleepingClassB { get; set; } = true;
        public bool AisDisplayAtoN { get; set; } = true;
        public bool AisDisplayBaseStation { get; set; } = true;
        public bool AisDisplaySARAircraft { get; set; } = true;
        public bool AisDisplaySART { get; set; } = true;
        public bool OwnShipAisEnabled { get; set; }
        public bool IsAISVisible { get; set; } = true;
        public bool IsTrackingAISTargets { get; set; }

        // --- ARPA

        public bool ARPAEnabled { get; set; }
        public bool ARPARemoteEnabled { get; set; }
        public bool ARPACrcEnabled { get; set; } = true;
        public int ArpaAlarmPriority { get; set; } = 2;
        public int ARPATargetLostSeconds { get; set; } = 60;
        public bool ARPALostTargetEnabled { get; set; } = true;
        public double ARPALostTargetRange { get; set; } = 12d;
        public int ARPAMaxActiveTargetCount { get; set; } = 100;
        public double ArpaOffsetX { get; set; }
        public double ArpaOffsetY { get; set; }
        public bool IsARPAVisible { get; set; } = true;
        public bool IsTrackingARPATargets { get; set; }

        // --- NAVTEX, BAM, CAM

        public bool NavTexEnabled { get; set; }
        public bool NavTexRemoteEnabled { get; set; }
        public bool NavTexCrcEnabled { get; set; } = true;
        public bool IsNavTexVisible { get; set; } = true;
        public bool BAMEnabled { get; set; }
        public bool BAMCrcEnabled { get; set; } = true;
        public bool CAMEnabled { get; set; }
        public bool CAMCrcEnabled { get; set; } = true;

        // --- Power supply

        public bool AlarmOnACFail { get; set; }
        public int AlarmOnACFailPollSchedule { get; set; } = 60;
        public int AlarmOnACFailPriority { get; set; } = 1;

        // --- Exec devices and display

        public bool AutoPilotEnabled { get; set; }
        public bool CrossTrackEnabled { get; set; } = true;
        public bool HeadUpEnabled { get; set; }
        public bool AutoCentreEnabled { get; set; }
        public int AutoCentreRefreshInterval { get; set; } = 1000;
        public int AutoCentreX { get; set; } = 10;
        public int AutoCentreY { get; set; } = 10;
        /// <summary>
        /// AnchorWatch reads this on every check; when it is false, an anchor alarm that is already
        /// raised is reset at the next check.
        /// </summary>
        public bool AnchorWatchEnabled { get; set; }
        /// <summary>
        /// Radius in metres: AnchorWatch raises its alarm only when the distance from the anchor is
        /// strictly greater than this value.
        /// </summary>
        public double AnchorZoneRange { get; set; } = 100d;
        /// <summary>
        /// AnchorWatch divides both offsets by METERSinNAUTICALMILE and moves the anchor east
        /// first, then north; when both are 0 the anchor position is used unchanged.
        /// </summary>
        public double AnchorOffsetX { get; set; }
        public double AnchorOffsetY { get; set; }
        public int VectorLengthInMinutes { get; set; } = 6;
        public int AlertElevation { get; set; } = 60;
        public bool OwnVesselScaled { get; set; }
        public bool OwnVesselTrackingEnabled { get; set; } = true;
        public bool OwnVesselTracking2Enabled { get; set; }
        public bool IsTrackingTimeStampEnabled { get; set; } = true;
        public int TrackLogMinutes { get; set; } = 1;
    }
}
