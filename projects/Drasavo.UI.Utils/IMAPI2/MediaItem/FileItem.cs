/*
 * Checks that a file exists, records its size, and puts it into an IMAPI2 image by opening a shell
 * read stream on it and handing that stream to an image directory. AddFile is internal and static,
 * so DirectoryItem also uses it to place files at nested image paths, while this class places its
 * file at the root. The stream is released in a finally block, whether or not adding succeeds.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using IMAPI2.Interop;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;

namespace IMAPI2.MediaItem
{
    /// <summary>
    /// One file put into the image root under its own name.
    /// </summary>
    public class FileItem : IMediaItem
    {
        // ---------------------------------------------------------------------------------------
        public FileItem(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The file added to the disc image was not found.", path);
            }

            this.Path = path;
            // The size is read once here, so later changes to the file do not show in SizeOnDisc.
            this.SizeOnDisc = new FileInfo(path).Length;
        }

        public string Path { get; private set; }

        public long SizeOnDisc { get; private set; }

        public Image FileIconImage
        {
            // A null icon gives a null image instead of an exception.
            get { return Icon.ExtractAssociatedIcon(this.Path)?.ToBitmap(); }
        }

        public bool AddToFileSystem(IFsiDirectoryItem rootItem)
        {
            // Only the file name is kept: C:\data\a.txt goes into the image as a.txt.
            return AddFile(rootItem, System.IO.Path.GetFileName(this.Path), this.Path);
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Adds the file at imagePath ("\" separated, under the root) from a read stream on the
        /// file; false when the stream cannot be opened.
        /// </summary>
        internal static bool AddFile(IFsiDirectoryItem rootItem, string imagePath, string filePath)
        {
            IStream stream = null;
            try
            {
                // A nonzero HRESULT or a null stream counts as failure and returns false without
                // throwing.
                if (SHCreateStreamOnFile(filePath, STGM_READ | STGM_SHARE_DENY_WRITE, out stream) != 0 || stream == null)
                {
                    return false;
                }

                rootItem.AddFile(imagePath, stream);
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    // This runs even when rootItem.AddFile throws, and that exception still
                    // reaches the caller.
                    Marshal.FinalReleaseComObject(stream);
                }
            }
        }

        private const uint STGM_READ = 0x0;
        /// <summary>
        /// Others can still read the file but cannot write it while the stream is open.
        /// </summary>
        private const uint STGM_SHARE_DENY_WRITE = 0x20;

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true, PreserveSig = true, EntryPoint = "SHCreateStreamOnFileW")]
        private static extern int SHCreateStreamOnFile(string pszFile, uint grfMode, out IStream ppstm);
    }
}
