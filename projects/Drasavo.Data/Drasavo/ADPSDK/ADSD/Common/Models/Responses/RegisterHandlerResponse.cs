/*
 * Reply used by both RegisterHandler and ResetToDefaultHandler; it carries only base fields.
 */
namespace Drasavo.ADPSDK.ADSD.Common.Models.Responses
{
    public class RegisterHandlerResponse : ViewerApiResponse
    {
    }
}
