/*
 * Router fed by a UDP client or a UDP multicast client device. Constructors that take a multicast
 * server start routing at once; those that take a server address store it for Connect.
 */
using System;

namespace Drasavo.IO.NMEA
{
    public class NmeaUDPPRouter:AbstractIPRouter
    {
        public NmeaUDPPRouter(NmeaUDPClient nmeaUDPClient, NmeaUDPMultiCastServer nmeaUDPMultiCastServer)
        {
            IPClientDevice = nmeaUDPClient;
            NmeaUDPMultiCastServer = nmeaUDPMultiCastServer;
            Initialise();
        }

        /// <summary>
        /// Nothing starts here: AutoDetect must follow, and Connect then builds the server on this
        /// address.
        /// </summary>
        public NmeaUDPPRouter(NmeaUDPClient nmeaUDPClient, String serverIPaddress)
        {
            IPClientDevice = nmeaUDPClient;
            this.serverIPaddress = serverIPaddress;
        }
        public NmeaUDPPRouter(NmeaUDPMultiCastClientDevice nmeaUDPClient, String serverIPaddress)
        {
            IPClientDevice = nmeaUDPClient;
            this.serverIPaddress = serverIPaddress;
        }
        public NmeaUDPPRouter(NmeaUDPMultiCastClientDevice nmeaUDPClient, NmeaUDPMultiCastServer nmeaUDPMultiCastServer)
        {
            IPClientDevice = nmeaUDPClient;
            NmeaUDPMultiCastServer = nmeaUDPMultiCastServer;
            Initialise();
        }
    }
}
