/*
 * Routes NMEA traffic from configured IP sources, and from fixed IEC 61162-450 multicast groups,
 * onto a single router multicast address. The integer value of each NmeaSensor doubles as the
 * destination port. StartRouter shuts everything down, then opens the shared send socket and nine
 * listener endpoints through InitialiseConnection. It then builds one client-plus-server router
 * per configuration item into IPRouterList. AddRouting builds a router outside that path; when the
 * router reports auto-connect completion, AddRoutingComplete adds it, starts its sensor and
 * rewrites the saved configuration from IPRouterList through SaveConfig. OnUpdate fires after each
 * structural change, and ShutDown closes all routers and endpoints and detaches the
 * network-availability handler.
 */
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.Data.IHO;
using Drasavo.IO.NMEA.DataModel;
using Drasavo.IO.NMEA.IEC61162;
using Drasavo.IO.NMEA.Instruments;
using NMEA;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Drasavo.IO.NMEA
{
    public class NmeaIPRouter
    {
        #region Members

        #region Router

        /// <summary>
        /// Classifies incoming sentences in DataRecieved; its GenericNmeaIgnore list is assigned in
        /// the constructor only when a global instrument panel exists.
        /// </summary>
        private readonly NmeaHelper helper;
        /// <summary>
        /// Fixed at construction. When true, routes use the immediate client variants with a 5000
        /// timeout instead of 1000, and StartRouter's UDP servers wait 50 instead of 1000.
        /// </summary>
        private readonly bool immediateMode;

        #endregion Router

        #region Legacy UDP

        /// <summary>
        /// Shared send socket for the endpoint handlers, which resend through it to ipAdd, so both
        /// must be set by InitialiseConnection before any endpoint delivers data.
        /// </summary>
        private UdpClient udpc;
        private IPAddress ipAdd;

        #endregion Legacy UDP

        #endregion Members

        #region Properties

        #region Router Config

        /// <summary>
        /// Set by StartRouter; SaveConfig, AddRouting and the network-availability handler all
        /// dereference it, so they expect StartRouter to have run.
        /// </summary>
        public RouterConfig RouterConfig { get; private set; }

        #endregion Router Config

        #region General

        /// <summary>
        /// Raised at the end of AddRoutingComplete with the router's detected sensor, after the
        /// configuration has been saved.
        /// </summary>
        public OnSensorDetected OnSensorDetected { get; set; }

        public Action OnUpdate { get; set; }

        public Action OnAddComplete { get; set; }

        #endregion General

        #region Special endpoints

        #region IEC 61162 - 450

        /// <summary>
        /// Listener endpoints opened by InitialiseConnection: MISC, TGTD, SATD and NAVD forward
        /// through DataRecieved, BAM1/BAM2 and CAM1/CAM2 through their own handlers, and SRP only
        /// answers requests; ShutDown closes them and network recovery reopens them.
        /// </summary>
        public NmeaUDPMultiCastClientDevice MISC { get; private set; }
        public NmeaUDPMultiCastClientDevice TGTD { get; private set; }
        public NmeaUDPMultiCastClientDevice SATD { get; private set; }
        public NmeaUDPMultiCastClientDevice NAVD { get; private set; }
        public NmeaUDPMultiCastClientDevice BAM1 { get; private set; }
        public NmeaUDPMultiCastClientDevice BAM2 { get; private set; }
        public NmeaUDPMultiCastClientDevice CAM1 { get; private set; }
        public NmeaUDPMultiCastClientDevice CAM2 { get; private set; }
        public NmeaUDPMultiCastClientDevice SRP { get; private set; }

        #endregion IEC 61162 - 450

        #endregion Special endpoints

        #region Router PortDevices

        /// <summary>
        /// Active routers, each pairing an input client with a multicast server; SaveConfig writes
        /// the configuration back from this list, so its contents are what persists.
        /// </summary>
        public List<IIpRouter> IPRouterList { get; private set; }

        #endregion Router PortDevices

        #endregion Properties

        #region Constructor

        /// <summary>
        /// immediateMode cannot change later; RouterConfig stays null until StartRouter is called.
        /// </summary>
        public NmeaIPRouter(bool immediateMode = false)
        {
            IPRouterList = new List<IIpRouter>();
            helper = new NmeaHelper(null);
            this.immediateMode = immediateMode;

            if (InstrumentPanel.TheInstrumentPanel != null)
                helper.GenericNmeaIgnore = InstrumentPanel.TheInstrumentPanel.RouterConfig.GenericNmeaIgnoreList;
        }

        #endregion Constructor

        #region Start

        /// <summary>
        /// Can be called repeatedly: ShutDown first closes the previous routers and endpoints and
        /// removes the network handler, so the += below does not stack a second subscription.
        /// </summary>
        public void StartRouter(RouterConfig routerConfig)
        {
            ShutDown();

            // Assigned before InitialiseConnection so that the BAM and CAM endpoints take their
            // addresses from this configuration rather than the fixed defaults.
            RouterConfig = routerConfig;

            InitialiseConnection(routerConfig.MulticastAddress);
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            // Cleared only after ShutDown has closed the old routers, which it finds through this
            // list.
            IPRouterList.Clear();

            #region add configured endpoints

            foreach (NmeaIPRoutingConfigItem udpItem in RouterConfig.NmeaIPRoutingConfigCollection.Select(udpItem => udpItem))
            {
                #region UDP

                if (udpItem.IPProtocol == IPProtocol.UDP)
                {
                    // Server wait time is 50 in immediate mode and 1000 otherwise; TCP routes
                    // below always use 1000.
                    int routerAwaitTime = immediateMode ?
                                          50 :
                                          1000;

                    // if mutlicast
                    if (udpItem.Address.StartsWith("239."))
                    {
                        // Only the address text is tested: any address starting with 239. takes
                        // this multicast branch, anything else the unicast client branch.
                        NmeaUDPMultiCastClientDevice cd = immediateMode ?
                                                   new NmeaUDPMultiCastImmediateDevice(udpItem.Address, udpItem.Port, 5000, false) :
                                                   new NmeaUDPMultiCastClientDevice(udpItem.Address, udpItem.Port, 1000, false);

                        cd.InitialiseConnection();
                        // The server publishes on the router's multicast address, using the sensor
                        // mapping's integer value as its port; this is how SaveConfig later
                        // recovers the mapping from the server port.
                        NmeaUDPMultiCastServer sd = new NmeaUDPMultiCastServer(RouterConfig.MulticastAddress, (int) udpItem.SensorMapping, routerAwaitTime);
                        sd.InitialiseConnection();
                        NmeaUDPPRouter router = new NmeaUDPPRouter(cd, sd);

                        // Records the mapping as a known sensor; TryAdd leaves an existing entry
                        // unchanged, so a duplicate mapping does not throw.
                        NmeaHelper.FoundSensorList.TryAdd(udpItem.SensorMapping, udpItem.SensorMapping);

                        IPRouterList.Add(router);
                    }
                    else
                    {
                        // Non-multicast UDP addresses use a plain UDP client, with the same
                        // immediate-mode timeout choice.
                        NmeaUDPClient cd = immediateMode ?
                                           new NmeaUDPImmediateClient(udpItem.Address, udpItem.Port, 5000) :
                                           new NmeaUDPClient(udpItem.Address, udpItem.Port, 1000);

                        cd.InitialiseConnection();
                        NmeaUDPMultiCastServer sd = new NmeaUDPMultiCastServer(RouterConfig.MulticastAddress, (int)udpItem.SensorMapping, routerAwaitTime);
                        sd.InitialiseConnection();
                        NmeaUDPPRouter router = new NmeaUDPPRouter(cd, sd);

                        NmeaHelper.FoundSensorList.TryAdd(udpItem.SensorMapping, udpItem.SensorMapping);

                        IPRouterList.Add(router);
                    }
                }

                #endregion UDP

                #region TCP

                else if (udpItem.IPProtocol == IPProtocol.TCP)
                {
                    // TCP routes ignore immediateMode, use 1000 for both client timeout and server
                    // wait, and are not added to FoundSensorList.
                    NmeaTCPClient cd = new NmeaTCPClient(udpItem.Address, udpItem.Port, 1000);
                    cd.InitialiseConnection();
                    NmeaUDPMultiCastServer sd = new NmeaUDPMultiCastServer(RouterConfig.MulticastAddress, (int)udpItem.SensorMapping, 1000);
                    sd.InitialiseConnection();
                    NmeaTCPRouter router = new NmeaTCPRouter(cd, sd);
                    IPRouterList.Add(router);
                }

                #endregion TCP

                // Runs once per configuration item, so N items send N SRP messages and raise
                // OnUpdate N times; an empty collection sends none and raises only the update from
                // ShutDown.
                new SRPMessage().SendSRP();
                DoUpdate();
            }

            #endregion add configured endpoints
        }

        #endregion Start

        #region Initialize

        /// <summary>
        /// Initialise special endpoints
        /// </summary>
        public void InitialiseConnection(string multicastAddress)
        {
            // create connection
            try
            {
                // The send socket is created and joined to the router group before any listener is
                // opened, because the listeners' handlers send through udpc to ipAdd.
                udpc = new UdpClient();
                // An unparsable multicastAddress throws here, so the catch below reports it and
                // none of the endpoints are created.
                ipAdd = IPAddress.Parse(multicastAddress);
                udpc.JoinMulticastGroup(ipAdd);

                // Each endpoint is constructed and given its handler before InitialiseConnection
                // opens it.
                MISC = new NmeaUDPMultiCastClientDevice("239.192.0.1", (int)IEC61162_450_Ports.MISC, 1000, true);
                MISC.OnDataRecieved += DataRecieved;
                MISC.InitialiseConnection();
                TGTD = new NmeaUDPMultiCastClientDevice("239.192.0.2", (int)IEC61162_450_Ports.TGTD, 1000, true);
                TGTD.OnDataRecieved += DataRecieved;
                TGTD.InitialiseConnection();
                SATD = new NmeaUDPMultiCastClientDevice("239.192.0.3", (int)IEC61162_450_Ports.SATD, 1000, true);
                SATD.OnDataRecieved += DataRecieved;
                SATD.InitialiseConnection();
                NAVD = new NmeaUDPMultiCastClientDevice("239.192.0.4", (int)IEC61162_450_Ports.NAVD, 1000, true);
                NAVD.OnDataRecieved += DataRecieved;
                NAVD.InitialiseConnection();
                // SRP traffic is answered in SRPDataRecieved instead of being forwarded.
                SRP = new NmeaUDPMultiCastClientDevice("239.192.0.56", (int)IEC61162_450_Ports.SRP, 1000, true);
                SRP.OnDataRecieved += SRPDataRecieved;
                SRP.InitialiseConnection();

                // StartRouter and network recovery reach this with a configuration set; a direct
                // call before StartRouter falls back to the fixed group addresses below.
                if (RouterConfig != null)
                {
                    BAM1 = new NmeaUDPMultiCastClientDevice(RouterConfig.BAM1_IEC_61162_450_IPAddress, (int)IEC61162_450_Ports.BAM1, 1000, true);
                    BAM1.OnDataRecieved += BAMDataRecieved;
                    BAM1.InitialiseConnection();
                    BAM2 = new NmeaUDPMultiCastClientDevice(RouterConfig.BAM2_IEC_61162_450_IPAddress, (int)IEC61162_450_Ports.BAM2, 1000, true);
                    BAM2.OnDataRecieved += BAMDataRecieved;
                    BAM2.InitialiseConnection();
                    CAM1 = new NmeaUDPMultiCastClientDevice(RouterConfig.CAM1_IEC_61162_450_IPAddress, (int)IEC61162_450_Ports.CAM1, 1000, true);
                    CAM1.OnDataRecieved += CAMDataRecieved;
                    CAM1.InitialiseConnection();
                    CAM2 = new NmeaUDPMultiCastClientDevice(RouterConfig.CAM2_IEC_61162_450_IPAddress, (int)IEC61162_450_Ports.CAM2, 1000, true);
                    CAM2.OnDataRecieved += CAMDataRecieved;
                    CAM2.InitialiseConnection();
                }
                else
                {
                    BAM1 = new NmeaUDPMultiCastClientDevice("239.192.0.17", (int)IEC61162_450_Ports.BAM1, 1000, true);
                    BAM1.OnDataRecieved += BAMDataRecieved;
                    BAM1.InitialiseConnection();
                    BAM2 = new NmeaUDPMultiCastClientDevice("239.192.0.18", (int)IEC61162_450_Ports.BAM2, 1000, true);
                    BAM2.OnDataRecieved += BAMDataRecieved;
                    BAM2.InitialiseConnection();
                    CAM1 = new NmeaUDPMultiCastClientDevice("239.192.0.19", (int)IEC61162_450_Ports.CAM1, 1000, true);
                    CAM1.OnDataRecieved += CAMDataRecieved;
                    CAM1.InitialiseConnection();
                    CAM2 = new NmeaUDPMultiCastClientDevice("239.192.0.20", (int)IEC61162_450_Ports.CAM2, 1000, true);
                    CAM2.OnDataRecieved += CAMDataRecieved;
                    CAM2.InitialiseConnection();
                }
            }
            catch (Exception e)
            {
                // A failure stops the remaining endpoints from being created; those already opened
                // stay open until the next ShutDown or network recovery closes them.
                new ExceptionHandler(e, "IP Router");
            }
        }

        /// <summary>
        /// Subscribed only by StartRouter, so RouterConfig is already set when this runs. On
        /// regaining the network it closes the send socket and every endpoint, then reopens them
        /// all; losing the network does nothing.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                if (udpc != null)
                    udpc.Close();
                foreach (NmeaUDPMultiCastClientDevice device in new[] { MISC, TGTD, SATD, NAVD, BAM1, BAM2, CAM1, CAM2, SRP })
                    if (device != null)
                        device.Close();
                InitialiseConnection(RouterConfig.MulticastAddress);
            }
        }

        #endregion Initialize

        #region ShutDown

        /// <summary>
        /// Shut Down all router connections
        /// </summary>
        public void ShutDown()
        {
            // Every entry must be an AbstractIPRouter or the cast throws; entries stay in the list
            // afterwards until StartRouter clears it.
            foreach (IIpRouter ipRouter in IPRouterList)
            {
                ((AbstractIPRouter)ipRouter).Close();
            }
            if (MISC != null)
                MISC.Close();
            if (TGTD != null)
                TGTD.Close();
            if (SATD != null)
                SATD.Close();
            if (NAVD != null)
                NAVD.Close();
            if (BAM1 != null)
                BAM1.Close();
            if (BAM2 != null)
                BAM2.Close();
            if (CAM1 != null)
                CAM1.Close();
            if (CAM2 != null)
                CAM2.Close();
            if (SRP != null)
                SRP.Close();

            // OnUpdate fires before the network handler is removed; the -= has no effect when
            // StartRouter never subscribed.
            DoUpdate();
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
        }

        #endregion ShutDown

        #region SaveConfig

        /// <summary>
        /// Replaces the saved routing collection with one built from IPRouterList, so configured
        /// routes without a live router are dropped from the file.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                NmeaIPRoutingConfigCollection cc = new NmeaIPRoutingConfigCollection();

                foreach (IIpRouter ipr in IPRouterList)
                {
                    // Routers lacking a client or a server are skipped and so not persisted.
                    if (ipr.NmeaUDPMultiCastServer != null && ipr.IPClientDevice != null)
                    {
                        NmeaIPRoutingConfigItem c = new NmeaIPRoutingConfigItem();
                        c.IPProtocol = ipr.IPClientDevice.IPProtocol;
                        c.Port = ipr.IPClientDevice.Port;
                        c.Address = ipr.IPClientDevice.Address;
                        // Reverses StartRouter's mapping: the server port is cast back to
                        // NmeaSensor, and the enum name becomes DeviceName.
                        c.SensorMapping = (NmeaSensor)ipr.NmeaUDPMultiCastServer.Port;
                        c.DeviceName = ((NmeaSensor)ipr.NmeaUDPMultiCastServer.Port).ToString();
                        cc.Add(c);
                    }
                }

                RouterConfig.NmeaIPRoutingConfigCollection = cc;
                RouterConfig.SaveToFile();
            }
            catch (Exception e)
            {
                // Failures, including a null RouterConfig, are reported rather than thrown, and
                // OnUpdate still fires after the catch.
                string msg = string.Format("Error saving router config.  ERROR:{0} ", e.Message);
                new ExceptionHandler(e, msg);
            }
            DoUpdate();
        }

        #endregion SaveConfig

        #region AddRouter

        /// <summary>
        /// Builds a router for one new item without adding it to IPRouterList; the router joins the
        /// list only when its OnAutoConnectComplete reaches AddRoutingComplete. Needs RouterConfig
        /// from StartRouter, since the router is created on its multicast address.
        /// </summary>
        public void AddRouting(NmeaIPRoutingConfigItem configItem)
        {
            IIpRouter ipr;

            if (configItem.IPProtocol == IPProtocol.UDP)
            {
                // if mutlicast
                if (configItem.Address.StartsWith("239."))
                {
                    NmeaUDPMultiCastClientDevice cd = immediateMode ?
                                               new NmeaUDPMultiCastImmediateDevice(configItem.Address, configItem.Port, 5000, false) :
                                               new NmeaUDPMultiCastClientDevice(configItem.Address, configItem.Port, 1000, false);

                    cd.InitialiseConnection();
                    ipr = new NmeaUDPPRouter(cd, RouterConfig.MulticastAddress);
                }
                else
                {
                    NmeaUDPClient cd = immediateMode ?
                                       new NmeaUDPImmediateClient(configItem.Address, configItem.Port, 5000) :
                                       new NmeaUDPClient(configItem.Address, configItem.Port, 1000);

                    cd.InitialiseConnection();
                    ipr = new NmeaUDPPRouter(cd, RouterConfig.MulticastAddress);
                }
            }
            else
            {
                // Any protocol other than UDP is treated as TCP here.
                NmeaTCPClient cd = new NmeaTCPClient(configItem.Address, configItem.Port, 1000);
                cd.InitialiseConnection();
                ipr = new NmeaTCPRouter(cd, RouterConfig.MulticastAddress);
            }

            // add on complete event
            ipr.OnAutoConnectComplete += AddRoutingComplete;

            // autodetect or connect on nmea sensor id
            if (configItem.SensorMapping == NmeaSensor.unKnown)
                ipr.AutoDetect();
            else
                ipr.Connect(configItem.SensorMapping);

            // OnUpdate fires here, and again from AddRoutingComplete when the router completes.
            DoUpdate();
        }

        /// <summary>
        /// Unsubscribes itself first, so one AddRouting call is handled at most once. Skips the add
        /// for a router already listed, then starts its detected sensor and saves the configuration
        /// before notifying listeners.
        /// </summary>
        public void AddRoutingComplete(IIpRouter router)
        {
            // remove event
            router.OnAutoConnectComplete -= AddRoutingComplete;

            // add if not already added
            if (!IPRouterList.Contains(router))
                IPRouterList.Add(router);

            InstrumentPanel.AutomaticSensorStartup(router.DetectedSensorPortType);

            // SaveConfig runs after the add, so the new route is written to the file; it also
            // raises OnUpdate, so one completion raises it twice.
            SaveConfig();

            DoUpdate();
            if (OnSensorDetected != null)
                OnSensorDetected.Invoke(router.DetectedSensorPortType);
            if (OnAddComplete != null)
                OnAddComplete.Invoke();
        }

        #endregion AddRouter

        #region Sensor Input Message

        /// <summary>
        /// Forwards sentences from the MISC, TGTD, SATD and NAVD endpoints. Only sentences with a
        /// valid tag block are considered; a missing or invalid one counts a sentence format error.
        /// Sentences tagged with Constants.SrcID are dropped. Otherwise the helper picks a sensor
        /// and the raw text is sent as UTF-8 to ipAdd, using that sensor's integer value as port;
        /// an unknown type is not sent.
        /// </summary>
        private void DataRecieved(PortMessage msg)
        {
            if (msg.TagBlock != null && msg.TagBlock.IsTagValid)
            {
                if (msg.TagBlock.SourceID != Constants.SrcID)
                {
                    try
                    {
                        NmeaSensor nmeaSensor = helper.AutoDetecNmeaMessageType(msg.Message);

                        if (nmeaSensor != NmeaSensor.unKnown)
                        {
                            IPEndPoint ep = new IPEndPoint(ipAdd, (int)nmeaSensor);
                            byte[] data = Encoding.UTF8.GetBytes(msg.Message);
                            udpc.Send(data, data.Length, ep);
                        }
                        TagBlockHelper thelper = new TagBlockHelper();
                        thelper.Encode(msg.Message, true, "", "");
                    }
                    catch (Exception e)
                    {
                        // Detection and send errors are caught per message, so they are reported
                        // without propagating out of the endpoint's handler.
                        new ExceptionHandler(e);
                    }
                }
            }
            else
                IEC450Counters.IncSentenceFormatError();
        }

        /// <summary>
        /// Same gating as DataRecieved, but every accepted sentence goes to the port of
        /// NmeaSensor.BAM without type detection.
        /// </summary>
        private void BAMDataRecieved(PortMessage msg)
        {
            if (msg.TagBlock != null && msg.TagBlock.IsTagValid)
            {
                if (msg.TagBlock.SourceID != Constants.SrcID)
                {
                    try
                    {
                        NmeaSensor nmeaSensor = NmeaSensor.BAM;
                        if (nmeaSensor != NmeaSensor.unKnown)
                        {
                            IPEndPoint ep = new IPEndPoint(ipAdd, (int)nmeaSensor);
                            byte[] data = Encoding.UTF8.GetBytes(msg.Message);
                            udpc.Send(data, data.Length, ep);
                        }
                    }
                    catch (Exception e)
                    {
                        new ExceptionHandler(e);
                    }
                }
            }
            else
                IEC450Counters.IncSentenceFormatError();
        }

        /// <summary>
        /// Same as BAMDataRecieved, but sending to the port of NmeaSensor.CAM.
        /// </summary>
        private void CAMDataRecieved(PortMessage msg)
        {
            if (msg.TagBlock != null && msg.TagBlock.IsTagValid)
            {
                if (msg.TagBlock.SourceID != Constants.SrcID)
                {
                    try
                    {
                        NmeaSensor nmeaSensor = NmeaSensor.CAM;
                        if (nmeaSensor != NmeaSensor.unKnown)
                        {
                            IPEndPoint ep = new IPEndPoint(ipAdd, (int)nmeaSensor);
                            byte[] data = Encoding.UTF8.GetBytes(msg.Message);
                            udpc.Send(data, data.Length, ep);
                        }
                    }
                    catch (Exception e)
                    {
                        new ExceptionHandler(e);
                    }
                }
            }
            else
                IEC450Counters.IncSentenceFormatError();
        }

        /// <summary>
        /// Answers an SRP request: the sentence is split on commas, and when there are more than
        /// three fields and the third is empty, a fresh SRP message is sent. For example, a,b,,d
        /// gives four fields with an empty third and triggers a reply, while a,b,c,d does not.
        /// </summary>
        private void SRPDataRecieved(PortMessage msg)
        {
            if (msg.TagBlock != null && msg.TagBlock.IsTagValid)
            {
                if (msg.TagBlock.SourceID != Constants.SrcID)
                {
                    String[] data = msg.Message.Split(",".ToCharArray());
                    if (data.Length > 3 && string.IsNullOrEmpty(data[2]))
                    {
                        new SRPMessage().SendSRP();
                    }
                }
            }
            else
                IEC450Counters.IncSentenceFormatError();
        }

        #endregion Sensor Input Message

        #region Update

        /// <summary>
        /// Null-checked so callers need not test OnUpdate themselves.
        /// </summary>
        private void DoUpdate()
        {
            if (OnUpdate != null)
                OnUpdate.Invoke();
        }

        #endregion Update
    }
}
