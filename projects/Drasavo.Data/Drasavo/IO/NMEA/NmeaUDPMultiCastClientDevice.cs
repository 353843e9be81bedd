using System;
using System.Text;
using System.Threading;
using Drasavo.Data.General;

using System.Net;
using System.Net.Sockets;
using Drasavo.IO.NMEA.IEC61162;

namespace Drasavo.IO.NMEA
{

    /// <summary>
    /// Receives datagrams from a multicast group, optionally decoding IEC 61162 tag blocks, and
    /// sends to the group.
    /// </summary>
    public class NmeaUDPMultiCastClientDevice : AbstractUDPDevice
    {
        bool useIEC61162TagBlocks = false;
        public NmeaUDPMultiCastClientDevice(string ipAddress, int port, int interval = 1000, bool useIEC61162TagBlocks = false)
          : base(ipAddress, port, interval)
        {
            this.useIEC61162TagBlocks = useIEC61162TagBlocks;
        }

        public bool IsDuplex { get; set; }

        public override void Close()
        {
            try
            {
                isRunning = false;

                if (udpc != null && udpc.Available > 0)
                {
                    //ensure all data is sent!
                    Thread.Sleep(this.interval);
                }


            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);

            }
        }

        public override void SendMessage(string msg)
        {

            if (udpc != null)
            {
                try
                {
                    byte[] sendbytes = Encoding.UTF8.GetBytes(msg);
                    IPEndPoint ep = new IPEndPoint(ipAdd, port);
                    udpc.Send(sendbytes, sendbytes.Length, ep);
                    // In duplex mode each message is also sent to port + 1; with port 10110 it
                    // goes to 10110 and 10111.
                    if (IsDuplex)
                    {
                        ep = new IPEndPoint(ipAdd, port + 1);
                        udpc.Send(sendbytes, sendbytes.Length, ep);
                    }

                }
                catch (Exception ex)
                {
                    new ExceptionHandler(ex);
                }
            }
        }

        public override void InitialiseConnection()
        {
            try
            {
                Close();
                EndPreviousCycle();
                udpc = new UdpClient();
                ipAdd = IPAddress.Parse(ipAddress);
                // Address reuse is enabled before Bind; ReuseAddress has effect only if set before
                // binding, so several listeners can share the port. The group is joined once the
                // socket is bound.
                udpc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                udpc.ExclusiveAddressUse = false;
                IPEndPoint endpoint = new IPEndPoint(IPAddress.Any, port);
                //bind to endpoint
                if (udpc.Client != null)
                {
                    udpc.Client.Bind(endpoint);
                }
                udpc.JoinMulticastGroup(ipAdd);
                // Set before the thread starts, so a Close straight after this still ends it.
                isRunning = true;
                t = new Thread(new ThreadStart(ThreadCycle));
                t.Start();
            }
            catch (Exception ex)
            {
                // A client bound before a failed join is replaced by an unbound one, so no socket
                // that nothing reads holds the port.
                if (udpc != null)
                {
                    udpc.Close();
                    udpc = new UdpClient();
                }
                new ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// The background thread that handles the receiving 
        /// </summary>
        protected virtual void ThreadCycle()
        {
            while (isRunning)
            {
                try
                {
                    IPEndPoint endpoint = null;

                    //data was coming in
                    while (udpc != null && udpc.Available > 0)
                    {
                        byte[] data = udpc.Receive(ref endpoint);

                        ProcessData(data);
                    }

                    //wait for a while so messages can build up if server is too fast
                    Thread.Sleep(interval);
                }
                catch (Exception ex)
                {
                    string data = string.Format("Error on Multicast UDP port {0}, Error:{1}", port, ex.Message);
                    new ExceptionHandler(ex, data);
                    // A receive error rebuilds and rejoins the socket and starts another receive
                    // thread.
                    InitialiseConnection();
                    return;
                }
            }
            //if it was closed then do one closing off!
            try
            {
                if (udpc != null)
                {
                    udpc.DropMulticastGroup(ipAdd);
                    udpc.Close();
                    udpc.Dispose();
                    udpc = null;
                }
            }
            catch (Exception ex)
            {
                new ExceptionHandler(ex);
            }
        }

        public static readonly string SentenceEndDelimiter = "\r\n";
        public static readonly char SentenceStartDelimiter = '$';
        public static readonly char SentenceStartDelimiterAis = '!';
        public static readonly char CheckSumFieldDelimiter = '*';

        /// <summary>
        /// Keeps one sentence from the first '$', or from the first '!' if there is no '$', up to
        /// two characters after '*', and ends it with "\r\n".
        /// </summary>
        private string CleanMessage(string msg)
        {
            string message = string.Empty;

            try
            {
                // A '$' anywhere in the data wins over an earlier '!', so "!AIVDM...$GP..." starts
                // at the '$'.
                int start = msg.IndexOf(SentenceStartDelimiter) >= 0 ? msg.IndexOf(SentenceStartDelimiter) : msg.IndexOf(SentenceStartDelimiterAis);

                if (start >= 0)
                {
                    // Searches for '*' from the start of the data, not from the sentence start.
                    int checksumstart = msg.IndexOf(CheckSumFieldDelimiter);
                    if (checksumstart > -1)
                    {
                        //maximum length will be start of chechsum + 2 charachters
                        checksumstart = checksumstart + 3;
                    }
                    else
                    {
                        checksumstart = msg.Length;
                    }

                    // If a '*' comes before the start character, the rest of the data is kept.
                    int messagelength = checksumstart > start ? checksumstart - start : msg.Length - start;

                    message = msg.Substring(start, messagelength).Trim();

                    if (!message.EndsWith(SentenceEndDelimiter))
                    {
                        message += SentenceEndDelimiter;
                    }
                }
            }
            catch { }
            return message;
        }

        /// <summary>
        /// Processes the message and returns a message which only contains the NMEA message when using IEC61162 compliant messaging
        /// and passes on the NMEA data in an IEC-61162-Tag-Block as a sub class
        /// </summary>
        /// <param name="data">The data.</param>
        protected void ProcessData(byte[] data)
        {
            string message = Encoding.UTF8.GetString(data);

            PortMessage portMessage = new PortMessage();
            portMessage.Port = port.ToString();
            //UDP servers send single sentences always with \r\n regardless of whether or not you 
            //decide to use UI-68+ standard or not.
            if (useIEC61162TagBlocks)
            {
                // In tag-block mode only the three known headers produce a message; anything else
                // is counted and dropped.
                if (message.StartsWith(HeaderToken.RaUdP.ToString()))
                {
                    //we deal with an ALR message.                    
                    portMessage.Message = message;
                }
                else if (message.StartsWith(HeaderToken.RrUdP.ToString()))
                {
                    //we deal with an ALR acknowledgement message.                    
                    portMessage.Message = message;
                }
                else if (message.StartsWith(HeaderToken.UdPbC.ToString()))
                {
                    //we deal with an NMEA sentence format supporting the IEC 61162 format.                    
                    portMessage.TagBlock = new TagBlockHelper();
                    // If the tag block fails to decode, the message is empty and no event is
                    // raised.
                    if (portMessage.TagBlock.TryDecode(message, Constants.SrcID))
                    {
                        //we found a match, NMEA message stored in the NMEA property of the tag block.
                        portMessage.Message = portMessage.TagBlock.NMEA;
                    }
                    else
                    {
                        portMessage.Message = string.Empty;
                    }
                }
                else
                {
                    //we don't understan this!                    
                    IEC450Counters.IncNoHeaderCount();
                }
            }
            else
            {
                /// I noticed that we may receive more than one message so we need to clean it.
                portMessage.Message = CleanMessage(message);
            }
            //now trigger the message
            if (!string.IsNullOrEmpty(portMessage.Message))
            {
                if (OnDataRecieved != null)
                {
                    OnDataRecieved.Invoke(portMessage);
                }
                if (OnSenderDataReceived != null)
                {
                    OnSenderDataReceived.Invoke(this, portMessage);
                }
            }

        }
    }
}
