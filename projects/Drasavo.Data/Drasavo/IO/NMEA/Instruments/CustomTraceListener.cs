/*
 * Collects trace output in a thread-safe queue and, when ToString is called, trims it to the
 * newest 100 entries and returns them one per line. Write and WriteLine both enqueue, so each call
 * becomes one entry whether or not it asked for a newline.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// </summary>
    public class CustomTraceListener : TraceListener
    {
        /// <summary>
        /// </summary>
        public ConcurrentQueue<string> MessageQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// </summary>
        /// <param name="message">
        /// </param>
        public override void Write(string message)
        {
            this.MessageQueue.Enqueue(message);
        }

        /// <summary>
        /// </summary>
        /// <param name="message">
        /// </param>
        public override void WriteLine(string message)
        {
            this.Write(message);
        }

        /// <summary>
        /// </summary>
        /// <returns>
        /// </returns>
        public override string ToString()
        {
            // Trimming only happens here, so the queue can grow past 100 between reads.
            this.Trim(this.MessageQueue);
            var sb = new StringBuilder();
            foreach (var message in this.MessageQueue)
            {
                sb.AppendLine(message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// </summary>
        /// <param name="q">
        /// </param>
        private void Trim(ConcurrentQueue<string> q)
        {
            // Oldest entries leave first: with 130 queued, 30 are removed and the newest 100
            // remain.
            while (q.Count() > 100)
            {
                string d;
                q.TryDequeue(out d);
            }
        }
    }
}
