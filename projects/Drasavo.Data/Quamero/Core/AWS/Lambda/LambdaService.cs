/*
 * Builds one Lambda client from the given credentials in Global.REGION and binds two named
 * functions to it, so both share that client.
 */
using Amazon;
using Amazon.Lambda;
using Amazon.Runtime;
using static Quamero.Core.AWSService;

namespace Quamero.Core.AWS.Lambda
{
    public class LambdaService
    {
        public AmazonLambdaClient Client { get; set; }
        public LambdaFunction ROUTING_DB;
        public LambdaFunction GENERATE_WEATHER_IMAGES;

        public LambdaService(Amazon.Runtime.BasicAWSCredentials credentials)
        {
            Client = new AmazonLambdaClient(credentials, Global.REGION);
            // AWSService.LambdaRoutingDB, when non-null, overrides the default function name.
            ROUTING_DB = new LambdaFunction(Client, AWSService.LambdaRoutingDB ?? Global.LAMBDA_ROUTING_DB);
            GENERATE_WEATHER_IMAGES = new LambdaFunction(Client, Global.LAMBDA_GENERATE_WEATHER_IMAGES);
        }
    }
}
