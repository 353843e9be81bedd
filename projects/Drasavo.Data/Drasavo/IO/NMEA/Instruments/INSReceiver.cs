/*
 * Receives NMEA traffic from an integrated navigation system and keeps the integrity and
 * plausibility flags from its NSR sentences. Every other recognised sentence is forwarded to a UDP
 * multicast group. Data arrives through the base receiver's Device, whose OnDataRecieved event
 * calls DataRecieved, and each message handled without error restarts the signal timeout.
 * HeadingReceiver reads IsActive, IntegrityHDG and PlausiblityHDG to decide whether to accept a
 * heading reading. ShutDown leaves the multicast group and closes the socket before the base
 * shutdown runs.
 */
using NMEA;
using Quamero.Data.IHO;
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Drasavo.IO.NMEA.Instruments
{
    public class INSReceiver : AbstractSignalTimeOutReceiver
    {
        UdpClient udpc = null;
        IPAddress ipAdd;

        public INSReceiver(string name, int signalTimeOut)
            : base(name, signalTimeOut, null, null, false)
        {
            Device.IsDuplex = true;
            Device.InitialiseConnection();
            Device.OnDataRecieved += new DataRecieved(DataRecieved);
            // The multicast address comes from RouterConfig, and IPAddress.Parse throws on a
            // malformed value, so the constructor fails. ipAdd is kept as the destination for
            // relayed sentences and is used again to leave the group at shutdown.
            udpc = new UdpClient();
            ipAdd = IPAddress.Parse(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress);
            udpc.JoinMulticastGroup(ipAdd);
        }

        /// <summary>
        /// Maps an NSR plausibility field. Exactly "A" gives Yes and exactly "V" gives No. Anything
        /// else, including an empty field or lower case, gives NotAvailable.
        /// </summary>
        public NSRPlausibility GetPlausiblity(string s)
        {
            NSRPlausibility plausibility;

            if (s == "A")
                plausibility = NSRPlausibility.Yes;
            else if (s == "V")
                plausibility = NSRPlausibility.No;
            else
                plausibility = NSRPlausibility.NotAvailable;

            return plausibility;
        }
        /// <summary>
        /// Maps an NSR integrity field: "P" gives Passed, "F" gives Failed and "D" gives Doubtuful.
        /// Any other value gives NotAvailable, and the comparison is case-sensitive.
        /// </summary>
        public NSRIngerity GetIntegrity(string s)
        {

            NSRIngerity integrity;

            if (s == "P")
                integrity = NSRIngerity.Passed;
            else if (s == "F")
                integrity = NSRIngerity.Failed;
            else if (s == "D")
                integrity = NSRIngerity.Doubtuful;
            else
                integrity = NSRIngerity.NotAvailable;

            return integrity;

        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// HeadingReceiver reads this property. While IsActive is true, it accepts a heading only
        /// when this is Passed and PlausiblityHDG is Yes.
        /// </summary>
        public NSRIngerity IntegrityHDG
        {
            get;
            private set;
        }

        public NSRPlausibility PlausiblityHDG
        {
            get;
            private set;
        }

        public NSRIngerity IntegrityGNSS
        {
            get;
            private set;
        }

        public NSRPlausibility PlausiblityGNSS
        {
            get;
            private set;
        }


        public NSRIngerity IntegrityLOG
        {
            get;
            private set;
        }

        public NSRPlausibility PlausiblityLOG
        {
            get;
            private set;
        }

        public NSRIngerity IntegrityVTG
        {
            get;
            private set;
        }

        public NSRPlausibility PlausiblityVTG
        {
            get;
            private set;
        }

        public NSRIngerity IntegrityDEPTH
        {
            get;
            private set;
        }

        public NSRPlausibility PlausiblityDEPTH
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by the first NSR sentence and never cleared in this class, so after one NSR the
        /// heading gate in HeadingReceiver stays on.
        /// </summary>
        public bool IsActive
        {
            get;
            private set;
        }



        private void DataRecieved(PortMessage msg)
        {
            try
            {
                // Unknown sentence types skip parsing and are not relayed.
                NmeaSensor nmeaType = NmeaHelper.AutoDetecNmeaMessageType(msg);
                bool relay = false;
                if (nmeaType != NmeaSensor.unKnown)
                {
                    // If Parse returns null or a field index is missing, the exception is caught
                    // below. In that case no relay is sent and ResetTimeOut is skipped for this
                    // message.
                    NMEAStandardSentence sentence = (NMEAStandardSentence) NMEAParser.Parse(msg.Message);
                    if (sentence.SentenceID == SentenceIdentifiers.NSR)
                    {
                           // The ten NSR fields come in integrity/plausibility pairs, in this
                           // order: heading, GNSS, log, VTG, depth.
                           IntegrityHDG  = GetIntegrity(Convert.ToString(sentence.parameters[0]));
                           PlausiblityHDG = GetPlausiblity(Convert.ToString(sentence.parameters[1]));        
                           IntegrityGNSS = GetIntegrity(Convert.ToString(sentence.parameters[2]));
                           PlausiblityGNSS =GetPlausiblity(Convert.ToString(sentence.parameters[3]));
                           IntegrityLOG= GetIntegrity(Convert.ToString(sentence.parameters[4]));
                           PlausiblityLOG = GetPlausiblity(Convert.ToString(sentence.parameters[5]));
                           IntegrityVTG = GetIntegrity(Convert.ToString(sentence.parameters[6]));
                           PlausiblityVTG  =GetPlausiblity(Convert.ToString(sentence.parameters[7]));
                           IntegrityDEPTH  = GetIntegrity(Convert.ToString(sentence.parameters[8]));
                           PlausiblityDEPTH  = GetPlausiblity(Convert.ToString(sentence.parameters[9]));

                        IsActive = true;
                    }
                    else
                    {
                        relay = true;
                    }
                }

                // This send runs once for each known non-NSR sentence.
                if (relay)
                {
                    // The detected NmeaSensor value is used directly as the UDP port, so each
                    // sensor type goes to its own port on the same multicast address.
                    IPEndPoint endpoint = new IPEndPoint(ipAdd, (int)nmeaType);
                    byte[] bytes = Encoding.UTF8.GetBytes(msg.Message);
                    udpc.Send(bytes, bytes.Length, endpoint);
                }
                ResetTimeOut();
            }
            catch (Exception e)
            {
                var eh = new Drasavo.Data.General.ExceptionHandler(e);
            }
        }

        /// <summary>
        /// This is used to cross the Unsubscribe event with the ShutDown kernel event(CallBack)
        /// </summary>
        public override void ShutDown()
        {
            udpc.DropMulticastGroup(ipAdd);
            udpc.Close();
            base.ShutDown();
        }


        /// <summary>
        /// Writes the sentence to the device, then wraps it with TagBlockHelper.Encode. When an IP
        /// router exists, the wrapped copy is also sent to the router's MISC channel.
        /// </summary>
        public void SendMessage(string strMsg)
        {
            Device.SendMessage(strMsg);
            var tbh = new Drasavo.IO.NMEA.IEC61162.TagBlockHelper();
            var msg = tbh.Encode(strMsg, true, "", "");
            if (InstrumentPanel.TheInstrumentPanel.NmeaIPRouter != null)
            {
                InstrumentPanel.TheInstrumentPanel.NmeaIPRouter.MISC.SendMessage(msg);
            }
        }



    }
}
