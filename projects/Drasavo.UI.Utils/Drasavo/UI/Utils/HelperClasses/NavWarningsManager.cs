using Drasavo.Data.DownLoad;
using Drasavo.Data.Utils;
using Drasavo.UI.Utils;
using System.IO;
using System.Linq;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class NavWarningsManager
    {
        public const string NavWarnFileName = "NAVWARN.KMZ";
        public const string ModuFileName = "MODU.KML";

        /// <summary>
        /// Downloads and extracts all NavWarn kmz from the selected vessel URI from AppConfig
        /// </summary>
        public void RefreshNavWarnings()
        {
            // The download goes into the same Navarea folder the archive is unpacked into, and
            // calling this creates that folder if it is missing.
            var fileName = GetNavWarnDownLoadFileName();
            var fileOnly = Path.GetFileName(fileName);
            // Only the file name is sent to the server, e.g. {VesselDataUri}/Navarea/NAVWARN.KMZ.
            var uri = $"{AppConfig.Current.VesselDataUri}/Navarea/{fileOnly}";

            var d = new HTTPFileDownLoader(120);
            d.GetFile(uri, fileName);

            var navareaPath = System.IO.Path.Combine(AppConfig.Current.RootDataFolder, "Navarea");
            ZipController.UnzipOnly(fileName, navareaPath);
        }

        public void RefreshModuWarnings()
        {
            // The local name is MODU.KML, but the server holds the zipped copy. For example,
            // Navarea\MODU.KML becomes Navarea\MODU.KMZ before it is downloaded and unpacked.
            var fileName = System.IO.Path.ChangeExtension(GetModuFileName(), ".KMZ");
            var fileOnly = System.IO.Path.GetFileName(fileName);
            var uri = $"{AppConfig.Current.VesselDataUri}/Navarea/{fileOnly}";

            var d = new HTTPFileDownLoader(120);
            d.GetFile(uri, fileName);

            var navareaPath = System.IO.Path.Combine(AppConfig.Current.RootDataFolder, "Navarea");
            ZipController.UnzipOnly(fileName, navareaPath);
        }

        /// <summary>
        /// Gets a file name for the NavWarn KMZ file that is downloaded
        /// </summary>
        /// <returns>file name and path</returns>
        public string GetNavWarnDownLoadFileName()
        {
            var navareaPath = System.IO.Path.Combine(AppConfig.Current.RootDataFolder, "Navarea");
            if (!System.IO.Directory.Exists(navareaPath))
            {
                System.IO.Directory.CreateDirectory(navareaPath);
            }
            return System.IO.Path.Combine(navareaPath, NavWarnFileName);
        }

        /// <summary>
        /// Gets a file name for the NavWarn file that is applicable
        /// </summary>
        /// <returns>file name and path</returns>
        public string GetNavWarnCurrentFileName(string searchPattern = "NAVWARN_*.kml")
        {
            // Creates the folder as a side effect, so GetFiles below cannot throw for a missing
            // directory.
            var navareaPath = System.IO.Path.Combine(AppConfig.Current.RootDataFolder, "Navarea");
            if (!System.IO.Directory.Exists(navareaPath))
                System.IO.Directory.CreateDirectory(navareaPath);

            // Get daily NAVWARN Files and use last
            return System.IO.Directory.GetFiles(navareaPath, searchPattern).LastOrDefault();
        }

        /// <summary>
        /// Gets a file name for the Ship Warnings file that is applicable
        /// </summary>
        /// <returns>file name and path</returns>
        public string GetModuFileName()
        {
            var navareaPath = System.IO.Path.Combine(AppConfig.Current.RootDataFolder, "Navarea");
            if (!System.IO.Directory.Exists(navareaPath))
            {
                System.IO.Directory.CreateDirectory(navareaPath);
            }
            return System.IO.Path.Combine(navareaPath, ModuFileName);
        }
    }
}
