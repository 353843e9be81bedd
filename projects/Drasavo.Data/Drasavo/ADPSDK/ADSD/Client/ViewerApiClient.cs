/*
 * Implements IViewerApiClient by turning each call into one named-pipe action. A fixed action name
 * and string arguments go through the shared NamedPipeClient, and AssertSuccess checks the typed
 * reply before any payload is returned. Binary activation data crosses the pipe as Base64 text.
 * Structured arguments such as chart corners or a route corridor are first serialized into a
 * single JSON string.
 */
using Drasavo.ADPSDK.ADSD.Common;
using Drasavo.ADPSDK.ADSD.Common.Models;
using Drasavo.ADPSDK.ADSD.Common.Models.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Drasavo.ADPSDK.ADSD.Client
{
    public class ViewerApiClient : IViewerApiClient
    {
        /// <summary>
        /// One instance serves every call and keeps no open connection between calls, because
        /// DoAction opens a new pipe each time.
        /// </summary>
        readonly NamedPipeClient PipeClient = new NamedPipeClient();

        public byte[] GetActivationRequest(string username, string password)
        {
            // This check runs locally, so a blank username or password fails before any pipe is
            // opened. Whitespace-only values count as blank.
            if(string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                throw new ViewerApiException("Username or password was empty");
            }

            var response = PipeClient.DoAction<ActivationRequestResponse>("GetActivationRequest", new[] { username, password });

            response.AssertSuccess();

            // The server returns the request as Base64 text in Content. Text that is not valid
            // Base64 throws FormatException here, not ViewerApiException.
            return EncodeToBytes(response.Content);
        }

        public void Activate(byte[] activationResponse)
        {
            // The bytes are Base64-encoded so they travel as one string argument, reversing the
            // decoding in GetActivationRequest. A null array throws ArgumentNullException before
            // any pipe is opened.
            var response = PipeClient.DoAction<ActivateResponse>("Activate", new[] { TryEncodeToString(activationResponse) });

            response.AssertSuccess();
        }

        public void Deactivate()
        {
            var response = PipeClient.DoAction<DeactivateResponse>("Deactivate", Array.Empty<string>());

            response.AssertSuccess();
        }

        public ActivationState GetActivationState()
        {
            // As in the other query methods, the payload is read only after AssertSuccess, so a
            // failed reply never hands back its default value.
            var response = PipeClient.DoAction<ActivationStateResponse>("GetActivationState", Array.Empty<string>());

            response.AssertSuccess();

            return response.ActivationState;
        }

        public IEnumerable<PermitEntry> GetLatestPermitEntries()
        {
            var response = PipeClient.DoAction<PermitEntryResponse>("GetLatestPermitEntries", Array.Empty<string>());

            response.AssertSuccess();

            return response.PermitEntries;
        }

        public IEnumerable<UpdateState> GetCellUpdateStates()
        {
            var response = PipeClient.DoAction<CellUpdatesStateResponse>("GetCellUpdateStates", Array.Empty<string>());

            response.AssertSuccess();

            return response.UpdateStates;
        }

        public Catalogue GetExistingCatalogue()
        {
            var response = PipeClient.DoAction<CatalogueResponse>("GetExistingCatalogue", Array.Empty<string>());

            response.AssertSuccess();

            return response.Catalogue;
        }

        public IngestResult IngestDirectory(string directory)
        {
            var response = PipeClient.DoAction<IngestResponse>("IngestDirectory", new[] { directory });

            response.AssertSuccess();

            return response.IngestResult;
        }

        public IngestResult IngestFile(string filepath)
        {
            var response = PipeClient.DoAction<IngestResponse>("IngestFile", new[] { filepath });

            response.AssertSuccess();

            return response.IngestResult;
        }

        public void RegisterHandler(string handlerType, string processName, string programPath)
        {
            var response = PipeClient.DoAction<RegisterHandlerResponse>("RegisterHandler", new[] { handlerType, processName, programPath });

            response.AssertSuccess();
        }

        public void ResetToDefaultHandler(string handlerType)
        {
            var response = PipeClient.DoAction<RegisterHandlerResponse>("RegisterHandler", new[] { handlerType });

            response.AssertSuccess();
        }

        public void PositionChart(double northWestLat, double northWestLon, double southEastLat, double southEastLon)
        {
            // The two corners are packed into one JSON array in argument order: first corner
            // latitude and longitude, then second corner. For example, 51.5, -0.2, 51.4, 0.1
            // become an indented array of those four numbers. The enum converter in the options
            // has no effect on doubles.
            var serializedAreaParams = JsonSerializer.Serialize<double[]>(
                new[] { northWestLat, northWestLon, southEastLat, southEastLon },
                JsonSerializerOptions);

            var response = PipeClient.DoAction<PositionChartResponse>("PositionChart", new[] { serializedAreaParams });

            response.AssertSuccess();
        }

        public void DrawRouteCorridorUnderlay(
            (double lat, double lon)[] waypoints,
            UnderlayWidth width = UnderlayWidth.Medium,
            string? dayColour = null,
            string? duskColour = null,
            string? nightColour = null,
            double? opacity = null)
        {
            // Each waypoint tuple becomes a two-element lat, lon array, and the width is sent by
            // enum name, so UnderlayWidth.Medium becomes "Medium". A null waypoints array makes
            // Select throw ArgumentNullException outside DoAction, so that exception is not
            // wrapped in ViewerApiException.
            var requestStruct = new DrawRouteCorridorUnderlayRequest
            {
                Waypoints = waypoints.Select(wp => new[] { wp.lat, wp.lon }).ToArray(),
                Width = width.ToString(),
                DayColour = dayColour,
                DuskColour = duskColour,
                NightColour = nightColour,
                Opacity = opacity
            };

            // This uses default serializer options, not the shared JsonSerializerOptions, so the
            // payload is not indented.
            var payload = JsonSerializer.Serialize(requestStruct);

            var response = PipeClient.DoAction<DrawRouteCorridorResponse>("DrawRouteCorridorUnderlay", new[] { payload });

            response.AssertSuccess();
        }

        public void ClearRouteCorridorUnderlay()
        {
            var response = PipeClient.DoAction<ClearRouteCorridorResponse>("ClearRouteCorridorUnderlay", Array.Empty<string>());

            response.AssertSuccess();
        }

        /// <summary>
        /// Writes indented JSON with enums as camelCase strings. In this class only PositionChart
        /// uses these options.
        /// </summary>
        static JsonSerializerOptions JsonSerializerOptions { get; } = new()
        {
            WriteIndented = true,
            Converters =
            {
                new JsonStringEnumConverter(JsonNamingPolicy.CamelCase)
            }
        };

        /// <summary>
        /// Base64 decoding; throws FormatException on invalid input.
        /// </summary>
        private static byte[] EncodeToBytes(string sIn)
        {
            return Convert.FromBase64String(sIn);
        }

        /// <summary>
        /// Base64 encoding of the raw bytes, for transport as a string argument.
        /// </summary>
        private static string TryEncodeToString(byte[] bIn)
        {
            return Convert.ToBase64String(bIn);
        }
    }
}
