/*
 * Holds the working folder and the path helpers, progress event and unpacked-file bookkeeping
 * shared by zip controllers. The Zip and EmailZip overloads that take file names wrap each name in
 * a FileInfo and pass the list to the virtual FileInfo overloads. Those do nothing here, so a
 * subclass overrides just those two and both entry points work. Subclasses report progress through
 * ProgressChanged, which raises OnProgress.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Drasavo.Data.Utils
{
    public class ZipControllerBase
    {
        private readonly Dictionary<string, FileInfo> unPackedFileDictionary = new Dictionary<string, FileInfo>();

        public ZipControllerBase(string workingFolder)
        {
            WorkingFolder = workingFolder;
        }

        public string GetTargetName(string fileName)
        {
            return Path.Combine(WorkingFolder, fileName);
        }

        /// <summary>
        /// Recomputed from WorkingFolder on each read, so changing WorkingFolder also moves the
        /// Zipped folder.
        /// </summary>
        public string ZippedDataPath => Path.Combine(WorkingFolder, "Zipped");

        /// <summary>
        /// The zip goes inside the Zipped folder: "a.txt" becomes WorkingFolder\Zipped\a.zip. A
        /// separator is added only when fileName does not start with one.
        /// </summary>
        public string GetTargetZipName(string fileName)
        {
            // Without an extension, .zip is appended: log becomes WorkingFolder\Zipped\log.zip.
            var ext = Path.GetExtension(fileName);
            string targetName = null;
            if (string.IsNullOrEmpty(ext))
                targetName = Path.Join(ZippedDataPath, fileName+".zip");
            else
                targetName = Path.Join(ZippedDataPath, fileName.Replace(ext, ".zip"));
            return targetName;
        }

        public Dictionary<string, FileInfo> UnPackedFileDictionary => unPackedFileDictionary;


        /// <summary>
        /// The base versions do nothing, so a plain ZipControllerBase produces no archive.
        /// </summary>
        public virtual void Zip(List<FileInfo> fileList, string zipFileName)
        { }

        public virtual void EmailZip(List<FileInfo> fileList, string zipFileName)
        { }

        public void Zip(IEnumerable<string> fileList, string zipFileName)
        {
            List<FileInfo> listFileInfo = new List<FileInfo>();
            foreach (string fileName in fileList)
            {
                listFileInfo.Add(new FileInfo(fileName));
            }
            Zip(listFileInfo, zipFileName);
        }

        public void EmailZip(IEnumerable<string> fileList, string zipFileName)
        {
            List<FileInfo> listFileInfo = new List<FileInfo>();
            foreach (string fileName in fileList)
            {
                listFileInfo.Add(new FileInfo(fileName));
            }
            EmailZip(listFileInfo, zipFileName);
        }

        public string WorkingFolder { get; set; }

        #region Events

        public event ProgressChangedEventHandler OnProgress;

        protected void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // With no subscribers, nothing happens.
            OnProgress?.Invoke(sender, e);
        }

        #endregion

        public static void CreateFolderStructure(string targetFileName)
        {
            try
            {
                // Only the parent folder is created; errors go to ExceptionHandler instead of
                // being thrown, so the caller carries on.
                var fInfo = new FileInfo(targetFileName);
                if (!Directory.Exists(fInfo.DirectoryName))
                    Directory.CreateDirectory(fInfo.DirectoryName);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }
    }
}
