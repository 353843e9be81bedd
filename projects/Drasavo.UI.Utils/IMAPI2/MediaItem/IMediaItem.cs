/*
 * The contract for an item to burn: its path, size on disc, icon, and insertion into a file-system
 * directory.
 */
using IMAPI2.Interop;
using System.Drawing;

namespace IMAPI2.MediaItem
{
    public interface IMediaItem
    {
        string Path { get; }
        long SizeOnDisc { get; }
        Image FileIconImage { get;  }
        bool AddToFileSystem(IFsiDirectoryItem rootItem);
    }
}
