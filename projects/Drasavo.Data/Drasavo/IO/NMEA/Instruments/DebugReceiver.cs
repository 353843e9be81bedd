/*
 * Captures trace output for display and to a file: StartUp adds a CustomTraceListener and a
 * file-backed TextWriterTraceListener to the global Trace listeners, then starts a thread that
 * hands the newest 100 messages to OnProcessMessages every two seconds. ShutDown clears IsRunning
 * so the loop ends after its current sleep, then closes and disposes both listeners.
 */
namespace Drasavo.IO.NMEA.Instruments
{
    #region Using Directives

    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    #endregion

    /// <summary>
    /// </summary>
    public class DebugReceiver
    {
        /// <summary>
        /// </summary>
        public ProcessMessages OnProcessMessages;

        /// <summary>
        /// </summary>
        public DebugReceiver()
        {
        }

        /// <summary>
        /// </summary>
        public TextWriterTraceListener TextWriterTraceListener { get; private set; }

        /// <summary>
        /// </summary>
        public CustomTraceListener CustomTraceListener { get; private set; }

        /// <summary>
        /// </summary>
        public Thread Thread { get; private set; }

        /// <summary>
        /// </summary>
        public bool IsRunning { get; private set; }

        /// <summary>
        /// Start Up
        /// </summary>
        /// <param name="fileName">File Path</param>
        public void StartUp(string fileName)
        {
            // The custom listener must exist before the thread starts, because ThreadCycle reads
            // from it on each pass.
            this.CustomTraceListener = new CustomTraceListener();
            Trace.Listeners.Add(this.CustomTraceListener);
            // File.CreateText overwrites any existing file at that path.
            this.TextWriterTraceListener = new TextWriterTraceListener(File.CreateText(fileName));
            Trace.Listeners.Add(this.TextWriterTraceListener);
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // ShutDown stops the loop.
            this.Thread = new Thread(this.ThreadCycle); 
            this.Thread.Start();
        }

        /// <summary>
        /// Shut Down
        /// </summary>
        public void ShutDown()
        {
            this.IsRunning = false;
            if (this.CustomTraceListener != null)
            {
                this.CustomTraceListener.Close();
                this.CustomTraceListener.Dispose();
            }
            if (this.TextWriterTraceListener != null)
            {
                this.TextWriterTraceListener.Close();
                this.TextWriterTraceListener.Dispose();
            }
        }

        /// <summary>
        /// </summary>
        private void ThreadCycle()
        {
            this.IsRunning = true;
            while (this.IsRunning)
            {
                if (this.OnProcessMessages != null)
                {
                    // ToString returns the whole trimmed window, not just new messages, so the
                    // same lines can be passed to the handler again on later cycles.
                    var text = this.CustomTraceListener.ToString();
                    this.OnProcessMessages(text);
                }

                Thread.Sleep(2000);
            }
        }
    }
}
