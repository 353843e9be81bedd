/*
 * Exception type that adds nothing beyond a message and an optional wrapped inner exception.
 */
using System;

namespace Drasavo.ADPSDK.ADSD.Common;

public class ViewerApiException : Exception
{
    public ViewerApiException(string message) : base(message) { }
    public ViewerApiException(string message, Exception innerException) : base(message, innerException) { }
}
