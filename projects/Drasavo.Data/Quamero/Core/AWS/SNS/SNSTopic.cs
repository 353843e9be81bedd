/*
 * Wraps one SNS topic on a shared client: publishing, existence check, deletion, and managing
 * email and SMS subscriptions. Every subscription query goes through GetSubscriptionsAsync and
 * filters in memory, treating the SubscriptionArn values "PendingConfirmation" and "Deleted" as
 * placeholders rather than real ARNs. RemoveSubscriptionAsync is the one place that unsubscribes
 * and it skips those placeholders, so the unsubscribe helpers and RemoveAsync all rely on that
 * check.
 */
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Quamero.Core.AWSService;

namespace Quamero.Core.AWS.SNS
{
    public class SNSTopic
    {
        public string Name { get; set; }
        private AmazonSimpleNotificationServiceClient client;

        public SNSTopic(AmazonSimpleNotificationServiceClient client, string topicName)
        {
            this.client = client;
            // Name holds the full topic ARN, topicName appended to Global.SNS_ARN_BASE, and every
            // request sends it as TopicArn.
            Name = Global.SNS_ARN_BASE + topicName;
        }

        /// <summary>
        /// Only SNS service errors are logged and turned into false; other exceptions reach the
        /// caller.
        /// </summary>
        public async Task<bool> PublishAsync(string subject, string message)
        {
            try
            {
                var request = new PublishRequest
                {
                    Message = message,
                    Subject = subject,
                    TopicArn = Name
                };

                await client.PublishAsync(request);

                return true;
            }
            catch (AmazonSimpleNotificationServiceException ex)
            {
                Print("Error publishing SNS subject message: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// A missing topic gives false whether the SDK raises NotFoundException or a service error
        /// with code "NotFound"; other service errors are logged and also give false, so false does
        /// not prove absence.
        /// </summary>
        public async Task<bool> ExistsAsync()
        {
            try
            {
                var response = await client.GetTopicAttributesAsync(Name);
                return true; // Ok
            }
            catch (NotFoundException)
            {
                return false; // Fail
            }
            catch (Amazon.Runtime.AmazonServiceException ex)
            {
                if (ex.ErrorCode == "NotFound")
                    return false; // Fail

                // any other errors go here
                Print("Error checking SNS topic exist: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Unsubscribes first, then deletes the topic. Any exception is written to the console and
        /// returns false; subscriptions already removed before a failure stay removed.
        /// </summary>
        public async Task<bool> RemoveAsync()
        {
            try
            {
                await RemoveSubscriptionsAsync();

                var request = new DeleteTopicRequest
                {
                    TopicArn = Name
                };

                await client.DeleteTopicAsync(request);

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error deleting topic: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// One request is made and NextToken is not followed, so only the first page of
        /// subscriptions is returned.
        /// </summary>
        public async Task<List<Subscription>> GetSubscriptionsAsync()
        {
            var request = new ListSubscriptionsByTopicRequest
            {
                TopicArn = Name
            };

            ListSubscriptionsByTopicResponse response = await client.ListSubscriptionsByTopicAsync(request);

            return response.Subscriptions;
        }

        public async Task RemoveSubscriptionsAsync()
        {
            foreach (var subscription in await GetSubscriptionsAsync())
            {
                await RemoveSubscriptionAsync(subscription);
            }
        }

        public async Task RemoveSubscriptionAsync(Subscription subscription)
        {
            // Placeholder values are skipped because they are not real ARNs that Unsubscribe could
            // act on.
            if (subscription.SubscriptionArn != "PendingConfirmation" && subscription.SubscriptionArn != "Deleted")
            {
                var request = new UnsubscribeRequest
                {
                    SubscriptionArn = subscription.SubscriptionArn
                };

                var response = await client.UnsubscribeAsync(request);
            }
        }

        public async Task<bool> HasActiveSubscriptionsAsync()
        {
            var subscriptions = await GetSubscriptionsAsync();

            // Counts only confirmed subscriptions; pending and deleted ones do not make the topic
            // active.
            return subscriptions.Any(s => s.SubscriptionArn != "PendingConfirmation" && s.SubscriptionArn != "Deleted");
        }

        public async Task<bool> HasActiveEmailSubscription()
        {
            var subscriptions = await GetSubscriptionsAsync();
            // Unlike HasActiveSubscriptionsAsync, a pending email subscription counts here, since
            // only "Deleted" is excluded.
            var subscription = subscriptions.FirstOrDefault(s => s.Protocol == "email" && s.SubscriptionArn != "Deleted");

            return subscription != null;
        }

        public async Task<SubscribeResponse> SubscribeEmailAsync(string email)
        {
            return await SubscribeAsync(Name, email, "email");
        }

        public async Task<SubscribeResponse> SubscribeSMSAsync(string phoneNumber)
        {
            return await SubscribeAsync(Name, phoneNumber, "sms");
        }

        public async Task UnsubscribeAsync(string endpoint)
        {
            var subscriptions = await GetSubscriptionsAsync();
            // Matches on endpoint alone, across protocols and including deleted entries;
            // RemoveSubscriptionAsync then ignores placeholder ARNs.
            var subscription = subscriptions.FirstOrDefault(s => s.Endpoint == endpoint);

            if (subscription != null)
                await RemoveSubscriptionAsync(subscription);
        }

        public async Task UnsubscribeEmailAsync()
        {
            var subscriptions = await GetSubscriptionsAsync();
            // Removes only the first email subscription found; if it is pending, nothing is
            // unsubscribed.
            var subscription = subscriptions.FirstOrDefault(s => s.Protocol == "email" && s.SubscriptionArn != "Deleted");

            if (subscription != null)
                await RemoveSubscriptionAsync(subscription);
        }

        public async Task UnsubscribeSMSAsync()
        {
            var subscriptions = await GetSubscriptionsAsync();
            var subscription = subscriptions.FirstOrDefault(s => s.Protocol == "sms" && s.SubscriptionArn != "Deleted");

            if (subscription != null)
                await RemoveSubscriptionAsync(subscription);
        }

        public static void Print(string message) => AWSService.Print.SNS(message);


        private async Task<SubscribeResponse> SubscribeAsync(string topic, string endpoint, string protocol)
        {
            var subscriptions = await GetSubscriptionsAsync();
            // Any non-deleted subscription with the same endpoint, pending or confirmed and of any
            // protocol, blocks a new one and yields null, so callers must handle null.
            var existingSubscription = subscriptions.FirstOrDefault(s => s.Endpoint == endpoint && s.SubscriptionArn != "Deleted");

            if (existingSubscription != null)
                return null;

            var request = new SubscribeRequest
            {
                TopicArn = topic,
                Endpoint = endpoint,
                Protocol = protocol
            };

            return await client.SubscribeAsync(request);
        }
    }
}
