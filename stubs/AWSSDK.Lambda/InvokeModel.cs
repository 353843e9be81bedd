// Stands in for AWSSDK.Lambda's request and response types (Amazon.Lambda.Model), which no
// registry here serves: only the members the project uses.
using System.IO;

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        public string Payload { get; set; }
    }

    public class InvokeResponse
    {
        public MemoryStream Payload { get; set; }
        public int StatusCode { get; set; }
        public string FunctionError { get; set; }
    }
}
