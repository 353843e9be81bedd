/*
 * Bridges one serial NMEA instrument to the router's multicast network. StartUp runs ThreadCycle
 * on a new thread. While the serial port is open, each pass broadcasts every non-blank sentence
 * read from the instrument, then writes out everything queued for it on the multicast server,
 * sleeping PortMessage.SleepTicks between passes. The sensor, taken from the server port, is
 * listed in FoundSensorList for the life of the loop.
 */
using Drasavo.Data.General;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Drasavo.IO.NMEA
{
    public class NmeaSerialPortServer
    {
        #region members

        private Thread thread;
        private bool isRunning;

        #endregion members

        #region properties

        public NmeaSerialPort NmeaSerialPort { get; private set; }

        public NmeaUDPMultiCastServer NmeaUDPMultiCastServer { get; private set; }

        public Action OnUpdate { get; set; }

        /// <summary>
        /// The server port is the NmeaSensor's integer value, so the cast recovers the sensor.
        /// </summary>
        public NmeaSensor NmeaSensor { get { return (NmeaSensor)NmeaUDPMultiCastServer.Port; } }

        private void DoUpdate()
        {
            if (OnUpdate != null)
                OnUpdate.Invoke();
        }

        #endregion properties

        #region constructor

        public NmeaSerialPortServer(NmeaSerialPort nmeaSerialPort, NmeaUDPMultiCastServer nmeaUDPMultiCastServer)
        {
            NmeaSerialPort = nmeaSerialPort;
            NmeaUDPMultiCastServer = nmeaUDPMultiCastServer;
        }

        #endregion constructor

        #region begin end

        public void StartUp()
        {
            thread = new Thread(ThreadCycle);
            thread.Start();
        }

        /// <summary>
        /// Closes both ends and clears isRunning; the loop exits after its current pass and sleep,
        /// then removes the sensor from FoundSensorList.
        /// </summary>
        public void ShutDown()
        {
            NmeaSerialPort.Close();
            NmeaUDPMultiCastServer.Close();
            isRunning = false;
        }

        #endregion begin end

        #region thread

        private void ThreadCycle()
        {
            isRunning = true;
            NmeaSensor ns = NmeaSensor;
            NmeaHelper.FoundSensorList.TryAdd(ns, ns);
            while (isRunning)
            {
                // While the port is closed the loop only sleeps, so no messages flow either way.
                if (NmeaSerialPort.SerialPort.IsOpen)
                {
                    ReadMessagesFromInstrument();
                    SendMessagesToInstrument();
                }
                Thread.Sleep(PortMessage.SleepTicks);
            }
            NmeaSensor nH;
            NmeaHelper.FoundSensorList.TryRemove(ns, out nH);
        }

        private void SendMessagesToInstrument()
        {
            try
            {
                // Drains the whole outbound queue each pass; a failed dequeue just goes round the
                // loop again.
                while (NmeaUDPMultiCastServer.OutMessageQueue.Count() > 0)
                {
                    String msg;
                    if (NmeaUDPMultiCastServer.OutMessageQueue.TryDequeue(out msg))
                    {
                        NmeaSerialPort.SendMessage(msg);
                    }
                }
            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        private void ReadMessagesFromInstrument()
        {
            try
            {

                // Reads until no bytes remain buffered, and blank or whitespace-only results are
                // not broadcast. An exception ends this pass and is reported, and reading resumes
                // on the next pass.
                while (NmeaSerialPort.SerialPort.BytesToRead > 0)
                {
                    var message = NmeaSerialPort.GetMessage();

                    if (!string.IsNullOrWhiteSpace(message))
                    {

                        NmeaUDPMultiCastServer.BroadCastMessage(message);
                    }
                }

            }
            catch (Exception e)
            {
                new ExceptionHandler(e);
            }
        }

        #endregion thread
    }
}
