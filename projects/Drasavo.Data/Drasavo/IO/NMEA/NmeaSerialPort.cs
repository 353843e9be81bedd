using Drasavo.Data.General;
using System;
using System.Diagnostics;
using System.IO.Ports;

namespace Drasavo.IO.NMEA
{
    /// <summary>
    /// Wraps a SerialPort that is opened in the constructor; an open failure is only reported, so
    /// callers check IsOpen.
    /// </summary>
    public class NmeaSerialPort
    {
        /// <summary>
        /// Read timeout in milliseconds used during detection, so a silent port fails a read after
        /// 1.5 seconds instead of blocking.
        /// </summary>
        const int ReadTicks = 1500;

        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaSerialPort" /> class.
        /// </summary>
        /// <param name="serialPort">The serial port.</param>
        public NmeaSerialPort(SerialPort serialPort)
        {
            this.SerialPort = serialPort;
            try
            {
                //open the port for reading
                serialPort.Open();
            }
            catch (Exception ex)
            {
                string data = string.Format("Error opening serial port Error:{0}", ex.Message);
                new ExceptionHandler(ex, data);
            }
        }

        public SerialPort SerialPort { get; private set; }

        /// <summary>
        /// Gets or sets the on update.
        /// </summary>
        /// <value>
        /// The on update.
        /// </value>
        public Action OnUpdate { get; set; }

        /// <summary>
        /// Sends the message adding new line to the end
        /// </summary>
        /// <param name="strMessage">The string message.</param>
        public void SendMessage(string strMessage)
        {
            try
            {
                if (SerialPort.IsOpen)
                {
                    SerialPort.WriteLine(strMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns one line ending in Environment.NewLine, or an empty string if the port is closed
        /// or the read fails.
        /// </summary>
        public string GetMessage()
        {
            string message = string.Empty;
            try
            {
                if (SerialPort.IsOpen)
                {
                    message = SerialPort.ReadLine();
                }
                // Stray carriage returns are removed before a single newline is added, so a "\r\n"
                // line comes out with exactly one line ending.
                message = message.Trim("\r".ToCharArray());
                if (!message.EndsWith(Environment.NewLine))
                {
                    message += Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                string data = string.Format("Error reading {0} Error:{1}", SerialPort.PortName, ex.Message);
                new ExceptionHandler(ex, data);
            }
            return message;
        }


        /// <summary>
        /// Close the serial port
        /// </summary>
        public void Close()
        {
            if (this.SerialPort != null)
            {
                SerialPort.Close();
                SerialPort.Dispose();
            }
        }

        private void DoUpdate()
        {
            if (OnUpdate != null)
            {
                OnUpdate.Invoke();
            }
        }

        public bool AutoDetectComplete
        {
            get;
            private set;
        }

        /// <summary>
        /// Tries the current baud rate first, then every BaudRate enum value once; the loop ends
        /// after the first pass whatever the result.
        /// </summary>
        public NmeaSensor AutoDetect()
        {

            this.AutoDetectComplete = false;
            //very important!
            SerialPort.ReadTimeout = ReadTicks;
            NmeaSensor nmeaSensor = NmeaSensor.unKnown;
            int count = 0;
            while (!AutoDetectComplete)
            {
                // Limits the search to one pass; with count at 1 the loop is marked complete and
                // leaves.
                if (count > 0)
                {
                    AutoDetectComplete = true;
                    break;
                }

                nmeaSensor = TestRead();
                if (nmeaSensor != NmeaSensor.unKnown)
                {
                    AutoDetectComplete = true;
                    break;
                }
                else
                {
                    // This is the last chance method of trying different connections for now 
                    // if BroadCast is stil set to 4800 default and the user sets a Signal and it runs on 4800 without our knowledge 
                    // we will always set the answer to unknown no matter what
                    // NOTE: currently implemented to only run once on auto detect

                    var values = Enum.GetValues(typeof(BaudRate));
                    foreach (var val in values)
                    {
                        // Changes the open port's baud rate in place; on failure the port stays at
                        // the last enum value tried.
                        SerialPort.BaudRate = (int)val; //set baud rate 
                        nmeaSensor = TestRead(); //test baud rate
                        if (nmeaSensor != NmeaSensor.unKnown) //if we found it then end loop 
                        {
                            AutoDetectComplete = true;
                            break;
                        }
                    }
                }
                count++;
            }
            return nmeaSensor;
        }

        /// <summary>
        /// Tests the read.
        /// </summary>
        /// <returns>NmeaSensor</returns>
        private NmeaSensor TestRead()
        {
            // Standard sentences start with '$' and AIS sentences with '!'; AIS is tried only if
            // no '$' sentence is recognised.
            NmeaSensor mType = TestRead("$");
            if (mType != NmeaSensor.unKnown)
            {
                return mType;
            }
            mType = TestRead("!");
            return mType;
        }

        /// <summary>
        /// Tests the read.
        /// </summary>
        /// <param name="startsWith">The starts with.</param>
        /// <returns></returns>
        private NmeaSensor TestRead(string startsWith)
        {
            NmeaSensor autoDetectMessageType = NmeaSensor.unKnown;
            NmeaSensor autoDetectMessageType2 = NmeaSensor.unKnown;

            try
            {
                Trace.WriteLine(string.Format("Auto detect serial port {0}  baud = {1} ", this.SerialPort.PortName, this.SerialPort.BaudRate));

                // Input buffered at an earlier baud rate is discarded so the test reads only data
                // received at the current setting.
                SerialPort.DiscardInBuffer();
                SerialPort.DiscardOutBuffer();
                // Reads up to the start character, dropping a partial sentence; ReadTo removes the
                // character, so it is put back in front of the message.
                string ignore = SerialPort.ReadTo(startsWith);
                Trace.Write("Discard " + ignore);
                string message = startsWith + GetMessage();
                if (!message.EndsWith("\r\n"))
                {
                    message += "\r\n";
                }
                //now get the first message
                if (!string.IsNullOrEmpty(message))
                {
                    Trace.Write("Detect " + message);
                    autoDetectMessageType = new NmeaHelper().AutoDetecNmeaMessageType(message);

                }
                // Reads up to five more lines; if a recognised type differs from the first, the
                // port carries several sentence types and is reported as MultiPlex.
                if (autoDetectMessageType != NmeaSensor.unKnown)
                {
                    for (int i = 1; i <= 5; i++)
                    {
                        message = GetMessage();
                        if (!string.IsNullOrEmpty(message))
                        {
                            //now we test a few lines to see if they change
                            autoDetectMessageType2 = new NmeaHelper().AutoDetecNmeaMessageType(message);
                            if (autoDetectMessageType2 != NmeaSensor.unKnown && autoDetectMessageType != autoDetectMessageType2)
                            {
                                autoDetectMessageType = NmeaSensor.MultiPlex;
                                break;
                            }
                        }
                    }
                }
            }
            catch { }
            return autoDetectMessageType;
        }
    }
}
