/*
 * Keeps a live table of AIS targets keyed by MMSI and turns their state into alerts. Track folds
 * each decoded AIS message into the matching AISTarget, creating one on first sight.
 * ProcessTargets is then run periodically against a timestamp: it recomputes range and bearing,
 * expires stale targets, sets sleeping and CPA state, and raises count-limit cautions. DisplayList
 * and TrackList are range-sorted views that are built lazily and dropped at the end of each
 * ProcessTargets pass, so their contents, and ActiveCount, reflect the latest pass. Most limits
 * and ranges are read from the instrument panel's router configuration.
 */
using Drasavo.Data.Navigation;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Drasavo.Data.General;
using Drasavo.Quamero;
using Quamero.Data.IHO;
using Drasavo.IO.NMEA.AlarmHandling;
using Drasavo.IO.NMEA.AIS;

namespace Drasavo.IO.NMEA.Instruments
{
  public class AISTracker : AbstractTracker, ITargetTracker
  {
    private List<IAISTarget> displayList = null;
    private List<IAISTarget> trackList = null;
    /// <summary>
    /// Keyed by the MMSI as a decimal string; every lookup, insert and removal in this class uses
    /// MMSI.ToString() so keys line up.
    /// </summary>
    public ConcurrentDictionary<string, IAISTarget> TargetDictionary = new ConcurrentDictionary<string, IAISTarget>();
    public HashSet<IAISTarget> shortlist = new HashSet<IAISTarget>();
    public AISTracker(
      string name,
      int targetLostSeconds,
      IAlertMonitor monitor,
      IFixHandler getFix = null)
      : base(getFix, name, monitor)
    {

    }

    /// <summary>
    /// Reads the panel configuration directly, so it needs InstrumentPanel.TheInstrumentPanel and
    /// its RouterConfig to be set.
    /// </summary>
    public override int GetPriority()
    {
      return InstrumentPanel.TheInstrumentPanel.RouterConfig.AisAlarmPriority;
    }


    public bool IsTracking { get; set; }

    /// <summary>
    /// Falls back to 60 seconds when the panel or its configuration is not available, so expiry
    /// still works before configuration is loaded.
    /// </summary>
    public int TargetsLostSeconds => InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouterConfig != null ? InstrumentPanel.TheInstrumentPanel.RouterConfig.AisTargetLostSeconds : 60;

    public List<IAISTarget> DisplayList
    {
      get
      {
        // Built once and cached until ProcessTargets nulls the field; between passes callers see
        // the same list even if targets are added or removed.
        if (displayList == null)
        {
          displayList = new List<IAISTarget>();
          int cnt = 0;
          foreach (var target in from t in Targets orderby t.Range select t)
          {
            displayList.Add(target);
            cnt += 1;
            // The check runs after the add, so the list can hold one more than the combined limit:
            // with 10 active and 5 sleeping allowed, 16 nearest targets are kept.
            if (cnt > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxSleepingTargetCount + InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxActiveTargetCount)
            {
              break;
            }
          }
        }
        return displayList;
      }
    }
    public List<IAISTarget> TrackList
    {
      get
      {
        // Same lazy caching as DisplayList, but capped by the active limit only: with 10 active
        // allowed the 11 nearest targets are kept.
        if (trackList == null)
        {
          trackList = new List<IAISTarget>();
          int cnt = 0;
          foreach (var target in from t in Targets orderby t.Range select t)
          {
            trackList.Add(target);
            cnt += 1;
            if (cnt > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxActiveTargetCount)
            {
              break;
            }
          }
        }
        return trackList;
      }
    }

    public IEnumerable<IAISTarget> Targets =>
      from t in TargetDictionary.Values
      select t;

    public IEnumerable<ITrackedTarget> TrackedTargets => Targets;

    public int ActiveCount
    {
      get
      {
        // Counts only among the range-capped DisplayList, so it cannot exceed the size of that
        // list even if more non-sleeping targets exist.
        return DisplayList?.Where(t => !t.IsSleeping).Count() ?? 0;
      }
    }

    /// <summary>
    /// Unlike ActiveCount this scans every tracked target, not just the displayed subset.
    /// </summary>
    public int SleepingCount => TargetDictionary.Values.Where(t => t.IsSleeping).Count();

    public AISTarget OwnShip { get; set; }

    /// <summary>
    /// Upserts a target from one message. Each handled type finds or creates the AISTarget by MMSI,
    /// then overwrites its position and time fields and stores the raw message in Data.
    /// </summary>
    public void Track(AISMsg aisMsg)
    {
      String mmsi;
      IAISTarget target;
      AISTarget aisTarget;
      switch (aisMsg.AISMsgType)
      {
        case AISMsgType.Type01:
        case AISMsgType.Type02:
        case AISMsgType.Type03:
          mmsi = aisMsg.CommonNavigationalBlock.MMSI.ToString();
          // OwnShip is only assigned when an AIVDO message arrives for an MMSI that is already
          // tracked, so the first own-ship report creates an ordinary entry.
          if (TargetDictionary.TryGetValue(mmsi, out target))
          {
            aisTarget = (AISTarget)target;
            if (aisMsg.AISMsgProtocol == AISMsgProtocol.AIVDO)
            {
              OwnShip = aisTarget;
              aisTarget.IsOwnShip = true;
            }
          }
          else
          {
            // New entries get no OwnShip marking here; only the existing-entry branch above can
            // flag one.
            aisTarget = new AISTarget("Class A", GetFix) { MMSI = aisMsg.CommonNavigationalBlock.MMSI };
            TargetDictionary[mmsi] = aisTarget;
          }

          aisTarget.LatestSequentialId = aisMsg.SequentialId;
          aisTarget.GeogPosition = new Drasavo.Data.Navigation.GeogPosition(aisMsg.CommonNavigationalBlock.Latitude, aisMsg.CommonNavigationalBlock.Longitude, true);
          aisTarget.SOG = (float)aisMsg.CommonNavigationalBlock.SpeedOverGround;
          aisTarget.COG = (float)aisMsg.CommonNavigationalBlock.COG;
          aisTarget.LastUpdate = DateTime.UtcNow;
          aisTarget.Data = aisMsg;
          aisTarget.MsgType = (int)aisMsg.CommonNavigationalBlock.AISMsgType;
          aisTarget.HDG = aisMsg.CommonNavigationalBlock.HeadingTrue;
          aisTarget.ROT = aisMsg.CommonNavigationalBlock.RateOfTurn;
          // Vector mirrors COG and SOG so the drawn vector follows the latest report.
          aisTarget.Vector.Course = aisTarget.COG;
          aisTarget.Vector.Speed = aisTarget.SOG;
          break;

        case AISMsgType.Type04:
          mmsi = aisMsg.BaseStationReport.MMSI.ToString();
          if (TargetDictionary.TryGetValue(mmsi, out target))
          {
            aisTarget = (AISTarget)target;
          }
          else
          {
            // Base stations get LatestSequentialId only when first created; later reports do not
            // refresh it.
            aisTarget = new AISTarget("Base Station", GetFix) { LatestSequentialId = aisMsg.SequentialId, IsBaseStation = true, MMSI = aisMsg.BaseStationReport.MMSI };
            TargetDictionary[mmsi] = aisTarget;
          }
          aisTarget.FixType = aisMsg.BaseStationReport.FixType;
          aisTarget.GeogPosition = new Drasavo.Data.Navigation.GeogPosition(aisMsg.BaseStationReport.Latitude, aisMsg.BaseStationReport.Longitude, true);
          aisTarget.LastUpdate = DateTime.UtcNow;
          aisTarget.Data = aisMsg;
          aisTarget.MsgType = (int)aisMsg.BaseStationReport.AISMsgType;
          break;

        case AISMsgType.Type09: //Airborne SAR
          mmsi = aisMsg.SAR.MMSI.ToString();
          if (TargetDictionary.TryGetValue(mmsi, out target))
          {
            aisTarget = (AISTarget)target;
          }
          else
          {
            // The aircraft type comes from the seventh character of the MMSI text: "5" gives
            // Helicopter, anything else or a shorter MMSI gives FixedWing.
            aisTarget = new AISTarget("SAR", GetFix)
            {
              MMSI = aisMsg.SAR.MMSI,
              IsAircraftSAR = true,
              AircraftType = aisMsg.SAR.MMSI.ToString().Length >= 7 && aisMsg.SAR.MMSI.ToString()[6].ToString() == "5" ? AircraftType.Helicopter : AircraftType.FixedWing
            };
            TargetDictionary[mmsi] = aisTarget;
            
          }

          aisTarget.LatestSequentialId = aisMsg.SequentialId;
          aisTarget.GeogPosition = new Drasavo.Data.Navigation.GeogPosition(aisMsg.SAR.Latitude, aisMsg.SAR.Longitude, true);
          aisTarget.COG = (float)aisMsg.SAR.COG;
          aisTarget.LastUpdate = DateTime.UtcNow;
          aisTarget.Data = aisMsg;
          aisTarget.Altitude = aisMsg.SAR.Altitude;
          // SAR reports set course but not SOG or Vector.Speed, so the vector keeps whatever speed
          // it had.
          aisTarget.Vector.Course = aisTarget.COG;
          break;

        case AISMsgType.Type18:
          mmsi = aisMsg.PositionReportClassB.MMSI.ToString();
          if (TargetDictionary.TryGetValue(mmsi, out target))
          {
            aisTarget = (AISTarget)target;
            // Class B reports can mark OwnShip but, unlike the Class A branch, leave IsOwnShip
            // unchanged.
            if (aisMsg.AISMsgProtocol == AISMsgProtocol.AIVDO)
            {
              OwnShip = aisTarget;
            }
          }
          else
          {
            aisTarget = new AISTarget("Class B", GetFix) { MMSI = aisMsg.PositionReportClassB.MMSI };
            TargetDictionary[mmsi] = aisTarget;
          }

          aisTarget.LatestSequentialId = aisMsg.SequentialId;
          aisTarget.GeogPosition = new Drasavo.Data.Navigation.GeogPosition(aisMsg.PositionReportClassB.Latitude, aisMsg.PositionReportClassB.Longitude, true);
          aisTarget.SOG = (float)aisMsg.PositionReportClassB.SpeedOverGround;
          aisTarget.COG = (float)aisMsg.PositionReportClassB.COG;
          aisTarget.HDG = 511; //Cannot use this because it is transceived on Class B even if it is available.
          aisTarget.LastUpdate = DateTime.UtcNow;
          aisTarget.Data = aisMsg;
          aisTarget.MsgType = (int)aisMsg.PositionReportClassB.AISMsgType;
          aisTarget.Vector.Course = aisTarget.COG;
          aisTarget.Vector.Speed = aisTarget.SOG;

          break;

        case AISMsgType.Type19:
          mmsi = aisMsg.PositionReportClassBExtended.MMSI.ToString();
          if (TargetDictionary.TryGetValue(mmsi, out target))
          {
            aisTarget = (AISTarget)target;
            if (aisMsg.AISMsgProtocol == AISMsgProtocol.AIVDO)
            {
              OwnShip = aisTarget;
            }
          }
          else
          {
            aisTarget = new AISTarget("Class B", GetFix) { MMSI = aisMsg.PositionReportClassBExtended.MMSI };
            TargetDictionary[mmsi] = aisTarget;
            
          }

          aisTarget.LatestSequentialId = aisMsg.SequentialId;
          // Trims padding characters from both ends only; characters inside the name are kept.
          char[] trimChar = { '@', '/', '\0', '\n', ' ' };
          aisTarget.VesselName = aisMsg.PositionReportClassBExtended.VesselName.Trim(trimChar);
          aisTarget.GeogPosition = new Drasavo.Data.Navigation.GeogPosition(aisMsg.PositionReportClassBExtended.Latitude, aisMsg.PositionReportClassBExtended.Longitude, true);
          aisTarget.SOG = (float)aisMsg.PositionReportClassBExtended.SpeedOverGround;
          aisTarget.COG = (float)aisMsg.PositionReportClassBExtended.COG;
          aisTarget.HDG = aisMsg.PositionReportClassBExtended.HeadingTrue;
          aisTarget.LastUpdate = DateTime.UtcNow;
          aisTarget.Data = aisMsg;
          aisTarget.MsgType = (int)aisMsg.PositionReportClassBExtended.AISMsgType;
          aisTarget.Vector.Course = aisTarget.COG;
          aisTarget.Vector.Speed = aisTarget.SOG;
          aisTarget.ShipType = aisMsg.PositionReportClassBExtended.ShipType;
          aisTarget.ToBow = aisMsg.PositionReportClassBExtended.ToBow;
          aisTarget.ToStern = aisMsg.PositionReportClassBExtended.ToStern;
          aisTarget.ToPort = aisMsg.PositionReportClassBExtended.ToPort;
          aisTarget.ToStarboard = aisMsg.PositionReportClassBExtended.ToStarBoard;
          aisTarget.EPFD = aisMsg.PositionReportClassBExtended.EPFD;
          aisTarget.IsRaim = aisMsg.PositionReportClassBExtended.IsRAIM;
          aisTarget.DTE = aisMsg.PositionReportClassBExtended.DTE;
          break;

        case AISMsgType.Type21:
          mmsi = aisMsg.AidToNavigatonReport.MMSI.ToString();
          if (TargetDictionary.TryGetValue(mmsi, out target))
          {
            aisTarget = (AISTarget)target;
          }
          else
          {
            
            aisTarget = new AISTarget("Aid To Navigation", GetFix) { MMSI = aisMsg.AidToNavigatonReport.MMSI };
            TargetDictionary[mmsi] = aisTarget;
          }
          aisTarget.LatestSequentialId = aisMsg.SequentialId;
          aisTarget.GeogPosition = new Drasavo.Data.Navigation.GeogPosition(aisMsg.AidToNavigatonReport.Latitude, aisMsg.AidToNavigatonReport.Longitude, true);
          aisTarget.Destination = aisMsg.AidToNavigatonReport.Destination;
          aisTarget.LastUpdate = DateTime.UtcNow;
          aisTarget.Data = aisMsg;
          aisTarget.A = aisMsg.AidToNavigatonReport.DimensionToBow_A;
          aisTarget.B = aisMsg.AidToNavigatonReport.DimensionToStern_B;
          aisTarget.C = aisMsg.AidToNavigatonReport.DimensionToPort_C;
          aisTarget.D = aisMsg.AidToNavigatonReport.DimensionToStarboard_D;
          // Depends on IsSart already being set on the target; a SART keeps IsAidToNavigation
          // false.
          aisTarget.IsAidToNavigation = !aisTarget.IsSart;
          aisTarget.IsVirtual = aisMsg.AidToNavigatonReport.IsVirtual;
          // Any non-zero repeat indicator marks the report as synthetic.
          aisTarget.IsSynthetic = aisMsg.AidToNavigatonReport.RepeatIndicator > 0;
          aisTarget.AtoNStatus = (AtoNStatus)aisMsg.AidToNavigatonReport.AtoNStatus;
          break;

        // Static voyage data and binary or link-management messages are accepted but leave the
        // table unchanged.
        case AISMsgType.Type05: //SHipStaticVoyageData
          break;
        case AISMsgType.Type06: //Binary Addressed Message
          break;
        case AISMsgType.Type07: //BinaryAcknowledgment
          break;
        case AISMsgType.Type08: //BinaryBroadCastMesaage
          break;
        case AISMsgType.Type20: //DataLinkManagement
          break;
        default:
          break;
      }
      // Recomputed after every message, whatever its type.
      IsTracking = TargetDictionary.Count > 0;
    }
    /// <summary>
    /// Works on a snapshot of the dictionary, so removals during the loop do not disturb iteration.
    /// The return value counts targets visited, including ones that were null or threw, and stops
    /// early when the user is interacting.
    /// </summary>
    public int ProcessTargets(DateTime timeStamp)
    {
      var updates = 0;
      if (InstrumentPanel.TheInstrumentPanel != null)
      {
        var taregtList = TargetDictionary.Values.ToList();
        for (int i = taregtList.Count() - 1; i >= 0; i--)
        {
          if (Drasavo.Quamero.PerformanceTuner.IsUserInteracting)
          {
            break;
          }
          // Counted before the try, so a target that throws still counts as an update.
          updates++;
          try
          {
            var t = (AISTarget)taregtList[i];
            if (t != null)
            {
              var target = t;
              // Targets without a fix position or dead-reckoning data are skipped entirely and
              // keep their previous alert state.
              if (target?.Fix?.GeogPosition != null && target?.DR != null)
              {
                
                // Staleness is measured from the caller's timestamp, not the wall clock, so
                // passing an old timestamp delays expiry.
                var stale = timeStamp - target.Fix.TimeStamp;
                target.Range = target.GetRange();
                target.Bearing = target.GetBearing();
                if (stale.TotalSeconds > TargetsLostSeconds)
                {
                  // A stale own ship is dropped at once, with its alert acknowledged first so
                  // nothing stays raised for a removed target.
                  if (target == OwnShip)
                  {
                    AcknowledgeAlert(GetObjectId(target));
                    var mmsi = target.MMSI.ToString();
                    TargetDictionary.TryRemove(mmsi, out var t2);
                  }
                  else if (target.IsAidToNavigation || target.IsSart)                  
                  {
                    // Stale aids to navigation and locating devices get a grace period only when
                    // lost-target alerts are enabled and they are within the activation range;
                    // otherwise they are removed like any other target.
                    if (InstrumentPanel.TheInstrumentPanel != null && InstrumentPanel.TheInstrumentPanel.RouterConfig.AisLostTargetEnabled)
                    {
                      if (target.Range < InstrumentPanel.TheInstrumentPanel.RouterConfig.AisActivateRange)
                      {
                        target.IsLost = true;
                        string msg = target.IsAidToNavigation ? "Aid to Navigation is lost" : "Locating Device is lost.";
                        SetWarning(AlertType.TargetLost, GetObjectId(target), msg);
                        // Removal waits for six times the lost limit: with 60 seconds, a warning
                        // from 60 seconds on and removal after 360.
                        if (stale.TotalSeconds > TargetsLostSeconds*6)
                        {
                          AcknowledgeAlert(GetObjectId(target));
                          var mmsi = target.MMSI.ToString();
                          TargetDictionary.TryRemove(mmsi, out var t2);
                        }
                      }
                      else
                      {
                        AcknowledgeAlert(GetObjectId(target));
                        var mmsi = target.MMSI.ToString();
                        TargetDictionary.TryRemove(mmsi, out var t2);
                      }
                    }
                    else
                    {
                      AcknowledgeAlert(GetObjectId(target));
                      var mmsi = target.MMSI.ToString();
                      TargetDictionary.TryRemove(mmsi, out var t2);
                    }
                  }
                  else
                  {
                    AcknowledgeAlert(GetObjectId(target));
                    var mmsi = target.MMSI.ToString();
                    TargetDictionary.TryRemove(mmsi, out var t2);
                  }
                }
                else
                {
                  // A fresh fix clears any earlier lost warning, so a target that reports again
                  // recovers without removal.
                  ResetAlert(AlertType.TargetLost, GetObjectId(target));
                  target.IsLost = false;
                }
                // A zero range leaves the sleeping flag unchanged rather than forcing the target
                // active.
                if (InstrumentPanel.TheInstrumentPanel != null && target.Range > 0)
                {
                  target.IsSleeping = target.Range > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisActivateRange;
                }
                // The ContainsKey check stops a CPA alarm being raised for a target removed
                // earlier in this same iteration.
                if (target.IsDangerous && TargetDictionary.ContainsKey(target.MMSI.ToString()))
                {
                  target.IsSleeping = false;
                  var alert = SetAlarm(AlertType.CPA, GetObjectId(target), null, false);
                  target.Alarm = alert;
                }
                else
                {
                  ResetAlert(AlertType.CPA, GetObjectId(target));
                  target.Alarm = null;
                }
              }
            }
          }
          catch (Exception ex)
          {
            // Per-target errors are handled inside the loop so one bad target does not stop the
            // rest of the pass.
            new ExceptionHandler(ex);
          }
        }
        
        // Dropping the caches here makes the ActiveCount checks below rebuild DisplayList from the
        // updated ranges and removals.
        displayList = null;
        trackList = null;

        // Cautions at 95% of the limit: with 100 active allowed, more than 95 active targets raise
        // it.
        if (ActiveCount > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxActiveTargetCount * 0.95)
        {
          SetCaution(AlertType.MaxApproachAIS);
        }
        else
        {
          ResetAlert(AlertType.MaxApproachAIS);
        }

        if (SleepingCount > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxSleepingTargetCount * 0.95)
        {
          SetCaution(AlertType.SleepingApproach);
        }
        else
        {
          ResetAlert(AlertType.SleepingApproach);
        }

        // The exceeded alert is raised only when the configured priority is at least Alert, and
        // becomes category A only above Alert.
        if (ActiveCount > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxActiveTargetCount && InstrumentPanel.TheInstrumentPanel.RouterConfig.AisAlarmPriority >= (int)AlertPriority.Alert)
        {
          var priority = (AlertPriority)InstrumentPanel.TheInstrumentPanel.RouterConfig.AisAlarmPriority;
          var alert = SetAlert(AlertType.MaxExceededAIS, priority);
          if (priority > AlertPriority.Alert)
            alert.IsCategoryA = true;
        }
        else
        {
          ResetAlert(AlertType.MaxExceededAIS);
        }

        if (SleepingCount > InstrumentPanel.TheInstrumentPanel.RouterConfig.AisMaxSleepingTargetCount)
        {
          var alert = SetCaution(AlertType.SleepingExceeded);
          alert.IsCategoryA = true;
        }
        else
        {
          ResetAlert(AlertType.SleepingExceeded);
        }
      }

      return updates;
    }

    /// <summary>
    /// The same string is used when setting, resetting and acknowledging a target's alerts, so all
    /// of them must build it here.
    /// </summary>
    private static string GetObjectId(AISTarget t)
    {
      return $"AIS target {t.MMSI}";
    }

    /// <summary>
    /// Acts only on alerts that are Set or Rectified and only when the alarm panel exists.
    /// Acknowledging an alert whose data is a lost target also removes that target, and a
    /// TargetLost acknowledgement clears its CPA alert too.
    /// </summary>
    public override void AcknowledgeAlert(string alarmKey)
    {
      Alert alert = null;
      if (AlarmDictionary.TryGetValue(alarmKey, out alert))
      {
        if (alert.Status == AlertStatus.Set || alert.Status == AlertStatus.Rectified)
        {
          if (AlarmPanel.TheAlarmPanel != null)
          {
            AlarmPanel.TheAlarmPanel.LogStatusChange(alert, AlertStatus.Acknowledged);

            if (alert.Data is AISTarget)
            {
              var aisAlert = (AISTarget)alert.Data;
              var mmsi = aisAlert.MMSI.ToString();
              if (aisAlert.IsLost)
              {
                TargetDictionary.TryRemove(mmsi, out var t2);
              }
              if (alert.Type == AlertType.TargetLost)
              {
                ResetAlert(AlertType.TargetLost, GetObjectId(aisAlert));
                ResetAlert(AlertType.CPA, GetObjectId(aisAlert));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Only clears messages on targets in the range-capped DisplayList, so more distant targets
    /// keep theirs.
    /// </summary>
    public void ClearAllRetainedMessages()
    {
      foreach (var t in DisplayList)
      {
        if (t is AISTarget target)
        {
          target.ClearRetainedSafetyMessage();
        }
      }
    }
  }
}
