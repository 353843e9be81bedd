/*
 * Wraps one named Lambda function on a client passed in by its owner. InvokeFunctionAsync sends a
 * string payload and returns the function's whole reply read as text. Print forwards text to the
 * Lambda channel of AWSService.Print.
 */
using Amazon.Lambda;
using Amazon.Lambda.Model;
using System.IO;
using System.Threading.Tasks;
using static Quamero.Core.AWSService;

namespace Quamero.Core.AWS.Lambda
{
    public class LambdaFunction
    {
        public string Name { get; set; }
        private AmazonLambdaClient client;

        public LambdaFunction(AmazonLambdaClient client, string functionName)
        {
            this.client = client;
            Name = functionName;
        }

        public async Task<string> InvokeFunctionAsync(string payload)
        {
            var request = new InvokeRequest()
            {
                FunctionName = Name,
                Payload = payload
            };

            // Service errors are not caught here, so they reach the caller.
            var response = await client.InvokeAsync(request);

            using (var reader = new StreamReader(response.Payload))
            {
                return reader.ReadToEnd();
            }
        }

        public static void Print(string message) => AWSService.Print.Lambda(message);
    }
}
