// Stands in for EmbedIO's WebServer (namespace EmbedIO), which no registry here serves.
// A small working replacement on System.Net.HttpListener: it listens on the URL prefixes set in
// WebServerOptions and serves GET/HEAD requests from the folders given to WithStaticFolder
// (index.html for a folder, 404 for anything missing or outside the folder). Only the members
// the project uses are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace EmbedIO
{
    public enum HttpListenerMode
    {
        EmbedIO,
        Microsoft
    }

    public enum WebServerState
    {
        Created,
        Loading,
        Listening,
        Stopped
    }

    public class WebServerStateChangedEventArgs : EventArgs
    {
        public WebServerStateChangedEventArgs(WebServerState oldState, WebServerState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public WebServerState OldState { get; }
        public WebServerState NewState { get; }
    }

    public delegate void WebServerStateChangedEventHandler(object sender, WebServerStateChangedEventArgs e);

    public class WebServerOptions
    {
        public List<string> UrlPrefixes { get; } = new List<string>();
        public HttpListenerMode Mode { get; private set; } = HttpListenerMode.EmbedIO;

        public WebServerOptions WithUrlPrefix(string urlPrefix)
        {
            // HttpListener needs the trailing slash that EmbedIO adds by itself.
            UrlPrefixes.Add(urlPrefix.EndsWith("/") ? urlPrefix : urlPrefix + "/");
            return this;
        }

        public WebServerOptions WithMode(HttpListenerMode mode)
        {
            Mode = mode;
            return this;
        }
    }

    public class WebServer : IDisposable
    {
        private readonly WebServerOptions options;
        private readonly List<KeyValuePair<string, string>> folders = new List<KeyValuePair<string, string>>();
        private HttpListener listener;
        private WebServerState state = WebServerState.Created;

        public event WebServerStateChangedEventHandler StateChanged;

        public WebServer(Func<WebServerOptions, WebServerOptions> configure)
        {
            options = configure(new WebServerOptions());
        }

        public WebServerOptions Options => options;

        public WebServerState State
        {
            get { return state; }
            private set
            {
                if (state == value)
                    return;
                var old = state;
                state = value;
                StateChanged?.Invoke(this, new WebServerStateChangedEventArgs(old, value));
            }
        }

        /// <summary>
        /// Serves the files below fileSystemPath under baseRoute; the stand-in reads each file from
        /// disk on every request, so isMutable (EmbedIO's caching switch) changes nothing.
        /// </summary>
        public WebServer WithStaticFolder(string baseRoute, string fileSystemPath, bool isMutable)
        {
            var route = "/" + (baseRoute ?? "").Trim('/');
            folders.Add(new KeyValuePair<string, string>(route == "/" ? "/" : route + "/", Path.GetFullPath(string.IsNullOrEmpty(fileSystemPath) ? "." : fileSystemPath)));
            return this;
        }

        public async Task RunAsync(CancellationToken cancellationToken = default)
        {
            State = WebServerState.Loading;
            listener = new HttpListener();
            foreach (var prefix in options.UrlPrefixes)
                listener.Prefixes.Add(prefix);
            listener.Start();
            State = WebServerState.Listening;

            using (cancellationToken.Register(() => Stop()))
            {
                while (listener != null && listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync().ConfigureAwait(false);
                    }
                    catch (Exception) when (listener == null || !listener.IsListening)
                    {
                        break;
                    }
                    catch (ObjectDisposedException)
                    {
                        break;
                    }
                    _ = Task.Run(() => Handle(context));
                }
            }
            State = WebServerState.Stopped;
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var file = context.Request.HttpMethod == "GET" || context.Request.HttpMethod == "HEAD" ? MapFile(context.Request.Url.AbsolutePath) : null;
                if (file == null)
                {
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                }
                else
                {
                    var bytes = File.ReadAllBytes(file);
                    response.StatusCode = (int)HttpStatusCode.OK;
                    response.ContentType = MimeType(Path.GetExtension(file));
                    response.ContentLength64 = bytes.Length;
                    if (context.Request.HttpMethod == "GET")
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>
        /// The file under the longest matching route, or null when missing or outside its folder.
        /// </summary>
        private string MapFile(string urlPath)
        {
            var path = Uri.UnescapeDataString(urlPath ?? "/");
            foreach (var folder in folders.OrderByDescending(f => f.Key.Length))
            {
                if (!(path + "/").StartsWith(folder.Key, StringComparison.Ordinal) && path != folder.Key.TrimEnd('/'))
                    continue;
                var relative = path.Length > folder.Key.Length ? path.Substring(folder.Key.Length) : "";
                var root = folder.Value.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder.Value : folder.Value + Path.DirectorySeparatorChar;
                var full = Path.GetFullPath(Path.Combine(root, relative.TrimStart('/').Replace('/', Path.DirectorySeparatorChar)));
                if (!full.StartsWith(root, StringComparison.Ordinal) && full + Path.DirectorySeparatorChar != root)
                    return null;
                if (Directory.Exists(full))
                    full = Path.Combine(full, "index.html");
                return File.Exists(full) ? full : null;
            }
            return null;
        }

        private static string MimeType(string extension)
        {
            switch ((extension ?? "").ToLowerInvariant())
            {
                case ".html":
                case ".htm": return "text/html";
                case ".js": return "application/javascript";
                case ".css": return "text/css";
                case ".json": return "application/json";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".svg": return "image/svg+xml";
                case ".txt": return "text/plain";
                default: return "application/octet-stream";
            }
        }

        private void Stop()
        {
            var l = listener;
            listener = null;
            try { l?.Stop(); l?.Close(); } catch (Exception) { }
        }

        public void Dispose()
        {
            Stop();
            State = WebServerState.Stopped;
        }
    }
}
