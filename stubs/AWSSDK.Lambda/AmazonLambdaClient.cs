// Stands in for AWSSDK.Lambda (Amazon.Lambda.AmazonLambdaClient), which no registry here serves.
// Plain stand-in: there is no Lambda host to reach, so every invocation fails with
// AmazonLambdaException, as the real client does when the service cannot be reached.
using Amazon.Lambda.Model;
using Amazon.Runtime;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Amazon.Lambda
{
    public class AmazonLambdaClient : IDisposable
    {
        public RegionEndpoint Region { get; }

        public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region)
        {
            Region = region;
        }

        public Task<InvokeResponse> InvokeAsync(InvokeRequest request, CancellationToken cancellationToken = default)
        {
            return Task.FromException<InvokeResponse>(new AmazonLambdaException("AWS Lambda is not available: no Lambda host in this build (function " + request?.FunctionName + ")"));
        }

        public void Dispose()
        {
        }
    }

    public class AmazonLambdaException : AmazonServiceException
    {
        public AmazonLambdaException(string message) : base(message)
        {
        }
    }
}
