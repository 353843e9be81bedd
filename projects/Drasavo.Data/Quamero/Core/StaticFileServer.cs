/*
 * Serves a folder's files over HTTP with EmbedIO at a given URL prefix.
 */
using System;
using EmbedIO;

namespace Quamero.Core
{
    public class StaticFileServer
    {
        private WebServer _server;

        public void Start(string urlPrefix, string rootFolder = "")
        {
            _server = new WebServer(o => o.WithUrlPrefix(urlPrefix).WithMode(HttpListenerMode.EmbedIO)).WithStaticFolder("/", rootFolder, true);
            _server.StateChanged += (s, e) => Console.WriteLine($"WebServer New State - {e.NewState}"); 
            // RunAsync is not awaited, so Start returns while the server keeps running in the
            // background. Stop ends it by disposing the server, and does nothing if Start never
            // ran.
            _server.RunAsync();
        }

        public void Stop()
        {
            _server?.Dispose();
        }
    }
}
