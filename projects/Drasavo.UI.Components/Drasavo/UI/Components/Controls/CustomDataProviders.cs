/*
 * Supplies fixed lists of numbers, strings and enum values as public static arrays that other code
 * reads directly. Every array is built once when the type initializes and is shared by all
 * readers, so changing an element changes it for everyone.
 */
using System;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Utils;
using Drasavo.GFS;
using Quamero.GFS;

namespace Drasavo.UI.Components.Controls
{
    public class CustomDataProviders
    {
       
        public static int[] PiracySafetyDistances = new int[] { 50, 100, 200, 300, 400, 500 };

        /// <summary>
        /// Ascending minute values with 0 as the first entry.
        /// </summary>
        public static int[] VectorTrackingMinutes = new int[] { 0, 1, 3, 6, 10, 15, 30, 60, 90 };

        /// <summary>
        /// Eleven ascending values from 0.125 to 64 with uneven steps.
        /// </summary>
        public static double[] RadarRangeScales = new double[] { 0.125, 0.25, 0.5, 1.5, 3, 6, 12, 24, 36, 48, 64 };

        public static int[] LoggerTrackingMinutes = new int[] { 0, 15, 30, 60, 90 };

        /// <summary>
        /// Enum.GetValues orders members by their underlying numeric value, not by declaration
        /// order.
        /// </summary>
        public static ProductTypeEnum[] EncTypes = Enum.GetValues<ProductTypeEnum>();

        public static string[] VoyagePlanType = new string[] { "Voyage Plan Text Files", "Gpx Voyage File", "Drasavo V4 Route Project XML file", "Arinc424 Voyage Files" };

        public static OnLineMapOptionEnum[] OnLineMapOption = Enum.GetValues<OnLineMapOptionEnum>();

        public static DownLoadOptionEnum[] DownloadOption = Enum.GetValues<DownLoadOptionEnum>();

        public static DownLoadProductEnum[] DownLoadProduct = Enum.GetValues<DownLoadProductEnum>();

        /// <summary>
        /// Each GetValues call makes a new array, so this array and DownLoadProduct change
        /// independently.
        /// </summary>
        public static DownLoadProductEnum[] DownLoadProductECDIS = Enum.GetValues<DownLoadProductEnum>();

        public static DownLoadWeatherFileOption[] DownLoadWeatherFileOptions = Enum.GetValues<DownLoadWeatherFileOption>();

        public static WeatherFile[] WeatherRegionFiles = Enum.GetValues<WeatherFile>();


        public static WeatherDisplayType[] WeatherDisplayTypeOptions = Enum.GetValues<WeatherDisplayType>();

        public static InterOperablityLevel[] InterOperablityLevels = Enum.GetValues<InterOperablityLevel>();

        public static DownLoadProductEnum[] DownLoadS100Product = Enum.GetValues<DownLoadProductEnum>();

        public static DownLoadOptionEnum[] DownloadS100Option = Enum.GetValues<DownLoadOptionEnum>();
    }
}
