/*
 * Runs S3Bucket against the moto fixture. Each test makes its own randomly named bucket, so tests
 * that share the one server don't see each other's objects. The tests check uploads, listings,
 * copies, downloads and deletes, and check that failures come back as false or empty rather than
 * as exceptions.
 */
using Amazon.Runtime;
using Amazon.S3;
using Quamero.Core.AWS.S3;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class S3BucketTests : IClassFixture<MotoServer>
    {
        private readonly AmazonS3Client client;

        public S3BucketTests(MotoServer moto)
        {
            // Path-style addressing puts the bucket name in the URL path, because the endpoint is
            // a bare loopback address that cannot take a bucket subdomain.
            client = new AmazonS3Client(new BasicAWSCredentials("testing", "testing"), new AmazonS3Config
            {
                ServiceURL = moto.Endpoint,
                ForcePathStyle = true,
                AuthenticationRegion = "us-east-1",
            });
        }

        private async Task<S3Bucket> NewBucket()
        {
            var name = "bucket-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await client.PutBucketAsync(name);
            return new S3Bucket(client, name);
        }

        [Fact]
        public async Task UploadListDownloadDelete_RoundTripsAnObject()
        {
            var bucket = await NewBucket();
            var dir = Directory.CreateTempSubdirectory().FullName;
            var source = Path.Combine(dir, "route.rtz");
            File.WriteAllText(source, "<route name=\"Dover\"/>");

            Assert.True(await bucket.UploadObjectAsync(source, "vessels/route.rtz"));

            var listed = await bucket.ListObjectsAsync("vessels");
            Assert.Equal(new[] { "vessels/route.rtz" }, listed.Select(o => o.Key));
            // KeyExists accepts the key with a leading slash as the same object.
            Assert.True(await bucket.KeyExists("/vessels/route.rtz"));

            var target = Path.Combine(dir, "copy.rtz");
            Assert.True(await bucket.DownloadObjectAsync(target, "vessels/route.rtz"));
            Assert.Equal("<route name=\"Dover\"/>", File.ReadAllText(target));

            Assert.True(await bucket.DeleteObjectAsync("vessels/route.rtz"));
            Assert.False(await bucket.KeyExists("vessels/route.rtz"));
            Assert.Null(await bucket.GetObjectAsync("vessels/route.rtz"));
        }

        [Fact]
        public async Task ListObjects_TreatsTheKeyAsAFolder_AndDeleteObjectsTakesThePrefixAsGiven()
        {
            var bucket = await NewBucket();
            foreach (var key in new[] { "logs/a.txt", "logs2/c.txt" })
                Assert.True(await bucket.UploadObjectAsync(new MemoryStream(new byte[] { 1, 2, 3 }), key));
            Assert.True(await bucket.CopyObjectAsync("logs/a.txt", "logs/b.txt"));

            // Listing by logs returns only logs/a.txt and the copy logs/b.txt, not logs2/c.txt,
            // because the key is treated as a folder.
            Assert.Equal(new[] { "logs/a.txt", "logs/b.txt" }, (await bucket.ListObjectsAsync("logs")).Select(o => o.Key).OrderBy(k => k));
            Assert.Equal(3, (await bucket.ListObjectsAsync()).Count);

            // Deleting by the same logs prefix removes all three objects, logs2/c.txt included,
            // because the prefix is used as given.
            Assert.True(await bucket.DeleteObjectsAsync("logs"));
            Assert.Empty(await bucket.ListObjectsAsync());
        }

        [Fact]
        public async Task Upload_OfAMissingFile_OrToAMissingBucket_ReportsFalse()
        {
            var bucket = await NewBucket();
            Assert.False(await bucket.UploadObjectAsync("/no/such/file.txt", "x.txt"));

            // This bucket was never created, so the upload fails and the listing comes back empty.
            var missing = new S3Bucket(client, "no-such-bucket-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Assert.False(await missing.UploadObjectAsync(new MemoryStream(new byte[] { 1 }), "x.txt"));
            Assert.Empty(await missing.ListObjectsAsync());
        }
    }
}
