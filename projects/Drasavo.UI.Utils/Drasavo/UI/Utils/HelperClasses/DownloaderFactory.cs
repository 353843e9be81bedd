using Drasavo.Data.DownLoad;
using Drasavo.Web.Client;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.UI.Utils;
using Quamero.ADDS.Connector;

namespace Drasavo.UI.Utils.HelperClasses
{
    /// <summary>
    /// Class DownloaderFactory.
    /// Implements the <see cref="Drasavo.UI.Utils.HelperClasses.IDownloadSourceFactory" />
    /// </summary>
    /// <seealso cref="Drasavo.UI.Utils.HelperClasses.IDownloadSourceFactory" />
    public class DownloaderFactory : IDownloadSourceFactory
    {
        /// <summary>
        /// The application configuration
        /// </summary>
        private readonly AppConfig appConfig;
        /// <summary>
        /// The database manager
        /// </summary>
        private readonly AbstractSQLDBManager dbManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloaderFactory"/> class.
        /// </summary>
        /// <param name="useADDS">if set to <c>true</c> [use adds].</param>
        /// <param name="useAWS">if set to <c>true</c> [use aws].</param>
        /// <param name="appConfig">The application configuration.</param>
        /// <param name="dbManager">The database manager.</param>
        public DownloaderFactory( bool useADDS, bool useAWS, AppConfig appConfig, AbstractSQLDBManager dbManager )
        {
            UseADDS = useADDS;
            UseAWS = useAWS;
            this.appConfig = appConfig;
            this.dbManager = dbManager;
        }
        #region IDownloadSourceFactory Members

        /// <summary>
        /// Gets or sets a value indicating whether [use adds].
        /// </summary>
        /// <value><c>true</c> if [use adds]; otherwise, <c>false</c>.</value>
        public bool UseADDS { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [use aws].
        /// </summary>
        /// <value><c>true</c> if [use aws]; otherwise, <c>false</c>.</value>
        public bool UseAWS { get; set; }

        /// <summary>
        /// Creates the download manager.
        /// </summary>
        /// <returns>ENCDownLoadManager.</returns>
        public ENCDownLoadManager CreateDownloadManager()
        {
            ENCDownLoadManager result;
            // With ADDS, every call queries the OEM web API for this machine's connection keys. A
            // network failure surfaces here as an exception to the caller.
            if ( UseADDS )
            {
                var client = new OEMClient( appConfig.OEMWebAPI,
                    OEMClient.DefaultUserName, OEMClient.DefaultPassword, appConfig.RootDataFolder);
                var addsConnectionKeys = client.GetAddsConnectionKeys( appConfig.MachineID );
                // The certificate file name comes from AppConfig.Current, not from the appConfig
                // passed to the constructor.
                result = new AddsDownloadManager( new HttpDownloader( appConfig.AVCSUri), dbManager, AppConfig.Current.DigitalCertficateFileName, appConfig.PreloadEnabled, addsConnectionKeys );
            }
            else
            {
                // Without ADDS, a manager is built on the vessel-data HTTP downloader.
                result = new ENCDownLoadManager(GetDownloader(), dbManager, null);
            }                                             
            return result;
        }

        /// <summary>
        /// Creates the senc download manager.
        /// </summary>
        /// <returns>ENCDownLoadManager.</returns>
        public ENCDownLoadManager CreateQuameroDownloadManager()
        {
            // Always uses the vessel-data HTTP downloader, whatever UseADDS says.
            return new ENCDownLoadManager( GetDownloader(), dbManager, null );
        }

        /// <summary>
        /// Gets the downloader.
        /// </summary>
        /// <returns>IDownloader.</returns>
        private IDownloader GetDownloader()
        {
            // A new downloader is created for each manager. None is shared between managers.
            return new HttpDownloader( appConfig.VesselDataUri );
        }
        #endregion
    }
}
