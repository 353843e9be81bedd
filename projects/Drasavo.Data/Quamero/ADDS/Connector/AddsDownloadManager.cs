using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.SQLDB;
using System.Collections.Generic;

namespace Quamero.ADDS.Connector
{
    /// <summary>
    /// The download manager chosen when updates come through ADDS: it keeps the certificate file,
    /// the preload switch and the ADDS connection keys of this machine, and downloads through the
    /// downloader it is given, as ENCDownLoadManager does. The ADDS exchange-set requests are not
    /// made here: their service is not in the tree.
    /// </summary>
    public class AddsDownloadManager : ENCDownLoadManager
    {
        public AddsDownloadManager(IDownloader downLoader, IENCSQLDBManager dbManager, string certificateFileName, bool preloadEnabled, Dictionary<string, string> connectionKeys)
            : base(downLoader, dbManager, null)
        {
            CertificateFileName = certificateFileName;
            PreloadEnabled = preloadEnabled;
            ConnectionKeys = connectionKeys ?? new Dictionary<string, string>();
        }

        public string CertificateFileName { get; }
        public bool PreloadEnabled { get; }
        public Dictionary<string, string> ConnectionKeys { get; }
    }
}
