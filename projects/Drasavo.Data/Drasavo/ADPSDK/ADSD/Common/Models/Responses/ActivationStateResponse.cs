/*
 * Reply carrying the current ActivationState, returned after a success check.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class ActivationStateResponse : ViewerApiResponse
    {
        public ActivationState ActivationState { get; set; }
    }
}
