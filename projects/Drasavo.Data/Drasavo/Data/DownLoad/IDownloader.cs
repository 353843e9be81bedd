/*
 * Async contract to check that a source file exists and download it locally, plus a file-sync
 * callback.
 */
using System.Threading.Tasks;

namespace Drasavo.Data.DownLoad
{
    public delegate void OnSyncFile(string filePath);

    public interface IDownloader
    {
        Task<bool> FileExists(string sourceLocation);

        Task DownloadFile(string sourceLocation, string targetPath);

    }
}
