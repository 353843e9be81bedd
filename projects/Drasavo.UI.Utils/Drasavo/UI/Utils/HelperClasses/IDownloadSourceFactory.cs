/*
 * Contract for creating download managers, with two flags that tell callers which sources are
 * enabled.
 */
using Drasavo.Data.DownLoad;

namespace Drasavo.UI.Utils.HelperClasses
{
    public interface IDownloadSourceFactory
    {
        ENCDownLoadManager CreateDownloadManager();

        bool UseADDS { get; }
        bool UseAWS { get; }

        ENCDownLoadManager CreateQuameroDownloadManager();
    }
}
