/*
 * Checks that EmailService.SendMiscFile posts a multipart request to the systems send-file
 * endpoint. An HttpListener on a free loopback port captures the request path and body and answers
 * 202.
 */
using Quamero.Core.EmailServiceClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class EmailServiceTests
    {
        [Fact]
        public async Task SendMiscFile_PostsRecipientsAndFile_ToTheSystemsSendFileEndpoint()
        {
            var prefix = "http://127.0.0.1:" + MotoServer.FreePort() + "/mail/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // The listener is started and its first request awaited before the send, so the
                // handler is already waiting when the client posts. It captures the body and path,
                // then answers 202, and that answer is what completes the send.
                var received = listener.GetContextAsync().ContinueWith(t =>
                {
                    string body;
                    using (var reader = new StreamReader(t.Result.Request.InputStream))
                        body = reader.ReadToEnd();
                    var path = t.Result.Request.Url.AbsolutePath;
                    t.Result.Response.StatusCode = 202;
                    t.Result.Response.Close();
                    return (path, body);
                });

                var service = new EmailService(new Uri(prefix));
                var to = new List<HttpContent> { new StringContent("master@vessel.example") };
                var file = new MemoryStream(Encoding.UTF8.GetBytes("NOON REPORT 12:00"));
                var response = await service.SendMiscFile("42", to, null, null, file, "noon.txt", "1024");

                Assert.Equal(HttpStatusCode.Accepted, response.StatusCode);
                var (requestPath, requestBody) = await received;
                // The system id given as 42 appears in the path as EncSystems(42), under the
                // /mail/ base the service was given.
                Assert.Equal("/mail/EncSystems(42)/SendFile", requestPath);
                Assert.Contains("name=To", requestBody);
                Assert.Contains("master@vessel.example", requestBody);
                Assert.Contains("filename=noon.txt", requestBody);
                Assert.Contains("NOON REPORT 12:00", requestBody);
                Assert.Contains("name=chunkSize", requestBody);
            }
        }
    }
}
