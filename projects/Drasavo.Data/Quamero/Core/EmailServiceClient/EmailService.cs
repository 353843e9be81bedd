/*
 * Posts a file with recipient lists to a remote service as multipart form data, with one method
 * per endpoint: a miscellaneous file, a license update or a data update. All three share the same
 * steps: a fresh HttpClient with a 30-second timeout, one form part per To, Cc and Bcc address,
 * the file stream and the chunk size. Each then sends a POST to a URI built from the constructor's
 * origin and the system ID. They differ only in the endpoint name and in the form field names for
 * the file and chunk size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Quamero.Core.EmailServiceClient
{
    public class EmailService
    {
        /// <summary>
        /// Base for every request. The relative paths start with ./, so by standard URI resolution
        /// an origin ending in a slash keeps its last segment, while one without a trailing slash
        /// has that segment replaced. With origin path /api/, system 7 and SendFile the result is
        /// /api/EncSystems(7)/SendFile; with /api it becomes /EncSystems(7)/SendFile.
        /// </summary>
        private readonly Uri _origin;

        public EmailService(Uri origin)
        {
            _origin = origin;
        }

        /// <summary>
        /// Returns null when PostAsync throws, including on timeout. It returns the response even
        /// when its status is not a success, because the EnsureSuccessStatusCode exception is
        /// swallowed, so callers must check for both. Disposing the multipart content on return
        /// also disposes fileData through its StreamContent part.
        /// </summary>
        public async Task<HttpResponseMessage> SendMiscFile(string encSystemID, List<HttpContent> to, List<HttpContent> cc, List<HttpContent> bcc, Stream fileData, string fileName, string chunkSize)
        {
            // A new client per call; the using block disposes it when the method returns, after
            // PostAsync has already read the response.
            var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            var MultipartContent = new MultipartFormDataContent();
            using (httpClient)
            {
                using (MultipartContent)
                {
                    if (to != null && to.Count > 0)
                    {
                        foreach (var httpcontent in to)
                        {
                            // Each recipient HttpContent is read back to its string and re-added
                            // as a new StringContent part named To, so three addresses give three
                            // To parts. A null or empty list adds nothing.
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "To");
                        }
                    }
                    if (cc != null && cc.Count > 0)
                    {
                        foreach (var httpcontent in cc)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "Cc");
                        }
                    }
                    if (bcc != null && bcc.Count > 0)
                    {
                        foreach (var httpcontent in bcc)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "Bcc");
                        }
                    }
                    // The form fields here are File and chunkSize with a lower-case c, unlike the
                    // ChunkSize used by the other two methods.
                    MultipartContent.Add(new StreamContent(fileData), "File", fileName);
                    // StringContent rejects a null chunkSize, and this runs before the try, so
                    // that exception reaches the caller.
                    MultipartContent.Add(new StringContent(chunkSize), "chunkSize");

                    var uri = new Uri(_origin, "./EncSystems(" + encSystemID + ")/SendFile");

                    HttpResponseMessage response = null;
                    try
                    {
                        response = await httpClient.PostAsync(uri, MultipartContent);
                        response.EnsureSuccessStatusCode();
                    }
                    catch { }
                    return response;    
                }
            }
        }

        /// <summary>
        /// Same flow as SendMiscFile, posting the stream under the License field with a ChunkSize
        /// field to the SendLicenseUpdate endpoint. The same null-or-failed-response rule applies.
        /// </summary>
        public async Task<HttpResponseMessage> SendLicenseUpdate(string encSystemID, List<HttpContent> to, List<HttpContent> cc, List<HttpContent> bcc, Stream fileData, string fileName, string chunkSize)
        {
            var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            var MultipartContent = new MultipartFormDataContent();
            using (httpClient)
            {
                using (MultipartContent)
                {
                    if (to != null && to.Count > 0)
                    {
                        foreach (var httpcontent in to)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "To");
                        }
                    }
                    if (cc != null && cc.Count > 0)
                    {
                        foreach (var httpcontent in cc)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "Cc");
                        }
                    }
                    if (bcc != null && bcc.Count > 0)
                    {
                        foreach (var httpcontent in bcc)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "Bcc");
                        }
                    }
                    MultipartContent.Add(new StreamContent(fileData), "License", fileName);
                    MultipartContent.Add(new StringContent(chunkSize), "ChunkSize");

                    var uri = new Uri(_origin, "./EncSystems(" + encSystemID + ")/SendLicenseUpdate");

                    HttpResponseMessage response = null;
                    try
                    {
                        response = await httpClient.PostAsync(uri, MultipartContent);
                        response.EnsureSuccessStatusCode();
                    }
                    catch { }
                    return response;
                }
            }
        }

        /// <summary>
        /// Same flow as SendMiscFile, posting the stream under File with ChunkSize to the
        /// SendDataUpdate endpoint. The same null-or-failed-response rule applies.
        /// </summary>
        public async Task<HttpResponseMessage> SendDataUpdate(string encSystemID, List<HttpContent> to, List<HttpContent> cc, List<HttpContent> bcc, Stream fileData, string fileName, string chunkSize)
        {
            var httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(30);
            var MultipartContent = new MultipartFormDataContent();
            using (httpClient)
            {
                using (MultipartContent)
                {
                    if (to != null && to.Count > 0)
                    {
                        foreach (var httpcontent in to)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "To");
                        }
                    }
                    if (cc != null && cc.Count > 0)
                    {
                        foreach (var httpcontent in cc)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "Cc");
                        }
                    }
                    if (bcc != null && bcc.Count > 0)
                    {
                        foreach (var httpcontent in bcc)
                        {
                            var emailid = await httpcontent.ReadAsStringAsync();
                            MultipartContent.Add(new StringContent(emailid), "Bcc");
                        }
                    }
                    MultipartContent.Add(new StreamContent(fileData), "File", fileName);
                    MultipartContent.Add(new StringContent(chunkSize), "ChunkSize");

                    var uri = new Uri(_origin, "./EncSystems(" + encSystemID + ")/SendDataUpdate");

                    HttpResponseMessage response = null;
                    try
                    {
                        response = await httpClient.PostAsync(uri, MultipartContent);
                        response.EnsureSuccessStatusCode();
                    }
                    catch { }
                    return response;
                }
            }
        }
    }
}
