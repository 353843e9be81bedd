using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.SQLDB;
using Xunit;

namespace Drasavo.Data.Tests.Part002
{
    public class ENCOnlineUpdateTests
    {
        // The update service: relative addresses served from a local folder; it has no AIO files.
        class FolderDownloader : IDownloader
        {
            readonly string server;
            public FolderDownloader(string server) { this.server = server; }
            public Task<bool> FileExists(string source) => Task.FromResult(File.Exists(Path.Combine(server, source)));
            public Task DownloadFile(string source, string target)
            {
                if (!File.Exists(Path.Combine(server, source))) return Task.CompletedTask;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(Path.Combine(server, source), target, true);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void WeeklyUpdateImportsTheProductsAndRecordsTheWeek()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            string server = Path.Combine(root, "server");
            // The server layout is product/INFO/year/week. This is where OnlineUpdate(2024, 2)
            // looks for PRODUCTS.TXT.
            Directory.CreateDirectory(Path.Combine(server, "AVCS", "INFO", "2024", "2"));
            File.WriteAllLines(Path.Combine(server, "AVCS", "INFO", "2024", "2", "PRODUCTS.TXT"), new[]
            {
                ":DATE 20240111 12:00", ":VERSION 1", ":ENC",
                "GB5X01NE.000,20240102,3,20240105,1,,50.1,-1.5,50.3,-1.2,"
            });
            var folders = new FolderLookUp(Path.Combine(root, "data"));
            Directory.CreateDirectory(Path.Combine(folders.AVCSFolder, "INFO"));
            var db = new S57DBManager(folders);

            new ENCDownLoadManager(new FolderDownloader(server), db).OnlineUpdate(2024, 2);

            var reopened = new S57DBManager(folders);
            Assert.Equal(3, reopened.GetAVCSByName("GB5X01NE").Edition);
            var import = reopened.Imports.Single();
            // The import record names the year and week, and Week holds the week number on its
            // own.
            Assert.Equal("Online update year 2024 week 2", import.FileReference);
            Assert.Equal(2, import.Week);
        }
    }
}
