using Drasavo.ADPSDK;
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Drasavo.UI.Utils.Interop
{
    public class ApplicationDeploymentInfo
    {
        /// <summary>
        /// Cached report text. It is null until the first successful build and again after Clear.
        /// </summary>
        static string strDetails;

        public static void Clear()
        {
            strDetails = null;
        }

        public static string GetDeploymentDetails()
        {
            // A null or empty cache triggers a rebuild. A build that throws leaves the cache null,
            // so that call returns null and the next call tries again.
            if (string.IsNullOrEmpty(strDetails))
            {
                try
                {
                    StringBuilder sb = new StringBuilder();

                    var initialAssembly = new AssemblyInfo(Assembly.GetEntryAssembly());

                    sb.AppendLine("Product:       " + initialAssembly.Product);
                    sb.AppendLine("Version:       " + initialAssembly.Version);
                    sb.AppendLine("Path:            " + Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
                    sb.AppendLine("Company:  " + initialAssembly.Company);
                    sb.AppendLine("Copyright: " + initialAssembly.Copyright);

                    // SDK lines are added only when a current configuration exists and has the SDK
                    // enabled. The sailing-directions line also needs that same condition.
                    if (AppConfig.Current != null
                        && AppConfig.Current.IsADPSDKEnabled)
                    {
                        var adpsdkDetails = SDKHelper.DeploymentDetails();

                        if (adpsdkDetails != string.Empty)
                            sb.AppendLine(adpsdkDetails);

                        if (AppConfig.Current.ADSDEnabled)
                            sb.AppendLine("Admiralty Sailing directions enabled");
                    }

                    strDetails = sb.ToString();
                }
                catch (Exception ex) { new ExceptionHandler(ex); }
            }

            return strDetails;
        }

    }
}
