/*
 * Builds an S3 client and the S3Bucket wrappers that share it. The credentials constructor uses
 * Global.REGION and sets all three buckets; the key-pair constructor uses Global.REGION_EU_WEST_1
 * and sets only TILES, leaving VESSEL_DATA and LOGS null.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using static Quamero.Core.AWSService;

namespace Quamero.Core.AWS.S3
{
    public class S3Service
    {
        public AmazonS3Client Client { get; set; }
        public S3Bucket VESSEL_DATA { get; set; }
        public S3Bucket LOGS { get; set; }
        public S3Bucket TILES { get; set; }


        public S3Service(Amazon.Runtime.BasicAWSCredentials credentials)
        {
            Client = new AmazonS3Client(credentials, Global.REGION);
            // AWSService.TestBucket, when non-null, replaces the default bucket.
            VESSEL_DATA = new S3Bucket(Client, AWSService.TestBucket ?? Global.S3_BUCKET_VESSEL_DATA);
            LOGS = new S3Bucket(Client, Global.S3_BUCKET_LOGS);
            TILES = new S3Bucket(Client, Global.S3_BUCKET_TILES);
        }

        public S3Service(string accessKey, string secretKey)
        {
            var credentials = new BasicAWSCredentials(accessKey, secretKey);
            Client = new AmazonS3Client(credentials, Global.REGION_EU_WEST_1);
            TILES = new S3Bucket(Client, Global.S3_BUCKET_TILES);
        }
    }
}
