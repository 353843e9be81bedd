/*
 * Base reply shape for every viewer action: a success flag and an error message, with subclasses
 * adding their payloads. The JsonDerivedType list allows a value held as ViewerApiResponse to be
 * serialized with its subclass's members.
 */
using System.Text.Json.Serialization;

namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    [JsonDerivedType(typeof(ViewerApiResponse))]
    [JsonDerivedType(typeof(ActivateResponse))]
    [JsonDerivedType(typeof(ActivationStateResponse))]
    [JsonDerivedType(typeof(CatalogueResponse))]
    [JsonDerivedType(typeof(CellUpdatesStateResponse))]
    [JsonDerivedType(typeof(ClearRouteCorridorResponse))]
    [JsonDerivedType(typeof(DeactivateResponse))]
    [JsonDerivedType(typeof(DrawRouteCorridorResponse))]
    [JsonDerivedType(typeof(ActivationRequestResponse))]
    [JsonDerivedType(typeof(IngestResponse))]
    [JsonDerivedType(typeof(PermitEntryResponse))]
    [JsonDerivedType(typeof(PositionChartResponse))]
    [JsonDerivedType(typeof(RegisterHandlerResponse))]
    public class ViewerApiResponse
    {
        public bool Success { get; set; }

        /// <summary>
        /// Success defaults to false, so a reply whose JSON omits it counts as a failure. The
        /// exception carries ErrorMessage, which is empty unless the server set it.
        /// </summary>
        public void AssertSuccess()
        {
            if(!Success)
            {
                throw new ViewerApiException(ErrorMessage);
            }
        }

        public string ErrorMessage { get; set; } = string.Empty;

    }
}
