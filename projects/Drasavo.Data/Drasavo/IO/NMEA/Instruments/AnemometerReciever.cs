/*
 * Receives wind sentences over UDP multicast and keeps the latest reading in Wnd. Each message
 * passes an ignore list, a sentence-type filter and a checksum check, then is parsed. A parsed MWD
 * or MWV replaces Wnd, and ValidReadingReset then marks the receiver as receiving, restarts its
 * signal timeout and sets the reading's traffic light.
 */
using NMEA;

using System.Linq;

namespace Drasavo.IO.NMEA.Instruments
{
   public class AnemometerReciever : AbstractSignalTimeOutReceiver
   {
      public AnemometerReciever(string name, int signalTimeOut, string ignoreList)
         : base(name, signalTimeOut, null, ignoreList, false)
      {
         // Port 9060 on either the remote or the local multicast group, depending on
         // configuration.
         if (InstrumentPanel.TheInstrumentPanel.RouterConfig.AnemometerRemoteEnabled)
         {
            Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.RemoteMulticastAddress, 9060, 1000);
         }
         else
         {
            Device = new NmeaUDPMultiCastClientDevice(InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress, 9060, 1000);
         }

         Device.InitialiseConnection();
         Device.OnDataRecieved += DataRecieved;
      }

      public override int GetPriority()
      {
         if (InstrumentPanel.TheInstrumentPanel != null)
            return InstrumentPanel.TheInstrumentPanel.RouterConfig.AnemometerAlarmPriority;
         else
            return 0;
      }

      public override bool GetCRCCheck()
      {
         return InstrumentPanel.TheInstrumentPanel.RouterConfig.AnemometerCrcEnabled;
      }

      private void DataRecieved(PortMessage msg)
      {
         try
         {
            string dataType = msg.Split[0].Substring(3, 3);

            // The ignore list is checked against the whole first field, e.g. "$WIMWV", before the
            // type filter reads its characters 3 to 5.
            if (this.NmeaHelper.IsInIgnoreList(msg.Split[0]))
               return;

            if (this.NmeaHelper.StringsAnemometer.Contains(dataType))
            {
               if (this.NmeaHelper.ValidateCheckSum(msg.Message, IsCRCCheckEnabled))
               {
                  if (IsCRCCheckEnabled)
                  {
                     ClearCautionCRC();
                  }
                  else
                  {
                     RaiseCautionCRC();
                  }

                  NMEASentence sentence = NMEAParser.Parse(msg.Message);
                  if (sentence != null)
                  {
                     // Non-standard sentences are dropped without touching any caution; standard
                     // sentences other than MWD and MWV clear the incorrect-NMEA alert but leave
                     // Wnd unchanged.
                     if (sentence is NMEAStandardSentence standardSentence)
                     {
                        ResetAlert(AlarmHandling.AlertType.InCorrectNMEA);
                        switch (standardSentence.SentenceID)
                        {
                           case SentenceIdentifiers.MWD:
                           case SentenceIdentifiers.MWV:
                              Wnd = new Wnd(standardSentence);
                              ValidReadingReset();
                              break;
                        }
                     }
                  }
                  else
                  {
                     SetCaution(AlarmHandling.AlertType.InCorrectNMEA);
                  }
               }
               else
               {
                  RaiseCautionCRC();
               }
            }
         }
         catch { }
      }

      /// <summary>
      /// Has to run after Wnd is replaced, because it sets the traffic light on the new reading:
      /// OkNMEARead with CRC checking on, OkNMEA with it off.
      /// </summary>
      private void ValidReadingReset()
      {
         IsReceiving = true;
         ResetTimeOut();

         if (IsCRCCheckEnabled)
         {
            Wnd.TrafficLight = TrafficLight.OkNMEARead;
         }
         else
         {
            Wnd.TrafficLight = TrafficLight.OkNMEA;
         }
      }

      /// <summary>
      /// Null until the first valid MWD or MWV arrives; each later one replaces the object rather
      /// than updating it.
      /// </summary>
      public IWnd Wnd { get; private set; }
   }
}
