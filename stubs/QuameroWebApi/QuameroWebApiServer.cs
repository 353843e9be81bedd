// Stands in for the servers of the OEM Web API (008 OEMClient, CreditServiceClient) and of the
// ENDS service (019 WebClient, EndsManager), which are not in the tree. It runs on 127.0.0.1 on
// a free port; a client reaches it through the base address it already takes from its settings
// (OEMClient's baseAddress, WebClient.BaseAddress, EndsManager.VesselDataUri = VesselDataUri).
//   - sign-in (api/login) always refuses: 401;
//   - licence checks and licence files (api/allow-updates, api/AllowUpdate, api/licence, api/Licence,
//     api/UserPermit, api/adds) always refuse: 403;
//   - credit and billing (api/purchase, api/credit, api/xero, api/lookup/agent) answer unpaid: 402;
//   - data: orders (PUT/GET api/order?ID=, GET api/order/inventory/{systemID}), status reports
//     (PUT api/SystemStatus?machineID=, a line each in DataFolder/SystemStatus/<machineID>/
//     <ObjectType>.json), track logs
//     (PUT api/tracklog?key=, GET api/tracklog?key=&daysInPast= as one list per day), files below
//     DataFolder (api/File?url=, and /vesseldata/... as the vessel data site with its
//     /vesseldata/Permits/{machine} listing page), weather overlays held as
//     DataFolder/weather/<overlay>/<yyyyMMddHH>.<ext> (the newest one not after the asked time;
//     api/overlays/weather[?overlayType=], .../pressure-contours, .../wind, .../swell, and
//     api/ends/public/weather/animation, sent gzipped). It answers from what it was sent and what
//     the folder holds.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Quamero.WebApi.Stubs
{
    public class QuameroWebApiServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, List<JObject>> trackLogs = new ConcurrentDictionary<string, List<JObject>>(StringComparer.Ordinal);

        /// <summary>
        /// "http://127.0.0.1:port/": the base address to give the clients.
        /// </summary>
        public string BaseAddress { get; }

        /// <summary>
        /// BaseAddress + "vesseldata": the vessel data site (EndsManager.VesselDataUri, HttpDownloader).
        /// </summary>
        public string VesselDataUri => BaseAddress + "vesseldata";

        /// <summary>
        /// Files served by api/File and below /vesseldata.
        /// </summary>
        public string DataFolder { get; }

        /// <summary>
        /// Orders received, by order ID, as the JSON that arrived.
        /// </summary>
        public ConcurrentDictionary<string, string> Orders { get; } = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Every sign-in attempt that was refused, as the user name sent.
        /// </summary>
        public ConcurrentQueue<string> RefusedSignIns { get; } = new ConcurrentQueue<string>();

        public QuameroWebApiServer(string dataFolder = null)
        {
            DataFolder = Path.GetFullPath(dataFolder ?? Directory.CreateTempSubdirectory("quamero-webapi").FullName);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseAddress);
            listener.Start();
            _ = Task.Run(Loop);
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                    body = reader.ReadToEnd();
                var path = request.Url.AbsolutePath.TrimEnd('/').ToLowerInvariant();
                var method = request.HttpMethod.ToUpperInvariant();
                var query = request.QueryString;

                if (path == "/api/login")
                {
                    RefusedSignIns.Enqueue(ReadField(body, "UserName"));
                    Reply(response, HttpStatusCode.Unauthorized, "\"Sign-in is not available.\"");
                }
                else if (path.StartsWith("/api/allow-updates") || path.StartsWith("/api/allowupdate") || path.StartsWith("/api/licence") || path.StartsWith("/api/userpermit") || path.StartsWith("/api/adds"))
                {
                    Reply(response, HttpStatusCode.Forbidden, "\"No licence.\"");
                }
                else if (path.StartsWith("/api/purchase") || path.StartsWith("/api/credit") || path.StartsWith("/api/xero") || path.StartsWith("/api/lookup/agent"))
                {
                    Reply(response, HttpStatusCode.PaymentRequired, "\"Unpaid.\"");
                }
                else if (path == "/api/order" && method == "PUT")
                {
                    var id = query["ID"];
                    if (string.IsNullOrEmpty(id))
                    {
                        Reply(response, HttpStatusCode.BadRequest, null);
                        return;
                    }
                    Orders[id] = body;
                    Reply(response, HttpStatusCode.OK, null);
                }
                else if (path == "/api/order" && method == "GET")
                {
                    if (Orders.TryGetValue(query["ID"] ?? "", out var order))
                        Reply(response, HttpStatusCode.OK, order);
                    else
                        Reply(response, HttpStatusCode.NotFound, null);
                }
                else if (path.StartsWith("/api/order/inventory/") && method == "GET")
                {
                    var systemID = Uri.UnescapeDataString(request.Url.AbsolutePath.Substring("/api/order/inventory/".Length));
                    var orders = Orders.Values.Select(JObject.Parse).Where(o => string.Equals(Field(o, "SystemID"), systemID, StringComparison.OrdinalIgnoreCase));
                    Reply(response, HttpStatusCode.OK, new JArray(orders).ToString(Formatting.None));
                }
                else if (path == "/api/systemstatus" && method == "PUT")
                {
                    var report = JObject.Parse(body);
                    var file = string.IsNullOrEmpty(query["machineID"]) ? null : MapFile(Path.Combine("SystemStatus", query["machineID"], Field(report, "ObjectType") + ".json"));
                    if (file == null)
                    {
                        Reply(response, HttpStatusCode.BadRequest, null);
                        return;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    lock (listener)
                        File.AppendAllText(file, report.ToString(Formatting.None) + "\n");
                    Reply(response, HttpStatusCode.OK, null);
                }
                else if (path == "/api/tracklog" && method == "PUT")
                {
                    var key = query["key"];
                    var log = JObject.Parse(body);
                    if (string.IsNullOrEmpty(key) || Field(log, "Key") != key)
                    {
                        Reply(response, HttpStatusCode.BadRequest, null);
                        return;
                    }
                    var list = trackLogs.GetOrAdd(key, k => new List<JObject>());
                    lock (list)
                        list.Add(log);
                    Reply(response, HttpStatusCode.OK, null);
                }
                else if (path == "/api/tracklog" && method == "GET")
                {
                    Reply(response, HttpStatusCode.OK, TrackLogDays(query["key"] ?? "", int.TryParse(query["daysInPast"], out var days) ? days : 3));
                }
                else if (path.StartsWith("/api/overlays/weather") && method == "GET")
                {
                    var overlay = path == "/api/overlays/weather" ? query["overlayType"] ?? "" : path.Substring("/api/overlays/weather/".Length);
                    ServeWeather(response, overlay, query["datetime"], false);
                }
                else if (path == "/api/ends/public/weather/animation" && method == "GET")
                {
                    ServeWeather(response, Path.Combine("animation", query["overlayType"] ?? ""), query["datetime"], true);
                }
                else if (path == "/api/file" && method == "GET")
                {
                    ServeFile(response, query["url"] ?? "", method);
                }
                else if (path.StartsWith("/vesseldata/permits/") && (method == "GET" || method == "HEAD") && !Path.HasExtension(path))
                {
                    ListPermits(response, request.Url.AbsolutePath.Substring("/vesseldata/".Length));
                }
                else if (path.StartsWith("/vesseldata/") && (method == "GET" || method == "HEAD"))
                {
                    ServeFile(response, request.Url.AbsolutePath.Substring("/vesseldata/".Length), method);
                }
                else
                {
                    Reply(response, HttpStatusCode.NotFound, null);
                }
            }
            catch (JsonException)
            {
                Reply(response, HttpStatusCode.BadRequest, null);
            }
            catch (Exception ex)
            {
                Reply(response, HttpStatusCode.InternalServerError, JsonConvert.SerializeObject(ex.Message));
            }
        }

        // --- track logs

        /// <summary>
        /// The key's positions from the last daysInPast days, one list per UTC day, oldest first.
        /// </summary>
        private string TrackLogDays(string key, int daysInPast)
        {
            var from = DateTime.UtcNow.Date.AddDays(-daysInPast);
            List<JObject> logs;
            if (trackLogs.TryGetValue(key, out var list))
                lock (list)
                    logs = list.ToList();
            else
                logs = new List<JObject>();

            var days = logs
                .Select(l => new { Log = l, Time = ((DateTime?)l.GetValue("TimeStamp", StringComparison.OrdinalIgnoreCase)) ?? DateTime.MinValue })
                .Where(l => l.Time.ToUniversalTime() >= from)
                .GroupBy(l => l.Time.ToUniversalTime().Date)
                .OrderBy(g => g.Key)
                .Select(g => new JArray(g.OrderBy(l => l.Time).Select(l => l.Log)));
            return new JArray(days).ToString(Formatting.None);
        }

        // --- files

        private string MapFile(string relative)
        {
            var root = DataFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? DataFolder : DataFolder + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(relative).Replace('\\', '/').TrimStart('/')));
            return full.StartsWith(root, StringComparison.Ordinal) ? full : null;
        }

        private void ServeFile(HttpListenerResponse response, string relative, string method)
        {
            var file = MapFile(relative);
            if (file == null || !File.Exists(file))
            {
                Reply(response, HttpStatusCode.NotFound, null);
                return;
            }
            var bytes = File.ReadAllBytes(file);
            response.StatusCode = (int)HttpStatusCode.OK;
            response.ContentType = "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            if (method != "HEAD")
                response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// The newest file of DataFolder/weather/overlay named yyyyMMddHH that is not after the time
        /// asked for (the newest of all when no time is given); gzipped when asked.
        /// </summary>
        private void ServeWeather(HttpListenerResponse response, string overlay, string datetime, bool gzip)
        {
            var folder = MapFile(Path.Combine("weather", overlay));
            DateTime at = DateTime.MaxValue;
            if (!string.IsNullOrEmpty(datetime) && !DateTime.TryParse(datetime, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out at))
            {
                Reply(response, HttpStatusCode.BadRequest, null);
                return;
            }
            var file = folder == null || !Directory.Exists(folder) ? null : Directory.GetFiles(folder)
                .Select(f => new { File = f, Ok = DateTime.TryParseExact(Path.GetFileNameWithoutExtension(f), "yyyyMMddHH", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out var time), Time = time })
                .Where(f => f.Ok && f.Time <= at)
                .OrderByDescending(f => f.Time)
                .Select(f => f.File)
                .FirstOrDefault();
            if (file == null)
            {
                Reply(response, HttpStatusCode.NotFound, null);
                return;
            }
            var bytes = File.ReadAllBytes(file);
            if (gzip)
            {
                using (var packed = new MemoryStream())
                {
                    using (var zip = new System.IO.Compression.GZipStream(packed, System.IO.Compression.CompressionLevel.Optimal))
                        zip.Write(bytes, 0, bytes.Length);
                    bytes = packed.ToArray();
                }
            }
            response.StatusCode = (int)HttpStatusCode.OK;
            response.ContentType = gzip ? "application/gzip" : Path.GetExtension(file) == ".json" ? "application/json" : "application/octet-stream";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// An HTML page linking every file of the folder by its site path, as the vessel data site lists permits.
        /// </summary>
        private void ListPermits(HttpListenerResponse response, string relative)
        {
            var folder = MapFile(relative);
            if (folder == null || !Directory.Exists(folder))
            {
                Reply(response, HttpStatusCode.NotFound, null);
                return;
            }
            var html = new StringBuilder("<html><body>");
            foreach (var file in Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal))
            {
                var href = "/vesseldata/" + relative.Trim('/') + "/" + Uri.EscapeDataString(Path.GetFileName(file));
                html.Append("<a href=\"").Append(href).Append("\">").Append(WebUtility.HtmlEncode(Path.GetFileName(file))).Append("</a><br/>");
            }
            html.Append("</body></html>");
            Reply(response, HttpStatusCode.OK, html.ToString(), "text/html");
        }

        // --- helpers

        private static string Field(JObject item, string name)
        {
            return (string)item.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        private static string ReadField(string json, string name)
        {
            try
            {
                return Field(JObject.Parse(json), name);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void Reply(HttpListenerResponse response, HttpStatusCode status, string body, string contentType = "application/json")
        {
            try
            {
                response.StatusCode = (int)status;
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    response.ContentType = contentType + "; charset=utf-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            try
            {
                listener.Stop();
                listener.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
