/*
 * Adapts AppConfig to IDownloadSourceFactory by delegating to an inner DownloaderFactory.
 */
using Drasavo.Data.DownLoad;
using Drasavo.Web.Client;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Utils;

namespace Drasavo.UI.Utils.HelperClasses
{
    public class ConfigDrivenDownloader : IDownloadSourceFactory
    {
        private readonly AppConfig appConfig;
        private readonly DownloaderFactory downloader;

        public ConfigDrivenDownloader( AppConfig appConfig, AbstractSQLDBManager dbManager )
        {
            this.downloader = new DownloaderFactory( appConfig.IsAddsUpdateService, appConfig.IsAWSClientEnabled, appConfig, dbManager );
            this.appConfig = appConfig;
        }
        #region IDownloadSourceFactory Members

        public bool UseADDS => appConfig.IsAddsUpdateService;

        public bool UseAWS => appConfig.IsAWSClientEnabled;

        public ENCDownLoadManager CreateDownloadManager()
        {        
            // The flags are copied from appConfig on every call, so changing IsAddsUpdateService
            // or IsAWSClientEnabled after construction affects the next download manager created.
            downloader.UseADDS = UseADDS;
            downloader.UseAWS = UseAWS;
            return downloader.CreateDownloadManager();
        }

        public ENCDownLoadManager CreateQuameroDownloadManager()
        {
            downloader.UseADDS = appConfig.IsAddsUpdateService;
            downloader.UseAWS = appConfig.IsAWSClientEnabled;
            return downloader.CreateQuameroDownloadManager();
        }
        #endregion
    }
}
