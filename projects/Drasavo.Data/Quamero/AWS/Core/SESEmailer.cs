/*
 * Sends training-course completion emails through an SMTP client built once in the constructor,
 * then appends a line to a local text log for each send that succeeds. SendTrainingTestResults
 * picks the sender address and builds the subject and body from a CourseCompletionNotification. It
 * then hands the message to InternalSendEmail, which enables SSL and sends it. A send exception is
 * rethrown there and turned into a false result by the caller. IsValidEmail vets both the sender
 * and the recipient.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Configuration;

namespace Quamero.AWS.Core
{
    public class SESEmailer
    {
        public string ServerAddress { get; set; }
        public string UserName { get; set; }
        public string PassWord { get; set; }
        public string MailFrom { get; set; }
        public string MailTo { get; set; }

        /// <summary>
        /// Built once from the property values at construction time, so assigning ServerAddress,
        /// UserName or PassWord afterwards does not change the server or credentials this client
        /// uses.
        /// </summary>
        private readonly SmtpClient smtpClient;
        int port = 587;

        public SESEmailer()
        {
            this.ServerAddress = "email-smtp.eu-west-2.amazonaws.com";
            this.UserName = "YOUR_SES_SMTP_USERNAME";
            this.PassWord = "YOUR_SES_SMTP_PASSWORD";
            this.MailFrom = "update@training-mailer.example";
            smtpClient = new SmtpClient(ServerAddress, port);
            // SmtpClient.Timeout is in milliseconds, so 1800000 lets a single send run for up to
            // 30 minutes.
            smtpClient.Timeout = 1800000;
            smtpClient.Credentials = new NetworkCredential(UserName, PassWord);
        }

        /// <summary>
        /// Null or empty input returns true, not false, so callers in this class check
        /// IsNullOrEmpty themselves before relying on it. Any other address is valid exactly when
        /// the MailAddress constructor parses it without throwing.
        /// </summary>
        public static bool IsValidEmail(string address)
        {
            bool valid = true;

            if (!string.IsNullOrEmpty(address))
            {
                try
                {
                    MailAddress ma = new MailAddress(address);
                    valid = true;
                }
                catch
                {
                    valid = false;
                }
            }
            return valid;
        }
        /// <summary>
        /// Returns false when building or sending throws; an invalid or empty recipient skips
        /// sending and still returns true.
        /// </summary>
        public bool SendTrainingTestResults(CourseCompletionNotification notification)
        {

            string recipientEmail = notification.email;
            MailMessage m = new MailMessage();

            // The TrainingMailFrom app setting wins when it is present. A missing key falls back
            // to MailFrom, and a present but unparseable value also ends up using MailFrom in the
            // else branch. From is set outside the try, so an exception while building it reaches
            // the caller instead of producing false.
            string trainingMailFrom = ConfigurationManager.AppSettings["TrainingMailFrom"]?? MailFrom;
            bool mailSent = true;
            if (!string.IsNullOrEmpty(trainingMailFrom) && IsValidEmail(trainingMailFrom))
            {
                m.From = new MailAddress(trainingMailFrom);
            }
            else
            {
                m.From = new MailAddress(MailFrom);
            }

            // The recipient is added only when it parses. The same check inside the try means an
            // unusable recipient sends nothing and leaves mailSent true.
            if (!string.IsNullOrEmpty(recipientEmail) && IsValidEmail(recipientEmail))
            {
                m.To.Add(recipientEmail);  
            }
            try
            {
                if (!string.IsNullOrEmpty(recipientEmail) && IsValidEmail(recipientEmail))
                {
                    m.Headers.Add("Response", "Training Results");
                    m.Subject = string.Format("Training Course Completion: {0}, ({1})", notification.user, notification.vessel);
                    StringBuilder BodyBuilder = new StringBuilder();
                    BodyBuilder.AppendLine("Dear " + recipientEmail);
                    BodyBuilder.AppendLine(string.Empty);
                    BodyBuilder.AppendLine(string.Format("The training course has been completed for the following:"));
                    BodyBuilder.AppendLine(string.Empty);
                    BodyBuilder.AppendLine(notification.user + " has completed the " + notification.course + " on " + notification.date + ".");
                    BodyBuilder.AppendLine("Company name: " + notification.company + ", Vessel: " + notification.vessel + ".");
                    BodyBuilder.AppendLine(string.Empty);
                    // m.From formats as the chosen sender's address string, so the sign-off shows
                    // whichever sender was picked above.
                    BodyBuilder.AppendLine(string.Format("Regards, {0} ", m.From));
                    m.Body = BodyBuilder.ToString();
                    Console.WriteLine("Sending Training mail to" + recipientEmail + " from " + trainingMailFrom);
                    this.InternalSendEmail(m);
                    // Logged only after InternalSendEmail returns, which it does only when the
                    // send succeeded.
                    Log(notification);
                }
            }
            catch
            {
                mailSent = false;
            }
            finally
            {
                // Runs on success, on a skipped send and on failure alike, so the message is
                // always disposed.
                m.Dispose();
            }

            return mailSent;
        }
        /// <summary>
        /// Errors are written to the console and rethrown, so callers can tell a failed send from a
        /// sent one.
        /// </summary>
        private void InternalSendEmail(MailMessage msg)
        {
            try
            {
                // Set before each send, so the setting holds regardless of any earlier state of
                // the shared client.
                this.smtpClient.EnableSsl = true;
                this.smtpClient.Send(msg);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Appends one tab-separated line to CourseCompletionNotification.txt in the current
        /// directory: a timestamp as yyyy/MM/dd HH:mm, then company, course, user and email. It
        /// reads the whole file and writes it back with the new line added. Any error is swallowed,
        /// so logging cannot turn a sent mail into a false result.
        /// </summary>
        void Log(CourseCompletionNotification notification)
        {
            try
            {
                var filename = Path.Combine(Environment.CurrentDirectory, "CourseCompletionNotification.txt");
                var log = string.Empty;
                if (File.Exists(filename))
                {
                    log = File.ReadAllText(filename);
                }
                log = log + Environment.NewLine + (DateTime.Now.ToString("yyyy/MM/dd HH:mm")) + "\t" +  notification.company + "\t" + notification.course + "\t" + notification.user + "\t" + notification.email;
                File.WriteAllText(filename, log);
            }
            catch
            {

            }
        }
    }
    /// <summary>
    /// Plain data carrier whose string fields feed the subject, the body and the log line, with
    /// email used as the recipient address.
    /// </summary>
    public class CourseCompletionNotification
    {
        public string course { get; set; }
        public string user { get; set; }
        public string company { get; set; }
        public string vessel { get; set; }
        public string date { get; set; }
        public string email { get; set; }
    }
}
