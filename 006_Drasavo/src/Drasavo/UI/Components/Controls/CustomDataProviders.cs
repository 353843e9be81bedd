using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Utils;
using Drasavo.GFS;
using Quamero.GFS;

namespace Drasavo.UI.Components.Controls
{
    /// <summary>
    /// Static option lists for settings screens; each array's order is the order the choices are
    /// shown, so reordering changes what an index-based selection picks.
    /// </summary>
    public class CustomDataProviders
    {
       
        /// <summary>
        /// Fields are public and mutable, so any caller can replace or edit an array and every
        /// screen sharing it sees the change.
        /// </summary>
        public static int[] PiracySafetyDistances = new int[] { 50, 100, 200, 300, 400, 500 };

        /// <summary>
        /// Zero is a real choice here, not a missing value; it heads the list so it is the first
        /// option.
        /// </summary>
        public static int[] VectorTrackingMinutes = new int[] { 0, 1, 3, 6, 10, 15, 30, 60, 90 };

        /// <summary>
        /// The steps are not uniform: 1.5 sits between 0.5 and 3, and the list ends at 64 rather
        /// than doubling.
        /// </summary>
        public static double[] RadarRangeScales = new double[] { 0.125, 0.25, 0.5, 1.5, 3, 6, 12, 24, 36, 48, 64 };

        public static int[] LoggerTrackingMinutes = new int[] { 0, 15, 30, 60, 90 };

        public static ProductTypeEnum[] EncTypes = new ProductTypeEnum[] { ProductTypeEnum.BaseDisplay, ProductTypeEnum.StandardDisplay, 
                ProductTypeEnum.EncPrint, ProductTypeEnum.SupplementaryData};

        /// <summary>
        /// These strings are display text; matching on them elsewhere would break if any wording
        /// changes.
        /// </summary>
        public static string[] VoyagePlanType = new string[] { "Voyage Plan Text Files", "Gpx Voyage File", "Drasavo V4 Route Project XML file", "Arinc424 Voyage Files" };

        public static OnLineMapOptionEnum[] OnLineMapOption = new OnLineMapOptionEnum[] { OnLineMapOptionEnum.Card, OnLineMapOptionEnum.Region, OnLineMapOptionEnum.World };

        public static DownLoadOptionEnum[] DownloadOption = new DownLoadOptionEnum[] { DownLoadOptionEnum.Card, DownLoadOptionEnum.Region, DownLoadOptionEnum.World, DownLoadOptionEnum.WorldFlash };

        public static DownLoadProductEnum[] DownLoadProduct = new DownLoadProductEnum[] { DownLoadProductEnum.Tidal, DownLoadProductEnum.WhatsUp, DownLoadProductEnum.OtherReports };

        /// <summary>
        /// Same as DownLoadProduct with ENC added first, so index positions differ between the two
        /// lists.
        /// </summary>
        public static DownLoadProductEnum[] DownLoadProductECDIS = new DownLoadProductEnum[] { DownLoadProductEnum.ENC, DownLoadProductEnum.Tidal, DownLoadProductEnum.WhatsUp, DownLoadProductEnum.OtherReports };

        public static DownLoadWeatherFileOption[] DownLoadWeatherFileOptions = new DownLoadWeatherFileOption[]
                        { 
                             DownLoadWeatherFileOption.Weather, 
                             DownLoadWeatherFileOption.Currents
                        };

        public static WeatherFile[] WeatherRegionFiles = new WeatherFile[]
                { 
                    WeatherFile.Pressure, 
                    WeatherFile.WindCloudPrecip,
                    WeatherFile.Cloud,
                    WeatherFile.Precip,
                    WeatherFile.Wind,
                    WeatherFile.Wave,
                    WeatherFile.Swell,
                    WeatherFile.MaxWindleewards,
                    WeatherFile.MaxWindclose,
                    WeatherFile.Currents,
                };


        public static WeatherDisplayType[] WeatherDisplayTypeOptions = new WeatherDisplayType[] { WeatherDisplayType.Off, WeatherDisplayType.Current_Day, WeatherDisplayType.Current_Forecast };

        public static InterOperablityLevel[] InterOperablityLevels = new InterOperablityLevel[] { InterOperablityLevel.None, InterOperablityLevel.Level_1, InterOperablityLevel.Level_2 };

        /// <summary>
        /// Same as DownLoadProduct with S100 added first.
        /// </summary>
        public static DownLoadProductEnum[] DownLoadS100Product = new DownLoadProductEnum[] { DownLoadProductEnum.S100, DownLoadProductEnum.Tidal, 
                DownLoadProductEnum.WhatsUp, DownLoadProductEnum.OtherReports };

        public static DownLoadOptionEnum[] DownloadS100Option = new DownLoadOptionEnum[] { DownLoadOptionEnum.S100DataServer, DownLoadOptionEnum.S100DataServerCard, 
                DownLoadOptionEnum.S100CatalogueXML, DownLoadOptionEnum.S100DataServerAvcs };
    }
}
