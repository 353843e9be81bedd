/*
 * Collects incoming alert sentences into AlertList and sends commands to both BAM channels of an
 * IEC61162_450 router and to an optional serial port. Sentences arrive through the serial
 * DataReceived handler or the router's BAM1 callback, and both end in ProcessMessage.
 * ProcessMessage appends one AlertAlr for each sentence that has enough fields.
 */
using Drasavo.Data.General;
using Drasavo.IO.NMEA;
using Drasavo.IO.NMEA.IEC61162;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Quamero.IO.NMEA.Simulation
{
    public class CamSim
    {
        /// <summary>
        /// Grows with every parsed sentence; nothing here replaces or removes entries.
        /// </summary>
        private List<AlertAlr> alertList = new List<AlertAlr>();
        private IEC61162_450 iec61162_450Sim;
        private SerialPort selectedPort;
        public IEC61162_450 IEC61162_450Sim
        {
            get { return iec61162_450Sim; }
            set
            {
                iec61162_450Sim = value;
                // Only BAM1's incoming traffic reaches this instance, although Send_To_CAM writes
                // to both channels.
                IEC61162_450Sim.Router.BAM1.OnDataRecieved = OnDataRecieved;
            }
        }
        public SerialPort SelectedPort
        {
            get { return this.selectedPort; }
            set
            {
                if (this.selectedPort != null)
                {
                    this.selectedPort.DataReceived -= new SerialDataReceivedEventHandler(this.DataReceivedHandler);
                    this.selectedPort.Close();
                }

                this.selectedPort = value;

                if (this.selectedPort != null)
                {
                    this.selectedPort.DataReceived += new SerialDataReceivedEventHandler(this.DataReceivedHandler);
                    this.selectedPort.Open();
                }
            }
        }
        public Action OnUpdateUI { get; set; }
        public List<AlertAlr> AlertList
        {
            get { return this.alertList; }
        }

        /// <summary>
        /// Router output carries a tag block addressed to Constants.DestID, is sent on BAM1 and
        /// BAM2, and is queued in OutMessages. The serial port gets the bare sentence.
        /// </summary>
        public void Send_To_CAM(string strMsg)
        {

            if (this.IEC61162_450Sim != null)
            {
                TagBlockHelper iec61162 = new TagBlockHelper();
                string sendMsg = iec61162.Encode(strMsg, true, Constants.DestID, "");

                this.IEC61162_450Sim.Router.BAM1.SendMessage(sendMsg);
                this.IEC61162_450Sim.Router.BAM2.SendMessage(sendMsg);

                this.IEC61162_450Sim.OutMessages.Enqueue(sendMsg);
            }
            if (this.SelectedPort != null)
            {
                this.SelectedPort.Write(strMsg);
            }
        }

        public void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            string receivedText = sp.ReadLine();
            // Empty lines are skipped, and unlike the router path this handler never triggers
            // OnUpdateUI.
            if (receivedText.Length > 0)
                this.ProcessMessage(receivedText);
        }

        private void OnDataRecieved(PortMessage portMessage)
        {
            // Only messages with a valid tag block are parsed, but the raw tag block is logged
            // whenever present and the UI is always refreshed.
            if (portMessage.TagBlock != null && portMessage.TagBlock.IsTagValid)
                ProcessMessage(portMessage.Message);
            if (this.IEC61162_450Sim != null && portMessage.TagBlock != null)
                this.IEC61162_450Sim.AddReceivedMessage(portMessage.TagBlock.Raw);
            OnUpdateUI?.Invoke();
        }

        private void ProcessMessage(string msg)
        {
            try
            {
                string[] tokens = msg.Split(",*".ToCharArray());

                // More than five tokens are required because index 5 is read; shorter sentences
                // are ignored without error. The sentence type is not checked, so any sentence is
                // read by position.
                if (tokens.Count() > 5)
                {
                    AlertAlr alert = new AlertAlr();
                    alert.Message = msg;
                    alert.Time = tokens[1];
                    alert.Ident = tokens[2];
                    alert.Condition = tokens[3];
                    alert.Ack = tokens[4];
                    alert.Description = tokens[5];
                    // Reuses the first three characters of the sentence; for example, "$ABALR,..."
                    // with ident "005" gives "$ABACK,005".
                    alert.AckString = msg.Substring(0, 3) + "ACK," + alert.Ident;
                    alertList.Add(alert);
                }
            }
            catch (Exception ex)
            {
                // Parsing errors go to ExceptionHandler and the sentence is not added.
                ExceptionHandler eh = new ExceptionHandler(ex);

            }
        }

    }

    public class AlertAlr
    {
        public string Message { get; set; }
        public string Time { get; set; }

        public string Ident { get; set; }

        public string Condition { get; set; }

        public string Ack { get; set; }

        public string Description { get; set; }

        public string AckString { get; set; }
    }
}
