/*
 * Reply to clearing the route corridor; it carries only the base success fields.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class ClearRouteCorridorResponse : ViewerApiResponse
    {
    }
}
