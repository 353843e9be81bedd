/*
 * Router fed by a TCP client. Given a multicast server, it starts routing at once; given a server
 * address, it waits for AutoDetect and Connect.
 */
namespace Drasavo.IO.NMEA
{
    public class NmeaTCPRouter:AbstractIPRouter
    {
        public NmeaTCPRouter(NmeaTCPClient nmeaTCPClient, NmeaUDPMultiCastServer nmeaUDPMultiCastServer)
        {
            IPClientDevice = nmeaTCPClient;
            NmeaUDPMultiCastServer = nmeaUDPMultiCastServer;
            Initialise();
        }

        public NmeaTCPRouter(NmeaTCPClient nmeaTCPClient, string serverIPaddress)
        {
            IPClientDevice = nmeaTCPClient;
            this.serverIPaddress = serverIPaddress;
        }
    }
}
