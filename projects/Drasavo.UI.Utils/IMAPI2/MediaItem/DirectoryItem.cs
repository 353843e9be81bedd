using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using IMAPI2.Interop;

namespace IMAPI2.MediaItem
{
    /// <summary>
    /// A folder put into the image at its path relative to a root folder: either the whole tree,
    /// or only the listed sub-folders and the listed files that lie under it.
    /// </summary>
    public class DirectoryItem : IMediaItem
    {
        // ---------------------------------------------------------------------------------------
        private readonly string rootPath;
        private readonly List<FileInfo> files;
        private readonly List<string> directories;

        /// <summary>
        /// The whole folder rootPath\directory with everything in it.
        /// </summary>
        public DirectoryItem(string rootPath, string directory)
        {
            this.rootPath = rootPath ?? string.Empty;
            this.Path = System.IO.Path.Combine(this.rootPath, directory);
            if (!Directory.Exists(this.Path))
            {
                throw new DirectoryNotFoundException("The folder added to the disc image was not found: " + this.Path);
            }
        }

        /// <summary>
        /// The folder path with only the given sub-folders and those of the given files that lie
        /// under it.
        /// </summary>
        public DirectoryItem(string rootPath, string path, List<FileInfo> files, List<string> directories, int fileCount)
        {
            this.rootPath = rootPath ?? string.Empty;
            this.Path = path;
            this.files = files;
            this.directories = directories;
        }

        public string Path { get; private set; }

        public long SizeOnDisc
        {
            get
            {
                long size = 0;
                foreach (FileInfo file in this.FilesUnder())
                {
                    size += file.Length;
                }

                return size;
            }
        }

        public Image FileIconImage
        {
            get { return SystemIcons.WinLogo.ToBitmap(); }
        }

        public bool AddToFileSystem(IFsiDirectoryItem rootItem)
        {
            if (this.files == null)
            {
                rootItem.AddTree(this.Path, true);
                return true;
            }

            rootItem.AddDirectory(this.ImagePath(this.Path));
            var sorted = new List<string>(this.directories);
            sorted.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string directory in sorted)
            {
                rootItem.AddDirectory(this.ImagePath(directory));
            }

            bool added = true;
            foreach (FileInfo file in this.FilesUnder())
            {
                added &= FileItem.AddFile(rootItem, this.ImagePath(file.FullName), file.FullName);
            }

            return added;
        }

        // ---------------------------------------------------------------------------------------
        private IEnumerable<FileInfo> FilesUnder()
        {
            if (this.files == null)
            {
                return new DirectoryInfo(this.Path).EnumerateFiles("*", SearchOption.AllDirectories);
            }

            string prefix = this.Path.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            return this.files.FindAll(f => f.FullName.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The path inside the image: relative to the root folder, "\" separated.
        /// </summary>
        private string ImagePath(string fullPath)
        {
            return "\\" + System.IO.Path.GetRelativePath(this.rootPath, fullPath).Replace('/', '\\');
        }
    }
}
