using System.Configuration;

namespace Quamero.ECDIS.Properties
{
    /// <summary>
    /// The user settings of the program: every key AppConfig reads through its settings store.
    /// The store is case-insensitive, so RouteMonitorLookAheadTime serves the write of
    /// RouteMonitorLookaheadTime too. Defaults are those the code implies, else the type's own.
    /// </summary>
    public sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // ------------------------------------------------------------------------
        // Start

        /// <summary>
        /// True until the first start after an install or upgrade copies the previous values.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool UpgradeSettingsRequired
        {
            get { return (bool)this["UpgradeSettingsRequired"]; }
            set { this["UpgradeSettingsRequired"] = value; }
        }

        // ------------------------------------------------------------------------
        // AppConfig keys

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int LicenceOption
        {
            get { return (int)this["LicenceOption"]; }
            set { this["LicenceOption"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowCatCAttributesForSearch
        {
            get { return (bool)this["ShowCatCAttributesForSearch"]; }
            set { this["ShowCatCAttributesForSearch"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCSync
        {
            get { return (bool)this["ENCSync"]; }
            set { this["ENCSync"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AvoidECAZones
        {
            get { return (bool)this["AvoidECAZones"]; }
            set { this["AvoidECAZones"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AvoidHighRisk
        {
            get { return (bool)this["AvoidHighRisk"]; }
            set { this["AvoidHighRisk"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteExportStartAt0
        {
            get { return (bool)this["RouteExportStartAt0"]; }
            set { this["RouteExportStartAt0"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int StartupDelayInSeconds
        {
            get { return (int)this["StartupDelayInSeconds"]; }
            set { this["StartupDelayInSeconds"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MaxEvenLogMB
        {
            get { return (int)this["MaxEvenLogMB"]; }
            set { this["MaxEvenLogMB"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GraticuleEnabled
        {
            get { return (bool)this["GraticuleEnabled"]; }
            set { this["GraticuleEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CrossHairEnabled
        {
            get { return (bool)this["CrossHairEnabled"]; }
            set { this["CrossHairEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MaxRouteValidationResults
        {
            get { return (int)this["MaxRouteValidationResults"]; }
            set { this["MaxRouteValidationResults"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\VesselData")]
        public string RootDataFolder
        {
            get { return (string)this["RootDataFolder"]; }
            set { this["RootDataFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastUSBUpdateFolder
        {
            get { return (string)this["LastUSBUpdateFolder"]; }
            set { this["LastUSBUpdateFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastUpdateExportFolder
        {
            get { return (string)this["LastUpdateExportFolder"]; }
            set { this["LastUpdateExportFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersOverview
        {
            get { return (bool)this["ENCBordersOverview"]; }
            set { this["ENCBordersOverview"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersGeneral
        {
            get { return (bool)this["ENCBordersGeneral"]; }
            set { this["ENCBordersGeneral"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersCoastal
        {
            get { return (bool)this["ENCBordersCoastal"]; }
            set { this["ENCBordersCoastal"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersApproach
        {
            get { return (bool)this["ENCBordersApproach"]; }
            set { this["ENCBordersApproach"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersHarbour
        {
            get { return (bool)this["ENCBordersHarbour"]; }
            set { this["ENCBordersHarbour"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersBerthing
        {
            get { return (bool)this["ENCBordersBerthing"]; }
            set { this["ENCBordersBerthing"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersPermittedALL
        {
            get { return (bool)this["ENCBordersPermittedALL"]; }
            set { this["ENCBordersPermittedALL"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersVesselNOAA
        {
            get { return (bool)this["ENCBordersVesselNOAA"]; }
            set { this["ENCBordersVesselNOAA"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersPermittedAVCS
        {
            get { return (bool)this["ENCBordersPermittedAVCS"]; }
            set { this["ENCBordersPermittedAVCS"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCBordersPermittedPRIMAR
        {
            get { return (bool)this["ENCBordersPermittedPRIMAR"]; }
            set { this["ENCBordersPermittedPRIMAR"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VesselDataUri
        {
            get { return (string)this["VesselDataUri"]; }
            set { this["VesselDataUri"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AccessKeyAWS
        {
            get { return (string)this["AccessKeyAWS"]; }
            set { this["AccessKeyAWS"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SecretKeyAWS
        {
            get { return (string)this["SecretKeyAWS"]; }
            set { this["SecretKeyAWS"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string AVCSUri
        {
            get { return (string)this["AVCSUri"]; }
            set { this["AVCSUri"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NOAAENCUri
        {
            get { return (string)this["NOAAENCUri"]; }
            set { this["NOAAENCUri"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NOAARNCUri
        {
            get { return (string)this["NOAARNCUri"]; }
            set { this["NOAARNCUri"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OEMWebAPI
        {
            get { return (string)this["OEMWebAPI"]; }
            set { this["OEMWebAPI"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OEMWebAPIUserName
        {
            get { return (string)this["OEMWebAPIUserName"]; }
            set { this["OEMWebAPIUserName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OEMWebAPIPassword
        {
            get { return (string)this["OEMWebAPIPassword"]; }
            set { this["OEMWebAPIPassword"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PrimarUri
        {
            get { return (string)this["PrimarUri"]; }
            set { this["PrimarUri"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PrimarECCUri
        {
            get { return (string)this["PrimarECCUri"]; }
            set { this["PrimarECCUri"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserPermit
        {
            get { return (string)this["UserPermit"]; }
            set { this["UserPermit"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OnlineUpdatePiracy
        {
            get { return (bool)this["OnlineUpdatePiracy"]; }
            set { this["OnlineUpdatePiracy"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OnlineUpdateNavWarnings
        {
            get { return (bool)this["OnlineUpdateNavWarnings"]; }
            set { this["OnlineUpdateNavWarnings"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OnlineUpdateWeather
        {
            get { return (bool)this["OnlineUpdateWeather"]; }
            set { this["OnlineUpdateWeather"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DownLoadPermitsEnabled
        {
            get { return (bool)this["DownLoadPermitsEnabled"]; }
            set { this["DownLoadPermitsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OnlineUpdatePRIRORIOCatalogues
        {
            get { return (bool)this["OnlineUpdatePRIRORIOCatalogues"]; }
            set { this["OnlineUpdatePRIRORIOCatalogues"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutomaticUpdatesEnabled
        {
            get { return (bool)this["AutomaticUpdatesEnabled"]; }
            set { this["AutomaticUpdatesEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OnlineUpdateSourceCloud
        {
            get { return (bool)this["OnlineUpdateSourceCloud"]; }
            set { this["OnlineUpdateSourceCloud"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ENCOptionsActiveLineTable
        {
            get { return (string)this["ENCOptionsActiveLineTable"]; }
            set { this["ENCOptionsActiveLineTable"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AIOOptionsIsVisible
        {
            get { return (bool)this["AIOOptionsIsVisible"]; }
            set { this["AIOOptionsIsVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AIOOptionsTemporaryNotices
        {
            get { return (bool)this["AIOOptionsTemporaryNotices"]; }
            set { this["AIOOptionsTemporaryNotices"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AIOOptionsPreliminaryNotices
        {
            get { return (bool)this["AIOOptionsPreliminaryNotices"]; }
            set { this["AIOOptionsPreliminaryNotices"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AIOOptionsENCPreliminaryNotices
        {
            get { return (bool)this["AIOOptionsENCPreliminaryNotices"]; }
            set { this["AIOOptionsENCPreliminaryNotices"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AIOOptionsNoInformationNotices
        {
            get { return (bool)this["AIOOptionsNoInformationNotices"]; }
            set { this["AIOOptionsNoInformationNotices"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCAutoLoad
        {
            get { return (bool)this["ENCAutoLoad"]; }
            set { this["ENCAutoLoad"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCOptionsMetaDisplay
        {
            get { return (bool)this["ENCOptionsMetaDisplay"]; }
            set { this["ENCOptionsMetaDisplay"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ENCSelfTest
        {
            get { return (bool)this["ENCSelfTest"]; }
            set { this["ENCSelfTest"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DayBrightTheme")]
        public string ENCTheme
        {
            get { return (string)this["ENCTheme"]; }
            set { this["ENCTheme"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Day")]
        public string ApplicationTheme
        {
            get { return (string)this["ApplicationTheme"]; }
            set { this["ApplicationTheme"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int CurrentVoyagePlan
        {
            get { return (int)this["CurrentVoyagePlan"]; }
            set { this["CurrentVoyagePlan"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string S63Licence
        {
            get { return (string)this["S63Licence"]; }
            set { this["S63Licence"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportRouteTableEnabled
        {
            get { return (bool)this["ReportRouteTableEnabled"]; }
            set { this["ReportRouteTableEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportAlternativeRoutesEnabled
        {
            get { return (bool)this["ReportAlternativeRoutesEnabled"]; }
            set { this["ReportAlternativeRoutesEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportProductChecklistEnabled
        {
            get { return (bool)this["ReportProductChecklistEnabled"]; }
            set { this["ReportProductChecklistEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportPhaseChecklistsEnabled
        {
            get { return (bool)this["ReportPhaseChecklistsEnabled"]; }
            set { this["ReportPhaseChecklistsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportAnnotationsEnabled
        {
            get { return (bool)this["ReportAnnotationsEnabled"]; }
            set { this["ReportAnnotationsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportTidesEnabled
        {
            get { return (bool)this["ReportTidesEnabled"]; }
            set { this["ReportTidesEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportADRS2Enabled
        {
            get { return (bool)this["ReportADRS2Enabled"]; }
            set { this["ReportADRS2Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportADRS6Enabled
        {
            get { return (bool)this["ReportADRS6Enabled"]; }
            set { this["ReportADRS6Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportADLLEnabled
        {
            get { return (bool)this["ReportADLLEnabled"]; }
            set { this["ReportADLLEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportLogBookEnabled
        {
            get { return (bool)this["ReportLogBookEnabled"]; }
            set { this["ReportLogBookEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ReportRequestForQuoteEnabled
        {
            get { return (bool)this["ReportRequestForQuoteEnabled"]; }
            set { this["ReportRequestForQuoteEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WeatherOnPlanReport
        {
            get { return (bool)this["WeatherOnPlanReport"]; }
            set { this["WeatherOnPlanReport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarinerOverlayWeatherEnabled
        {
            get { return (bool)this["MarinerOverlayWeatherEnabled"]; }
            set { this["MarinerOverlayWeatherEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarinerOverlayAnnotationsEnabled
        {
            get { return (bool)this["MarinerOverlayAnnotationsEnabled"]; }
            set { this["MarinerOverlayAnnotationsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarinerOverlayLinesEnabled
        {
            get { return (bool)this["MarinerOverlayLinesEnabled"]; }
            set { this["MarinerOverlayLinesEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MarinerSafetyContour
        {
            get { return (double)this["MarinerSafetyContour"]; }
            set { this["MarinerSafetyContour"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MarinerDeepContour
        {
            get { return (double)this["MarinerDeepContour"]; }
            set { this["MarinerDeepContour"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MarinerShallowContour
        {
            get { return (double)this["MarinerShallowContour"]; }
            set { this["MarinerShallowContour"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MarinerSafetyDepth
        {
            get { return (double)this["MarinerSafetyDepth"]; }
            set { this["MarinerSafetyDepth"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitPlanning
        {
            get { return (double)this["ProximityLimitPlanning"]; }
            set { this["ProximityLimitPlanning"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitOverview
        {
            get { return (double)this["ProximityLimitOverview"]; }
            set { this["ProximityLimitOverview"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitGeneral
        {
            get { return (double)this["ProximityLimitGeneral"]; }
            set { this["ProximityLimitGeneral"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitCoastal
        {
            get { return (double)this["ProximityLimitCoastal"]; }
            set { this["ProximityLimitCoastal"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitApproach
        {
            get { return (double)this["ProximityLimitApproach"]; }
            set { this["ProximityLimitApproach"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitHarbour
        {
            get { return (double)this["ProximityLimitHarbour"]; }
            set { this["ProximityLimitHarbour"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitBerthing
        {
            get { return (double)this["ProximityLimitBerthing"]; }
            set { this["ProximityLimitBerthing"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ProximityLimitAIO
        {
            get { return (double)this["ProximityLimitAIO"]; }
            set { this["ProximityLimitAIO"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludePlanningAids
        {
            get { return (bool)this["RouteValidationIncludePlanningAids"]; }
            set { this["RouteValidationIncludePlanningAids"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeRestrictedAreas
        {
            get { return (bool)this["RouteValidationIncludeRestrictedAreas"]; }
            set { this["RouteValidationIncludeRestrictedAreas"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeTrafficSeperationZone
        {
            get { return (bool)this["RouteValidationIncludeTrafficSeperationZone"]; }
            set { this["RouteValidationIncludeTrafficSeperationZone"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeInshoreTrafficSeperationZone
        {
            get { return (bool)this["RouteValidationIncludeInshoreTrafficSeperationZone"]; }
            set { this["RouteValidationIncludeInshoreTrafficSeperationZone"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeCautionAreas
        {
            get { return (bool)this["RouteValidationIncludeCautionAreas"]; }
            set { this["RouteValidationIncludeCautionAreas"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeMilitaryPracticeAreas
        {
            get { return (bool)this["RouteValidationIncludeMilitaryPracticeAreas"]; }
            set { this["RouteValidationIncludeMilitaryPracticeAreas"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeSpare1
        {
            get { return (bool)this["RouteValidationIncludeSpare1"]; }
            set { this["RouteValidationIncludeSpare1"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationIncludeSpare2
        {
            get { return (bool)this["RouteValidationIncludeSpare2"]; }
            set { this["RouteValidationIncludeSpare2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationHighlightResults
        {
            get { return (bool)this["RouteValidationHighlightResults"]; }
            set { this["RouteValidationHighlightResults"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool QuickStartEnabled
        {
            get { return (bool)this["QuickStartEnabled"]; }
            set { this["QuickStartEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PopupKeyboardEnabled
        {
            get { return (bool)this["PopupKeyboardEnabled"]; }
            set { this["PopupKeyboardEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Left")]
        public global::System.Windows.Controls.Dock CharmDockLocation
        {
            get { return (global::System.Windows.Controls.Dock)this["CharmDockLocation"]; }
            set { this["CharmDockLocation"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool InstrumentsEnabled
        {
            get { return (bool)this["InstrumentsEnabled"]; }
            set { this["InstrumentsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool LoggingEnabled
        {
            get { return (bool)this["LoggingEnabled"]; }
            set { this["LoggingEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RoutingEnabled
        {
            get { return (bool)this["RoutingEnabled"]; }
            set { this["RoutingEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AllEncAreCompiled
        {
            get { return (bool)this["AllEncAreCompiled"]; }
            set { this["AllEncAreCompiled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int WeatherSelectedReport
        {
            get { return (int)this["WeatherSelectedReport"]; }
            set { this["WeatherSelectedReport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WeatherEnableWind
        {
            get { return (bool)this["WeatherEnableWind"]; }
            set { this["WeatherEnableWind"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WeatherEnableRain
        {
            get { return (bool)this["WeatherEnableRain"]; }
            set { this["WeatherEnableRain"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WeatherEnablePressure
        {
            get { return (bool)this["WeatherEnablePressure"]; }
            set { this["WeatherEnablePressure"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WeatherEnableSwell
        {
            get { return (bool)this["WeatherEnableSwell"]; }
            set { this["WeatherEnableSwell"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WeatherEnableTemperature
        {
            get { return (bool)this["WeatherEnableTemperature"]; }
            set { this["WeatherEnableTemperature"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationCheckENC
        {
            get { return (bool)this["RouteValidationCheckENC"]; }
            set { this["RouteValidationCheckENC"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationCheckAIO
        {
            get { return (bool)this["RouteValidationCheckAIO"]; }
            set { this["RouteValidationCheckAIO"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationCheckPiracy
        {
            get { return (bool)this["RouteValidationCheckPiracy"]; }
            set { this["RouteValidationCheckPiracy"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationCheckNavarea
        {
            get { return (bool)this["RouteValidationCheckNavarea"]; }
            set { this["RouteValidationCheckNavarea"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteValidationCheckModu
        {
            get { return (bool)this["RouteValidationCheckModu"]; }
            set { this["RouteValidationCheckModu"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarpolLayerEnabled
        {
            get { return (bool)this["MarpolLayerEnabled"]; }
            set { this["MarpolLayerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarpolOilVisible
        {
            get { return (bool)this["MarpolOilVisible"]; }
            set { this["MarpolOilVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarpolNoxiousLiquidVisible
        {
            get { return (bool)this["MarpolNoxiousLiquidVisible"]; }
            set { this["MarpolNoxiousLiquidVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarpolGarbageVisible
        {
            get { return (bool)this["MarpolGarbageVisible"]; }
            set { this["MarpolGarbageVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarpolSewageVisible
        {
            get { return (bool)this["MarpolSewageVisible"]; }
            set { this["MarpolSewageVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MarpolSecaVisible
        {
            get { return (bool)this["MarpolSecaVisible"]; }
            set { this["MarpolSecaVisible"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PiracyLayerEnabled
        {
            get { return (bool)this["PiracyLayerEnabled"]; }
            set { this["PiracyLayerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool NavWarningLayerEnabled
        {
            get { return (bool)this["NavWarningLayerEnabled"]; }
            set { this["NavWarningLayerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PiracyLayerSafetyRadius
        {
            get { return (int)this["PiracyLayerSafetyRadius"]; }
            set { this["PiracyLayerSafetyRadius"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int NavWarningLayerSafetyRadius
        {
            get { return (int)this["NavWarningLayerSafetyRadius"]; }
            set { this["NavWarningLayerSafetyRadius"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OnlineUpdateModuWarnings
        {
            get { return (bool)this["OnlineUpdateModuWarnings"]; }
            set { this["OnlineUpdateModuWarnings"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IntegratedAIOExport
        {
            get { return (bool)this["IntegratedAIOExport"]; }
            set { this["IntegratedAIOExport"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ModuWarningsEnabled
        {
            get { return (bool)this["ModuWarningsEnabled"]; }
            set { this["ModuWarningsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ModuWarningsSafetyRaduis
        {
            get { return (int)this["ModuWarningsSafetyRaduis"]; }
            set { this["ModuWarningsSafetyRaduis"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DigitalCertficateFileName
        {
            get { return (string)this["DigitalCertficateFileName"]; }
            set { this["DigitalCertficateFileName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SencCompilerEnabled
        {
            get { return (bool)this["SencCompilerEnabled"]; }
            set { this["SencCompilerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool SencEnabled
        {
            get { return (bool)this["SencEnabled"]; }
            set { this["SencEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double StartUpLatitude
        {
            get { return (double)this["StartUpLatitude"]; }
            set { this["StartUpLatitude"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double StartUpLongitude
        {
            get { return (double)this["StartUpLongitude"]; }
            set { this["StartUpLongitude"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300000")]
        public double StartUpScale
        {
            get { return (double)this["StartUpScale"]; }
            set { this["StartUpScale"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int OverlayTextSize
        {
            get { return (int)this["OverlayTextSize"]; }
            set { this["OverlayTextSize"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AreaForWhichSpecialConditionExisitIsWarning
        {
            get { return (bool)this["AreaForWhichSpecialConditionExisitIsWarning"]; }
            set { this["AreaForWhichSpecialConditionExisitIsWarning"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DownLoadOption
        {
            get { return (int)this["DownLoadOption"]; }
            set { this["DownLoadOption"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int OnLineMapOption
        {
            get { return (int)this["OnLineMapOption"]; }
            set { this["OnLineMapOption"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DownLoadProduct
        {
            get { return (int)this["DownLoadProduct"]; }
            set { this["DownLoadProduct"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double RouteMonitorProximityLimit
        {
            get { return (double)this["RouteMonitorProximityLimit"]; }
            set { this["RouteMonitorProximityLimit"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteMonitorLookAheadUsingTime
        {
            get { return (bool)this["RouteMonitorLookAheadUsingTime"]; }
            set { this["RouteMonitorLookAheadUsingTime"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RouteMonitorLookAheadDistance
        {
            get { return (double)this["RouteMonitorLookAheadDistance"]; }
            set { this["RouteMonitorLookAheadDistance"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RouteMonitorLookAheadTime
        {
            get { return (double)this["RouteMonitorLookAheadTime"]; }
            set { this["RouteMonitorLookAheadTime"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RouteMonitorShowSearchRegion
        {
            get { return (bool)this["RouteMonitorShowSearchRegion"]; }
            set { this["RouteMonitorShowSearchRegion"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RangeRingsEnabled
        {
            get { return (bool)this["RangeRingsEnabled"]; }
            set { this["RangeRingsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int RangeRings
        {
            get { return (int)this["RangeRings"]; }
            set { this["RangeRings"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VRM1Enabled
        {
            get { return (bool)this["VRM1Enabled"]; }
            set { this["VRM1Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VRM2Enabled
        {
            get { return (bool)this["VRM2Enabled"]; }
            set { this["VRM2Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VRM3Enabled
        {
            get { return (bool)this["VRM3Enabled"]; }
            set { this["VRM3Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VRM4Enabled
        {
            get { return (bool)this["VRM4Enabled"]; }
            set { this["VRM4Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VRM1
        {
            get { return (double)this["VRM1"]; }
            set { this["VRM1"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VRM2
        {
            get { return (double)this["VRM2"]; }
            set { this["VRM2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VRM3
        {
            get { return (double)this["VRM3"]; }
            set { this["VRM3"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VRM4
        {
            get { return (double)this["VRM4"]; }
            set { this["VRM4"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EBL1Enabled
        {
            get { return (bool)this["EBL1Enabled"]; }
            set { this["EBL1Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EBL2Enabled
        {
            get { return (bool)this["EBL2Enabled"]; }
            set { this["EBL2Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EBL3Enabled
        {
            get { return (bool)this["EBL3Enabled"]; }
            set { this["EBL3Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool EBL4Enabled
        {
            get { return (bool)this["EBL4Enabled"]; }
            set { this["EBL4Enabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL1
        {
            get { return (double)this["EBL1"]; }
            set { this["EBL1"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL2
        {
            get { return (double)this["EBL2"]; }
            set { this["EBL2"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL3
        {
            get { return (double)this["EBL3"]; }
            set { this["EBL3"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL4
        {
            get { return (double)this["EBL4"]; }
            set { this["EBL4"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL1OffsetRange
        {
            get { return (double)this["EBL1OffsetRange"]; }
            set { this["EBL1OffsetRange"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL2OffsetRange
        {
            get { return (double)this["EBL2OffsetRange"]; }
            set { this["EBL2OffsetRange"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL3OffsetRange
        {
            get { return (double)this["EBL3OffsetRange"]; }
            set { this["EBL3OffsetRange"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL4OffsetRange
        {
            get { return (double)this["EBL4OffsetRange"]; }
            set { this["EBL4OffsetRange"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL1OffsetBrg
        {
            get { return (double)this["EBL1OffsetBrg"]; }
            set { this["EBL1OffsetBrg"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL2OffsetBrg
        {
            get { return (double)this["EBL2OffsetBrg"]; }
            set { this["EBL2OffsetBrg"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL3OffsetBrg
        {
            get { return (double)this["EBL3OffsetBrg"]; }
            set { this["EBL3OffsetBrg"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double EBL4OffsetBrg
        {
            get { return (double)this["EBL4OffsetBrg"]; }
            set { this["EBL4OffsetBrg"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyAddress
        {
            get { return (string)this["ProxyAddress"]; }
            set { this["ProxyAddress"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProxyPort
        {
            get { return (int)this["ProxyPort"]; }
            set { this["ProxyPort"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyUsername
        {
            get { return (string)this["ProxyUsername"]; }
            set { this["ProxyUsername"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ProxyPassword
        {
            get { return (string)this["ProxyPassword"]; }
            set { this["ProxyPassword"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ProxyUse
        {
            get { return (bool)this["ProxyUse"]; }
            set { this["ProxyUse"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EmailAddress
        {
            get { return (string)this["EmailAddress"]; }
            set { this["EmailAddress"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double MaxEmailSizeMb
        {
            get { return (double)this["MaxEmailSizeMb"]; }
            set { this["MaxEmailSizeMb"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MaxPacketsCount
        {
            get { return (int)this["MaxPacketsCount"]; }
            set { this["MaxPacketsCount"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastEmailUpdateFolder
        {
            get { return (string)this["LastEmailUpdateFolder"]; }
            set { this["LastEmailUpdateFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ADPSDKIsEnabled
        {
            get { return (bool)this["ADPSDKIsEnabled"]; }
            set { this["ADPSDKIsEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PerformanceTurnerEnabled
        {
            get { return (bool)this["PerformanceTurnerEnabled"]; }
            set { this["PerformanceTurnerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FleetManagerLicenceId
        {
            get { return (string)this["FleetManagerLicenceId"]; }
            set { this["FleetManagerLicenceId"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EnpPublicationsFolder
        {
            get { return (string)this["EnpPublicationsFolder"]; }
            set { this["EnpPublicationsFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EnpUpdatesFolder
        {
            get { return (string)this["EnpUpdatesFolder"]; }
            set { this["EnpUpdatesFolder"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AtoBUsePilotPoint
        {
            get { return (bool)this["AtoBUsePilotPoint"]; }
            set { this["AtoBUsePilotPoint"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsUnderBallast
        {
            get { return (bool)this["IsUnderBallast"]; }
            set { this["IsUnderBallast"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double WeatherRoutingSampleRate
        {
            get { return (double)this["WeatherRoutingSampleRate"]; }
            set { this["WeatherRoutingSampleRate"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyOpenSeaDraughtPercentage
        {
            get { return (double)this["CompanyUKCPolicyOpenSeaDraughtPercentage"]; }
            set { this["CompanyUKCPolicyOpenSeaDraughtPercentage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyOpenSeaDraughtMeters
        {
            get { return (double)this["CompanyUKCPolicyOpenSeaDraughtMeters"]; }
            set { this["CompanyUKCPolicyOpenSeaDraughtMeters"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyCoastalDraughtPercentage
        {
            get { return (double)this["CompanyUKCPolicyCoastalDraughtPercentage"]; }
            set { this["CompanyUKCPolicyCoastalDraughtPercentage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyCoastalDraughtMeters
        {
            get { return (double)this["CompanyUKCPolicyCoastalDraughtMeters"]; }
            set { this["CompanyUKCPolicyCoastalDraughtMeters"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyBerthingBreadthPercentage
        {
            get { return (double)this["CompanyUKCPolicyBerthingBreadthPercentage"]; }
            set { this["CompanyUKCPolicyBerthingBreadthPercentage"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyBerthingDraughtMeters
        {
            get { return (double)this["CompanyUKCPolicyBerthingDraughtMeters"]; }
            set { this["CompanyUKCPolicyBerthingDraughtMeters"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyApproachesHeel
        {
            get { return (double)this["CompanyUKCPolicyApproachesHeel"]; }
            set { this["CompanyUKCPolicyApproachesHeel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double CompanyUKCPolicyApproachesDraughtMeters
        {
            get { return (double)this["CompanyUKCPolicyApproachesDraughtMeters"]; }
            set { this["CompanyUKCPolicyApproachesDraughtMeters"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OptimiseFromCurrentPosition
        {
            get { return (bool)this["OptimiseFromCurrentPosition"]; }
            set { this["OptimiseFromCurrentPosition"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SelectedWeatherDisplayType
        {
            get { return (int)this["SelectedWeatherDisplayType"]; }
            set { this["SelectedWeatherDisplayType"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DownLoadWeatherFileOption
        {
            get { return (int)this["DownLoadWeatherFileOption"]; }
            set { this["DownLoadWeatherFileOption"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseThreadedRefresh
        {
            get { return (bool)this["UseThreadedRefresh"]; }
            set { this["UseThreadedRefresh"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double ENCQueryProximity
        {
            get { return (double)this["ENCQueryProximity"]; }
            set { this["ENCQueryProximity"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ENCCellMaxDisplayScale
        {
            get { return (int)this["ENCCellMaxDisplayScale"]; }
            set { this["ENCCellMaxDisplayScale"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int FromUsageBand
        {
            get { return (int)this["FromUsageBand"]; }
            set { this["FromUsageBand"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int MaxAISPopupsCount
        {
            get { return (int)this["MaxAISPopupsCount"]; }
            set { this["MaxAISPopupsCount"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ScreenBrilliance
        {
            get { return (int)this["ScreenBrilliance"]; }
            set { this["ScreenBrilliance"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsFileLoggerEnabled
        {
            get { return (bool)this["IsFileLoggerEnabled"]; }
            set { this["IsFileLoggerEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GlobalHotKeysEnabled
        {
            get { return (bool)this["GlobalHotKeysEnabled"]; }
            set { this["GlobalHotKeysEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DynamicUKCEnabled
        {
            get { return (bool)this["DynamicUKCEnabled"]; }
            set { this["DynamicUKCEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int InteroperablityLevel
        {
            get { return (int)this["InteroperablityLevel"]; }
            set { this["InteroperablityLevel"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool CM93AutoLoad
        {
            get { return (bool)this["CM93AutoLoad"]; }
            set { this["CM93AutoLoad"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ADSDEnabled
        {
            get { return (bool)this["ADSDEnabled"]; }
            set { this["ADSDEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool S57OptionsCleanupOnError
        {
            get { return (bool)this["S57OptionsCleanupOnError"]; }
            set { this["S57OptionsCleanupOnError"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UDCAutoLoad
        {
            get { return (bool)this["UDCAutoLoad"]; }
            set { this["UDCAutoLoad"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool S100DownloadEnabled
        {
            get { return (bool)this["S100DownloadEnabled"]; }
            set { this["S100DownloadEnabled"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string VesselName
        {
            get { return (string)this["VesselName"]; }
            set { this["VesselName"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VesselLength
        {
            get { return (double)this["VesselLength"]; }
            set { this["VesselLength"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VesselBeam
        {
            get { return (double)this["VesselBeam"]; }
            set { this["VesselBeam"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VesselDraught
        {
            get { return (double)this["VesselDraught"]; }
            set { this["VesselDraught"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VesselConningFwdAft
        {
            get { return (double)this["VesselConningFwdAft"]; }
            set { this["VesselConningFwdAft"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double VesselConningCentre
        {
            get { return (double)this["VesselConningCentre"]; }
            set { this["VesselConningCentre"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double PrimaryNavigationReceiverFwdAft
        {
            get { return (double)this["PrimaryNavigationReceiverFwdAft"]; }
            set { this["PrimaryNavigationReceiverFwdAft"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double PrimaryNavigationReceiverCentre
        {
            get { return (double)this["PrimaryNavigationReceiverCentre"]; }
            set { this["PrimaryNavigationReceiverCentre"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SecondaryNavigationReceiverFwdAft
        {
            get { return (double)this["SecondaryNavigationReceiverFwdAft"]; }
            set { this["SecondaryNavigationReceiverFwdAft"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double SecondaryNavigationReceiverCentre
        {
            get { return (double)this["SecondaryNavigationReceiverCentre"]; }
            set { this["SecondaryNavigationReceiverCentre"] = value; }
        }
    }
}
