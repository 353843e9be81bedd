using System;
using System.IO;
using System.Net;
using System.Net.Http;

namespace Drasavo.Data.DownLoad
{
    /// <summary>
    /// Downloads one URL to one file; the static proxy settings are shared by every web client of
    /// the program (OEM and ENDS clients, HttpDownloader).
    /// </summary>
    public class HTTPFileDownLoader
    {
        // --- proxy settings used by all web clients
        public static bool UseProxy { get; set; }
        public static string ProxyAddress { get; set; }
        public static string ProxyUsername { get; set; }
        public static string ProxyPassword { get; set; }

        /// <summary>
        /// Told the path of each file once it is written, so a sync service can pass it on.
        /// </summary>
        public static event OnSyncFile OnSyncFile;

        private readonly int timeoutSeconds;

        public HTTPFileDownLoader(int timeoutSeconds)
        {
            this.timeoutSeconds = timeoutSeconds;
        }

        /// <summary>
        /// Creates the folder of fileName when missing and overwrites the file; a failed request
        /// throws, as WebClient.DownloadFile does, and leaves no file behind.
        /// </summary>
        public void GetFile(string url, string fileName)
        {
            using (var httpClient = CreateHttpClient(TimeSpan.FromSeconds(timeoutSeconds)))
            using (var response = httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).Result)
            {
                response.EnsureSuccessStatusCode();
                LastModified = response.Content.Headers.LastModified?.UtcDateTime ?? DateTime.MinValue;
                WriteFile(response, fileName);
            }
            OnSyncFile?.Invoke(fileName);
        }

        /// <summary>
        /// The Last-Modified date the server sent with the last file (UTC); MinValue when it sent
        /// none (PermitDownloader keeps it per permit file).
        /// </summary>
        public DateTime LastModified { get; private set; } = DateTime.MinValue;

        // --- shared helpers

        internal static HttpClient CreateHttpClient(TimeSpan timeout)
        {
            HttpClient httpClient;
            if (UseProxy)
            {
                var handler = new HttpClientHandler
                {
                    Proxy = new WebProxy(ProxyAddress),
                    UseProxy = true,
                };
                handler.Proxy.Credentials = new NetworkCredential(ProxyUsername, ProxyPassword);
                httpClient = new HttpClient(handler);
            }
            else
            {
                httpClient = new HttpClient();
            }
            httpClient.Timeout = timeout;
            return httpClient;
        }

        internal static void WriteFile(HttpResponseMessage response, string fileName)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            var tempFile = fileName + ".part";
            using (var input = response.Content.ReadAsStreamAsync().Result)
            using (var output = File.Create(tempFile))
            {
                input.CopyTo(output);
            }
            File.Move(tempFile, fileName, true);
        }
    }
}
