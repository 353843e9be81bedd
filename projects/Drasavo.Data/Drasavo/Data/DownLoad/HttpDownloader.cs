using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Drasavo.Data.DownLoad
{
    /// <summary>
    /// IDownloader over HTTP: source locations are paths below the base URI (for example
    /// "AVCS/INFO/2024/12/PRODUCTS.TXT" below the vessel data address); absolute URLs are used as
    /// given.
    /// </summary>
    public class HttpDownloader : IDownloader
    {
        private readonly string baseUri;

        public HttpDownloader(string baseUri)
        {
            this.baseUri = baseUri;
        }

        public string GetUrl(string sourceLocation)
        {
            if (Uri.TryCreate(sourceLocation, UriKind.Absolute, out var absolute) && (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps))
                return sourceLocation;
            return baseUri.TrimEnd('/') + "/" + sourceLocation.Replace('\\', '/').TrimStart('/');
        }

        /// <summary>
        /// A HEAD request; any failure, network or status, reads as "not there".
        /// </summary>
        public async Task<bool> FileExists(string sourceLocation)
        {
            try
            {
                using (var httpClient = HTTPFileDownLoader.CreateHttpClient(TimeSpan.FromSeconds(60)))
                using (var request = new HttpRequestMessage(HttpMethod.Head, GetUrl(sourceLocation)))
                using (var response = await httpClient.SendAsync(request))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Throws when the file cannot be had, so the caller's task reports the failure.
        /// </summary>
        public async Task DownloadFile(string sourceLocation, string targetPath)
        {
            using (var httpClient = HTTPFileDownLoader.CreateHttpClient(TimeSpan.FromMinutes(30)))
            using (var response = await httpClient.GetAsync(GetUrl(sourceLocation), HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();
                await Task.Run(() => HTTPFileDownLoader.WriteFile(response, targetPath));
            }
        }
    }
}
