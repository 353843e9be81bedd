using System;
using System.IO;
using Drasavo.Data.DownLoad;
using Drasavo.Data.General;

namespace Drasavo.GFS
{
    public class OpenDapQuery
    {
        public OpenDapQuery(string rootFolder)
        {
            RootFolder = rootFolder;
        }

        /// <summary>
        /// Scheme and host of the OpenDAP service that GetFile queries.
        /// </summary>
        public string BaseAddress { get; set; } = "https://nomads.ncep.noaa.gov";

        public string GetFile(string attributeName, double leftLong, double rightLong, double topLat, double bottomLat)
        {
            var time1 = 0;
            var time2 = 0;
            // Grid indices are at 0.25 degrees with latitude 0 at -90. For example bottom -90
            // gives 0 and top 90 gives 720. The upper longitude is exclusive: 360 degrees gives
            // 1439.
            var lat1 = (int)((90 + bottomLat) * 4);
            var lat2 = (int)((90 + topLat) * 4);
            var long1 = (int)(leftLong * 4);
            var long2 = (int)(rightLong * 4) - 1;
            var dayFilter = GetDayFilter();
            // Always requests the 00z analysis for today's UTC date, so it fails if that run has
            // not yet been published.
            var url = string.Format(BaseAddress + "/dods/gfs_0p25/gfs{0}/gfs_0p25_00z_anl.ascii?{1}[{2}:{3}][{4}:{5}][{6}:{7}]", dayFilter, attributeName, time1, time2, lat1, lat2, long1, long2);

            var localFile = string.Empty;
            try
            {
                var localPath = Path.Combine(RootFolder, "Weather");
                if (!Directory.Exists(localPath))
                {
                    Directory.CreateDirectory(localPath);
                }
                localFile = Path.Combine(localPath, String.Format("Current_{0}.ascii", attributeName));
                var dl = new HTTPFileDownLoader(240);
                dl.GetFile(url, localFile);
            }
            catch (Exception exce)
            {
                new ExceptionHandler(exce);
                // No path when the download failed, so an older file of the same name is not
                // loaded as current; it stays for the cached reload before 06 UTC.
                localFile = string.Empty;
            }
            return localFile;
        }

        private string GetDayFilter()
        {

            return DateTime.UtcNow.ToString("yyyyMMdd");
        }

        public string RootFolder { get; set; }

    }
}
