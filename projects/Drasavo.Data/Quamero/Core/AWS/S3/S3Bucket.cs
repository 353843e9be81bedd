/*
 * Wraps one S3 bucket, named by Name, on a client passed in by its owner, offering list, existence
 * check, read, upload, download, single and prefix delete, and same-bucket copy. Most methods
 * catch AmazonS3Exception, log it through Print and return false or an empty list, so callers
 * check the returned value; other exception types pass through. KeyExists and GetObjectAsync treat
 * only a missing key as a normal outcome and let other S3 errors reach the caller. Only those two
 * strip leading slashes from keys.
 */
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using static Quamero.Core.AWSService;

namespace Quamero.Core.AWS.S3
{
    public class S3Bucket
    {
        private AmazonS3Client client { get; set; }
        public string Name { get; set; }

        public S3Bucket(AmazonS3Client client, string bucketName)
        {
            this.client = client;
            this.Name = bucketName;
        }

        public async Task<List<S3Object>> ListObjectsAsync(string key = "")
        {
            // An empty or null key lists the whole bucket; otherwise a slash is appended, so
            // "vessels" becomes the prefix "vessels/".
            var prefix = string.IsNullOrEmpty(key) ? "" : $"{key}/";

            try
            {
                var request = new ListObjectsV2Request()
                {
                    BucketName = Name,
                    Prefix = prefix
                };

                // One ListObjectsV2 call is made and its continuation token is not followed,
                // unlike DeleteObjectsAsync.
                var response = await client.ListObjectsV2Async(request);

                return response.S3Objects;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error listing objects: " + ex.Message);
            }

            // Reached only after a logged S3 error; callers get the same empty list as for an
            // empty prefix.
            return new List<S3Object>();
        }

        /// <summary>
        /// Requests only metadata, so existence is checked without fetching the body. A 404 yields
        /// false; any other S3 error propagates to the caller.
        /// </summary>
        public async Task<bool> KeyExists(string key)
        {
            try
            {
                var request = new GetObjectMetadataRequest
                {
                    BucketName = Name,
                    Key = key.TrimStart('/')
                };

                var response = await client.GetObjectMetadataAsync(request);

                return true; //found
            }
            catch (AmazonS3Exception ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                Print("Error getting file metadata: " + ex.Message);
            }

            return false; //not found
        }

        /// <summary>
        /// Returns null for a missing key and the live response otherwise, whose content stream the
        /// caller reads. Other S3 errors are logged and rethrown.
        /// </summary>
        public async Task<GetObjectResponse> GetObjectAsync(string key)
        {
            GetObjectResponse response = null;

            try
            {
                var request = new GetObjectRequest
                {
                    BucketName = Name,
                    Key = key.TrimStart('/')
                };

                response = await client.GetObjectAsync(request);

            }
            catch (AmazonS3Exception ex) when (ex.StatusCode == HttpStatusCode.NotFound)
            {
                Print("File not found: " + key);
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error getting file: " + ex.Message);
                throw; // rethrow!
            }

            return response;
        }

        public async Task<bool> UploadObjectAsync(string filePath, string key)
        {
            // A missing local file or an empty bucket name returns false before any request is
            // made.
            if (!File.Exists(filePath) || string.IsNullOrEmpty(Name))
                return false;

            try
            {
                var fileTransferUtility = new TransferUtility(client);

                await fileTransferUtility.UploadAsync(filePath, Name, key);

                return true;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error uploading file: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Unlike the file overload, no preconditions are checked before uploading.
        /// </summary>
        public async Task<bool> UploadObjectAsync(Stream stream, string key)
        {
            try
            {
                var fileTransferUtility = new TransferUtility(client);

                await fileTransferUtility.UploadAsync(stream, Name, key);

                return true;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error uploading file: " + ex.Message);
            }

            return false;
        }

        public async Task<bool> DownloadObjectAsync(string filePath, string key)
        {
            // All three arguments must be non-empty; otherwise false is returned without a
            // request.
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(filePath))
                return false;

            try
            {
                var fileTransferUtility = new TransferUtility(client);

                await fileTransferUtility.DownloadAsync(filePath, Name, key);

                return true;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error downloading file: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Deletes one exact key as given, without trimming slashes. A key that does not exist
        /// still returns true, since S3 reports success when deleting an absent key.
        /// </summary>
        public async Task<bool> DeleteObjectAsync(string key)
        {
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(key))
                return false;

            try
            {
                var request = new DeleteObjectRequest()
                {
                    BucketName = Name,
                    Key = key
                };

                await client.DeleteObjectAsync(request);

                return true;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error deleting file: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Deletes every object whose key starts with key, one request per object. No slash is
        /// added, so "logs/a" also matches "logs/ab.txt". Returns true even when nothing matched;
        /// after an error midway, earlier deletions remain and false is returned.
        /// </summary>
        public async Task<bool> DeleteObjectsAsync(string key)
        {
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(key))
                return false;

            try
            {
                var listRequest = new ListObjectsV2Request()
                {
                    BucketName = Name,
                    Prefix = key
                };

                ListObjectsV2Response listResponse;

                do
                {
                    listResponse = await client.ListObjectsV2Async(listRequest);

                    foreach (var item in listResponse.S3Objects)
                    {
                        var request = new DeleteObjectRequest()
                        {
                            BucketName = Name,
                            Key = item.Key
                        };

                        await client.DeleteObjectAsync(request);
                    }

                    // Passing NextContinuationToken back fetches the next page; the loop ends once
                    // a listing is not truncated.
                    listRequest.ContinuationToken = listResponse.NextContinuationToken;

                } while (listResponse.IsTruncated == true);

                return true;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error deleting file: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Source and destination are both this bucket; true requires an HTTP 200 answer.
        /// </summary>
        public async Task<bool> CopyObjectAsync(string sourceKey, string destinationKey)
        {
            try
            {
                var request = new CopyObjectRequest()
                {
                    SourceBucket = Name,
                    SourceKey = sourceKey,
                    DestinationBucket = Name,
                    DestinationKey = destinationKey
                };

                var response = await client.CopyObjectAsync(request);

                return response.HttpStatusCode == HttpStatusCode.OK;
            }
            catch (AmazonS3Exception ex)
            {
                Print("Error copying a file: " + ex.Message);
            }

            return false;
        }

        public static void Print(string message) => AWSService.Print.S3(message);


    }
}
