/*
 * Sends authenticated HTTP requests to one web API and turns the JSON replies into typed objects,
 * covering licences, AIS vessels, overlays, orders, status reports, track logs, monitoring, Xero
 * mappings and file downloads. Each request method first calls Authorise, which refreshes the
 * bearer token and sets the Authorization header on a single lazily built HttpClient shared by all
 * calls. It then passes its URL through GetUrl, which swaps in the newer path only when a bearer
 * token is held. The instance carries shared mutable state (client, BearerToken,
 * SuccessStatusCode), so the order of those calls matters. A small separate client sends simulator
 * requests.
 */
using Drasavo.Data.API;
using Drasavo.Data.DownLoad;
using Drasavo.Data.ENC.OEMProcesses;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.VoyagePlan;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.OEM.DataModel;
using Newtonsoft.Json;
using Quamero.CreditService.Datamodel;
using Quamero.Data.DataModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Drasavo.Web.Client
{

    /// <summary>
    /// Keeps one HttpClient per instance, so the proxy choice, base address and default
    /// Authorization header set here hold for every request this object makes.
    /// </summary>
    public class OEMClient
    {
        public static string DefaultUserName = null;
        public static string DefaultPassword = null;


        /// <summary>
        /// Holds the credentials for the login PUT in TryGetBearerToken, and for the Basic header
        /// that Authorise builds when no token comes back.
        /// </summary>
        public string UserName = null;
        public string Password = null;
        /// <summary>
        /// Root folder for downloaded files; GetWorkingFilePath joins it to server paths by plain
        /// string concatenation, so any separator must already be part of the value.
        /// </summary>
        public string WorkingFolder = null;
        /// <summary>
        /// Read only the first time the HttpClient property is used; changing it later has no
        /// effect on the client that already exists.
        /// </summary>
        public string BaseAddress { get; set; }
        public string BearerToken { get; set; }
        /// <summary>
        /// Overwritten by GetItem, GetItems, PostAsync and PutAsync after each response, so it
        /// reflects only the most recent of those calls made on this instance.
        /// </summary>
        public bool SuccessStatusCode { get; set; }
        /// <summary>
        /// True whenever BearerToken is null or empty, which happens when login failed or the
        /// delegate returned nothing; Authorise then falls back to the Basic header.
        /// </summary>
        public bool UseBasicAuthentication { get { return string.IsNullOrEmpty(BearerToken); } }
        /// <summary>
        /// When set, TryGetBearerToken uses this delegate's result as the token and skips the login
        /// request entirely.
        /// </summary>
        public Func<string> OnGetBearerToken { get; set; }

        // HttpClients instances should be reused for the entire lifecycle of an application. 
        //Creating a new HttpClient per request can lead to exhaustion of available sockets under high loads.
        private HttpClient client = null;

        // Returns whether API version is above v6
        private bool v6API { get { return !UseBasicAuthentication; } }

        /// <summary>
        /// Maps old URL format strings to new ones; lookup uses the default case-sensitive
        /// comparer, so a caller's literal must match a key exactly to be redirected.
        /// </summary>
        Dictionary<string, string> endpoints = new Dictionary<string, string>();

        /// <summary>
        /// Only stores values and fills the endpoint map; no network call or client creation
        /// happens until the first request.
        /// </summary>
        public OEMClient(string baseAddress, string userName, string password, string workingFolder)
        {
            this.BaseAddress = baseAddress;
            this.UserName = userName;
            this.Password = password;
            this.WorkingFolder = workingFolder;

            // Must run once per instance, because Dictionary.Add throws on a duplicate key if the
            // same pairs are added twice.
            BuildEndpointDictionary();
        }

        /// <summary>
        /// Builds the old to new endpoint dictionary for OEM API v7. Add key value pairs here when changing endpoint URLs, use the old URL as key and the new URL as value.
        /// </summary>
        private void BuildEndpointDictionary()
        {
            // Keys keep their {0}/{1} placeholders, so the mapped value is still a format string
            // that callers fill with string.Format after GetUrl returns.
            endpoints.Add("api/Adds?machineid={0}", "api/adds?machineid={0}");
            endpoints.Add("api/UserPermit?machineID={0}", "api/licence/user-permit?machineID={0}");
            endpoints.Add("api/Licence?machineID={0}", "api/licence/get-licence?machineID={0}");
            endpoints.Add("api/Licence?machineID={0}&licenceType={1}", "api/licence/by-type?machineID={0}&licenceType={1}");
            endpoints.Add("api/AisVessel?value={0}", "api/ais/query-by-name-mmsi?value={0}");
            endpoints.Add("api/AisVessel?latitude={0}&longitude={1}&range={2}", "api/ais/query-by-range?latitude={0}&longitude={1}&range={2}");
            endpoints.Add("api/PiracyAttack", "api/overlays/piracy-attack");
            endpoints.Add("api/Order?ID={0}", "api/order?ID={0}");
            endpoints.Add("api/Monitoring", "api/monitoring");
            endpoints.Add("api/SystemStatus?machineID={0}", "api/system-status/put-status?machineID={0}");
            endpoints.Add("api/GuardZone?machineID={0}", "api/guard-zone?machineID={0}");
            endpoints.Add("api/Tracklog?key={0}&daysInPast={1}", "api/tracklog?key={0}&daysInPast={1}");
            endpoints.Add("api/Tracklog?key={0}", "api/tracklog?key={0}");
            endpoints.Add("api/AllowUpdate/GetLicenceInfo?machineID={0}", "api/allow-updates/get-licence-info?machineID={0}");
            endpoints.Add("api/AllowUpdate/CheckLicence?machineID={0}&quameroVersion={1}", "api/allow-updates/check-licence?machineID={0}&quameroVersion={1}");
            endpoints.Add("api/AllowUpdate/CheckAVCSENCReferenceDate", "api/allow-updates/check-avcs-senc-reference-date");
            endpoints.Add("api/AllowUpdate/CheckPermitFileReferenceDate?machineId={0}", "api/allow-updates/check-permit-file-reference-date?machineId={0}");
            endpoints.Add("api/AllowUpdate/CheckAVCSProductsFileReferenceDate", "api/allow-updates/check-avcs-products-file-referenceDate");
        }

        /// <summary>
        /// Gets endpoint URL from dictionary if V6 API is being used and URL exists. Returns original URL otherwise.
        /// </summary>
        public string GetUrl(string urlKey)
        {
            // v6API depends on BearerToken, so this gives the right answer only after Authorise
            // has refreshed the token; each caller calls Authorise before GetUrl for that reason.
            // Example: with a token, "api/PiracyAttack" becomes "api/overlays/piracy-attack";
            // without one, or for an unlisted key such as "api/File?url={0}", the input comes back
            // unchanged.
            if (v6API && endpoints.ContainsKey(urlKey))
            {
                return endpoints[urlKey];
            }
            return urlKey;
        }

        #region request methods

        /// <summary>
        /// Blocks on GetItem; a non-success status yields null because GetItem returns default(T),
        /// and exceptions are not caught here.
        /// </summary>
        public Dictionary<string, string> GetAddsConnectionKeys(string machineID)
        {
            Authorise();
            String path = String.Empty;
            string requestUri = string.Format(GetUrl("api/Adds?machineid={0}"), machineID);
            return GetItem<Dictionary<string, string>>(requestUri).Result;
        }
        public string GetUserPermit(string machineId)
        {
            Authorise();
            String path = String.Empty;
            string requestUri = string.Format(GetUrl("api/UserPermit?machineID={0}"), machineId);
            // The server replies with a JSON string literal, so surrounding double quotes are
            // stripped. Example: a body of "ABC" with its quotes becomes ABC. Trim strips only
            // quote characters at the ends and leaves any escape sequences inside as they are.
            return HttpClient.GetStringAsync(requestUri).Result.Trim("\"".ToCharArray());
        }
        public string GetLicence(string machineId)
        {
            Authorise();
            String path = String.Empty;
            string requestUri = string.Format(GetUrl("api/Licence?machineID={0}"), machineId);
            return HttpClient.GetStringAsync(requestUri).Result.Trim("\"".ToCharArray());
        }

        /// <summary>
        /// The integer licence type is formatted into the query, and the (machineID, licenceType)
        /// key selects the by-type endpoint when a token is held.
        /// </summary>
        public string GetLicence(string machineId, int licenceType)
        {
            Authorise();
            String path = String.Empty;
            string requestUri = string.Format(GetUrl("api/Licence?machineID={0}&licenceType={1}"), machineId, licenceType);
            return HttpClient.GetStringAsync(requestUri).Result.Trim("\"".ToCharArray());
        }


        /// <summary>
        /// Every failure, whether network, HTTP or JSON, is passed to ExceptionHandler and the
        /// method returns null rather than throwing, so callers must check for null.
        /// </summary>
        public IEnumerable<AisVessel> GetVesselByName(string name)
        {
            List<AisVessel> retVal = null;
            try
            {
                Authorise();
                String path = String.Empty;
                string requestUri = string.Format(GetUrl("api/AisVessel?value={0}"), name);
                retVal = JsonConvert.DeserializeObject<List<AisVessel>>(HttpClient.GetStringAsync(requestUri).Result);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return retVal;
        }

        /// <summary>
        /// The doubles are formatted with the current culture's string.Format rules and placed in
        /// the query unchanged.
        /// </summary>
        public IEnumerable<AisVessel> GetVessels(double latitude, double longitude, double range)
        {
            List<AisVessel> retVal = null;
            try
            {
                Authorise();
                String path = String.Empty;
                string requestUri = string.Format(GetUrl("api/AisVessel?latitude={0}&longitude={1}&range={2}"), latitude, longitude, range);
                retVal = JsonConvert.DeserializeObject<List<AisVessel>>(HttpClient.GetStringAsync(requestUri).Result);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Same null-on-failure pattern as the vessel queries, deserialising straight into an
        /// enumerable of PiracyAttack.
        /// </summary>
        public IEnumerable<PiracyAttack> GetPiracyAttacks()
        {
            IEnumerable<PiracyAttack> retVal = null;
            try
            {
                Authorise();
                String path = String.Empty;
                string requestUri = GetUrl("api/PiracyAttack");
                retVal = JsonConvert.DeserializeObject<IEnumerable<PiracyAttack>>(HttpClient.GetStringAsync(requestUri).Result);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Only writes success or failure to the console; the response body is not read or
        /// returned, and the path goes out as written without GetUrl.
        /// </summary>
        public async Task GetStormWarningsJson()
        {
            try
            {
                Authorise();
                string requestUri = "api/overlays/weather/storm";
                HttpResponseMessage response = await HttpClient.GetAsync(requestUri);

                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("Storm Warnings data requested successfully.");
                }
                else
                {
                    Console.WriteLine("Storm Warnings data request failed.");
                }
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// Gets a file from the server at a URL path corresponding to the directory structure
        /// below the folder storing the S64 Files on the QuameroServer machine
        /// </summary>
        /// <param name="url">Directory structure below the folder storing the S64 Files on the QuameroServer machine</param>
        /// <returns>Task containing an HttpResponseMessage with a 200 OK response if the file exists on the Quamero server.</returns>
        public async Task<HttpResponseMessage> GetFile(string url)
        {
            // Resolving the local path first means a path outside the working folder throws
            // UnauthorizedAccessException before any authorisation or network request, and this
            // method does not catch it.
            string localPath = GetWorkingFilePath(url);
            Authorise();
            string requestUri = string.Format(GetUrl("api/File?url={0}"), url);
            HttpResponseMessage response = await HttpClient.GetAsync(requestUri);
            // A failed server response is returned as is, so callers can inspect its status and
            // reason.
            if (!response.IsSuccessStatusCode)
            {
                return response;
            }
            using (Stream inputStream = await response.Content.ReadAsStreamAsync())
            {
                FileInfo fileDetail = new FileInfo(localPath);

                // Creates any missing folders so a nested server path like charts/area/file lands
                // in a matching local tree.
                if (!Directory.Exists(fileDetail.Directory.FullName))
                {
                    Directory.CreateDirectory(fileDetail.Directory.FullName);
                }

                // File.Create overwrites an existing file at the same path.
                FileStream fileStream = File.Create(fileDetail.FullName);

                inputStream.CopyTo(fileStream);
                fileStream.Close();
            }
            // On success this is a fresh 200 response. It carries nothing from the server's reply.
            return new HttpResponseMessage(HttpStatusCode.OK);
        }

        /// <summary>
        /// Resolves a server file URL path to a full local path below the working folder
        /// </summary>
        private string GetWorkingFilePath(string url)
        {
            // An empty or null WorkingFolder falls back to the current directory, which is also
            // where the concatenation below resolves a bare url, so both sides agree.
            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(this.WorkingFolder) ? "." : this.WorkingFolder);
            // The trailing separator stops a sibling folder sharing the name prefix from passing.
            // Example: base C:\data gives prefix C:\data\, so C:\database\x is rejected while
            // C:\data\x is accepted.
            string basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            // GetFullPath collapses any ".." segments before the check. Example: WorkingFolder
            // C:\data\ with url ../secret.txt resolves to C:\secret.txt, fails the prefix test and
            // throws.
            string fullPath = Path.GetFullPath(this.WorkingFolder + url);
            // The comparison ignores case, matching the case-insensitive paths of Windows file
            // systems.
            if (!fullPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The requested file lies outside the working folder.");
            }
            return fullPath;
        }

        /// <summary>
        /// Gets an orders inventory from the server
        /// </summary>
        /// <param name="systemID">SystemID</param>
        /// <returns></returns>
        public async Task<HttpResponseMessage> GetInventory(string systemID)
        {
            // Returns null when authorisation or sending throws, otherwise the raw response,
            // including non-success statuses.
            HttpResponseMessage response = null;
            try
            {
                Authorise();

                string requestUri = string.Format(GetUrl("api/order/inventory/{0}"), systemID);
                response = await HttpClient.GetAsync(requestUri);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return response;
        }

        public async Task<HttpResponseMessage> SendOrder(Order order)
        {
            HttpResponseMessage response = null;
            try
            {
                // When a voyage plan is active its ID is cast to int and stamped onto the order
                // before sending, so the order is changed as a side effect.
                if (VoyagePlan.CurrentPlan != null)
                {
                    order.VoyagePlanID = (int)VoyagePlan.CurrentPlan.ID;
                }

                Authorise();
                string jsonString = String.Empty;
                // The order's GUID goes into the query and the whole order is sent as the JSON
                // body of a PUT.
                string requestUri = string.Format(GetUrl("api/Order?ID={0}"), order.GUID);
                response = await HttpClient.PutAsJsonAsync(requestUri, order);
                jsonString = JsonConvert.SerializeObject(order);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return response;
        }

        public async Task<bool> SendVoyagePlan()
        {
            // The parameterless HttpResponseMessage has status 200, so when no current plan exists
            // nothing is sent and the method still returns true.
            HttpResponseMessage response = new HttpResponseMessage();
            if (VoyagePlan.CurrentPlan != null)
            {
                // Wraps the plan's string form in an event record with Status 1 and a UTC
                // timestamp, then sends it through the same status-report PUT as other events.
                OtherEventHistory oeh = new OtherEventHistory();
                oeh.ID = VoyagePlan.CurrentPlan.ID.ToString();
                oeh.ObjectType = typeof(VoyagePlan).ToString();
                oeh.XML = VoyagePlan.CurrentPlan.AsString();
                oeh.Status = 1;
                oeh.Time_Stamp = DateTime.UtcNow;
                response = await SendReport(oeh);
            }
            return (response != null && response.StatusCode == HttpStatusCode.OK);
        }

        public async Task<HttpResponseMessage> SendMonitorMessage(MonitoringMessage msg)
        {
            HttpResponseMessage response = null;
            try
            {
                Authorise();
                string requestUri = String.Empty;
                requestUri = GetUrl("api/Monitoring");
                response = await HttpClient.PostAsJsonAsync(requestUri, msg);

            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return response;
        }

        /// <summary>
        /// Convenience overload that builds the message, stamps the UTC send time and delegates to
        /// the object overload.
        /// </summary>
        public async Task<HttpResponseMessage> SendMonitorMessage(string systemName, string strMsg)
        {
            MonitoringMessage msg = new MonitoringMessage(systemName, strMsg);
            msg.DateTimeSent = DateTime.UtcNow;
            return await SendMonitorMessage(msg);
        }

        public async Task<HttpResponseMessage> SendReport(OtherEventHistory otherEvent)
        {

            HttpResponseMessage response = null;
            try
            {
                Authorise();
                String path = String.Empty;
                // The machine GUID comes from MachineInfo rather than from a parameter, so every
                // report is filed under this machine.
                string requestUri = string.Format(GetUrl("api/SystemStatus?machineID={0}"), MachineInfo.MachineGUID);
                response = await HttpClient.PutAsJsonAsync(requestUri, otherEvent);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
                // On an exception the caller gets a synthetic 404 whose ReasonPhrase carries the
                // exception message and any inner message, rather than null.
                response = new HttpResponseMessage(HttpStatusCode.NotFound);
                response.ReasonPhrase = ex.Message + " ";
                if (ex.InnerException != null)
                {
                    response.ReasonPhrase = response.ReasonPhrase + " " + ex.InnerException.Message;
                }
            }

            return response;

        }

        public async Task<HttpResponseMessage> SendMonitoringZones(MonitoringZonesCollection item)
        {
            HttpResponseMessage response = null;
            try
            {
                Authorise();
                string path = String.Empty;
                // Sends the whole zone collection as JSON under this machine's GUID, with the same
                // synthetic 404 on failure as SendReport.
                string requestUri = string.Format(GetUrl("api/GuardZone?machineID={0}"), MachineInfo.MachineGUID);
                response = await HttpClient.PutAsJsonAsync(requestUri, item);
            }

            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
                response = new HttpResponseMessage(HttpStatusCode.NotFound);
                response.ReasonPhrase = ex.Message + " ";
                if (ex.InnerException != null)
                {
                    response.ReasonPhrase = response.ReasonPhrase + " " + ex.InnerException.Message;
                }
            }
            return response;
        }

        /// <summary>
        /// Returns a list of lists of TrackLog for the key over the given number of past days; on
        /// an exception it returns null, and on a non-success status also null, via GetItem's
        /// default.
        /// </summary>
        public List<List<TrackLog>> GetTrackLog(string key, int daysInPast)
        {
            List<List<TrackLog>> retVal = null;
            try
            {
                Authorise();
                string requestUri = string.Format(GetUrl("api/Tracklog?key={0}&daysInPast={1}"), key, daysInPast);
                retVal = GetItem<List<List<TrackLog>>>(requestUri).Result;
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }

            return retVal;
        }

        /// <summary>
        /// The log's own Key goes into the query and the whole log is sent as the body of a PUT.
        /// </summary>
        public async Task<HttpResponseMessage> PutTrackLog(TrackLog trackLog)
        {
            HttpResponseMessage response = null;
            try
            {
                Authorise();
                string requestUri = string.Format(GetUrl("api/Tracklog?key={0}"), trackLog.Key);
                response = await HttpClient.PutAsJsonAsync(requestUri, trackLog);
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return response;
        }

        /// <summary>
        /// Starts at Unknown, which survives only when an exception is thrown; a non-success status
        /// gives default(DailyCollectionState) from GetItem instead.
        /// </summary>
        public DailyCollectionState GetDailyCollectionState()
        {
            var retVal = DailyCollectionState.Unknown;
            try
            {
                Authorise();
                string uri = GetUrl("api/Monitoring/daily-collection-state");
                retVal = GetItem<DailyCollectionState>(uri).Result;
            }
            catch (Exception ex)
            {
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the same state it was given whatever the outcome, so the result says nothing
        /// about whether the server accepted it.
        /// </summary>
        public async Task<DailyCollectionState> PostDailyCollectionState(DailyCollectionState state)
        {
            try
            {
                Authorise();
                var uri = GetUrl("api/Monitoring/daily-collection-state");
                await PostAsync(uri, state);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return state;
        }

        /// <summary>
        /// PostAsync already turns send failures into a 404 response, so this returns null only
        /// when Authorise itself throws.
        /// </summary>
        public async Task<HttpResponseMessage> PostXeroMapping(XeroMapping mapping)
        {
            try
            {
                Authorise();
                var uri = "api/xero/mapping";
                return await PostAsync(uri, mapping);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return null;
        }

        /// <summary>
        /// Posts the whole list as one JSON array to the batch path, with the same
        /// null-only-on-Authorise-failure rule.
        /// </summary>
        public async Task<HttpResponseMessage> PostXeroMappingBatch(List<XeroMapping> mapping)
        {
            try
            {
                Authorise();
                var uri = "api/xero/mapping/batch";
                return await PostAsync(uri, mapping);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return null;
        }

        /// <summary>
        /// Posts the metadata object as JSON; the path is used as written, without GetUrl.
        /// </summary>
        public async Task<HttpResponseMessage> PostAgentMeta(global::Quamero.CreditService.Datamodel.AgentMeta metadata)
        {
            try
            {
                Authorise();
                var uri = "api/lookup/agent/meta";
                return await PostAsync(uri, metadata);
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
            return null;
        }

        #endregion result objects

        #region move to PrimarClient

        /// <summary>
        /// The server's JSON array of key/value objects is deserialised straight into KeyValuePair
        /// items.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetLicenceInfo(string machineId)
        {
            Authorise();
            String path = String.Empty;
            string requestUri = string.Format(GetUrl("api/AllowUpdate/GetLicenceInfo?machineID={0}"), machineId);
            return JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(HttpClient.GetStringAsync(requestUri).Result);
        }
        /// <summary>
        /// Returns the body unchanged, without the quote trimming GetLicence applies, and sends the
        /// path as written without GetUrl.
        /// </summary>
        public string GetLicenceFile(string machineId)
        {
            String path = String.Empty;
            string requestUri = string.Format("api/Licence/get-licence-file?machineID={0}", machineId);
            return HttpClient.GetStringAsync(requestUri).Result;
        }
        /// <summary>
        /// A non-success status gives false through GetItem's default, so false means either no
        /// permission or a failed call; SuccessStatusCode tells the two apart.
        /// </summary>
        public bool GetCanUpdate(string machineId, string quameroVersion)
        {
            Authorise();
            string requestUri = string.Format(GetUrl("api/AllowUpdate/CheckLicence?machineID={0}&quameroVersion={1}"), machineId, quameroVersion);
            return GetItem<bool>(requestUri).Result;
        }
        /// <summary>
        /// On a non-success status this returns DateTime.MinValue, the default for DateTime, rather
        /// than throwing.
        /// </summary>
        public DateTime GetAVCSENCReferenceDate()
        {
            Authorise();
            string requestUri = string.Format(GetUrl("api/AllowUpdate/CheckAVCSENCReferenceDate"));
            return GetItem<DateTime>(requestUri).Result;
        }
        public DateTime GetPermitFileReferenceDate(string machineId)
        {
            Authorise();
            string requestUri = string.Format(GetUrl("api/AllowUpdate/CheckPermitFileReferenceDate?machineId={0}"), machineId);
            return GetItem<DateTime>(requestUri).Result;
        }
        public DateTime GetAVCSProductsFileReferenceDate()
        {
            Authorise();
            string requestUri = string.Format(GetUrl("api/AllowUpdate/CheckAVCSProductsFileReferenceDate"));
            return GetItem<DateTime>(requestUri).Result;
        }
        #endregion move to PrimarClient III

        #region HTTP helper methods
        /// <summary>
        /// Does not catch exceptions; callers that block on Result see them wrapped in an
        /// AggregateException unless they catch them.
        /// </summary>
        public async Task<T> GetItem<T>(string parameterString)
        {
            T item = default(T);

            HttpResponseMessage response = await HttpClient.GetAsync(parameterString);
            // Recorded before the body is read, so it is set even when the JSON that follows fails
            // to parse.
            SuccessStatusCode = response.IsSuccessStatusCode;

            if (response.IsSuccessStatusCode)
            {
                string retValue = await response.Content.ReadAsStringAsync();
                // Uses the non-generic Json.NET overload and casts, so a body that is the literal
                // null gives null for reference types.
                item = (T)JsonConvert.DeserializeObject(retValue, typeof(T));
            }
            return item;
        }

        /// <summary>
        /// Same as GetItem but deserialises into an IEnumerable of T, returning null on a
        /// non-success status.
        /// </summary>
        public async Task<IEnumerable<T>> GetItems<T>(string parameterString)
        {
            IEnumerable<T> items = null;

            HttpResponseMessage response = await this.HttpClient.GetAsync(parameterString);
            SuccessStatusCode = response.IsSuccessStatusCode;

            if (response.IsSuccessStatusCode)
            {
                string retValue = await response.Content.ReadAsStringAsync();
                items = (IEnumerable<T>)JsonConvert.DeserializeObject(retValue, typeof(IEnumerable<T>));
            }
            return items;
        }

        async Task<HttpResponseMessage> PostAsync<T>(string requestUrl, T content)
        {
            HttpResponseMessage retVal = null;
            try
            {
                retVal = await HttpClient.PostAsync(requestUrl, CreateHttpContent(content));
                SuccessStatusCode = retVal.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                // A thrown exception becomes a 404 without a reason phrase, and SuccessStatusCode
                // keeps its earlier value because the assignment above was skipped.
                retVal = new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            return retVal;
        }
        /// <summary>
        /// Public counterpart of PostAsync using PUT, with the same 404-on-exception rule.
        /// </summary>
        public async Task<HttpResponseMessage> PutAsync<T>(string requestUrl, T content)
        {
            HttpResponseMessage retVal = null;
            try
            {
                retVal = await HttpClient.PutAsync(requestUrl, CreateHttpContent(content));
                SuccessStatusCode = retVal.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
                retVal = new HttpResponseMessage(HttpStatusCode.NotFound);
            }
            return retVal;
        }
        /// <summary>
        /// Creates JsonContent to be submitted in a PostRequest. This method is purely a
        /// convenience method that handles the runtime serialization and takes care of
        /// setting all appropriate parameters on the data being sent across.
        /// </summary>
        /// <returns></returns>
        HttpContent CreateHttpContent<T>(T content)
        {
            // Serialises with Json.NET and labels the body as UTF-8 application/json.
            return new StringContent(JsonConvert.SerializeObject(content), System.Text.Encoding.UTF8, "application/json");
        }

        async Task<HttpStatusCode> PutDataJson(string sURL, string sData)
        {
            var httpStatusCode = HttpStatusCode.Created;
            try
            {
                var encoding = new UTF8Encoding();

                byte[] data = encoding.GetBytes(sData);

                var request = (HttpWebRequest)WebRequest.Create(sURL);
                request.Method = "PUT";
                request.ContentType = "text/json";
                request.ContentLength = data.Length;
                var requestStream = request.GetRequestStream();
                requestStream.Write(data, 0, data.Length);
                requestStream.Close();
                var response = (HttpWebResponse)await request.GetResponseAsync();
                httpStatusCode = response.StatusCode;
            }
            catch (Exception ex)
            {
                string strError = string.Format("Error getting PRIMAR update: ERROR {0}", ex.Message);
                Drasavo.Data.General.ExceptionHandler eh = new Drasavo.Data.General.ExceptionHandler(ex, strError);
            }
            return httpStatusCode;
        }
        #endregion HTTP helper methods

        /// <summary>
        /// Creates the client on first access only; the proxy settings and BaseAddress read here
        /// are fixed for the life of this instance.
        /// </summary>
        public HttpClient HttpClient
        {
            get
            {
                if (client == null)
                {
                    if (HTTPFileDownLoader.UseProxy)
                    {
                        var httpClientHandler = new HttpClientHandler
                        {
                            Proxy = new WebProxy(HTTPFileDownLoader.ProxyAddress),
                            UseProxy = true,
                        };
                        // The proxy credentials come from the static downloader settings, so this
                        // client shares the proxy login used for file downloads.
                        httpClientHandler.Proxy.Credentials = new NetworkCredential(HTTPFileDownLoader.ProxyUsername, HTTPFileDownLoader.ProxyPassword);
                        client = new HttpClient(httpClientHandler);
                    }
                    else
                    {
                        client = new HttpClient();
                    }

                    // The Uri constructor throws if BaseAddress is null or not absolute, so
                    // BaseAddress must be valid before the first request.
                    Uri uri = new Uri(this.BaseAddress);
                    client.BaseAddress = uri;
                }
                return client;
            }
        }

        /// <summary>
        /// Authorises the basic Authentication Header on the Web API calls to the OEM Web Server
        /// </summary>
        public void Authorise()
        {
            // Runs on every call, so without OnGetBearerToken each request first makes its own
            // login round trip; the token found here decides both the header below and the URL
            // mapping in GetUrl.
            TryGetBearerToken();
            if (UseBasicAuthentication)
            {
                // The Basic credential uses the lowercase hex SHA-512 of the ASCII password, not
                // the password itself. SHA-512 gives 64 bytes, so after the dashes are removed the
                // value is 128 hex characters.
                string hashedPassword = BitConverter.ToString(SHA512.Create().ComputeHash(Encoding.ASCII.GetBytes(Password)))
                    .Replace("-", String.Empty).ToLower();
                // Setting DefaultRequestHeaders changes the header for every later request on the
                // shared client, including those sent by other methods.
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, hashedPassword))));
            }
            else
            {
                // The token string from login or the delegate is used as the credential exactly as
                // returned.
                HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
            }
        }

        /// <summary>
        /// Despite the name this is a GET; the enum is formatted by string.Format into the query,
        /// and the path is used as written.
        /// </summary>
        public ProcessingStatus TryPutProcessingStatus(string system, ProcessingStatus requestedStatus)
        {
            Authorise();
            string content = String.Empty;
            string requestUri = string.Format("api/ProcessingStatus?system={0}&requestedStatus={1}", system, requestedStatus);
            return GetItem<ProcessingStatus>(requestUri).Result;
        }

        public string TryGetBearerToken()
        {
            // A delegate takes priority, and a null or empty result from it makes Authorise use
            // Basic authentication.
            if (OnGetBearerToken != null)
            {
                BearerToken = OnGetBearerToken();
            }
            else
            {
                try
                {
                    // Cleared first so a failed login leaves no stale token, and the client then
                    // drops back to Basic authentication and old URLs.
                    BearerToken = null;
                    string content = String.Empty;
                    LoginInfo loginInfo = new LoginInfo();
                    loginInfo.UserName = UserName;
                    loginInfo.Password = Password;
                    // These claim strings are sent with the credentials in the login body.
                    loginInfo.Claims.Add("InternaQuameroOEMClaim");
                    loginInfo.Claims.Add("InternaQuameroClaim");
                    string requestUri = "api/login";
                    // The login PUT goes through the same shared client, so it carries whatever
                    // Authorization header the previous call left set.
                    var response = HttpClient.PutAsJsonAsync(requestUri, loginInfo).Result;
                    string status = response.ReasonPhrase + " Status code:" + response.IsSuccessStatusCode.ToString();

                    if (response.IsSuccessStatusCode)
                    {
                        // The raw response body becomes the token as it stands; nothing is parsed
                        // or trimmed.
                        var returnMessage = response.Content.ReadAsStringAsync().Result;
                        BearerToken = returnMessage;
                    }
                }
                catch
                {
                    BearerToken = null;
                }
            }
            return BearerToken;
        }
        #region test

    }

    /// <summary>
    /// Plain data sent as the JSON body of the simulator PUT; the field names become the JSON
    /// property names.
    /// </summary>
    public class SimulatorRequest
    {
        public bool isStartRequest;
        public GeogPosition StartPostion;
        public double RequestedCourse;
        public double RequestedSpeed;
        public double Thrust;
    }

    /// <summary>
    /// Holds its own HttpClient with a fixed base address, separate from OEMClient, with no
    /// authorisation or proxy.
    /// </summary>
    public class SimulatorWebAPIClient
    {
        private HttpClient client = null;

        public SimulatorWebAPIClient()
        {
            client = new HttpClient();
            Uri uri = new Uri("http://simulator.example:6543");
            client.BaseAddress = uri;
        }

        public void SendRequest(SimulatorRequest request)
        {
            String path = "api/sim";
            // Blocks until the PUT completes; the response is not checked, so a failed status is
            // silent while a network exception surfaces as an AggregateException.
            var ret = client.PutAsJsonAsync(path, request).Result;
        }
    }

    #endregion
}
