using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

using Drasavo.Data.ENC;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;

namespace Drasavo.Data.DownLoad
{
    /// <summary>
    /// Loads an exchange set (a disk volume: SERIAL.ENC, INFO/PRODUCTS.TXT, ENC_ROOT/CATALOG.031
    /// and the cells, PERMIT.TXT) into the data folders and the ENC database. It is also the
    /// folder lookup of the data folders it loads into.
    /// </summary>
    public class ENCVolumeLoader : IFolderLookup
    {
        #region Class Fields
        readonly IFolderLookup folders;
        readonly IENCSQLDBManager dbManager;
        #endregion

        #region Constructors
        /// <summary>
        /// As its callers pass them: the S-63 SA certificate file (EndsManager gives
        /// DigitalCertficate/IHO.CRT, the chart view none) and the preload switch (false from
        /// both), as AddsDownloadManager keeps them. An imported volume is always copied into its
        /// product folder, where the database resolves the cell paths.
        /// </summary>
        public ENCVolumeLoader(IFolderLookup folders, IENCSQLDBManager dbManager, string certificateFileName = "", bool preloadEnabled = false)
        {
            this.folders = folders;
            this.dbManager = dbManager;
            CertificateFileName = certificateFileName;
            PreloadEnabled = preloadEnabled;
            ProductType = ProductTypeEnum.AVCS;
            ENCDBLoader = new ENCDBLoader(dbManager) { ENCVolumeLoader = this, ProductType = ProductType };
        }
        #endregion

        #region Class Properties
        public static OnSyncFile OnSyncFile { get; set; }

        public string CertificateFileName { get; }
        public bool PreloadEnabled { get; }
        public ProductTypeEnum ProductType { get; set; }
        public ENCDBLoader ENCDBLoader { get; private set; }
        public SerialENC SerialENC { get; private set; }

        public string HWID => folders.HWID;
        public string RootFolder
        {
            get => folders.RootFolder;
            set => folders.RootFolder = value;
        }
        public string AVCSFolder => folders.AVCSFolder;
        public string NOAAFolder => folders.NOAAFolder;
        public string ARCSFolder => folders.ARCSFolder;
        public string PRIMARFolder => folders.PRIMARFolder;
        public string AUSFolder => folders.AUSFolder;
        public string NZFolder => folders.NZFolder;
        public string DatabaseFolder => folders.DatabaseFolder;
        public string UndefinedFolder => folders.UndefinedFolder;

        public string GetProductFolder(ProductTypeEnum productType)
        {
            return folders.GetProductFolder(productType);
        }
        #endregion

        #region Events
        public event ProgressChangedEventHandler ProgressChanged;

        public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ProgressChanged?.Invoke(sender, e);
        }
        #endregion

        #region Class Methods
        /// <summary>
        /// Imports the exchange set in the folder: products, catalogue and permits. The volume
        /// number is not used by single-volume sets.
        /// </summary>
        public S63ErrorCode ImportDiskVolume(string folder, int volume, S63ImportSummary summary)
        {
            try
            {
                string serial = Path.Combine(folder, "SERIAL.ENC");
                SerialENC = File.Exists(serial) ? new SerialENC(serial) : null;
                // The product of the set's data server, by the codes SerialENC writes; a set
                // without SERIAL.ENC (or "--") is UNDEFINED.
                ProductType = SerialENC?.DataServerID switch
                {
                    "GB" => ProductTypeEnum.AVCS,
                    "PM" => ProductTypeEnum.PRIMAR,
                    "US" => ProductTypeEnum.NOAA,
                    _ => ProductTypeEnum.UNDEFINED
                };
                string productFolder = GetProductFolder(ProductType);
                if (!SamePath(folder, productFolder))
                {
                    CopyFolder(folder, productFolder);
                    folder = productFolder;
                }
                ENCDBLoader.ProductType = ProductType;

                string products = Path.Combine(folder, "INFO", "PRODUCTS.TXT");
                if (File.Exists(products))
                {
                    ENCDBLoader.ImportProducts(products, summary);
                }
                string catalog = Path.Combine(folder, Constants.ENCRoot, "CATALOG.031");
                if (File.Exists(catalog))
                {
                    ENCDBLoader.ImportCatalog(catalog);
                }
                string permits = Path.Combine(folder, PermitInstaller.cPermitFile);
                if (File.Exists(permits))
                {
                    return ImportPermits(permits, true, true);
                }
                return S63ErrorCode.NoError;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex, "Importing volume " + folder);
                return S63ErrorCode.Unknown;
            }
        }

        /// <summary>
        /// Loads PERMIT.TXT (or another file when nonStandardName), validates the permits against
        /// this system's HW_ID when validate is set, and stores the permits that load.
        /// </summary>
        /// <summary>
        /// The results of an import that succeeded: the result itself when it is NoError, else none.
        /// </summary>
        public IEnumerable<S63ErrorCode> GetSuccessList(S63ErrorCode result)
        {
            return result == S63ErrorCode.NoError ? new[] { result } : new S63ErrorCode[0];
        }

        public S63ErrorCode ImportPermits(string filePath, bool validate, bool nonStandardName)
        {
            var permitFile = new ENCPermitFile();
            var installer = new PermitInstaller(permitFile);
            var status = installer.LoadPermitFile(filePath, nonStandardName);
            if (status != S63ErrorCode.NoError)
            {
                return status;
            }
            if (validate)
            {
                status = installer.Validate(new S63Value(HWID));
            }
            var product = dbManager.GetENCProduct(ProductType);
            foreach (var permit in permitFile.ENC)
            {
                if (permit.LoadStatus == S63ErrorCode.NoError && (!validate || permit.Validity == S63ErrorCode.NoError))
                {
                    dbManager.AddPermit(permit, product);
                }
            }
            dbManager.SaveChanges();
            OnSyncFile?.Invoke(filePath);
            return status;
        }

        static bool SamePath(string a, string b)
        {
            return string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        static void CopyFolder(string source, string target)
        {
            foreach (var directory in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(Path.Combine(target, Path.GetRelativePath(source, directory)));
            }
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, Path.Combine(target, Path.GetRelativePath(source, file)), true);
            }
        }
        #endregion
    }
}
