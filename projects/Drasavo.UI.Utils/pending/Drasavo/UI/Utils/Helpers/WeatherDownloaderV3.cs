/*
 * Downloads weather reports, then extracts storm archives from the Weather folder under the
 * configured root data folder. The no-argument overload queues the work on a thread-pool task and
 * fetches every WeatherFile value except Marine and Storms. The single-report overload runs on the
 * caller's thread. Both finish by unzipping each file whose name ends in "storms.zip".
 */
using Drasavo.Data.Utils;
using Drasavo.GFS;
using Drasavo.UI.Utils.HelperClasses;
using System;
using System.Threading.Tasks;

namespace Drasavo.UI.Utils.Helpers
{
    public class WeatherDownloaderV3
    {

        public void RefreshWeather()
        {
            // The task is not returned or awaited, so RefreshWeather returns as soon as the work
            // is queued.
            Task.Run(() =>
            {
                var weatherReports = Enum.GetValues(typeof(WeatherFile));

                foreach (WeatherFile report in weatherReports)
                {
                    if (report != WeatherFile.Marine && report != WeatherFile.Storms)
                        WeatherDownloadHelper.DownloadWeatherReport(report);
                }
                UnZipStormData();
            }
            );
        }

        public void RefreshWeather(WeatherFile report)
        {
            WeatherDownloadHelper.DownloadWeatherReport(report);
            UnZipStormData();
        }

        void UnZipStormData()
        {
            var weatherPath = System.IO.Path.Combine(AppConfig.Current.RootDataFolder, "Weather");
            var zip = new ZipController(weatherPath);
            // Directory.GetFiles throws if the Weather folder does not exist.
            var fileArray = System.IO.Directory.GetFiles(weatherPath, "*storms.zip");
            foreach (var filename in fileArray)
            {
                if (System.IO.File.Exists(filename))
                {
                    ZipController.UnzipOnly(filename, "");
                }
            }
        }
    }
}
