/*
 * Creates an S3 client with anonymous, unsigned credentials in us-east-1 and wraps the public
 * bucket "noaa-s111-pds" as S111, so reads need no keys.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.S3;

namespace Quamero.Core.AWS.S3
{
    public class S3ServiceNOAA
    {
        public AmazonS3Client Client { get; set; }
        public S3Bucket S111 { get; set; }

        public S3ServiceNOAA()
        {
            var config = new AmazonS3Config
            {
                RegionEndpoint = RegionEndpoint.USEast1,
                ForcePathStyle = false
            };

            Client = new AmazonS3Client(new AnonymousAWSCredentials(), config);
            S111 = new S3Bucket(Client, "noaa-s111-pds");
        }
    }
}
