/*
 * Exposes the application's persisted settings as one bindable object. Almost every property reads
 * and writes a named entry in an ApplicationSettingsBase store through System.Convert, while
 * vessel particulars are delegated to a VesselConfiguration built from the root data folder, and
 * licence-gated features are answered by S63ProtectionScheme. Each persisting setter goes through
 * NotifyPropertyChanged, which raises PropertyChanged and then runs the OnSave chain, so a change
 * is written out as soon as it is made. The settings-taking constructor loads the cached folders
 * and vessel data, hooks the store's Save into OnSave, and reads the current order from a JSON
 * file under the root data folder. It then tells AppConfigChanged subscribers and publishes itself
 * as Current, and SaveOrder later writes that order back to the same file.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO;
using Drasavo.Quamero;
using Drasavo.UI.Utils.Configuration;
using Drasavo.UI.Utils.HelperClasses;
using Drasavo.UI.Utils.ValueConverters;
using System.IO;
using Drasavo.OEM.DataModel;

namespace Drasavo.UI.Utils
{
    /// <summary>
    /// Serves as the settings source behind the listed route validation, UKC policy, vessel
    /// information and plan validator interfaces, as well as the data-binding UI, so every consumer
    /// sees the same values and the same save behaviour.
    /// </summary>
    public class AppConfig : INotifyPropertyChanged, IRouteValidationOptions, ICompanyUKCPolicy, IVesseInfo, IQuameroPlanValitorSettings, IPlanValitorSettings
    {
        /// <summary>
        /// Replaced as the last step of each call to the settings-taking constructor. The
        /// parameterless constructor leaves it alone, so it stays null until at least one
        /// settings-backed instance has been built.
        /// </summary>
        public static AppConfig Current { get; set; }

        // Notify subscribers when changing appConfig
        public static Action<AppConfig, AppConfig> AppConfigChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Together with RootDataFolder these two form the order file path,
        /// RootDataFolder/Orders/currentOrder.json, which LoadOrder and SaveOrder both use;
        /// changing one without the other means a saved order is not found on the next load.
        /// </summary>
        private static string orderFolder = "Orders";
        private static string orderFileName = "currentOrder.json";

        // Delegate action for saving
        public Action OnSave;

        /// <summary>
        /// Created on the first read of SavedS101UserSettings and reused afterwards; it is never
        /// added to OnSave.
        /// </summary>
        private SavedS101UserSettings savedS101UserSettings;

        /// <summary>
        /// Built lazily by CurrentUserControlSettings, which also adds its SaveToFile to OnSave at
        /// that moment; ResetUserControlSettings assigns a new instance straight into this field.
        /// </summary>
        private UserControlSettings currentUserControlSettings;

        /// <summary>
        /// Created on the first read of SavedUserSettings and reused afterwards.
        /// </summary>
        private SavedSettings savedUserSettings;
		
        /// <summary>
        /// Null until VesselConfig is first read. It is then built from whatever RootDataFolder
        /// holds at that moment and kept for the life of this object.
        /// </summary>
        private VesselConfiguration vesselConfig = null;

        /// <summary>
        /// Cached copy of the stored setting, filled by InitialiseSettingsFromBase. The property
        /// getter returns this field rather than reading the store.
        /// </summary>
        private string lastUSBUpdateFolder;

        /// <summary>
        /// Cached copy of the stored setting, filled by InitialiseSettingsFromBase and kept in step
        /// with the store by the property setter.
        /// </summary>
        private string lastUpdateExportFolder;

        /// <summary>
        /// Loaded from the store during construction. The RootDataFolder setter updates both this
        /// field and the store together.
        /// </summary>
        private string rootDataFolder; // Root data folder for application

        /// <summary>
        /// Cache for StartUpPosition. Null means the next read rebuilds the position from
        /// StartUpLatitude and StartUpLongitude.
        /// </summary>
        private GeogPosition startUpPosition;

        /// <summary>
        /// Backing field for PreloadEnabled. It is held only in memory and never read from or
        /// written to the settings store.
        /// </summary>
        private bool preload;
        
        // AppConfig instances hides (deriving from this one from within user controls or layout for example) will not work.
        private ApplicationSettingsBase settings;
        /// <summary>
        /// Constructor
        /// </summary>
        public AppConfig()
        {
            // Only binds the default settings store. No converters, cached folders, vessel data,
            // order or OnSave hook are set up here, and Current is not changed, so members that
            // rely on those see empty or null values.
            settings = Properties.Settings.Default;
        }

        /// <summary>
        /// This is a hack for S100 app settings.
        /// We need to be able to continue saving old S57 App Settings alongside S100.
        /// </summary>
        /// <param name="inSettings"></param>
        public AppConfig(ApplicationSettingsBase inSettings)
        {
            ConverterManager.InitialiseConverters();

            this.settings = inSettings;

            // Must follow the assignment of settings, because every read goes through it. It also
            // runs before OnSave is hooked, so the vessel setters it calls raise change events
            // without saving the values just loaded.
            InitialiseSettingsFromBase();

            // Append to saving in the base class
            OnSave += inSettings.Save;

            // Relies on RootDataFolder and VesselName, which InitialiseSettingsFromBase has just
            // made available. RootDataFolder must be non-null here, because Path.Combine throws
            // ArgumentNullException on null and that call sits outside LoadOrder's try block.
            LoadOrder();
            // Copies the vessel's IMO number into the static MachineInfo so that later readers see
            // this configuration's value. MachineID repeats the same assignment before reading the
            // machine GUID.
            MachineInfo.IMONumber = IMONumber;

            // Subscribers receive the previous Current (null for the first instance) and the new
            // instance before Current is switched, so both are still reachable, for example to
            // unhook handlers from the old one.
            AppConfigChanged?.Invoke(AppConfig.Current, this);

            // Set last, after the order is loaded and subscribers have been told.
            Current = this;
        }

        /// <summary>
        /// True whenever S63LicenceValidTo has a value. GetOptionIsEnabled combines this with the
        /// scheme's own check for each option.
        /// </summary>
        public bool Licenced
        {
            get { return this.S63LicenceValidTo != null; }
        }
        
        /// <summary>
        /// Shows the pattern most properties below follow. The getter converts the stored object
        /// with System.Convert, where null reads as 0, false or an empty string, and the setter
        /// writes the store and then calls NotifyPropertyChanged. The indexer needs the key to be
        /// defined in the settings class, otherwise ApplicationSettingsBase throws
        /// SettingsPropertyNotFoundException.
        /// </summary>
        public int LicenceOption
        {
            get => Convert.ToInt32(settings["LicenceOption"]);
            set
            {
                settings["LicenceOption"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Derived only from IsEcdisMode, which S63ProtectionScheme answers without the Licenced
        /// check. When that option is off, the planner label is returned.
        /// </summary>
        public string LicenceType
        {
            get
            {
                string licenceType = "Passage Planner";

                if (this.IsEcdisMode)
                    licenceType = "ECDIS";

                return licenceType;
            }
        }

        public bool ShowCatCAttributesForSearch
        {
            get => Convert.ToBoolean(settings["ShowCatCAttributesForSearch"]);
            set
            {
                settings["ShowCatCAttributesForSearch"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCSync
        {
            get => Convert.ToBoolean(settings["ENCSync"]);
            set
            {
                settings["ENCSync"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AvoidECAZones
        {
            get => Convert.ToBoolean(settings["AvoidECAZones"]);
            set
            {
                settings["AvoidECAZones"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AvoidHighRisk
        {
            get => Convert.ToBoolean(settings["AvoidHighRisk"]);
            set
            {
                settings["AvoidHighRisk"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteExportStartAt0
        {
            get => Convert.ToBoolean(settings["RouteExportStartAt0"]);
            set
            {
                settings["RouteExportStartAt0"] = value;
                NotifyPropertyChanged();
            }
        }

        public int StartupDelayInSeconds
        {
            get => Convert.ToInt32(settings["StartupDelayInSeconds"]);
            set
            {
                settings["StartupDelayInSeconds"] = value;
                NotifyPropertyChanged();
            }
        }

        public int MaxEvenLogMB
        {
            get => Convert.ToInt32(settings["MaxEvenLogMB"]);
            set
            {
                settings["MaxEvenLogMB"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool GraticuleEnabled
        {
            get => Convert.ToBoolean(settings["GraticuleEnabled"]);
            set
            {
                settings["GraticuleEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool CrossHairEnabled
        {
            get => Convert.ToBoolean(settings["CrossHairEnabled"]);
            set
            {
                settings["CrossHairEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Used as a plain count with no bounds applied here, so 0 or negative values are stored
        /// and returned exactly as given.
        /// </summary>
        public int MaxRouteValidationResults
        {
            get => Convert.ToInt32(settings["MaxRouteValidationResults"]);
            set
            {
                settings["MaxRouteValidationResults"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the order JSON from the fixed path when the file exists; a read failure goes to
        /// ExceptionHandler and is treated like a missing file. A new Order is always created. It
        /// is then either filled from the JSON through SetJSON or, when nothing was read, seeded
        /// with the vessel name, the machine GUID as SystemID, and the IMO number if MachineInfo
        /// has one.
        /// </summary>
        private void LoadOrder()
        {
            string orderJSON = string.Empty;
            string OrderFile = Path.Combine(RootDataFolder, orderFolder, orderFileName);


            // An existing but empty file ends up in the seeding branch, the same as a missing one,
            // because the decision below tests the text that was read, not whether the file
            // exists.
            if (File.Exists(OrderFile))
            {
                try
                {
                    // Reads the whole file at once. If this throws, for example because the file
                    // is locked, the error is reported and orderJSON stays empty.
                    orderJSON = File.ReadAllText(OrderFile);

                }
                catch (Exception e)
                {
                    new ExceptionHandler(e);
                }
            }

            // Replaces any previous Order. Because its setter is private, LoadOrder is the only
            // place in this class that assigns it.
            Order = new Order();
            if (string.IsNullOrEmpty(orderJSON))
            {
                Order.VesselName = VesselName;
                Order.SystemID = MachineInfo.MachineGUID;
                // Left unset when MachineInfo has no IMO number, so a newly seeded Order can carry
                // no IMO at all.
                if (!string.IsNullOrEmpty(MachineInfo.IMONumber))
                {
                    Order.IMONumber = MachineInfo.IMONumber.ToString();
                }
            }
            else
            {
                // The seeding branch is skipped here, so none of the current vessel name, machine
                // GUID or IMO values are applied by this method.
                Order.SetJSON(orderJSON);
            }
        }

        /// <summary>
        /// Writes Order as JSON to RootDataFolder/Orders/currentOrder.json, creating the Orders
        /// folder when needed. Nothing is written when GetJSON returns null or empty, and, unlike
        /// LoadOrder, I/O errors are not caught here and reach the caller.
        /// </summary>
        public void SaveOrder()
        {
            string orderJson = Order.GetJSON();

            if (!string.IsNullOrEmpty(orderJson))
            {
                string orderFolderPath = Path.Combine(RootDataFolder,orderFolder);
                if (!Directory.Exists(orderFolderPath))
                    Directory.CreateDirectory(orderFolderPath);

                // File.WriteAllText replaces any existing file completely, so only the latest
                // order is kept.
                File.WriteAllText(Path.Combine(orderFolderPath, orderFileName), orderJson);
            }
        }

        /// <summary>
        /// Assigned only by LoadOrder. It is non-null once the settings-taking constructor has run,
        /// and null on an instance built with the parameterless constructor.
        /// </summary>
        public Order Order { get; private set; }

        public SavedS101UserSettings SavedS101UserSettings
        {
            get
            {
                // Created on the first read and kept. OnSave never includes it, so saving it is
                // left to its callers.
                if (this.savedS101UserSettings == null)
                    this.savedS101UserSettings = new SavedS101UserSettings();

                return this.savedS101UserSettings;
            }
        }

        public UserControlSettings CurrentUserControlSettings
        {
            get
            {
                // Only the first creation is hooked to OnSave. Later reads return the same
                // instance without adding another handler.
                if (this.currentUserControlSettings == null)
                {
                    this.currentUserControlSettings = new UserControlSettings();

                    // Append to saving in the base class
                    this.OnSave += this.currentUserControlSettings.SaveToFile;
                }

                return this.currentUserControlSettings;
            }
        }

        /// <summary>
        /// Created on the first read and reused, with no OnSave hook.
        /// </summary>
        public SavedSettings SavedUserSettings
        {
            get
            {
                if (this.savedUserSettings == null)
                    this.savedUserSettings = new SavedSettings();

                return this.savedUserSettings;
            }
        }


        /// <summary>
        /// Replaces the instance with one built through the bool constructor and raises a change
        /// for CurrentUserControlSettings so bindings re-read it. Because NotifyPropertyChanged
        /// also runs OnSave, this triggers a save as well.
        /// </summary>
        public void ResetUserControlSettings()
        {
            this.currentUserControlSettings = new UserControlSettings(false);

            this.NotifyPropertyChanged("CurrentUserControlSettings");
        }

        /// <summary>
        /// Central hook for every persisting setter. Listeners are told first, then the whole
        /// OnSave chain runs, so one property change saves the entire store plus any other hooked
        /// handlers. CallerMemberName fills in the calling property's name, so setters pass
        /// nothing. If a save handler throws, the error is reported and never reaches the setter,
        /// and any handlers after it in the chain do not run.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string info = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            try
            {
                this.OnSave?.Invoke();
            }
            catch (Exception exception)
            {
                new ExceptionHandler(exception, "Error saving appConfig");
            }
        }

        /// <summary>
        /// The getter returns the field cached at construction, while the setter updates both the
        /// field and the store. A VesselConfig that already exists keeps the folder it was built
        /// with.
        /// </summary>
        public string RootDataFolder
        {
            get
            {
                return rootDataFolder;
            }
            set
            {
                rootDataFolder = value;
                // Also written to the store so that a later InitialiseSettingsFromBase call picks
                // up the new folder.
                settings["RootDataFolder"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Built on first access from the current RootDataFolder. This is why
        /// InitialiseSettingsFromBase loads rootDataFolder before it first touches this property.
        /// </summary>
        public VesselConfiguration VesselConfig
        {
            get
            {
                if (vesselConfig == null)
                {
                    vesselConfig = new VesselConfiguration(this.RootDataFolder);
                }
                return vesselConfig;
            }
        }

        /// <summary>
        /// Uses the same cached-field pattern as RootDataFolder: reads come from the field, and
        /// writes go to both the field and the store.
        /// </summary>
        public string LastUSBUpdateFolder
        {
            get { return this.lastUSBUpdateFolder; }
            set
            {
                lastUSBUpdateFolder = value;
                settings["LastUSBUpdateFolder"] = value;
                NotifyPropertyChanged();
            }
        }

        public string LastUpdateExportFolder
        {
            get { return this.lastUpdateExportFolder; }
            set
            {
                lastUpdateExportFolder = value;
                settings["LastUpdateExportFolder"] = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Vessel particulars from here down live in VesselConfiguration, not in the settings
        /// store. Each setter writes there, and NotifyPropertyChanged then runs OnSave as usual.
        /// </summary>
        public string VesselName
        {
            get => VesselConfig.VesselName;
            set
            {
                VesselConfig.VesselName = value;

                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Also written by the S63Licence setter, which clears it whenever the licence is set to a
        /// value that encodes to an empty string.
        /// </summary>
        public string IMONumber
        {
            get => VesselConfig.ImoNumber;
            set
            {
                this.VesselConfig.ImoNumber = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Also pushes the length to the static PlanOverview.VesselLOA before updating the
        /// configuration, so code reading that static sees the new value.
        /// </summary>
        public double VesselLength
        {
            get => VesselConfig.VesselLength;
            set
            {
                PlanOverview.VesselLOA = value;
                VesselConfig.VesselLength = value;
                
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Mirrors the beam into the static PlanOverview.VesselBeam after updating the
        /// configuration.
        /// </summary>
        public double VesselBeam
        {
            get => VesselConfig.VesselBeam;
            set
            {
                VesselConfig.VesselBeam = value;
                PlanOverview.VesselBeam = value;

                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Also becomes the static VoyagePlan.DefaultDraft.
        /// </summary>
        public double VesselDraught
        {
            get => VesselConfig.VesselDraught;
            set
            {
                VesselConfig.VesselDraught = value;
                VoyagePlan.DefaultDraft = value;
                
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike length, beam and draught, the height and the conning and receiver offsets below
        /// are kept only in VesselConfiguration, with no static mirror.
        /// </summary>
        public double VesselHeight
        {
            get => VesselConfig.VesselHeight;
            set
            {
                this.VesselConfig.VesselHeight = value;
                
                NotifyPropertyChanged();
            }
        }

        public double VesselConningFwdAft
        {
            get => VesselConfig.VesselConningFwdAft;
            set
            {
                this.VesselConfig.VesselConningFwdAft = value;
                
                NotifyPropertyChanged();
            }
        }

        public double VesselConningCentre
        {
            get => VesselConfig.VesselConningCentre;
            set
            {
                this.VesselConfig.VesselConningCentre = value;
                
                NotifyPropertyChanged();
            }
        }

        public double PrimaryNavigationReceiverFwdAft
        {
            get => VesselConfig.PrimaryNavigationReceiverFwdAft;
            set
            {
                this.VesselConfig.PrimaryNavigationReceiverFwdAft = value;
                this.NotifyPropertyChanged();
            }
        }

        public double PrimaryNavigationReceiverCentre
        {
            get => VesselConfig.PrimaryNavigationReceiverCentre;
            set
            {
                this.VesselConfig.PrimaryNavigationReceiverCentre = value;
                
                NotifyPropertyChanged();
            }
        }

        public double SecondaryNavigationReceiverFwdAft
        {
            get => VesselConfig.SecondaryNavigationReceiverFwdAft;
            set
            {
                this.VesselConfig.SecondaryNavigationReceiverFwdAft = value;
                NotifyPropertyChanged();
            }
        }

        public double SecondaryNavigationReceiverCentre
        {
            get => VesselConfig.SecondaryNavigationReceiverCentre;
            set
            {
                this.VesselConfig.SecondaryNavigationReceiverCentre = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Boolean visibility flags, one per ENC band and one per permit source, each stored under
        /// the property's own name.
        /// </summary>
        public bool ENCBordersOverview
        {
            get => Convert.ToBoolean(settings["ENCBordersOverview"]);
            set
            {
                settings["ENCBordersOverview"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersGeneral
        {
            get => Convert.ToBoolean(settings["ENCBordersGeneral"]);
            set
            {
                settings["ENCBordersGeneral"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersCoastal
        {
            get => Convert.ToBoolean(settings["ENCBordersCoastal"]);
            set
            {
                settings["ENCBordersCoastal"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersApproach
        {
            get => Convert.ToBoolean(settings["ENCBordersApproach"]);
            set
            {
                settings["ENCBordersApproach"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersHarbour
        {
            get => Convert.ToBoolean(settings["ENCBordersHarbour"]);
            set
            {
                settings["ENCBordersHarbour"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersBerthing
        {
            get => Convert.ToBoolean(settings["ENCBordersBerthing"]);
            set
            {
                settings["ENCBordersBerthing"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersPermittedALL
        {
            get => Convert.ToBoolean(settings["ENCBordersPermittedALL"]);
            set
            {
                settings["ENCBordersPermittedALL"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersVesselNOAA
        {
            get => Convert.ToBoolean(settings["ENCBordersVesselNOAA"]);
            set
            {
                settings["ENCBordersVesselNOAA"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersPermittedAVCS
        {
            get => Convert.ToBoolean(settings["ENCBordersPermittedAVCS"]);
            set
            {
                settings["ENCBordersPermittedAVCS"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCBordersPermittedPRIMAR
        {
            get => Convert.ToBoolean(settings["ENCBordersPermittedPRIMAR"]);
            set
            {
                settings["ENCBordersPermittedPRIMAR"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Plain string settings. Convert.ToString returns an empty string when the stored value is
        /// null, so callers get "" rather than null.
        /// </summary>
        public string VesselDataUri
        {
            get => Convert.ToString(settings["VesselDataUri"]);
            set
            {
                settings["VesselDataUri"] = value;
                NotifyPropertyChanged();
            }
        }

        public string AccessKeyAWS
        {
            get => Convert.ToString(settings["AccessKeyAWS"]);
            set
            {
                settings["AccessKeyAWS"] = value;
                NotifyPropertyChanged();
            }
        }

        public string SecretKeyAWS
        {
            get => Convert.ToString(settings["SecretKeyAWS"]);
            set
            {
                settings["SecretKeyAWS"] = value;
                NotifyPropertyChanged();
            }
        }

        public string AVCSUri
        {
            get => Convert.ToString(settings["AVCSUri"]);
            set
            {
                settings["AVCSUri"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The NOAA and PRIMAR addresses are read-only here, so they change only through the
        /// settings store itself.
        /// </summary>
        public string NOAAENCUri
        {
            get => Convert.ToString(settings["NOAAENCUri"]);
        }

        public string NOAARNCUri
        {
            get => Convert.ToString(settings["NOAARNCUri"]);
        }

        public string OEMWebAPI
        {
            get => Convert.ToString(settings["OEMWebAPI"]);
            set
            {
                settings["OEMWebAPI"] = value;
                NotifyPropertyChanged();
            }
        }

        public string OEMWebAPIUserName
        {
            // Read only. The start hands it to OEMClient.DefaultUserName.
            get => Convert.ToString(settings["OEMWebAPIUserName"]);
        }

        public string OEMWebAPIPassword
        {
            // Read only. The start hands it to OEMClient.DefaultPassword.
            get => Convert.ToString(settings["OEMWebAPIPassword"]);
        }

        public string PrimarUri
        {
            get => Convert.ToString(settings["PrimarUri"]);
        }

        public string PrimarECCUri
        {
            get => Convert.ToString(settings["PrimarECCUri"]);
        }

        public string UserPermit
        {
            get => Convert.ToString(settings["UserPermit"]);
            set
            {
                settings["UserPermit"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OnlineUpdatePiracy
        {
            get => Convert.ToBoolean(settings["OnlineUpdatePiracy"]);
            set
            {
                settings["OnlineUpdatePiracy"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OnlineUpdateNavWarnings
        {
            get => Convert.ToBoolean(settings["OnlineUpdateNavWarnings"]);
            set
            {
                settings["OnlineUpdateNavWarnings"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OnlineUpdateWeather
        {
            get => Convert.ToBoolean(settings["OnlineUpdateWeather"]);
            set
            {
                settings["OnlineUpdateWeather"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool DownLoadPermitsEnabled
        {
            get => Convert.ToBoolean(settings["DownLoadPermitsEnabled"]);
            set
            {
                settings["DownLoadPermitsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OnlineUpdatePRIRORIOCatalogues
        {
            get => Convert.ToBoolean(settings["OnlineUpdatePRIRORIOCatalogues"]);
            set
            {
                settings["OnlineUpdatePRIRORIOCatalogues"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AutomaticUpdatesEnabled
        {
            get => Convert.ToBoolean(settings["AutomaticUpdatesEnabled"]);
            set
            {
                settings["AutomaticUpdatesEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OnlineUpdateSourceCloud
        {
            get => Convert.ToBoolean(settings["OnlineUpdateSourceCloud"]);
            set
            {
                settings["OnlineUpdateSourceCloud"] = value;
                NotifyPropertyChanged();
            }
        }

        public string ENCOptionsActiveLineTable
        {
            get
            {
                return Convert.ToString(settings["ENCOptionsActiveLineTable"]);
            }
            set
            {
                settings["ENCOptionsActiveLineTable"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AIOOptionsIsVisible
        {
            get
            {
                return Convert.ToBoolean(settings["AIOOptionsIsVisible"]);
            }
            set
            {
                settings["AIOOptionsIsVisible"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AIOOptionsTemporaryNotices
        {
            get => Convert.ToBoolean(settings["AIOOptionsTemporaryNotices"]);
            set
            {
                settings["AIOOptionsTemporaryNotices"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AIOOptionsPreliminaryNotices
        {
            get => Convert.ToBoolean(settings["AIOOptionsPreliminaryNotices"]);
            set
            {
                settings["AIOOptionsPreliminaryNotices"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AIOOptionsENCPreliminaryNotices
        {
            get => Convert.ToBoolean(settings["AIOOptionsENCPreliminaryNotices"]);
            set
            {
                settings["AIOOptionsENCPreliminaryNotices"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AIOOptionsNoInformationNotices
        {
            get => Convert.ToBoolean(settings["AIOOptionsNoInformationNotices"]);
            set
            {
                settings["AIOOptionsNoInformationNotices"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCAutoLoad
        {
            get => Convert.ToBoolean(settings["ENCAutoLoad"]);
            set
            {
                settings["ENCAutoLoad"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCOptionsMetaDisplay
        {
            get => Convert.ToBoolean(settings["ENCOptionsMetaDisplay"]);
            set
            {
                settings["ENCOptionsMetaDisplay"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ENCSelfTest
        {
            get => Convert.ToBoolean(settings["ENCSelfTest"]);
            set
            {
                settings["ENCSelfTest"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Auto-property held only in memory. It is not read from or written to the store and
        /// raises no change event, so it starts as false with each new instance.
        /// </summary>
        public bool QuameroEngineerMode { get; set; }

        public string ENCTheme
        {
            get => Convert.ToString(settings["ENCTheme"]);
            set
            {
                settings["ENCTheme"] = value;
                
                NotifyPropertyChanged();
            }
        }

        public string ApplicationTheme
        {
            get => Convert.ToString(settings["ApplicationTheme"]);
            set
            {
                settings["ApplicationTheme"] = value;
                
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Exposed as long but stored and read as a 32-bit int. Both the getter's Convert.ToInt32
        /// and the setter's cast narrow the value, so only ids within the int range round-trip.
        /// </summary>
        public long CurrentVoyagePlan
        {
            get => Convert.ToInt32(settings["CurrentVoyagePlan"]);
            set
            {
                settings["CurrentVoyagePlan"] = (int)value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Decodes the stored string with ByteArrayConverter on every read. If decoding throws, the
        /// error goes to ExceptionHandler and an empty array is returned instead of null.
        /// </summary>
        public byte[] S63Licence
        {
            get
            {
                byte[] license = new byte[0];

                try
                {
                    license = ByteArrayConverter.StringToByteArray(Convert.ToString(settings["S63Licence"]));
                }
                catch (Exception exception)
                {
                    new ExceptionHandler(exception);
                }

                return license;
            }

            // Stores the encoded form and hands the raw bytes to S63ProtectionScheme.CypherBytes,
            // which the option properties below query. When the stored encoding is empty,
            // IMONumber is also cleared, and that raises its own change and save before this
            // setter's.
            set
            {
                settings["S63Licence"] = ByteArrayConverter.ByteArrayToString(value);

                S63ProtectionScheme.CypherBytes = value;

                if (String.IsNullOrEmpty(settings["S63Licence"].ToString()))
                {
                    this.IMONumber = string.Empty;
                }

                NotifyPropertyChanged();

                // Rebind so UI will update
                NotifyPropertyChanged("S63LicenceString");
            }
        }

        /// <summary>
        /// Formats the valid-to date with the current culture's long date pattern, or returns the
        /// fixed no-licence text when S63LicenceValidTo has no value.
        /// </summary>
        public string S63LicenceValidToString
        {
            get
            {
                string licence = "No Licence";
                if (this.S63LicenceValidTo != null)
                {
                    licence = S63LicenceValidTo.Value.ToLongDateString();
                }

                return licence;
            }
        }

        // Valid to date as encoded in S63 licence
        public DateTime? S63LicenceValidTo
        {
            // Decrypts the stored licence bytes and reads a date from the result. Only a decrypted
            // string exactly 24 characters long is used, and its eight characters at index 11
            // through 18 must parse as yyyyMMdd under the en-US culture. Blank text, any other
            // length or a failed parse all return DateTime.MinValue.
            get
            {
                DateTime? validTo = DateTime.MinValue;

                string licenceString = S63ProtectionScheme.DecryptS63Bytes(S63Licence);

                if (!string.IsNullOrWhiteSpace(licenceString))
                {
                    //Format YMD - 16023992111100160 is 23992111100, and 20160923 is the date
                    var provider = new CultureInfo("en-US");
                    // Substring(11, 8) would throw on shorter text, so the length test guards it
                    // here. The same test is repeated in the condition below before parsing.
                    var dateString = licenceString.Length == 24 ? licenceString.Substring(11, 8) : string.Empty;
                    DateTime dt;
                    if (licenceString.Length == 24 &&
                        DateTime.TryParseExact(dateString, "yyyyMMdd", provider, System.Globalization.DateTimeStyles.None,out dt))
                    {
                        validTo = dt;
                    }
                }

                return validTo;
            }
        }

        /// <summary>
        /// These flags go through GetOptionIsEnabled, so they also need Licenced. The properties
        /// that call S63ProtectionScheme.GetOptionIsEnabled directly skip that check. Every flag is
        /// evaluated on each read, with nothing cached.
        /// </summary>
        public bool IsInstrumentsEnabled => GetOptionIsEnabled(Option.IsInstrumentsEnabled);
        public bool IsWebAPIEnabled => GetOptionIsEnabled(Option.IsWebAPIEnabled);
        public bool IsAddsUpdateService => GetOptionIsEnabled(Option.IsAddsUpdateService);
        public bool IsADPSDKEnabled => GetOptionIsEnabled(Option.IsADPSDKEnabled); // 2
        public bool IsADPSDKShowPropertiesEnabled => GetOptionIsEnabled(Option.IsADPSDKShowPropertiesEnabled); // 3
        public bool IsOnlineUpdatesEnabled => GetOptionIsEnabled(Option.IsOnlineUpdatesEnabled); // 4
        // DataServices
        public bool IsQuameroDataServicesEnabled => GetOptionIsEnabled(Option.IsQuameroDataServicesEnabled); // 5

        public bool IsAISQueryEnabled => GetOptionIsEnabled(Option.IsAISQueryEnabled); // 6
        public bool IsPassagePlanningQueryEnabled => GetOptionIsEnabled(Option.IsPassagePlanningQueryEnabled); // 7
        public bool IsPoweredByEnabled => S63ProtectionScheme.GetOptionIsEnabled(Option.IsPoweredByDisabled); // 8 // Dont check licence for PoweredBy, this should happen all the time.
        public bool IsEcdisMode => S63ProtectionScheme.GetOptionIsEnabled(Option.IsEcdisMode); // 9
        public bool IsA2BEnabled => S63ProtectionScheme.GetOptionIsEnabled(Option.IsA2BEnabled); // 10
        public bool IsAutomaticStatusReportsEnabled => S63ProtectionScheme.GetOptionIsEnabled(Option.IsAutomaticStatusReportsEnabled); // 11
        public bool IsEmailUpdatesEnabled => S63ProtectionScheme.GetOptionIsEnabled(Option.IsEmailUpdatesEnabled);
        public bool IsRouteOptimisationEnabled => S63ProtectionScheme.GetOptionIsEnabled(Option.IsRouteOptimisationEnabled);
        public bool IsVesselControlEnabled => S63ProtectionScheme.GetOptionIsEnabled(Option.IsVesselControlEnabled);
        public bool IsInterMarine => S63ProtectionScheme.GetOptionIsEnabled(Option.IsFendanex);
        public bool IsOfficeUser => S63ProtectionScheme.GetOptionIsEnabled(Option.IsOfficeUser);

        public bool IsS100ExtensionsEnabled => GetOptionIsEnabled(Option.IsS100ExtensionsEnabled);

        public bool IsAWSClientEnabled => GetOptionIsEnabled(Option.IsAWSClientEnabled);

        public bool IsWecdisEnabled => GetOptionIsEnabled(Option.IsWecdisEnabled);

        /// <summary>
        /// Both checks must pass. Licenced is evaluated first, so the scheme is not queried when it
        /// is false.
        /// </summary>
        private bool GetOptionIsEnabled(Option option)
        {
            return this.Licenced && S63ProtectionScheme.GetOptionIsEnabled(option);
        }

        // Machine ID, shown to user before licence entry
        public string MachineID
        {
            // Assigns the current IMO number to MachineInfo and then returns
            // MachineInfo.MachineGUID, so reading this property changes the static MachineInfo as
            // a side effect.
            get
            {
                MachineInfo.IMONumber = this.IMONumber;

                return MachineInfo.MachineGUID;
            }
        }

        /// <summary>
        /// Report flags, each a stored boolean under the property's name, following the common
        /// save-on-set pattern.
        /// </summary>
        public bool ReportRouteTableEnabled
        {
            get => Convert.ToBoolean(settings["ReportRouteTableEnabled"]);
            set
            {
                settings["ReportRouteTableEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportAlternativeRoutesEnabled
        {
            get => Convert.ToBoolean(settings["ReportAlternativeRoutesEnabled"]);
            set
            {
                settings["ReportAlternativeRoutesEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportProductChecklistEnabled
        {
            get => Convert.ToBoolean(settings["ReportProductChecklistEnabled"]);
            set
            {
                settings["ReportProductChecklistEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportPhaseChecklistsEnabled
        {
            get => Convert.ToBoolean(settings["ReportPhaseChecklistsEnabled"]);
            set
            {
                settings["ReportPhaseChecklistsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportAnnotationsEnabled
        {
            get => Convert.ToBoolean(settings["ReportAnnotationsEnabled"]);
            set
            {
                settings["ReportAnnotationsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportTidesEnabled
        {
            get => Convert.ToBoolean(settings["ReportTidesEnabled"]);
            set
            {
                settings["ReportTidesEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportADRS2Enabled
        {
            get => Convert.ToBoolean(settings["ReportADRS2Enabled"]);
            set
            {
                settings["ReportADRS2Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportADRS6Enabled
        {
            get => Convert.ToBoolean(settings["ReportADRS6Enabled"]);
            set
            {
                settings["ReportADRS6Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportADLLEnabled
        {
            get => Convert.ToBoolean(settings["ReportADLLEnabled"]);
            set
            {
                settings["ReportADLLEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportLogBookEnabled
        {
            get => Convert.ToBoolean(settings["ReportLogBookEnabled"]);
            set
            {
                settings["ReportLogBookEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ReportRequestForQuoteEnabled
        {
            get => Convert.ToBoolean(settings["ReportRequestForQuoteEnabled"]);
            set
            {
                settings["ReportRequestForQuoteEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool WeatherOnPlanReport
        {
            get => Convert.ToBoolean(settings["WeatherOnPlanReport"]);
            set
            {
                settings["WeatherOnPlanReport"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarinerOverlayWeatherEnabled
        {
            get => Convert.ToBoolean(settings["MarinerOverlayWeatherEnabled"]);
            set
            {
                settings["MarinerOverlayWeatherEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarinerOverlayAnnotationsEnabled
        {
            get => Convert.ToBoolean(settings["MarinerOverlayAnnotationsEnabled"]);
            set
            {
                settings["MarinerOverlayAnnotationsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarinerOverlayLinesEnabled
        {
            get => Convert.ToBoolean(settings["MarinerOverlayLinesEnabled"]);
            set
            {
                settings["MarinerOverlayLinesEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Declared as double but read through Convert.ToInt32, which rounds to the nearest whole
        /// number with ties going to the even number: a stored 10.6 reads as 11 and 2.5 reads as 2.
        /// The setter stores the double unchanged, and the three contours below behave the same
        /// way.
        /// </summary>
        public double MarinerSafetyContour
        {
            get => Convert.ToInt32(settings["MarinerSafetyContour"]);
            set
            {
                settings["MarinerSafetyContour"] = value;
                NotifyPropertyChanged();
            }
        }

        public double MarinerDeepContour
        {
            get => Convert.ToInt32(settings["MarinerDeepContour"]);
            set
            {
                settings["MarinerDeepContour"] = value;
                NotifyPropertyChanged();
            }
        }

        public double MarinerShallowContour
        {
            get => Convert.ToInt32(settings["MarinerShallowContour"]);
            set
            {
                settings["MarinerShallowContour"] = value;
                NotifyPropertyChanged();
            }
        }

        public double MarinerSafetyDepth
        {
            get => Convert.ToInt32(settings["MarinerSafetyDepth"]);
            set
            {
                settings["MarinerSafetyDepth"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Read with the invariant culture, so a value held as text is parsed with '.' as the
        /// decimal separator on any machine; for example "0.25" reads as 0.25. Values already held
        /// as numbers are converted directly.
        /// </summary>
        public double ProximityLimitPlanning
        {
            get => Convert.ToDouble(settings["ProximityLimitPlanning"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitPlanning"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitOverview
        {
            get => Convert.ToDouble(settings["ProximityLimitOverview"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitOverview"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitGeneral
        {
            get => Convert.ToDouble(settings["ProximityLimitGeneral"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitGeneral"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitCoastal
        {
            get => Convert.ToDouble(settings["ProximityLimitCoastal"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitCoastal"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitApproach
        {
            get => Convert.ToDouble(settings["ProximityLimitApproach"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitApproach"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitHarbour
        {
            get => Convert.ToDouble(settings["ProximityLimitHarbour"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitHarbour"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitBerthing
        {
            get => Convert.ToDouble(settings["ProximityLimitBerthing"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitBerthing"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ProximityLimitAIO
        {
            get => Convert.ToDouble(settings["ProximityLimitAIO"], CultureInfo.InvariantCulture);
            set
            {
                settings["ProximityLimitAIO"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludePlanningAids
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludePlanningAids"]);
            set
            {
                settings["RouteValidationIncludePlanningAids"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeRestrictedAreas
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeRestrictedAreas"]);
            set
            {
                settings["RouteValidationIncludeRestrictedAreas"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeTrafficSeperationZone
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeTrafficSeperationZone"]);
            set
            {
                settings["RouteValidationIncludeTrafficSeperationZone"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeInshoreTrafficSeperationZone
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeInshoreTrafficSeperationZone"]);
            set
            {
                settings["RouteValidationIncludeInshoreTrafficSeperationZone"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeCautionAreas
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeCautionAreas"]);
            set
            {
                settings["RouteValidationIncludeCautionAreas"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeMilitaryPracticeAreas
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeMilitaryPracticeAreas"]);
            set
            {
                settings["RouteValidationIncludeMilitaryPracticeAreas"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeSpare1
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeSpare1"]);
            set
            {
                settings["RouteValidationIncludeSpare1"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationIncludeSpare2
        {
            get => Convert.ToBoolean(settings["RouteValidationIncludeSpare2"]);
            set
            {
                settings["RouteValidationIncludeSpare2"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationHighlightResults
        {
            get => Convert.ToBoolean(settings["RouteValidationHighlightResults"]);
            set
            {
                settings["RouteValidationHighlightResults"] = value;
                NotifyPropertyChanged();
            }
        }


        public bool QuickStartEnabled
        {
            get { return false; }
            set
            {
                settings["QuickStartEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool PopupKeyboardEnabled
        {
            get { return Convert.ToBoolean(settings["PopupKeyboardEnabled"]); }
            set
            {
                settings["PopupKeyboardEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Uses a direct cast instead of Convert, so the stored object must be a boxed Dock. A
        /// value of another type throws InvalidCastException, and null throws
        /// NullReferenceException.
        /// </summary>
        public Dock CharmDockLocation
        {
            get { return (Dock)settings["CharmDockLocation"]; }
            set
            {
                settings["CharmDockLocation"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Reads back the licence-gated IsInstrumentsEnabled. The value passed to the setter goes
        /// only to the store under the InstrumentsEnabled key.
        /// </summary>
        public bool InstrumentsEnabled
        {
            get { return this.IsInstrumentsEnabled; }
            set
            {
                settings["InstrumentsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool LoggingEnabled
        {
            get { return Convert.ToBoolean(settings["LoggingEnabled"]); }
            set
            {
                settings["LoggingEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RoutingEnabled
        {
            get { return Convert.ToBoolean(settings["RoutingEnabled"]); }
            set
            {
                settings["RoutingEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AllEncAreCompiled
        {
            get { return Convert.ToBoolean(settings["AllEncAreCompiled"]); }
            set
            {
                settings["AllEncAreCompiled"] = value;
                NotifyPropertyChanged();
            }
        }

        public int WeatherSelectedReport
        {
            get { return Convert.ToInt32(settings["WeatherSelectedReport"]); }
            set
            {
                settings["WeatherSelectedReport"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool WeatherEnableWind
        {
            get { return Convert.ToBoolean(settings["WeatherEnableWind"]); }
            set
            {
                settings["WeatherEnableWind"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool WeatherEnableRain
        {
            get { return Convert.ToBoolean(settings["WeatherEnableRain"]); }
            set
            {
                settings["WeatherEnableRain"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool WeatherEnablePressure
        {
            get { return Convert.ToBoolean(settings["WeatherEnablePressure"]); }
            set
            {
                settings["WeatherEnablePressure"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool WeatherEnableSwell
        {
            get { return Convert.ToBoolean(settings["WeatherEnableSwell"]); }
            set
            {
                settings["WeatherEnableSwell"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool WeatherEnableTemperature
        {
            get { return Convert.ToBoolean(settings["WeatherEnableTemperature"]); }
            set
            {
                settings["WeatherEnableTemperature"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationCheckENC
        {
            get { return Convert.ToBoolean(settings["RouteValidationCheckENC"]); }
            set
            {
                settings["RouteValidationCheckENC"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationCheckAIO
        {
            get { return Convert.ToBoolean(settings["RouteValidationCheckAIO"]); }
            set
            {
                settings["RouteValidationCheckAIO"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationCheckPiracy
        {
            get { return Convert.ToBoolean(settings["RouteValidationCheckPiracy"]); }
            set
            {
                settings["RouteValidationCheckPiracy"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationCheckNavarea
        {
            get { return Convert.ToBoolean(settings["RouteValidationCheckNavarea"]); }
            set
            {
                settings["RouteValidationCheckNavarea"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteValidationCheckModu
        {
            get { return Convert.ToBoolean(settings["RouteValidationCheckModu"]); }
            set
            {
                settings["RouteValidationCheckModu"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarpolLayerEnabled
        {
            get { return Convert.ToBoolean(settings["MarpolLayerEnabled"]); }
            set
            {
                settings["MarpolLayerEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarpolOilVisible
        {
            get { return Convert.ToBoolean(settings["MarpolOilVisible"]); }
            set
            {
                settings["MarpolOilVisible"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarpolNoxiousLiquidVisible
        {
            get { return Convert.ToBoolean(settings["MarpolNoxiousLiquidVisible"]); }
            set
            {
                settings["MarpolNoxiousLiquidVisible"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarpolGarbageVisible
        {
            get { return Convert.ToBoolean(settings["MarpolGarbageVisible"]); }
            set
            {
                settings["MarpolGarbageVisible"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarpolSewageVisible
        {
            get { return Convert.ToBoolean(settings["MarpolSewageVisible"]); }
            set
            {
                settings["MarpolSewageVisible"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool MarpolSecaVisible
        {
            get { return Convert.ToBoolean(settings["MarpolSecaVisible"]); }
            set
            {
                settings["MarpolSecaVisible"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool PiracyLayerEnabled
        {
            get { return Convert.ToBoolean(settings["PiracyLayerEnabled"]); }
            set
            {
                settings["PiracyLayerEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool NavWarningLayerEnabled
        {
            get { return Convert.ToBoolean(settings["NavWarningLayerEnabled"]); }
            set
            {
                settings["NavWarningLayerEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public int PiracyLayerSafetyRadius
        {
            get { return Convert.ToInt32(settings["PiracyLayerSafetyRadius"]); }
            set
            {
                settings["PiracyLayerSafetyRadius"] = value;
                NotifyPropertyChanged();
            }
        }

        public int NavWarningLayerSafetyRadius
        {
            get { return Convert.ToInt32(settings["NavWarningLayerSafetyRadius"]); }
            set
            {
                settings["NavWarningLayerSafetyRadius"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OnlineUpdateModuWarnings
        {
            get { return Convert.ToBoolean(settings["OnlineUpdateModuWarnings"]); }
            set
            {
                settings["OnlineUpdateModuWarnings"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool IntegratedAIOExport
        {
            get { return Convert.ToBoolean(settings["IntegratedAIOExport"]); }
            set
            {
                settings["IntegratedAIOExport"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ModuWarningsEnabled
        {
            get { return Convert.ToBoolean(settings["ModuWarningsEnabled"]); }
            set
            {
                settings["ModuWarningsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public int ModuWarningsSafetyRaduis
        {
            get { return Convert.ToInt32(settings["ModuWarningsSafetyRaduis"]); }
            set
            {
                settings["ModuWarningsSafetyRaduis"] = value;
                NotifyPropertyChanged();
            }
        }

        public string DigitalCertficateFileName
        {
            get { return Convert.ToString(settings["DigitalCertficateFileName"]); }
            set
            {
                settings["DigitalCertficateFileName"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool SencCompilerEnabled
        {
            get { return Convert.ToBoolean(settings["SencCompilerEnabled"]); }
            set
            {
                settings["SencCompilerEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool SencEnabled
        {
            get { return Convert.ToBoolean(settings["SencEnabled"]); }
            set
            {
                settings["SencEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike most setters, these two write the store without calling NotifyPropertyChanged, so
        /// no change event fires and nothing is saved until some later save runs.
        /// </summary>
        public double StartUpLatitude
        {
            get { return Convert.ToDouble(settings["StartUpLatitude"], CultureInfo.InvariantCulture); }
            set { settings["StartUpLatitude"] = value; }
        }

        public double StartUpLongitude
        {
            get { return Convert.ToDouble(settings["StartUpLongitude"], CultureInfo.InvariantCulture); }
            set { settings["StartUpLongitude"] = value; }
        }

        public GeogPosition StartUpPosition
        {
            // Built once from the stored coordinates and then cached. If either coordinate is NaN,
            // the position falls back to (0, 0).
            get
            {
                if (startUpPosition == null)
                {
                    if (double.IsNaN(StartUpLatitude) || double.IsNaN(StartUpLongitude))
                    {
                        startUpPosition = new GeogPosition(0, 0);
                    }
                    else
                    {
                        startUpPosition = new GeogPosition(this.StartUpLatitude, this.StartUpLongitude);
                    }
                }

                return startUpPosition;
            }
            // Updates the cache, then copies its latitude and longitude into the store through the
            // non-saving setters above. Assigning null leaves the cache empty, so the
            // StartUpPosition reads that follow rebuild a position from the stored coordinates and
            // write those same values back.
            set
            {
                startUpPosition = value;

                StartUpLatitude = StartUpPosition.Latitude;
                StartUpLongitude = StartUpPosition.Longitude;
            }
        }

        public double StartUpScale
        {
            // Returns 300000 when the stored value is NaN, zero or negative. For example, a stored
            // -5 reads as 300000, while 50000 reads unchanged.
            get
            {
                double returnValue = Convert.ToDouble(settings["StartUpScale"], CultureInfo.InvariantCulture);
                if (double.IsNaN(returnValue))
                {
                    returnValue = 300000;
                }

                return returnValue <= 0 ? 300000 : returnValue;
            }
            // Returns early on NaN, without saving or notifying. Other values, including zero and
            // negatives, are stored and then masked by the getter.
            set
            {
                if (double.IsNaN(value))
                {
                    return;
                }

                settings["StartUpScale"] = value;
                NotifyPropertyChanged();
            }
        }

        public int OverlayTextSize
        {
            get { return Convert.ToInt32(settings["OverlayTextSize"]); }
            set
            {
                settings["OverlayTextSize"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The store key is spelled differently from the property name. The change event still
        /// carries the property name through CallerMemberName, and the key must stay as written to
        /// match the defined setting.
        /// </summary>
        public bool AreaForWhichSpecialConditionsExistIsWarning
        {
            get { return Convert.ToBoolean(settings["AreaForWhichSpecialConditionExisitIsWarning"]); }
            set
            {
                settings["AreaForWhichSpecialConditionExisitIsWarning"] = value;
                NotifyPropertyChanged();
            }
        }

        public int DownLoadOption
        {
            get { return Convert.ToInt32(settings["DownLoadOption"]); }
            set
            {
                settings["DownLoadOption"] = value;
                NotifyPropertyChanged();
            }
        }

        public int OnLineMapOption
        {
            get { return Convert.ToInt32(settings["OnLineMapOption"]); }
            set
            {
                settings["OnLineMapOption"] = value;
                NotifyPropertyChanged();
            }
        }

        public int DownLoadProduct
        {
            get { return Convert.ToInt32(settings["DownLoadProduct"]); }
            set
            {
                settings["DownLoadProduct"] = value;
                NotifyPropertyChanged();
            }
        }

        public double RouteMonitorProximityLimit
        {
            get { return Convert.ToDouble(settings["RouteMonitorProximityLimit"], CultureInfo.InvariantCulture); }
            set
            {
                settings["RouteMonitorProximityLimit"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteMonitorLookAheadUsingTime
        {
            get { return Convert.ToBoolean(settings["RouteMonitorLookAheadUsingTime"]); }
            set
            {
                settings["RouteMonitorLookAheadUsingTime"] = value;
                NotifyPropertyChanged();
            }
        }

        public double RouteMonitorLookAheadDistance
        {
            get { return Convert.ToDouble(settings["RouteMonitorLookAheadDistance"], CultureInfo.InvariantCulture); }
            set
            {
                settings["RouteMonitorLookAheadDistance"] = value;
                NotifyPropertyChanged();
            }
        }

        public double RouteMonitorLookAheadTime
        {
            get { return Convert.ToDouble(settings["RouteMonitorLookAheadTime"], CultureInfo.InvariantCulture); }
            set
            {
                settings["RouteMonitorLookaheadTime"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RouteMonitorShowSearchRegion
        {
            get { return Convert.ToBoolean(settings["RouteMonitorShowSearchRegion"]); }
            set
            {
                settings["RouteMonitorShowSearchRegion"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool RangeRingsEnabled
        {
            get { return Convert.ToBoolean(settings["RangeRingsEnabled"]); }
            set
            {
                settings["RangeRingsEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public int RangeRings
        {
            get { return Convert.ToInt32(settings["RangeRings"]); }
            set
            {
                settings["RangeRings"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// VRM and EBL settings come in four numbered slots with matching names. Each slot's flag
        /// and value are separate keys, so toggling a slot does not change its stored value.
        /// </summary>
        public bool VRM1Enabled
        {
            get { return Convert.ToBoolean(settings["VRM1Enabled"]); }
            set
            {
                settings["VRM1Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool VRM2Enabled
        {
            get { return Convert.ToBoolean(settings["VRM2Enabled"]); }
            set
            {
                settings["VRM2Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool VRM3Enabled
        {
            get { return Convert.ToBoolean(settings["VRM3Enabled"]); }
            set
            {
                settings["VRM3Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool VRM4Enabled
        {
            get { return Convert.ToBoolean(settings["VRM4Enabled"]); }
            set
            {
                settings["VRM4Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public double VRM1
        {
            get { return Convert.ToDouble(settings["VRM1"], CultureInfo.InvariantCulture); }
            set
            {
                settings["VRM1"] = value;
                NotifyPropertyChanged();
            }
        }

        public double VRM2
        {
            get { return Convert.ToDouble(settings["VRM2"], CultureInfo.InvariantCulture); }
            set
            {
                settings["VRM2"] = value;
                NotifyPropertyChanged();
            }
        }

        public double VRM3
        {
            get { return Convert.ToDouble(settings["VRM3"], CultureInfo.InvariantCulture); }
            set
            {
                settings["VRM3"] = value;
                NotifyPropertyChanged();
            }
        }

        public double VRM4
        {
            get { return Convert.ToDouble(settings["VRM4"], CultureInfo.InvariantCulture); }
            set
            {
                settings["VRM4"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool EBL1Enabled
        {
            get { return Convert.ToBoolean(settings["EBL1Enabled"]); }
            set
            {
                settings["EBL1Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool EBL2Enabled
        {
            get { return Convert.ToBoolean(settings["EBL2Enabled"]); }
            set
            {
                settings["EBL2Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool EBL3Enabled
        {
            get { return Convert.ToBoolean(settings["EBL3Enabled"]); }
            set
            {
                settings["EBL3Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool EBL4Enabled
        {
            get { return Convert.ToBoolean(settings["EBL4Enabled"]); }
            set
            {
                settings["EBL4Enabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL1
        {
            get { return Convert.ToDouble(settings["EBL1"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL1"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL2
        {
            get { return Convert.ToDouble(settings["EBL2"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL2"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL3
        {
            get { return Convert.ToDouble(settings["EBL3"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL3"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL4
        {
            get { return Convert.ToDouble(settings["EBL4"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL4"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL1OffsetRange
        {
            get { return Convert.ToDouble(settings["EBL1OffsetRange"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL1OffsetRange"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL2OffsetRange
        {
            get { return Convert.ToDouble(settings["EBL2OffsetRange"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL2OffsetRange"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL3OffsetRange
        {
            get { return Convert.ToDouble(settings["EBL3OffsetRange"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL3OffsetRange"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL4OffsetRange
        {
            get { return Convert.ToDouble(settings["EBL4OffsetRange"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL4OffsetRange"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL1OffsetBrg
        {
            get { return Convert.ToDouble(settings["EBL1OffsetBrg"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL1OffsetBrg"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL2OffsetBrg
        {
            get { return Convert.ToDouble(settings["EBL2OffsetBrg"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL2OffsetBrg"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL3OffsetBrg
        {
            get { return Convert.ToDouble(settings["EBL3OffsetBrg"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL3OffsetBrg"] = value;
                NotifyPropertyChanged();
            }
        }

        public double EBL4OffsetBrg
        {
            get { return Convert.ToDouble(settings["EBL4OffsetBrg"], CultureInfo.InvariantCulture); }
            set
            {
                settings["EBL4OffsetBrg"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Proxy details are stored as given, with no validation. ProxyPort reads 0 when nothing is
        /// stored.
        /// </summary>
        public string ProxyAddress
        {
            get { return Convert.ToString(settings["ProxyAddress"]); }
            set
            {
                settings["ProxyAddress"] = value;
                NotifyPropertyChanged();
            }
        }

        public int ProxyPort
        {
            get { return Convert.ToInt32(settings["ProxyPort"]); }
            set
            {
                settings["ProxyPort"] = value;
                NotifyPropertyChanged();
            }
        }

        public string ProxyUsername
        {
            get { return Convert.ToString(settings["ProxyUsername"]); }
            set
            {
                settings["ProxyUsername"] = value;
                NotifyPropertyChanged();
            }
        }

        public string ProxyPassword
        {
            get { return Convert.ToString(settings["ProxyPassword"]); }
            set
            {
                settings["ProxyPassword"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool ProxyUse
        {
            get { return Convert.ToBoolean(settings["ProxyUse"]); }
            set
            {
                settings["ProxyUse"] = value;
                NotifyPropertyChanged();
            }
        }

        public string EmailAddress
        {
            get { return Convert.ToString(settings["EmailAddress"]); }
            set
            {
                settings["EmailAddress"] = value;
                NotifyPropertyChanged();
            }
        }

        public double MaxEmailSizeMb
        {
            // Unlike most double settings here, this one is read with the current culture, so a
            // value held as text is parsed with that culture's decimal separator.
            get { return Convert.ToDouble(settings["MaxEmailSizeMb"]); }
            set
            {
                settings["MaxEmailSizeMb"] = value;
                NotifyPropertyChanged();
            }
        }

        public int MaxPacketsCount
        {
            get => Convert.ToInt32(settings["MaxPacketsCount"]);
            set
            {
                settings["MaxPacketsCount"] = value;
                this.NotifyPropertyChanged();
            }
        }

        public string LastEmailUpdateFolder
        {
            get => Convert.ToString(settings["LastEmailUpdateFolder"]);
            set
            {
                settings["LastEmailUpdateFolder"] = value;
                this.NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Held only in the preload field, yet the setter still runs NotifyPropertyChanged.
        /// Changing it therefore saves the rest of the store, while its own value is lost with the
        /// instance.
        /// </summary>
        public bool PreloadEnabled
        {
            get => preload;
            set
            {
                preload = value;
                NotifyPropertyChanged();
            }
        }

        public bool ADPSDKIsEnabled
        {
            get => Convert.ToBoolean(settings["ADPSDKIsEnabled"]);
            set { settings["ADPSDKIsEnabled"] = value; NotifyPropertyChanged(); }
        }

        public bool PerformanceTurnerEnabled
        {
            get => Convert.ToBoolean(settings["PerformanceTurnerEnabled"]); set
            {
                settings["PerformanceTurnerEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public string FleetManagerLicenceId
        {
            get { return Convert.ToString(settings["FleetManagerLicenceId"]); }
            set
            {
                settings["FleetManagerLicenceId"] = value;
                this.NotifyPropertyChanged();
            }
        }

        public string EnpPublicationsFolder
        {
            get { return Convert.ToString(settings["EnpPublicationsFolder"]); }
            set
            {
                settings["EnpPublicationsFolder"] = value;
                NotifyPropertyChanged();
            }
        }

        public string EnpUpdatesFolder
        {
            get { return Convert.ToString(settings["EnpUpdatesFolder"]); }
            set
            {
                settings["EnpUpdatesFolder"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool AtoBUsePilotPoint
        {
            get { return Convert.ToBoolean(settings["AtoBUsePilotPoint"]); }
            set
            {
                settings["AtoBUsePilotPoint"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsUnderBallast
        {
            get => Convert.ToBoolean(settings["IsUnderBallast"]); set
            {
                settings["IsUnderBallast"] = value;
                this.NotifyPropertyChanged();
            }
        }

        public double WeatherRoutingSampleRate
        {
            get => Convert.ToDouble(settings["WeatherRoutingSampleRate"], CultureInfo.InvariantCulture); set
            {
                settings["WeatherRoutingSampleRate"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Company UKC policy figures, stored as doubles and read with the invariant culture. No
        /// range check is applied to the percentages or metre values.
        /// </summary>
        public double CompanyUKCPolicyOpenSeaDraughtPercentage
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyOpenSeaDraughtPercentage"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyOpenSeaDraughtPercentage"] = value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyOpenSeaDraughtMeters
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyOpenSeaDraughtMeters"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyOpenSeaDraughtMeters"] = value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyCoastalDraughtPercentage
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyCoastalDraughtPercentage"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyCoastalDraughtPercentage"] = value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyCoastalDraughtMeters
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyCoastalDraughtMeters"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyCoastalDraughtMeters"] =
                    value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyBerthingBreadthPercentage
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyBerthingBreadthPercentage"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyBerthingBreadthPercentage"] = value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyBerthingDraughtMeters
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyBerthingDraughtMeters"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyBerthingDraughtMeters"] = value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyApproachesHeel
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyApproachesHeel"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyApproachesHeel"] = value;
                NotifyPropertyChanged();
            }
        }

        public double CompanyUKCPolicyApproachesDraughtMeters
        {
            get => Convert.ToDouble(settings["CompanyUKCPolicyApproachesDraughtMeters"], CultureInfo.InvariantCulture); set
            {
                settings["CompanyUKCPolicyApproachesDraughtMeters"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool OptimiseFromCurrentPosition
        {
            get => Convert.ToBoolean(settings["OptimiseFromCurrentPosition"]);
            set
            {
                settings["OptimiseFromCurrentPosition"] = value;
                NotifyPropertyChanged();
            }
        }

        public int SelectedWeatherDisplayType
        {
            get => Convert.ToInt32(settings["SelectedWeatherDisplayType"]);
            set
            {
                settings["SelectedWeatherDisplayType"] = value;
                NotifyPropertyChanged();
            }
        }

        public int DownLoadWeatherFileOption
        {
            get => Convert.ToInt32(settings["DownLoadWeatherFileOption"]);
            set
            {
                settings["DownLoadWeatherFileOption"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool UseThreadedRefresh
        {
            get => Convert.ToBoolean(settings["UseThreadedRefresh"]);
            set
            {
                settings["UseThreadedRefresh"] = value;
                NotifyPropertyChanged();
            }
        }

        public double ENCQueryProximity
        {
            get => Convert.ToDouble(settings["ENCQueryProximity"], CultureInfo.InvariantCulture);
            set
            {
                settings["ENCQueryProximity"] = value;
                NotifyPropertyChanged();
            }
        }

        public int ENCCellMaxDisplayScale
        {
            // The culture argument matters only when the stored object is text; a stored int
            // passes through unchanged.
            get => Convert.ToInt32(settings["ENCCellMaxDisplayScale"], CultureInfo.InvariantCulture);
            set
            {
                settings["ENCCellMaxDisplayScale"] = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// We are translating from the S-52 UsageBand, therefore lower values have the higher detail.
        /// The UsageBandEnabled checkbox property will refer to detail not usage band value.
        /// We only support two values, 0 and 1.
        /// </summary>
        public int FromUsageBand
        {
            get => Convert.ToInt32(settings["FromUsageBand"], CultureInfo.InvariantCulture);
            set
            {
                settings["FromUsageBand"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool UsageBandEnabled
        {
            // True only when FromUsageBand is 0; any other stored value, such as 1 or 2, reads as
            // false. The setter writes through FromUsageBand, so the change event raised names
            // FromUsageBand rather than this property.
            get => FromUsageBand == 0;
            set
            {
                if (value)
                {
                    FromUsageBand = 0;
                }
                else
                {
                    // Disabling always stores 1, the other of the two supported values.
                    FromUsageBand = 1;
                }
            }
        }

        public int MaxAISPopupsCount
        {
            get => Convert.ToInt32(settings["MaxAISPopupsCount"], CultureInfo.InvariantCulture);
            set
            {
                settings["MaxAISPopupsCount"] = value;
                NotifyPropertyChanged();
            }
        }

        public int ScreenBrilliance
        {
            get => Convert.ToInt32(settings["ScreenBrilliance"], CultureInfo.InvariantCulture);
            set
            {
                settings["ScreenBrilliance"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsFileLoggerEnabled
        {
            get => Convert.ToBoolean(settings["IsFileLoggerEnabled"], CultureInfo.InvariantCulture);
            set
            {
                settings["IsFileLoggerEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool GlobalHotKeysEnabled
        {
            get => Convert.ToBoolean(settings["GlobalHotKeysEnabled"], CultureInfo.InvariantCulture);
            set
            {
                settings["GlobalHotKeysEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool DynamicUKCEnabled
        {
            get => Convert.ToBoolean(settings["DynamicUKCEnabled"], CultureInfo.InvariantCulture);
            set
            {
                settings["DynamicUKCEnabled"] = value;
                NotifyPropertyChanged();
            }
        }

        public int InteroperablityLevel
        {
            get => Convert.ToInt32(settings["InteroperablityLevel"], CultureInfo.InvariantCulture);
            set
            {
                settings["InteroperablityLevel"] = value;
                NotifyPropertyChanged();
            }
        }

        public bool CM93AutoLoad
        {
            get => Convert.ToBoolean(settings["CM93AutoLoad"], CultureInfo.InvariantCulture);
            set
            {
                settings["CM93AutoLoad"] = value;
                NotifyPropertyChanged();
            }
        }

        // This hides the setting which controls whether ADSD is available.
        public bool ADSDAvailable { get; set; }

        /// <summary>
        /// Enable or disable display of ADSD data.
        /// Only take effect if ADSD data is available.
        /// </summary>
        public bool ADSDEnabled
        {
            get => Convert.ToBoolean(settings["ADSDEnabled"], CultureInfo.InvariantCulture);
            set
            {
                // Compares with the stored value first, so assigning the current value neither
                // raises PropertyChanged nor triggers a save.
                if (this.ADSDEnabled != value)
                {
                    settings["ADSDEnabled"] = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read-only here, so it can be changed only through the settings store.
        /// </summary>
        public bool S57OptionsCleanupOnError
        {
            get => Convert.ToBoolean(settings["S57OptionsCleanupOnError"]);
        }

        public bool UDCAutoLoad
        {
            get => Convert.ToBoolean(settings["UDCAutoLoad"], CultureInfo.InvariantCulture);
            set
            {
                settings["UDCAutoLoad"] = value;
                NotifyPropertyChanged();
            }
        }

        // Hide our S100 specific setting.
        public bool S100DownloadEnabled
        {
            get => Convert.ToBoolean(settings["S100DownloadEnabled"], CultureInfo.InvariantCulture);
            set
            {
                // Skips the write when the value is unchanged, so no event is raised and no save
                // is triggered.
                if (this.S100DownloadEnabled != value)
                {
                    settings["S100DownloadEnabled"] = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Untyped holder set by callers. This class never reads or persists it.
        /// </summary>
        public object S100AppSettings { get; set; }

        /// <summary>
        /// Loads the cached folder fields, then, only when the vessel configuration has no name
        /// yet, seeds every vessel particular from the settings store through the public setters,
        /// which also update the PlanOverview and VoyagePlan statics. rootDataFolder is assigned
        /// first because the first VesselConfig read builds the configuration from it. Any
        /// conversion or lookup failure is reported and stops the remaining assignments.
        /// </summary>
        private void InitialiseSettingsFromBase()
        {
            try
            {
                // Resources are created in the highlevel applications so we are no ble to use  them here to set the default paths refering to pacagename\datafolder etc.
                // We create a fallback in Startup.cs if all fail to locate the folder
                rootDataFolder = Convert.ToString(settings["RootDataFolder"]);
                lastUSBUpdateFolder = Convert.ToString(settings["LastUSBUpdateFolder"]);
                lastUpdateExportFolder = Convert.ToString(settings["LastUpdateExportFolder"]);

                // A configuration that already has a vessel name is left untouched, so store
                // values never overwrite it.
                if (string.IsNullOrEmpty(VesselConfig.VesselName))
                {
                    // VesselName is set first. If a later conversion throws, the name is already
                    // set, so another call to this method would skip the whole block.
                    VesselName = Convert.ToString(settings["VesselName"]);
                    // Converted with the invariant culture, so text values must use '.' for
                    // decimals; for example "12.5" reads as 12.5 on any machine.
                    VesselLength = Convert.ToDouble(settings["VesselLength"], CultureInfo.InvariantCulture);
                    VesselBeam = Convert.ToDouble(settings["VesselBeam"], CultureInfo.InvariantCulture);
                    VesselDraught = Convert.ToDouble(settings["VesselDraught"], CultureInfo.InvariantCulture);
                    VesselConningFwdAft = Convert.ToDouble(settings["VesselConningFwdAft"], CultureInfo.InvariantCulture);
                    VesselConningCentre = Convert.ToDouble(settings["VesselConningCentre"], CultureInfo.InvariantCulture);
                    PrimaryNavigationReceiverFwdAft =
                        Convert.ToDouble(settings["PrimaryNavigationReceiverFwdAft"], CultureInfo.InvariantCulture);
                    PrimaryNavigationReceiverCentre =
                        Convert.ToDouble(settings["PrimaryNavigationReceiverCentre"], CultureInfo.InvariantCulture);
                    SecondaryNavigationReceiverFwdAft =
                        Convert.ToDouble(settings["SecondaryNavigationReceiverFwdAft"], CultureInfo.InvariantCulture);
                    SecondaryNavigationReceiverCentre =
                        Convert.ToDouble(settings["SecondaryNavigationReceiverCentre"], CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "Error initialising appConfig");
            }
        }
    }
}
