/*
 * Runs SNSTopic against the moto fixture. Each test creates or names a topic with a random suffix
 * and wraps it in SNSTopic by name. The tests then check publishing to a live HTTP subscriber, the
 * false result for a missing topic, and email subscription and topic removal.
 */
using Amazon.Runtime;
using Amazon.SimpleNotificationService;
using Quamero.Core.AWS.SNS;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class SNSTopicTests : IClassFixture<MotoServer>
    {
        private readonly AmazonSimpleNotificationServiceClient client;

        public SNSTopicTests(MotoServer moto)
        {
            // eu-west-2 and moto's account make the ARNs that AWSService.Global.SNS_ARN_BASE names.
            client = new AmazonSimpleNotificationServiceClient(new BasicAWSCredentials("testing", "testing"), new AmazonSimpleNotificationServiceConfig
            {
                ServiceURL = moto.Endpoint,
                AuthenticationRegion = "eu-west-2",
            });
        }

        [Fact]
        public async Task Publish_ReachesASubscriberOfTheTopic()
        {
            var name = "alerts-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            await client.CreateTopicAsync(name);
            var topic = new SNSTopic(client, name);

            var port = MotoServer.FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // topic.Name is passed where SubscribeAsync takes the topic ARN. The listener is
                // started first so that the subscriber endpoint exists when moto calls it.
                await client.SubscribeAsync(topic.Name, "http", "http://127.0.0.1:" + port + "/sns");

                Assert.True(await topic.ExistsAsync());
                // moto posts to the subscriber while Publish waits, so the answer goes back at once.
                var received = listener.GetContextAsync().ContinueWith(t =>
                {
                    using (var reader = new StreamReader(t.Result.Request.InputStream))
                    {
                        var text = reader.ReadToEnd();
                        t.Result.Response.Close();
                        return text;
                    }
                });
                Assert.True(await topic.PublishAsync("Anchor watch", "Vessel dragging anchor"));

                // WhenAny with a 10-second delay bounds the wait: if the delay wins, Assert.Same
                // fails instead of the test hanging.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(10000)));
                var body = await received;
                // The subject and the message both travel in the body of moto's post to the
                // subscriber.
                Assert.Contains("Vessel dragging anchor", body);
                Assert.Contains("Anchor watch", body);
            }
        }

        [Fact]
        public async Task Publish_ToATopicThatDoesNotExist_ReportsFalse()
        {
            // A topic with this name is never created, so ExistsAsync and PublishAsync both report
            // false rather than throwing.
            var topic = new SNSTopic(client, "missing-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Assert.False(await topic.ExistsAsync());
            Assert.False(await topic.PublishAsync("subject", "message"));
        }

        [Fact]
        public async Task SubscribeEmail_Twice_MakesOneSubscription_AndRemoveDeletesTheTopic()
        {
            var name = "voyage-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            await client.CreateTopicAsync(name);
            var topic = new SNSTopic(client, name);

            Assert.NotNull(await topic.SubscribeEmailAsync("master@vessel.example"));
            // A second subscription of the same address returns null, and the topic still holds
            // only one subscription.
            Assert.Null(await topic.SubscribeEmailAsync("master@vessel.example"));
            Assert.Single(await topic.GetSubscriptionsAsync());
            Assert.True(await topic.HasActiveEmailSubscription());

            // After UnsubscribeEmailAsync no active email subscription remains, and RemoveAsync
            // then deletes the topic itself.
            await topic.UnsubscribeEmailAsync();
            Assert.False(await topic.HasActiveEmailSubscription());

            Assert.True(await topic.RemoveAsync());
            Assert.False(await topic.ExistsAsync());
        }
    }
}
