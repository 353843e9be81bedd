/*
 * Builds and manages serial-to-UDP bridges, one NmeaSerialPortServer per serial port, each pairing
 * an NmeaSerialPort with a multicast UDP server whose port number is the port's sensor mapping
 * cast to an int. StartUp builds the bridges from a saved RouterConfig. AutoInitialise instead
 * opens every free serial port, detects the sensor on each in parallel threads and blocks until
 * all of them finish. FinaliseAutoDetect then drops ports with no sensor, starts the rest and
 * saves the result through SaveConfig. RouterConfig must be set by StartUp or AutoInitialise
 * before AddConfigItem, AvailablePorts or SaveConfig are used, and OnUpdate is raised after each
 * change so a view can refresh.
 */
using Drasavo.IO.NMEA.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Drasavo.IO.NMEA
{
    public class NmeaRouter
    {
        /// <summary>
        /// Live bridges in creation order, exposed through SerialPortServers and rebuilt by StartUp
        /// and AutoInitialise.
        /// </summary>
        List<NmeaSerialPortServer> serialPortServers = new List<NmeaSerialPortServer>();
        /// <summary>
        /// Is called when updates changes
        /// </summary>
        /// <value>
        /// The on update.
        /// </value>
        public Action OnUpdate { get; set; }

        /// <summary>
        /// RouterConfig is set before anything else because AddConfigItem reads its
        /// MulticastAddress.
        /// </summary>
        public void StartUp(RouterConfig routerConfig)
        {
            //Configure routerconifg
            this.RouterConfig = routerConfig;
            //Shut down previous servers
            ShutDown();

            //clear the list
            this.SerialPortServers.Clear();

            foreach (NmeaSerialPortConfig config in this.RouterConfig.NmeaSerialPortConfigList)
            {
                // A bridge whose creation or start throws is reported, and the loop goes on with
                // the next entry.
                try
                {
                    // The bridge is added to SerialPortServers before its StartUp runs, so a
                    // bridge whose start throws still stays in the list and is shut down by the
                    // next ShutDown.
                    AddConfigItem(config).StartUp();
                }
                catch (Exception ex)
                {
                    string data = string.Format("Error opening serial port Error:{0}", ex.Message);
                    new Data.General.ExceptionHandler(ex, data);
                }
            }
            //execute update
            DoUpdate();
        }
        /// <summary>
        /// Adds the config item.
        /// </summary>
        /// <param name="portConfig">The port configuration.</param>
        /// <returns>NmeaSerialPortServer</returns>
        public NmeaSerialPortServer AddConfigItem(NmeaSerialPortConfig portConfig)
        {
            // NmeaSerialPort opens the port in its constructor and reports an open failure rather
            // than throwing it.
            NmeaSerialPort nmeaSerialPort = new NmeaSerialPort(new System.IO.Ports.SerialPort(portConfig.Name, portConfig.BaudeRate, portConfig.Parity, portConfig.Bits, portConfig.StopBits));
            // The sensor mapping is cast to an int and used as the UDP port, so each sensor type
            // broadcasts on its own port; SaveConfig reverses this cast.
            NmeaUDPMultiCastServer nmeaBroadCastUdp = new NmeaUDPMultiCastServer(RouterConfig.MulticastAddress, (int)portConfig.SensorMapping);
            //start up udp server
            nmeaBroadCastUdp.InitialiseConnection();

            //update the object
            NmeaSerialPortServer server = new NmeaSerialPortServer(nmeaSerialPort, nmeaBroadCastUdp);
            // The bridge is not started here; StartUp or FinaliseAutoDetect starts it.
            SerialPortServers.Add(server);
            DoUpdate();
            return server;
        }
        /// <summary>
        /// Shut down all servers
        /// </summary>
        public void ShutDown()
        {
            // Servers are only shut down, not removed; StartUp and AutoInitialise clear the list
            // themselves afterwards.
            foreach (NmeaSerialPortServer server in SerialPortServers)
            {
                server.ShutDown();
            }
            DoUpdate();
        }
        /// <summary>
        /// Configures a new route and auto detects the sentences
        /// </summary>
        /// <param name="routerConfig"></param>
        public void AutoInitialise(RouterConfig routerConfig)
        {
            //Configure routerconifg
            ShutDown();
            SerialPortServers.Clear();
            this.RouterConfig = routerConfig;
            // Blocks the caller until every port has finished detection; FinaliseAutoDetect is the
            // later step that starts or drops them.
            AutoDetectThreadCycle();
        }
        /// <summary>
        /// Saves the config to file as stored in RouterConfig
        /// </summary>
        public void SaveConfig()
        {
            // Replaces the stored list with the live settings of each bridge, so ports dropped by
            // FinaliseAutoDetect disappear from the file and a baud rate changed during detection
            // is the one saved.
            NmeaSerialPortConfigCollection collection = new NmeaSerialPortConfigCollection();
            foreach (NmeaSerialPortServer item in SerialPortServers)
            {
                NmeaSerialPortConfig config = new NmeaSerialPortConfig();
                config.BaudeRate = item.NmeaSerialPort.SerialPort.BaudRate;
                config.Parity = item.NmeaSerialPort.SerialPort.Parity;
                config.Bits = item.NmeaSerialPort.SerialPort.DataBits;
                config.StopBits = item.NmeaSerialPort.SerialPort.StopBits;
                config.Name = item.NmeaSerialPort.SerialPort.PortName;
                // Recovers the sensor from the UDP port number, which AutoDetectCycle has set to
                // the detected sensor.
                config.SensorMapping = (NmeaSensor)item.NmeaUDPMultiCastServer.Port;
                collection.Add(config);
            }
            this.RouterConfig.NmeaSerialPortConfigList = collection;
            RouterConfig.SaveToFile();
        }

        #region Private methods.
        private void AutoDetectThreadCycle()
        {
            AutoDetectSerialPorts();
        }

        private void DoUpdate()
        {
            if (OnUpdate != null)
            {
                //On update will trigger changes to the view
                OnUpdate.Invoke();
            }
        }

        #endregion
        #region Public
        /// <summary>
        /// Lists the system's serial port names minus the two ports RouterConfig reserves, SCOMPort
        /// and HattelandPort.
        /// </summary>
        public string[] AvailablePorts
        {
            get
            {
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
                foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
                {
                    if (port != RouterConfig.SCOMPort && port != RouterConfig.HattelandPort)
                    {
                        list.Add(port);
                    }
                }
                return list.ToArray();
            }
        }
        public NmeaSensor[] AvailableSensors
        {
            get
            {
                return RouterConfig.AvailableSensors;
            }
        }

        public List<NmeaSerialPortServer> SerialPortServers
        {
            get
            {
                return serialPortServers;
            }
        }
        /// <summary>
        /// Creates a bridge for each free port using the stored settings for that port name, starts
        /// one detection thread per bridge, then polls once a second until every port reports
        /// AutoDetectComplete. Both the port and the server are given OnUpdate so they can refresh
        /// the view.
        /// </summary>
        private void AutoDetectSerialPorts()
        {
            foreach (string port in AvailablePorts)
            {
                if (port != RouterConfig.SCOMPort)
                {
                    NmeaSerialPortConfig config = RouterConfig.LookUpNmeaSerailPortConfig(port);
                    NmeaSerialPort nmeaSerialPort = new NmeaSerialPort(new System.IO.Ports.SerialPort(port, config.BaudeRate, config.Parity, config.Bits, config.StopBits));
                    nmeaSerialPort.OnUpdate = OnUpdate;
                    NmeaUDPMultiCastServer nmeaBroadCastUdp = new NmeaUDPMultiCastServer(RouterConfig.MulticastAddress, (int)config.SensorMapping);
                    //start up udp server
                    nmeaBroadCastUdp.InitialiseConnection();

                    //update the object
                    NmeaSerialPortServer server = new NmeaSerialPortServer(nmeaSerialPort, nmeaBroadCastUdp);
                    server.OnUpdate = OnUpdate;
                    SerialPortServers.Add(server);
                    DoUpdate();

                }
            }
            //clear all searches 
            NmeaHelper.ClearSearch();
            //start up detection
            foreach (NmeaSerialPortServer server in SerialPortServers)
            {
                // Each thread runs AutoDetectCycle, so all ports are probed at the same time
                // rather than one after another.
                System.Threading.Thread thead = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(AutoDetectCycle));
                thead.Start(server);
            }
            bool completed = true;
            int loopCount = 0;
            // completed stays true while some port is still detecting; with an empty list the loop
            // runs once and exits.
            while (completed)
            {
                loopCount++;
                completed = false;

                foreach (NmeaSerialPortServer server in SerialPortServers)
                {
                    // The scan stops at the first unfinished port, and every finished port before
                    // it gets AutomaticSensorStartup again on each pass. Example: with A and B
                    // done and C still detecting, A and B are started up, the loop sleeps one
                    // second and scans again from A.
                    if (!server.NmeaSerialPort.AutoDetectComplete)
                    {
                        completed = true;
                        break;
                    }
                    else
                    {
                        InstrumentPanel.AutomaticSensorStartup(server.NmeaSensor);
                    }
                }
                if (completed)
                {
                    //wait one second 
                    Thread.Sleep(1000);
                }
                //now do the update
                DoUpdate();
            }
        }

        /// <summary>
        /// Call after AutoInitialise has returned. The list is walked backwards so RemoveAt cannot
        /// shift entries not yet visited: with three bridges and the middle one unknown, removing
        /// index 1 leaves index 0 still to check. The config is saved even if the loop throws.
        /// </summary>
        public void FinaliseAutoDetect()
        {
            //when all completes then remove the ones that do not have NMEA messages
            try
            {
                for (int i = SerialPortServers.Count() - 1; i >= 0; i--)
                {
                    NmeaSerialPortServer server = SerialPortServers[i];

                    if (server.NmeaSensor == NmeaSensor.unKnown)
                    {
                        server.ShutDown();
                        SerialPortServers.RemoveAt(i);
                    }
                    else
                    {
                        // A port that fails to start is reported and the remaining ports are still
                        // processed.
                        try
                        {
                            server.StartUp();
                        }
                        catch (Exception ex)
                        {
                            new Data.General.ExceptionHandler(ex);
                        }
                    }
                    DoUpdate();
                }
            }
            catch (Exception ex)
            {
                new Data.General.ExceptionHandler(ex);
            }
            //Now save the config
            SaveConfig();
        }

        public RouterConfig RouterConfig { get; private set; }

        /// <summary>
        /// Runs on its own thread per bridge. AutoDetect tries the current baud rate, then each
        /// BaudRate value, and sets AutoDetectComplete, which the polling loop watches. The UDP
        /// port then moves to the detected sensor's number, unKnown included.
        /// </summary>
        private void AutoDetectCycle(object data)
        {
            NmeaSerialPortServer server = (NmeaSerialPortServer)data;
            if (server != null)
            {
                //then start up auto detect
                NmeaSensor sensorType = server.NmeaSerialPort.AutoDetect();
                //now broadcast on the new port reference
                server.NmeaUDPMultiCastServer.ChangeBroadCastPort((int)sensorType);
            }
        }
        #endregion
    }
}
