/*
 * Serves a temporary folder over HTTP on a free loopback port and drives HttpDownloader against
 * its vesseldata path. FileExists answers true only for the month folder that was written.
 * DownloadFile copies that file into a folder tree that does not exist yet. A missing path throws
 * HttpRequestException and leaves no partial file behind. The server is stopped in finally so the
 * port is released even when an assertion fails.
 */
using Drasavo.Data.DownLoad;
using Quamero.Core;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part019
{
    public class HttpDownloaderTests
    {
        [Fact]
        public async Task DownloadFile_FetchesAPathBelowTheVesselDataSite_AndFileExistsTellsWhatIsThere()
        {
            var site = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(site, "vesseldata", "AVCS", "INFO", "2024", "12"));
            File.WriteAllText(Path.Combine(site, "vesseldata", "AVCS", "INFO", "2024", "12", "PRODUCTS.TXT"), ":DATE 20240321 01:00");

            // Binding port 0 lets the operating system pick a free port; the listener is stopped
            // only to read that number, which the file server then takes.
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var prefix = "http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new StaticFileServer();
            server.Start(prefix, site);
            try
            {
                var downloader = new HttpDownloader(prefix + "/vesseldata");
                // None of the INFO/2024/12 folders under the target exist yet, so the successful
                // download must create them before writing the file.
                var target = Path.Combine(Directory.CreateTempSubdirectory().FullName, "INFO", "2024", "12", "PRODUCTS.TXT");

                Assert.True(await downloader.FileExists("AVCS/INFO/2024/12/PRODUCTS.TXT"));
                Assert.False(await downloader.FileExists("AVCS/INFO/2024/13/PRODUCTS.TXT"));

                await downloader.DownloadFile("AVCS/INFO/2024/12/PRODUCTS.TXT", target);
                Assert.Equal(":DATE 20240321 01:00", File.ReadAllText(target));

                await Assert.ThrowsAsync<HttpRequestException>(() => downloader.DownloadFile("AVCS/INFO/2024/13/PRODUCTS.TXT", target + ".2"));
                Assert.False(File.Exists(target + ".2"));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
