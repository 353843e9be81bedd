using Amazon;
using System;

namespace Quamero.Core
{
    /// <summary>
    /// Shared settings of the AWS wrappers: the fixed names under Global, the overrides a host may
    /// set (a test bucket, a routing function) and the console output of each service.
    /// </summary>
    public static class AWSService
    {
        // --- overrides (null keeps the Global name)
        public static string TestBucket { get; set; }
        public static string LambdaRoutingDB { get; set; }

        // --- fixed names
        public static class Global
        {
            public static readonly RegionEndpoint REGION = RegionEndpoint.EUWest2;
            public static readonly RegionEndpoint REGION_EU_WEST_1 = RegionEndpoint.EUWest1;

            public const string S3_BUCKET_VESSEL_DATA = "quamero-vessel-data";
            public const string S3_BUCKET_LOGS = "quamero-logs";
            public const string S3_BUCKET_TILES = "quamero-tiles";

            public const string LAMBDA_ROUTING_DB = "quamero-routing-db";
            public const string LAMBDA_GENERATE_WEATHER_IMAGES = "quamero-generate-weather-images";

            // Topic ARNs are this base plus the short topic name (placeholder account number).
            public const string SNS_ARN_BASE = "arn:aws:sns:eu-west-2:123456789012:";
        }

        // --- console output
        public static class Print
        {
            public static void S3(string message) => Write("S3", message);
            public static void SNS(string message) => Write("SNS", message);
            public static void Lambda(string message) => Write("Lambda", message);

            static void Write(string service, string message)
            {
                Console.WriteLine("[AWS " + service + "] " + message);
            }
        }
    }
}
