/*
 * Connects to a Signal K server over HTTP and WebSocket to get an access token, stream delta
 * messages and send values back. The constructor sets Origin, and takes Token and RequestID from
 * the shared router configuration. When there is no token, RequestAccess registers a request and
 * GetToken polls it until the server reports it completed. OpenConnection then opens the stream
 * and stays inside the receive loop until the socket closes, raising OnMessage for each decoded
 * message, while Subscribe, Unsubscribe and SendMessage write JSON over the same socket. Failures
 * are mostly reported through OnError rather than thrown, and the model classes below map the JSON
 * field names.
 */
using Drasavo.Data.Navigation;
using Drasavo.IO.NMEA.Instruments;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Quamero.IO.NMEA
{
    public class SignalK
    {
        /// <summary>
        /// Replaced on every connection attempt; IsConnected and every send read whichever socket
        /// is current.
        /// </summary>
        ClientWebSocket webSocket;
        public event Action<bool> OnConnected;
        public event Action<SignalKMessage> OnMessage;
        public event Action<string> OnError;
        /// <summary>
        /// Sent as the context of every subscribe request and outgoing update; the default
        /// addresses the server's own vessel.
        /// </summary>
        public string Context { get; set; } = "vessels.self";
        public string Origin { get; set; }
        public string RequestID { get; set; }
        public string Token { get; set; }
        public string Source { get; set; } = "Quamero application";
        public bool IsConnected => webSocket != null && webSocket.State == WebSocketState.Open;

        /// <summary>
        /// One HttpClient serves both the access request and the token polling for the life of this
        /// object.
        /// </summary>
        readonly HttpClient client = new HttpClient();

        public SignalK(string origin = null)
        {
            // Removing trailing slashes keeps concatenations such as Origin +
            // "/signalk/v1/access/requests" from producing a double slash.
            if (origin != null)
                Origin = origin.Trim().TrimEnd('/');
            // Values saved in the router configuration are loaded here, so an earlier approved
            // token is reused without a new access request.
            var routerConfig = Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig;
            var token = routerConfig.SignalKToken;
            if (token != null)
                Token = token;
            var requestID = routerConfig.SignalKRequestID;
            if (requestID != null)
                RequestID = requestID;
        }

        /// <summary>
        /// An existing token connects directly. Otherwise a stored request ID is polled once
        /// through GetToken, which sets Token itself on completion, and the new token is also
        /// written back to the router configuration. With neither a token nor a request ID it
        /// returns without raising OnError, so RequestAccess has to run first. The returned task
        /// completes only when the receive loop ends.
        /// </summary>
        public async Task OpenConnection(string subscription = null)
        {
            if (Token != null)
            {
                await OpenWebSocketConnection(subscription);
                return;
            }
            if (Token == null)
            {
                if (RequestID != null)
                {
                    var token = await GetToken();
                    if (token != null)
                        Drasavo.IO.NMEA.Instruments.InstrumentPanel.TheInstrumentPanel.RouterConfig.SignalKToken = token;
                }
            }
            if (Token == null)
                return;
            {
                await OpenWebSocketConnection(subscription);
            }
        }

        async Task OpenWebSocketConnection(string subscription = null)
        {
            try
            {
                if (string.IsNullOrEmpty(Token))
                {
                    OnError?.Invoke("Invalid or missing auth token");
                    return;
                }
                // The previous socket is disposed before a new one is created, so only one socket
                // is held at a time.
                webSocket?.Dispose();
                webSocket = new ClientWebSocket();
                webSocket.Options.SetRequestHeader("Authorization", "Bearer " + Token);
                var endpointUrl = GetWebSocketUrl(Origin);
                // Without an explicit subscription the query asks for subscribe=none, so the
                // server sends no deltas until Subscribe is called. The subscription string is
                // appended as given, without URL encoding.
                endpointUrl = subscription != null ? $"{endpointUrl}?subscribe={subscription}" : $"{endpointUrl}?subscribe=none";
                var uri = new Uri(endpointUrl);
                await webSocket.ConnectAsync(uri, CancellationToken.None);
                // Fired with true after a successful connect; ReceiveMessage fires it again with
                // the final state when its loop ends.
                OnConnected?.Invoke(IsConnected);
                // Because the receive loop is awaited here, OpenConnection does not return while
                // the connection is up.
                await ReceiveMessage(webSocket);
            }
            catch (Exception ex)
            {
                {
                    OnError?.Invoke("Failed to connect: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends {"context":...,"subscribe":[{"path":...,"policy":...}]}; if no socket is open,
        /// SendToWebSocket drops the message without any error.
        /// </summary>
        public async Task Subscribe(string path, string policy = "instant")
        {
            try
            {
                var message = new
                {
                    context = Context,
                    subscribe = new[] {
                    new
                    {
                        path = path,
                        policy = policy
                    }
                }
                };
                var json = JsonConvert.SerializeObject(message);
                await SendToWebSocket(json);
            }
            catch (Exception ex)
            {
                {
                    OnError?.Invoke("Failed to subscribe: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Builds the same message as the single-path overload, with one subscribe entry per path
        /// and all entries sharing the policy. An empty list sends an empty array, and a null list
        /// is reported through OnError.
        /// </summary>
        public async Task Subscribe(List<string> paths, string policy = "instant")
        {
            try
            {
                var message = new
                {
                    context = Context,
                    subscribe = paths.Select(p => new { path = p, policy }).ToArray()
                };
                var json = JsonConvert.SerializeObject(message);
                await SendToWebSocket(json);
            }
            catch (Exception ex)
            {
                {
                    OnError?.Invoke("Failed to subscribe: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Wildcards in both context and path cancel every subscription on this connection, not
        /// only those made under the current Context.
        /// </summary>
        public async Task Unsubscribe()
        {
            try
            {
                var message = new
                {
                    context = "*",
                    unsubscribe = new[] { new { path = "*" } }
                };
                var json = JsonConvert.SerializeObject(message);
                await SendToWebSocket(json);
            }
            catch (Exception ex)
            {
                {
                    OnError?.Invoke("Failed to subscribe: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends one delta update carrying a single numeric value at the path, labelled with
        /// Source; SignalKSource adds type "manual". Serialization errors reach the caller, while
        /// SendToWebSocket reports send failures itself.
        /// </summary>
        public async Task SendMessage(string path, double value)
        {
            var message = new SignalKMessage
            {
                Context = Context,
                Updates = new List<SignalKUpdate>
                {
                    new SignalKUpdate
                    {
                        Source = new SignalKSource{ Label = Source },
                        Values = new List<SignalKValue>
                        {
                        new SignalKValue
                        {
                            Path = path,
                            Value = value
                        }
                    }
                    }
                }
            };
            var json = JsonConvert.SerializeObject(message);
            await SendToWebSocket(json);
        }

        /// <summary>
        /// Frames are read into a 4096-byte buffer and appended to received until EndOfMessage. For
        /// example, a 10000-byte message arrives as reads of 4096, 4096 and 1808 bytes, which are
        /// decoded together.
        /// </summary>
        async Task ReceiveMessage(ClientWebSocket webSocket)
        {
            var buffer = new byte[4096];
            var received = new MemoryStream();
            try
            {
            while (webSocket.State == WebSocketState.Open)
            {
                var result = await webSocket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                // A close frame from the server is answered with a normal closure, which takes the
                // socket out of the Open state and ends the loop.
                if (result.MessageType == WebSocketMessageType.Close)
                    await webSocket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                else
                {
                    received.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    // With no OnMessage handler the bytes are not decoded, but the stream is still
                    // reset below.
                    if (OnMessage != null)
                    {
                        try
                        {
                            // Each complete message is decoded as its own JSON document, using
                            // the bytes gathered from all of its frames.
                            var message = Encoding.UTF8.GetString(received.ToArray());
                            var data = JsonConvert.DeserializeObject<SignalKMessage>(message);
                            OnMessage?.Invoke(data);
                        }
                        catch (Exception ex)
                        {
                            // A message that fails to parse is reported and skipped, and reading
                            // continues.
                            OnError?.Invoke(ex.Message);
                        }
                    }
                    // Emptied after every complete message so the next one starts from zero
                    // length.
                    received.SetLength(0);
                }
            }
            }
            catch (Exception ex)
            {
                // Receive errors, such as a dropped connection, end the loop and are reported
                // here.
                OnError?.Invoke(ex.Message);
            }
            // Reports the state after the loop, normally false, so listeners learn that the stream
            // has stopped.
            OnConnected?.Invoke(IsConnected);
        }

        async Task SendToWebSocket(string json)
        {
            try
            {
                // Without an open socket the send is skipped without error, so a Subscribe call
                // made before connecting has no effect.
                if (webSocket == null || webSocket.State != WebSocketState.Open)
                    return;
                var bytes = Encoding.UTF8.GetBytes(json);
                var buffer = new ArraySegment<byte>(bytes);
                // Each JSON document goes out as one text message with EndOfMessage set.
                await webSocket.SendAsync(buffer, WebSocketMessageType.Text, true, CancellationToken.None);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Posts a new access request with a random GUID as requestId. On success the requestId
        /// returned by the server is stored in RequestID for GetToken to poll, and it is also
        /// returned. Null means an error was reported or the response was empty. Only
        /// HttpRequestException is caught, so a malformed JSON body throws to the caller.
        /// </summary>
        public async Task<string> RequestAccess()
        {
            try
            {
                var url = Origin + "/signalk/v1/access/requests";
                var request = new { requestId = Guid.NewGuid().ToString(), description = "Application request" };
                var json = JsonConvert.SerializeObject(request, Formatting.Indented);
                var content = new StringContent(json, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    if (responseContent == null)
                        return null;
                    var data = JsonConvert.DeserializeObject<AccessRequestResponse>(responseContent);
                    if (data == null)
                        return null;
                    RequestID = data.RequestId;
                    if (RequestID == null)
                        OnError?.Invoke("Request ID is empty");
                    else
                        return RequestID;
                }
                else
                    OnError?.Invoke($"Server error ({response.StatusCode})");
            }
            catch (HttpRequestException ex)
            {
                OnError?.Invoke("Request failed: " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Polls the request stored in RequestID. A token is returned only for the state
        /// "COMPLETED" together with an accessRequest object, and it is also stored in Token. Any
        /// other state string is passed to OnError unchanged and null is returned, so the caller
        /// can poll again.
        /// </summary>
        public async Task<string> GetToken()
        {
            try
            {
                var url = Origin + "/signalk/v1/requests/" + RequestID;
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    if (responseContent == null)
                        return null;
                    var data = JsonConvert.DeserializeObject<AccessRequestResponse>(responseContent);
                    if (data == null)
                        return null;
                    var state = data.State;
                    if (state == null)
                        return null;
                    switch (state)
                    {
                        case "COMPLETED":
                            var ar = data.AccessRequest;
                            {
                                // A completed response without an accessRequest breaks out and
                                // returns null without raising OnError.
                                if (ar == null)
                                    break;
                                Token = ar.Token;
                                return Token;
                            }
                        default:
                            OnError?.Invoke(state);
                            break;
                    }
                }
                else
                    OnError?.Invoke($"Failed to retrieve request ID: {response.StatusCode}");
            }
            catch (HttpRequestException ex)
            {
                OnError?.Invoke("Request failed: " + ex.Message);
            }
            return null;
        }

        public static bool IsValidOrigin(string input)
        {
            if (Uri.TryCreate(input, UriKind.Absolute, out var uri))
            {
                var isHttpOrHttps = uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
                var hasNoArgsAndRoute = uri.AbsolutePath == "/" && string.IsNullOrEmpty(uri.Query) && string.IsNullOrEmpty(uri.Fragment);
                var hasHost = !string.IsNullOrWhiteSpace(uri.Host);
                return isHttpOrHttps && hasNoArgsAndRoute && hasHost;
            }
            return false;
        }

        string GetWebSocketUrl(string httpOrigin)
        {
            if (string.IsNullOrWhiteSpace(httpOrigin))
                return null;
            var builder = new UriBuilder(httpOrigin.TrimEnd('/'));
            builder.Scheme = builder.Scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            return builder.ToString().TrimEnd('/') + "/signalk/v1/stream";
        }

        public void Dispose()
        {
            webSocket?.Dispose();
        }
    }

    public class SignalKMessage
    {
        [JsonProperty("context")]
        public string Context { get; set; }
        [JsonProperty("updates")]
        public List<SignalKUpdate> Updates { get; set; } = new List<SignalKUpdate>();
    }
    public class SignalKUpdate
    {
        [JsonProperty("source")]
        public SignalKSource Source { get; set; }
        [JsonProperty("values")]
        public List<SignalKValue> Values { get; set; } = new List<SignalKValue>();
    }
    /// <summary>
    /// Value is kept as a raw JToken because Signal K values can be numbers, objects or other JSON
    /// types; the two helpers convert it on demand.
    /// </summary>
    public class SignalKValue
    {
        [JsonProperty("path")]
        public string Path { get; set; }
        [JsonProperty("value")]
        public JToken Value { get; set; }
        [JsonIgnore]
        public double AsNumber => Value?.Type == JTokenType.Float || Value?.Type == JTokenType.Integer ? Value.Value<double>() : 0;
        [JsonIgnore]
        public GeogPosition AsGeogPosition => Value?.Type == JTokenType.Object ? Value.ToObject<GeogPosition>() : null;
    }

    /// <summary>
    /// Has no JsonProperty attributes, so fields such as state and requestId rely on Json.NET's
    /// case-insensitive name matching.
    /// </summary>
    public class AccessRequestResponse
    {
        public string State { get; set; }
        public string RequestId { get; set; }
        public AccessRequest AccessRequest { get; set; }
    }
    public class AccessRequest
    {
        public string Token { get; set; }
        public string Permission { get; set; }
    }
    public class SignalKSource
    {
        [JsonProperty("label")]
        public string Label { get; set; }
        /// <summary>
        /// The default means every update sent by SendMessage carries this source type.
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; } = "manual";
    }
}
