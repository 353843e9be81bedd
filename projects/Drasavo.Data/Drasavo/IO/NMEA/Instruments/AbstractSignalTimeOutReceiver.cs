/*
 * Base for NMEA receivers that raise a ConnectionLost alert when no data arrives within the
 * configured number of seconds. The constructor starts an auto-resetting timeout timer; each
 * ResetTimeOut restarts it and clears the alert, and each expiry raises the alert and marks the
 * receiver as not receiving. Unless immediate mode is chosen, a second timer calls OnUpdate every
 * three seconds for UI refresh. CreateDevice picks the multicast device type and address from the
 * same mode flag and the router configuration.
 */
using Drasavo.Data.General;
using Drasavo.Data.Utils;
using Drasavo.Data.ValueConverters;
using Drasavo.IO.NMEA.AlarmHandling;
using Quamero.Data.IHO;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Drasavo.IO.NMEA.Instruments
{
  public class AbstractSignalTimeOutReceiver : AlertHandlerBase
  {
    private int signalTimeOut;
    protected NmeaUDPMultiCastClientDevice Device;
    /// <summary>
    /// Serializes ResetTimeOut against TimeOut_Elapsed so a restart and an expiry cannot
    /// interleave.
    /// </summary>
    private Object Locker = new object();

    public CircularBuffer<double> Readings = new CircularBuffer<double>(20);

    public AbstractSignalTimeOutReceiver(string name,  int signalTimeOut, IAlertMonitor monitor = null, string ignoreList = null, bool immediateMode = false) : base(name, monitor)
    {
      NmeaHelper = new NmeaHelper(null);
      // Needs NmeaHelper to exist first, since it clears and fills its ignore list.
      ApplyIgnoreList(ignoreList);
      ImmediateMode = immediateMode;
      if (!ImmediateMode)
      {
        UIRefreshTimer = new Timer(TimerCallBack, null, 3000, 3000);
      }
      
      this.signalTimeOut = signalTimeOut;
      // The interval is in milliseconds, so a signalTimeOut of 5 fires every 5000 ms until reset.
      TimeOut = new System.Timers.Timer(signalTimeOut * 1000);
      TimeOut.Elapsed += new System.Timers.ElapsedEventHandler(TimeOut_Elapsed);
      TimeOut.AutoReset = true;
      TimeOut.Start();
    }

    public int SignalTimeOut
    {
      get { return signalTimeOut; }
    }

    public virtual void UpdateSensor(ISensorReading reading)
    {

    }

    /// <summary>
    /// Stopping and restarting the timer pushes the next expiry a full interval past this call.
    /// </summary>
    public void ResetTimeOut()
    {
      lock (Locker)
      {
        TimeOut.Stop();
        TimeOut.Start();
        ResetAlert(AlertType.ConnectionLost);
      }
    }

    public NmeaHelper NmeaHelper { get; set; }

    public Action OnUpdate { get; set; }
    public Timer UIRefreshTimer { get; private set; }
    public System.Timers.Timer TimeOut { get; private set; }

    public bool IsReceiving { get; set; }

    public bool ImmediateMode { get; }

    public virtual void TimerCallBack(Object state)
    {
      DoUpdate();
    }

    public void DoUpdate()
    {
      try
      {
        if (OnUpdate != null)
        {
          OnUpdate();
        }
      }
      catch (Exception ex)
      {
        new ExceptionHandler(ex);
      }
    }

    public virtual void ShutDown()
    {
      // Resetting first clears any ConnectionLost alert before the timer is stopped and disposed.
      ResetTimeOut();
      TimeOut.Stop();
      TimeOut.Dispose();
      if (UIRefreshTimer != null)
        UIRefreshTimer.Dispose();
      if (Device != null)
        Device.Close();
    }

    public void RaiseQualityIndicatorCaution(string sentenceID)
    {
      var message = $"Unsafe or caution mode indicator detected. {sentenceID} sentence.";
      // The alert key is the receiver name plus the sentence ID, so each sentence has its own
      // caution; this and the invalid-reading caution share a key and replace each other.
      SetCaution(AlertType.FixQuality, Name + sentenceID, message);
    }

    public void RaiseInvalidSensorCaution(string sentenceID)
    {
      var message = $"Invalid Reading. {sentenceID} sentence.";
      SetCaution(AlertType.FixQuality, Name + sentenceID, message);
    }

    public void ClearQualityIndicatorCaution(string sentenceID)
    {
      ResetAlert(AlertType.FixQuality, Name + sentenceID);
    }

    public void ApplyIgnoreList(string ignoreList)
    {
      NmeaHelper.IgnoreList.Clear();
      if (!string.IsNullOrEmpty(ignoreList))
      {
        // Entries are upper-cased and split on semicolon, comma or space: "gga; rmc" becomes GGA
        // and RMC. Clearing first makes each call replace the list.
        NmeaHelper.IgnoreList.AddRange(ignoreList.ToUpper().Split(";, ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
      }
    }

    public virtual void TimeOut_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
      lock (Locker)
      {
        // A Warning priority raises a warning; any other priority raises an alert at that level.
        var aP = (AlertPriority)GetPriority();
        IAlert alert;
        if (aP == AlertPriority.Warning)
        {
          alert = SetWarning(AlertType.ConnectionLost);
        }
        else
        {
          alert = SetAlert(AlertType.ConnectionLost, aP);
        }

        // IsReceiving becomes false only when an alert object was returned.
        if (alert != null)
        {
          string message = ValueConverter.EnumToDisplayNameConverter(alert.Type, typeof(string));
          alert.Message = message;
          IsReceiving = false;
        }
      }
    }

    protected virtual void CreateDevice(bool remoteEnabledFlag, NmeaSensor sensor)
    {
      // Immediate mode selects the immediate multicast device; both receive the sensor as its
      // integer value.
      Func<string, NmeaUDPMultiCastClientDevice>
        deviceGenerator =
          (input) => !ImmediateMode ?
            new NmeaUDPMultiCastClientDevice(input, (int)sensor, 1000, false) :
              new NmeaUDPMultiCastImmediateDevice(input, (int)sensor, 5000, false);

      var address = remoteEnabledFlag ? InstrumentPanel.TheInstrumentPanel.RouterConfig.RemoteMulticastAddress : InstrumentPanel.TheInstrumentPanel.RouterConfig.MulticastAddress;

      Device = deviceGenerator(address);
    }
  }
}
