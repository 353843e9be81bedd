/*
 * Reports integer counters to a syslog server over UDP. It sends once on construction and then
 * every 30 minutes, with each int property of IEC450Counters going out as its own informational
 * message. A repeating timer drives the sends, and ShutDown stops it.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA.IEC61162;
using SyslogNet.Client;
using SyslogNet.Client.Serialization;
using SyslogNet.Client.Transport;
using System;
using System.Reflection;
using Newtonsoft.Json;


namespace Drasavo.IO.NMEA.AlarmHandling
{
    ///<summary>Sends the IEC 450 counters periodically to a syslog server</summary>
    public class SysLogInterface : AlertHandlerBase, ISysLogInterface
    {
        /// <summary>
        /// 514 is the well-known syslog UDP port.
        /// </summary>
        public static int SYSLOG_PORT = 514;

        private int port;
        private string ipAddress;

        public System.Timers.Timer SysLogTimer { get; private set; }
        public bool IsRunning { get; set; }


        public SysLogInterface(string ipAddress, int port, AlarmPanel alarmPanel)
            : base ("SYSLOG", alarmPanel)
        {
            this.port = port;
            this.ipAddress = ipAddress;

            // 1,800,000 ms is 30 minutes. The first send happens at once, before the first tick.
            this.SysLogTimer = new System.Timers.Timer(1800000);
            this.SysLogTimer.Elapsed += new System.Timers.ElapsedEventHandler(SysLogTimer_Elapsed);
            this.SysLogTimer.AutoReset = true;
            this.SysLogTimer.Start();

            this.SendSysLog();
        }

        private void SysLogTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread. Stopping before the send and restarting
            // afterwards keeps sends from overlapping, and times the next send from the end of
            // this one.
            this.SysLogTimer.Stop();
            this.SendSysLog();
            this.SysLogTimer.Start();
        }

        private void SendSysLog()
        {

            try
            {                
                QuameroSysLog5424Serialiser serializer = new QuameroSysLog5424Serialiser();
                // Only properties of type System.Int32 are sent, one UDP message each, with text
                // such as "Name counter: 5". GetValue ignores its target argument for static
                // properties.
                var props = typeof(IEC450Counters).GetProperties();
                foreach (PropertyInfo prop in props)
                {
                    if (prop.PropertyType.FullName == "System.Int32")
                    {
                        int counter = (int)prop.GetValue(prop);
                        string counterString = prop.Name + " counter: " + counter;
                        var message = new SyslogMessage(Severity.Informational, "Quamero ECDIS", counterString);
                        var sender = new SyslogUdpSender(this.ipAddress, this.port);
                        sender.Send(message, serializer);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure ends the loop, so counters after the failing one are skipped until
                // the next tick.
                ExceptionHandler eh = new ExceptionHandler(ex, "SysLog");
            }

        }

        public void ShutDown()
        {
            try
            {
                if (SysLogTimer != null)
                {
                    // Stopping the timer prevents further ticks, but a send already running still
                    // completes.
                    SysLogTimer.Stop();
                }
                this.IsRunning = false;
            }
            catch (Exception ex)
            {
                ExceptionHandler eh = new ExceptionHandler(ex);
            }
        }
    }
}
