/*
 * Tests the file logger against a temp folder and, in the last case, against an S3 bucket served
 * by the shared moto fixture. Each test builds a logger factory through Factory, writes lines, and
 * reads the files only after disposing the factory. The 1 MB size limit set in Factory is what
 * drives the rolling cases.
 */
using Amazon.Runtime;
using Amazon.S3;
using Microsoft.Extensions.Logging;
using Quamero.Core.AWS.S3;
using Quamero.Core.FileLogger;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class FileLoggerTests : IClassFixture<MotoServer>
    {
        private readonly MotoServer moto;

        public FileLoggerTests(MotoServer moto)
        {
            this.moto = moto;
        }

        private static ILoggerFactory Factory(string folder, LogLevel level = LogLevel.Information, S3Bucket bucket = null)
        {
            return LoggerFactory.Create(builder => builder.AddFileLogger(o =>
            {
                o.Folder = folder;
                o.FileName = "ecdis.log";
                o.MaxFileSizeInMB = 1;
                o.LogLevel = level;
                o.Bucket = bucket;
            }));
        }

        [Fact]
        public void Logger_WritesItsLinesToTheFile_FromTheSetLevelUp()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            using (var factory = Factory(folder, LogLevel.Warning))
            {
                var logger = factory.CreateLogger("Route");
                logger.LogInformation("not written");
                logger.LogWarning("XTE limit exceeded on leg {Leg}", 3);
            }

            // Only the warning passes the Warning level, and its {Leg} placeholder is filled with
            // 3 in a line that carries the level and the category name.
            var text = File.ReadAllText(Path.Combine(folder, "ecdis.log"));
            Assert.Contains("[Warning] Route: XTE limit exceeded on leg 3", text);
            Assert.DoesNotContain("not written", text);
        }

        [Fact]
        public void Logger_RollsTheFileAtTheSizeLimit_AndKeepsWriting()
        {
            var folder = Directory.CreateTempSubdirectory().FullName;
            var line = new string('x', 1000);
            using (var factory = Factory(folder))
            {
                var logger = factory.CreateLogger("Track");
                // 1100 lines of 1000 characters come to about 1,100,000 bytes, which passes the
                // 1,048,576-byte limit once but not twice, so exactly one rolled file is expected.
                for (int i = 0; i < 1100; i++)
                    logger.LogInformation(line);
                logger.LogInformation("after the roll");
            }

            // Rolled files take the base name plus an underscore suffix, which this pattern
            // matches while leaving ecdis.log out.
            var rolled = Directory.GetFiles(folder, "ecdis_*.log");
            Assert.Single(rolled);
            Assert.True(new FileInfo(rolled[0]).Length >= 1024 * 1024);
            var current = File.ReadAllText(Path.Combine(folder, "ecdis.log"));
            Assert.Contains("after the roll", current);
            Assert.True(current.Length < 1024 * 1024);
        }

        [Fact]
        public async Task RolledFiles_TheNewestFiveAreKept_AndEachGoesToTheBucket()
        {
            var client = new AmazonS3Client(new BasicAWSCredentials("testing", "testing"), new AmazonS3Config { ServiceURL = moto.Endpoint, ForcePathStyle = true, AuthenticationRegion = "us-east-1" });
            var bucketName = "logs-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            await client.PutBucketAsync(bucketName);
            var bucket = new S3Bucket(client, bucketName);

            var folder = Directory.CreateTempSubdirectory().FullName;
            var line = new string('x', 1000);
            using (var factory = Factory(folder, bucket: bucket))
            {
                var logger = factory.CreateLogger("Track");
                // 1060 lines of 1000 characters are just over 1,048,576 bytes, so seven batches
                // roll the file seven times. Five rolled files remain on disk, while all seven are
                // expected in the bucket.
                for (int i = 0; i < 7 * 1060; i++)
                    logger.LogInformation(line);
            }

            Assert.Equal(5, Directory.GetFiles(folder, "ecdis_*.log").Length);
            // The bucket is polled for up to 20 seconds because the uploads may still be under way
            // after the factory is disposed.
            var deadline = DateTime.UtcNow.AddSeconds(20);
            while ((await bucket.ListObjectsAsync()).Count < 7 && DateTime.UtcNow < deadline)
                Thread.Sleep(200);
            Assert.Equal(7, (await bucket.ListObjectsAsync()).Count);
        }
    }
}
