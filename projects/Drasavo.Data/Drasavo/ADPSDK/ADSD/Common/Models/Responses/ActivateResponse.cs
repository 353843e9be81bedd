/*
 * Response to the activate request; it adds no members to ViewerApiResponse.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class ActivateResponse : ViewerApiResponse
    {
    }
}
