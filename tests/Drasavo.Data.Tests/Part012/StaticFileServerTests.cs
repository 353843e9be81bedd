/*
 * Starts StaticFileServer on a free loopback port over a temp folder. It checks that files are
 * served by relative path, that the root path returns index.html, and that a missing file returns
 * 404.
 */
using Quamero.Core;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class StaticFileServerTests
    {
        [Fact]
        public async Task Start_ServesTheFilesOfTheFolder()
        {
            var root = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(root, "assets"));
            File.WriteAllText(Path.Combine(root, "index.html"), "<h1>Quamero</h1>");
            File.WriteAllText(Path.Combine(root, "assets", "app.js"), "start();");

            // The prefix has no trailing slash and is passed to Start as it is.
            var prefix = "http://127.0.0.1:" + MotoServer.FreePort();
            var server = new StaticFileServer();
            server.Start(prefix, root);
            try
            {
                using (var http = new HttpClient { BaseAddress = new Uri(prefix) })
                {
                    Assert.Equal("start();", await http.GetStringAsync("/assets/app.js"));
                    Assert.Equal("<h1>Quamero</h1>", await http.GetStringAsync("/"));
                    Assert.Equal(HttpStatusCode.NotFound, (await http.GetAsync("/missing.js")).StatusCode);
                }
            }
            finally
            {
                // Stop runs in finally so that the port is released even when an assertion fails.
                server.Stop();
            }
        }
    }
}
