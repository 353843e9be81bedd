/*
 * Reply to an activation request; Content holds Base64 text and is empty by default.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class ActivationRequestResponse : ViewerApiResponse
    {
        public string Content { get; set; } = string.Empty;
    }
}
