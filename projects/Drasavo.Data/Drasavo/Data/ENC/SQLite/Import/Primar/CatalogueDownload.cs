/*
 * Downloads a catalogue file named Catalogue.ctl from the given base address into the target
 * folder and unzips it there, all from the constructor, so creating an instance performs the
 * download at once; the manager passed in is only stored.
 */
using System.IO;
using Drasavo.Data.Utils;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.SQLDB;
using Drasavo.Data.General;

namespace Drasavo.Data.ENC.SQLite.Import.Primar
{
    public class CatalogueDownload
    {
        string sourceBaseUrl;
        string targetFolder;
        string catalogueFileName = "Catalogue";
        IENCSQLDBManager dbManager;
        public CatalogueDownload(string sourceBase, string targetFolder, IENCSQLDBManager dbManager)
        {           
            this.sourceBaseUrl = sourceBase;
            this.targetFolder = targetFolder;            
            this.dbManager = dbManager;
            DoDownload();
        }

       
        private void DoDownload()
        {
            // The downloaded file keeps its .ctl name although it is handed to the unzip helper as
            // an archive.
            string sourceFileName = $@"{catalogueFileName}.ctl";
            string sourceAddress = $@"{sourceBaseUrl}/{sourceFileName}";
            string zipTargetFileName = Path.Combine(targetFolder, sourceFileName);
            HTTPFileDownLoader loader = new HTTPFileDownLoader(120);
            loader.GetFile(sourceAddress, zipTargetFileName);
            ZipController.UnzipOnly(zipTargetFileName, "");
        }


    }
}
