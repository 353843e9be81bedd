/*
 * Client for the HTTP service: licences, weather overlays, track logs and routing. Every request
 * method builds a fresh HttpClient through CreateHttpClient, which applies HTTPFileDownLoader's
 * static proxy settings, sets the base address and then authenticates, so each call also sends a
 * login request unless OnGetBearerToken supplies the token. JSON bodies are turned into objects
 * with Json.NET, either inline or through the generic GetItem and GetItems helpers. The weather
 * and track-log methods catch exceptions and hand them to ExceptionHandler, returning null where
 * they return a value, while PostAsync and PutAsync return a 404 response instead. The other
 * licence methods, FindRoute and the generic helpers let exceptions reach the caller, and several
 * methods block on .Result even inside async methods.
 */
using Drasavo.Data.DownLoad;
using Drasavo.Data.General;
using Drasavo.Data.Navigation;
using Drasavo.Data.Utils;
using Drasavo.IO.Spatial;
using Drasavo.RoutingDB;
using Newtonsoft.Json;
using Quamero.Ends.WebClient.Model;
using Quamero.Data.DataModel;
using Quamero.GFS;
using Quamero.SkiaUI.Weather.Animations.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using static System.Net.WebRequestMethods;

namespace Quamero.Ends.WebClient
{
	public class WebClient
	{
		/// <summary>
		/// Rewritten on every CreateHttpClient call, so it holds the token from the latest callback
		/// or login, or null when that login failed or threw.
		/// </summary>
		public string BearerToken { get; set; }

		public string BaseAddress { get; set; }

		/// <summary>
		/// When set, this callback supplies the token on every CreateHttpClient call and no login
		/// request is sent.
		/// </summary>
		public Func<string> OnGetBearerToken { get; set; }

		/// <summary>
		/// Field initializers run before the constructor body, so the constructor can copy this
		/// into BaseAddress; changing ServiceURI afterwards does not change BaseAddress.
		/// </summary>
		public string ServiceURI = "https://service.example";
		public int CacheHrs { get; set; } = 12;

		/// <summary>
		/// Static, so every WebClient instance logs in with the same credentials when no
		/// OnGetBearerToken callback is set.
		/// </summary>
		public static string DefaultUserName = "";
		public static string DefaultPassword = "";

		public WebClient()
		{
			BaseAddress = ServiceURI;

		}

		/// <summary>
		/// Builds a new client on each call, and the caller owns it and disposes it through using.
		/// The proxy address and credentials are read from HTTPFileDownLoader's static settings on
		/// every call.
		/// </summary>
		public HttpClient CreateHttpClient()
		{
			HttpClient httpClient;

			if (HTTPFileDownLoader.UseProxy)
			{
				var handler = new HttpClientHandler();
				handler.Proxy = new WebProxy(HTTPFileDownLoader.ProxyAddress);
				handler.UseProxy = true;
				handler.Proxy.Credentials = new NetworkCredential(HTTPFileDownLoader.ProxyUsername, HTTPFileDownLoader.ProxyPassword);
				httpClient = new HttpClient(handler);
			}
			else
			{
				httpClient = new HttpClient();
			}

			// The base address has to be set before TryGetBearerToken, because the login request
			// uses the relative path api/login, and every request method also passes a relative
			// path.
			httpClient.BaseAddress = new Uri(BaseAddress);

			TryGetBearerToken(httpClient);

			return httpClient;
		}

		/// <summary>
		/// When OnGetBearerToken is set, its value goes into BearerToken and the client's
		/// Authorization header.
		/// </summary>
		private void TryGetBearerToken(HttpClient httpClient)
		{
			if (OnGetBearerToken != null)
			{
				BearerToken = OnGetBearerToken();
				httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
				return;
			}

			// Fallback login: a blocking PUT with a LoginInfo JSON body. On a success status, the
			// whole response body becomes the token.
			try
			{
				// Cleared first, so a failed status or an exception never leaves a token from an
				// earlier call in BearerToken.
				BearerToken = null;

				var loginInfo = new LoginInfo();
				loginInfo.UserName = DefaultUserName;
				loginInfo.Password = DefaultPassword;
				loginInfo.Claims.Add("InternaQuameroOEMClaim");

				loginInfo.Claims.Add("InternaQuameroClaim");

				var requestUrl = "api/login";
				var httpResponseMessage = httpClient.PutAsJsonAsync(requestUrl, loginInfo).Result;

				if (httpResponseMessage.IsSuccessStatusCode)
				{
					var bearerToken = httpResponseMessage.Content.ReadAsStringAsync().Result;

					BearerToken = bearerToken;

					httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
				}
			}
			catch
			{
				// Any failure, including a network error during login, is swallowed, and the
				// client is still returned without an Authorization header.
				BearerToken = null;
			}




		}

		/// <summary>
		/// Exceptions from the request reach the caller. Double quotes are trimmed only at the ends
		/// of the body, so a body of "ABC" yields ABC.
		/// </summary>
		public string GetUserPermit(string machineId)
		{
			var json = string.Empty;

			var parameterString = "api/licence/user-permit?machineID=" + machineId;

			using (var httpClient = CreateHttpClient())
			{
				json = httpClient.GetStringAsync(parameterString).Result;
			}

			//Remove Quotes
			return json.Trim("\"".ToCharArray());
		}

		/// <summary>
		/// Quotes are trimmed the same way as in GetUserPermit, but a failed request goes to
		/// ExceptionHandler and an empty string is returned.
		/// </summary>
		public string GetLicence(string machineId)
		{
			var json = string.Empty;

			try
			{
				var parameterString = "api/Licence?machineID=" + machineId;

				using (var httpClient = CreateHttpClient())
				{
					json = httpClient.GetStringAsync(parameterString).Result;
				}
			}
			catch (Exception e)
			{
				new ExceptionHandler(e);
			}


			return json.Trim("\"".ToCharArray());



		}

		/// <summary>
		/// Through GetItem, a non-success status gives null and exceptions reach the caller.
		/// </summary>
		public Task<ENCSystem> GetENCSytem(string machineId)
		{
			var parameterString = "api/ENCSystem/by-machine-id?machineID=" + machineId;
			return this.GetItem<ENCSystem>(parameterString);
		}

		public IEnumerable<KeyValuePair<string, string>> GetLicenceInfo(string machineId)
		{
			var result = string.Empty;

			var parameterString = "api/allow-updates/get-licence-info?machineID=" + machineId;

			using (var httpClient = CreateHttpClient())
			{
				result = httpClient.GetStringAsync(parameterString).Result;
			}

			// Json.NET reads each array element's Key and Value properties into a pair, and a JSON
			// null body yields null.
			return JsonConvert.DeserializeObject<KeyValuePair<string, string>[]>(result);
		}

		/// <summary>
		/// Returns the raw body without quote trimming, unlike GetLicence.
		/// </summary>
		public string GetLicenceFile(string machineId)
		{
			var json = string.Empty;

			var parameterString = string.Format("api/Licence/get-licence-file?machineID={0}", machineId);

			using (var httpClient = CreateHttpClient())
			{
				json = httpClient.GetStringAsync(parameterString).Result;
			}
			return json;
		}

		/// <summary>
		/// Only an exact 200 status counts as allowed, so any other status, 204 included, gives
		/// false. Request exceptions reach the caller.
		/// </summary>
		public async Task<bool> GetCanUpdate(string machineId, string quameroVersion)
		{
			bool allow = false;

			var parameterString = "api/allow-updates/check-licence?machineID=" + machineId + "&quameroVersion=" + quameroVersion;

			using (HttpClient http = CreateHttpClient())
			{
				var response = await http.GetAsync(parameterString);

				allow = response.StatusCode == HttpStatusCode.OK;
			}

			return allow;
		}

		public Dictionary<string, string> GetAddsConnectionKeys(string machineID)
		{
			var result = new Dictionary<string, string>();

			using (var httpClient = CreateHttpClient())
			{
			}

			return result;
		}

		/// <summary>
		/// Reports only the outcome on the console. Exceptions go to ExceptionHandler, and the
		/// returned task still completes normally.
		/// </summary>
		public async Task GetStormWarningsJson()
		{
			try
			{
				HttpResponseMessage httpResponse;
				string parameterString = "api/overlays/weather/storm";

				using (var httpClient = CreateHttpClient())
				{
					httpResponse = await httpClient.GetAsync(parameterString);
				}

				if (httpResponse.IsSuccessStatusCode)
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
				new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Returns the raw response bytes, or null if the request fails or throws.
		/// </summary>
		public async Task<byte[]> GetWeatherOverlay(WeatherOverlays overlayType, DateTime datetime)
		{
			byte[] data = null;

			try
			{
				
				// The round-trip format keeps the DateTime kind: a UTC value ends in Z and a local
				// one carries its offset. Escaping turns characters such as : and + into %3A and
				// %2B for the query string.
				var encodedDateTime = Uri.EscapeDataString(datetime.ToString("o"));

				string parameterString = $"api/overlays/weather?overlayType={overlayType}&datetime={encodedDateTime}";

				using (var httpClient = CreateHttpClient())
				{
					data = await httpClient.GetByteArrayAsync(parameterString);
				}
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return data;
		}


		/// <summary>
		/// The payload is compressed: the stream is buffered into memory, Zip.UnzipString turns it
		/// into JSON text, and Json.NET builds the result. Any failure gives null.
		/// </summary>
		public async Task<WeatherAnimationData> GetWeatherAnimation(WeatherOverlays overlayType, DateTime datetime)
		{
			WeatherAnimationData weatherAnimationData = null;

			try
			{

				var encodedDateTime = Uri.EscapeDataString(datetime.ToString("o"));
				var parameterString = $"api/ends/public/weather/animation?overlayType={overlayType}&datetime={encodedDateTime}";

				using (var httpClient = CreateHttpClient())
				using (var responseStream = await httpClient.GetStreamAsync(parameterString))
				{
					using (var ms = new MemoryStream())
					{
						responseStream.CopyTo(ms);
						var decompressData = Zip.UnzipString(ms.GetBuffer());

						weatherAnimationData = (WeatherAnimationData)JsonConvert.DeserializeObject(decompressData, typeof(WeatherAnimationData));

					}
				}
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return weatherAnimationData;
		}

		/// <summary>
		/// Returns null both when GetItems sees a non-success status and when an exception is
		/// caught.
		/// </summary>
		public async Task<IEnumerable<PressureContour>> GetPressure(DateTime datetime)
		{
			IEnumerable<PressureContour> data = null;

			try
			{
				var encodedDateTime = Uri.EscapeDataString(datetime.ToString("o"));

				var parameterString = $"api/overlays/weather/pressure-contours?datetime={encodedDateTime}";

				data = await GetItems<PressureContour>(parameterString);
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return data;
		}

		/// <summary>
		/// Unlike GetWeatherAnimation, wind and swell responses are plain JSON with no
		/// decompression step.
		/// </summary>
		public async Task<WeatherAnimationData> GetWind(DateTime datetime)
		{
			WeatherAnimationData weatherData = null;

			try
			{
				var encodedDateTime = Uri.EscapeDataString(datetime.ToString("o"));

				var parameterString = $"api/overlays/weather/wind?datetime={encodedDateTime}";

				using (var httpClient = CreateHttpClient())
				{
					var jsonString = await httpClient.GetStringAsync(parameterString);

					weatherData = CreateWeatherData(jsonString);
				}
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return weatherData;
		}

		private static WeatherAnimationData CreateWeatherData(string json) => JsonConvert.DeserializeObject<WeatherAnimationData>(json);

		public async Task<WeatherAnimationData> GetSwell(DateTime datetime)
		{
			WeatherAnimationData weatherData = null;

			try
			{
				var encodedDateTime = Uri.EscapeDataString(datetime.ToString("o"));

				var parameterString = $"api/overlays/weather/swell?datetime={encodedDateTime}";

				using (var httpClient = CreateHttpClient())
				{
					var jsonString = await httpClient.GetStringAsync(parameterString);

					weatherData = CreateWeatherData(jsonString);
				}
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return weatherData;
		}

		/// <summary>
		/// Blocks on GetItem, so an exception arrives wrapped in an AggregateException before it
		/// reaches ExceptionHandler. A non-success status or any failure gives null.
		/// </summary>
		public List<List<TrackLog>> GetTrackLog(string key, int daysInPast = 3)
		{
			List<List<TrackLog>> result = null;

			try
			{
				var parameterString = $"api/tracklog?key={key}&daysInPast={daysInPast}";

				result = GetItem<List<List<TrackLog>>>(parameterString).Result;
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return result;
		}

		/// <summary>
		/// The key travels both in the query string and in the JSON body. Non-success responses
		/// come back as they are, and null comes back only when an exception was caught.
		/// </summary>
		public async Task<HttpResponseMessage> PutTrackLog(TrackLog trackLog)
		{
			HttpResponseMessage result = null;

			try
			{
				var parameterString = $"api/tracklog?key={trackLog.Key}";

				using (var httpClient = CreateHttpClient())
				{
					// PutAsJsonAsync serializes with System.Text.Json, not with Json.NET as
					// CreateHttpContent does, so naming attributes can act differently on the two
					// paths.
					result = await httpClient.PutAsJsonAsync(parameterString, trackLog);
				}


			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
			}

			return result;
		}

		/// <summary>
		/// Returns null on a non-success status and lets exceptions reach the caller.
		/// </summary>
		public async Task<Drasavo.Data.Navigation.Route> FindRoute(RouteQuery query)
		{
			Drasavo.Data.Navigation.Route route = null;
			HttpResponseMessage httpResponse = null;

			string parameterString = "api/route-points/a-to-b";

			using (var httpClient = CreateHttpClient())
			{
				httpResponse = await httpClient.PostAsJsonAsync(parameterString, query);

				if (httpResponse.IsSuccessStatusCode)
				{
					var json = await httpResponse.Content.ReadAsStringAsync();

					route = new Drasavo.Data.Navigation.Route();

					foreach (List<GPoint> routePoints in (List<List<GPoint>>)JsonConvert.DeserializeObject(json, typeof(List<List<GPoint>>)))
					{
						foreach (GPoint point in routePoints)
						{
							// The server's list of segments is flattened into one Route in the
							// order received, each point added y first and then x, so segment
							// boundaries are not kept.
							route.AddRoutePoint(point.y, point.x);
						}
					}
				}
			}

			return route;
		}

		/// <summary>
		/// Shared helper for GET and deserialize: the request blocks on .Result while the body read
		/// is awaited. A non-success status yields default(T), which is null for reference types,
		/// and exceptions reach the caller.
		/// </summary>
		public async Task<T> GetItem<T>(string parameterString)
		{
			T result = default(T);

			using (var httpClient = CreateHttpClient())
			{
				var response = httpClient.GetAsync(parameterString).Result;

				if (response.IsSuccessStatusCode)
				{
					var json = await response.Content.ReadAsStringAsync();
                    result = (T)JsonConvert.DeserializeObject(json, typeof(T));
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as GetItem for a sequence: a non-success status gives null, not an empty
        /// sequence.
        /// </summary>
        public async Task<IEnumerable<T>> GetItems<T>(string parameterString)
        {
            IEnumerable<T> result = null;

			using (var httpClient = CreateHttpClient())
			{

                var response = httpClient.GetAsync(parameterString).Result;

                if (response.IsSuccessStatusCode)
                {
					var json = await response.Content.ReadAsStringAsync();
					result = (IEnumerable<T>)JsonConvert.DeserializeObject(json, typeof(IEnumerable<T>));
                }
                
            }

            return result;
        }

        /// <summary>
        /// Any exception goes to ExceptionHandler and is replaced by a new 404 response, so callers
        /// always get a message back and cannot tell a transport failure from a real not-found.
        /// </summary>
        private async Task<HttpResponseMessage> PostAsync<T>(string requestUrl, T content)
		{
			HttpResponseMessage response = null;

			try
			{
				using (HttpClient http = CreateHttpClient())
				{
					// Awaiting inside the using keeps the client alive until the response has
					// arrived.
					return await http.PostAsync(requestUrl.ToString(), CreateHttpContent(content));
				}
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
				response = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			return response;
		}

		/// <summary>
		/// Same error handling as PostAsync: a failure becomes a 404 response built locally.
		/// </summary>
		public async Task<HttpResponseMessage> PutAsync<T>(string requestUrl, T content)
		{
			HttpResponseMessage response = null;

			try
			{
				using (HttpClient http = CreateHttpClient())
				{


					return await http.PutAsync(requestUrl.ToString(), CreateHttpContent(content));
				}
			}
			catch (Exception ex)
			{
				new ExceptionHandler(ex);
				response = new HttpResponseMessage(HttpStatusCode.NotFound);
			}
			return response;
		}
		/// <summary>
		/// Serializes with Json.NET into a UTF-8 application/json body for PostAsync and PutAsync.
		/// </summary>
		private static HttpContent CreateHttpContent<T>(T content)
		{
			var json = JsonConvert.SerializeObject(content);
			return new StringContent(json, Encoding.UTF8, "application/json");
		}
	}
}
