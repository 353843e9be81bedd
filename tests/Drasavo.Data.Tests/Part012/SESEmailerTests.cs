using Quamero.AWS.Core;
using System.Net.Mail;
using System.Reflection;
using Xunit;

namespace Drasavo.Data.Tests.Part012
{
    public class SESEmailerTests
    {
        // The mail server cannot be reached (nothing listens on the port): the results are
        // reported as not sent.
        [Fact]
        public void SendTrainingTestResults_ReturnsFalse_WhenTheServerCannotBeReached()
        {
            var emailer = new SESEmailer();
            // The client is built in the constructor; it is pointed at a local port with no server.
            var client = (SmtpClient)typeof(SESEmailer).GetField("smtpClient", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(emailer);
            client.Host = "127.0.0.1";
            client.Port = MotoServer.FreePort();
            var notification = new CourseCompletionNotification
            {
                course = "ECDIS generic",
                user = "A. Mate",
                company = "Example Shipping",
                vessel = "Example Star",
                date = "2024-01-01",
                email = "master@vessel.example"
            };

            Assert.False(emailer.SendTrainingTestResults(notification));
        }
    }
}
