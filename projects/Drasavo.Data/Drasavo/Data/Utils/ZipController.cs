/*
 * Writes files into zip archives and extracts them again, working relative to the WorkingFolder
 * held by ZipControllerBase. The static Zip adds one file to a new or existing archive. The
 * list-based Zip and EmailZip overrides build a fresh archive whose entry names are paths relative
 * to WorkingFolder, with EmailZip nesting them under VesselData. UnPack extracts file entries into
 * WorkingFolder by bare name and records them in UnPackedFileDictionary; UnzipOnly keeps each
 * entry's folder path under a target folder and refuses entries that would land outside it.
 * Failures inside try blocks go to ExceptionHandler, while UnzipOnly lets its errors reach the
 * caller.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Drasavo.Data.Utils
{
    public class ZipController : ZipControllerBase
    {
        public ZipController(string workingFolder)
            : base(workingFolder)
        {
        }

         /// <summary>
         /// Does nothing when the input file is missing. Update mode keeps the existing entries of
         /// a zip and adds one named after the file, or creates the zip when none exists;
         /// CreateEntry does not replace an entry of the same name.
         /// </summary>
         public static void Zip(string inFileName, string zipFileName)
        {
            if (File.Exists(inFileName))
            {
                try
                {
                    var zipFolderName = Path.GetDirectoryName(zipFileName);
                    if (!string.IsNullOrEmpty(zipFolderName))
                        Directory.CreateDirectory(zipFolderName);
                    using (var archive = new ZipArchive(File.Open(zipFileName, FileMode.OpenOrCreate), ZipArchiveMode.Update))
                    {
                        var entryName = Path.GetFileName(inFileName);
                        using (var destination = archive.CreateEntry(entryName, CompressionLevel.Optimal).Open())
                        {
                            using (var source = File.OpenRead(inFileName))
                            {
                                source.CopyTo(destination);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {new ExceptionHandler(ex);}
            }
        }

        public override void Zip(List<FileInfo> fileList, string zipFileName)
        {
            // Only per-file errors are caught below; a failure creating the archive file itself
            // propagates to the caller, unlike in EmailZip.
            EnsureDirectoryExists(zipFileName);

            // FileMode.Create truncates any existing archive, so the result holds only this list.
            using (var destination = new FileStream(zipFileName, FileMode.Create))
            {
                using (var archive = new ZipArchive(destination, ZipArchiveMode.Create))
                {
                    foreach (var fi in fileList)
                    {
                        try
                        {
                            // Replace strips the working-folder prefix: with WorkingFolder
                            // C:\work, C:\work\logs\a.txt becomes the entry logs\a.txt, while a
                            // file outside the folder keeps its full path as its name.
                            var relativeName = fi.FullName.Replace(WorkingFolder + @"\", "");
                            // Progress is reported before each file with a percentage of 0 and the
                            // file name as user state.
                            ProgressChanged(this, new ProgressChangedEventArgs(
                                0, $"zipping {fi.Name}"));
                            AddZipEntry(archive, fi, relativeName);
                        }
                        catch (Exception ex)
                        {
                            new ExceptionHandler(ex);
                        }
                    }
                }
            }
        }

        public override void EmailZip(List<FileInfo> fileList, string zipFileName)
        {
            try
            {
                EnsureDirectoryExists(zipFileName);
                using (var destination = new FileStream(zipFileName, FileMode.Create))
                {
                    using (var archive = new ZipArchive(destination, ZipArchiveMode.Create))
                    {
                        foreach (var fi in fileList)
                        {
                            try
                            {
                                var relativeName = fi.FullName.Replace(WorkingFolder + @"\", @"VesselData\");
                                ProgressChanged(this,
                                    new ProgressChangedEventArgs(0, $"zipping {fi.Name}"));
                                AddZipEntry(archive, fi, relativeName);
                            }
                            catch (Exception ex)
                            {
                                new ExceptionHandler(ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        private static void EnsureDirectoryExists(string zipFileName)
        {
            // A bare file name has no directory part, so the zip goes in the current directory and
            // no folder is created.
            var zipFolderName = Path.GetDirectoryName(zipFileName);
            if (!string.IsNullOrEmpty(zipFolderName))
            {
                if (!Directory.Exists(zipFolderName))
                    Directory.CreateDirectory(zipFolderName);
            }
        }

        private static void AddZipEntry(ZipArchive archive, FileInfo fi, string entryName)
        {
            // Files that no longer exist are skipped without an error.
            if (File.Exists(fi.FullName))
            {
                // Any attribute value other than exactly Normal, such as ReadOnly or Archive, is
                // overwritten on the file on disk before the file is read.
                if (fi.Attributes != FileAttributes.Normal)
                    fi.Attributes = FileAttributes.Normal;

                using (var destination = archive.CreateEntry(entryName, CompressionLevel.Optimal).Open())
                {
                    using (var source = File.OpenRead(fi.FullName))
                    {
                        source.CopyTo(destination);
                    }
                }
            }
        }

        public void UnPack(string zipFileName)
        {
            // Cleared first so the dictionary lists only this call's files; a missing zip leaves
            // it empty.
            UnPackedFileDictionary.Clear();
            if (File.Exists(zipFileName))
            {
                try
                {
                    using (var archive = new ZipArchive(File.OpenRead(zipFileName), ZipArchiveMode.Read))
                    {
                        // The catch sits outside this loop, so the first failing entry stops the
                        // rest, while files already extracted stay in the dictionary.
                        archive.Entries.ToList().ForEach(entry =>
                        {
                            // Folder entries have an empty Name; they are skipped.
                            if (string.IsNullOrEmpty(entry.Name))
                                return;
                            // entry.Name drops the folder part, so every file lands directly in
                            // WorkingFolder. Files with the same name in different archive folders
                            // overwrite each other and leave one dictionary entry.
                            var targetFileName = GetTargetName(entry.Name);
                            var targetFolder = Path.GetDirectoryName(targetFileName);
                            if (!string.IsNullOrEmpty(targetFolder))
                                Directory.CreateDirectory(targetFolder);
                            entry.ExtractToFile(targetFileName, true);
                            var fi = new FileInfo(targetFileName);
                            if (!UnPackedFileDictionary.ContainsKey(fi.FullName))
                                UnPackedFileDictionary.Add(fi.FullName, fi);
                        });
                    }
                }
                catch (Exception ex)
                {
                   new ExceptionHandler(ex);
                }
            }
        }

        /// <summary>
        /// Unpack a zip file, and return the list of unpacked files.
        /// </summary>
        public static List<string> UnzipOnly(string zipFileName, string targetFolder = "")
        {
            var outFiles = new List<string>();
            // There is no try here: a missing zip, an extraction error or a refused entry throws
            // to the caller, and files extracted before it stay on disk.
            using (var archive = new ZipArchive(File.OpenRead(zipFileName), ZipArchiveMode.Read))
            {
                archive.Entries.ToList().ForEach(entry =>
                {
                    var filePath = entry.FullName;
                    // Folder entries have an empty Name but a full path ending in a separator;
                    // they are skipped here.
                    if (!string.IsNullOrEmpty(entry.Name))
                    {
                        // With the default empty targetFolder, Path.Combine returns the entry path
                        // unchanged, so files go relative to the current directory.
                        var targetFilePath = Path.Combine(targetFolder, filePath);
                        // The check runs before anything is created on disk, so an entry such as
                        // ..\a.txt is refused before its folder is made.
                        if (!IsInsideFolder(targetFilePath, targetFolder))
                            throw new IOException($"Zip entry '{filePath}' resolves outside the target folder.");
                        CreateFolderStructure(targetFilePath);
                        entry.ExtractToFile(targetFilePath, true);
                        outFiles.Add(targetFilePath);
                    }
                });
            }
            return outFiles;
        }

        private static bool IsInsideFolder(string filePath, string folder)
        {
            // An empty folder is measured from the current directory, matching how Path.Combine
            // treated it in UnzipOnly.
            var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops a sibling such as C:\outside from passing as inside
            // C:\out.
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
                !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(filePath);
            // The comparison ignores case: C:\OUT\x.txt counts as inside C:\out.
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }
    }
}
