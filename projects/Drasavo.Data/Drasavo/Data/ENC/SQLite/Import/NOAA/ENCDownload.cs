/*
 * Downloads one NOAA cell as a zip named after the cell from the base URL into the target folder.
 * It unzips the archive there and then reimports the NOAA catalogue file so the database reflects
 * the new files. All of this runs inside the constructor, so creating an instance performs the
 * download and import synchronously, and any failure surfaces as an exception from the
 * constructor.
 */
using System;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.DownLoad;
using Drasavo.Data.Utils;
using System.IO;

namespace Drasavo.Data.ENC.SQLite.Import.NOAA
{
    public class ENCDownload
    {
        private readonly string sourceBaseUrl;
        private readonly string targetFolder;
        private readonly IS57ENC noaaCell;
        private readonly IENCSQLDBManager dbManager;

        public ENCDownload(string sourceBase, string targetFolder, IS57ENC noaaCell, IENCSQLDBManager dbManager)
        {
            sourceBaseUrl = sourceBase;
            this.targetFolder = targetFolder;
            this.noaaCell = noaaCell;
            this.dbManager = dbManager;

            this.DoDownload();
        }

        void DoDownload()
        {
            String fileName = String.Format("{0}.zip", noaaCell.CellName);
            String sourceUrl = String.Format("{0}/{1}", sourceBaseUrl, fileName);
            String targetFilename = System.IO.Path.Combine(targetFolder, fileName);
            HTTPFileDownLoader downLoader = new HTTPFileDownLoader(120);
            downLoader.GetFile(sourceUrl, targetFilename);
            ZipController.UnzipOnly(targetFilename, targetFolder);
            ImportCalog();
        }

        void ImportCalog()
        {
            ENCDBLoader dbLoader = new ENCDBLoader(dbManager);
            dbLoader.ProductType = Drasavo.Data.ENC.SQLDB.ProductTypeEnum.NOAA;

            // The catalogue path is built from the volume loader's NOAA folder rather than
            // targetFolder, so the import sees this download when the two are the same folder, as
            // ENCDownloadManager arranges.
            string catalogPath = System.IO.Path.Combine(dbManager.VolumeLoader.NOAAFolder, "ENC_ROOT", "CATALOG.031");
            dbLoader.ImportCatalog(catalogPath);
        }

    }
}
