/*
 * Raised by the client for blank credentials, transport failures and unsuccessful server replies,
 * with an optional inner cause.
 */
using System;

namespace Drasavo.ADPSDK.ADSD.Common
{
    public class ViewerApiException : Exception
    {
        public ViewerApiException(string message) : base(message)
        {
        }

        public ViewerApiException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
