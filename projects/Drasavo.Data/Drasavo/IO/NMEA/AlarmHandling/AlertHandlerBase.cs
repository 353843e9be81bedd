/*
 * Tracks the alerts raised by one named source in a concurrent dictionary, keyed either by the
 * alert type name or by "type: objectID". Setting an alert creates and stores it once, then asks
 * the monitor to log the Set transition; only when the monitor accepts a change is the alert
 * forwarded to the CAM and BAM interfaces. Resetting moves a Set alert to Rectified, and removes
 * it once CanClear allows, reporting Clear. Acknowledge and silence go through the global alarm
 * panel instead of Monitor. Exceptions in most paths are caught and handed to ExceptionHandler, so
 * callers see no throw.
 */
using Drasavo.Data;
using Drasavo.Data.General;
using Drasavo.IO.NMEA;
using System;
using System.Collections.Concurrent;

namespace Drasavo.IO.NMEA.AlarmHandling
{
    public class AlertHandlerBase : IAlertHandler
    {
        public AlertHandlerBase(string name, IAlertMonitor monitor) 
        {
            Name = name;
            // A null monitor falls back to the global alarm panel, which may itself be null; the
            // set paths then update the status locally instead of logging.
            Monitor = monitor == null ? AlarmPanel.TheAlarmPanel : monitor;
            AlarmDictionary = new ConcurrentDictionary<string, Alert>();
        }

        public string Name { get; private set; }
        public IAlertMonitor Monitor { get; set; }
        /// <summary>
        /// Shared by both key schemes: the key "CheckSum" and the key "CheckSum: X" are separate
        /// entries.
        /// </summary>
        public ConcurrentDictionary<string, Alert> AlarmDictionary { get; private set; }

        /// <summary>
        /// Goes through the object overload with Name as the object ID, so the key is "CheckSum: "
        /// plus Name; only the message depends on whether CRC checking is enabled.
        /// </summary>
        public void RaiseCautionCRC()
        {
            if(IsCRCCheckEnabled)
                SetCaution(AlertType.CheckSum, Name, "Data checks invalid (no/bad CRC detected).");
            else
                SetCaution(AlertType.CheckSum, Name, "No data check performed.");
        }

        /// <summary>
        /// Uses the same Name-based key as RaiseCautionCRC, so it resets that exact entry.
        /// </summary>
        public void ClearCautionCRC()
        {
            ResetAlert(AlertType.CheckSum, Name);
        }

        /// <summary>
        /// Reached through the Ack callback stored on each alert; it logs Acknowledged on the
        /// global panel and then notifies CAM and BAM. The entry stays in the dictionary, and a
        /// later ResetAlert can then clear it because Acknowledged satisfies CanClear.
        /// </summary>
        public virtual void AcknowledgeAlert(string alertKey)
        {
            Alert alert = null;
            try
            {
                if (this.AlarmDictionary.TryGetValue(alertKey, out alert))
                {
                    if (alert.Status == AlertStatus.Set || alert.Status == AlertStatus.Silence || alert.Status == AlertStatus.Rectified)
                    {
                        if (AlarmPanel.TheAlarmPanel != null)
                        {
                            if (AlarmPanel.TheAlarmPanel.LogStatusChange(alert, AlertStatus.Acknowledged))
                            {
                                if (AlarmPanel.TheAlarmPanel.CAMInterface != null)
                                    AlarmPanel.TheAlarmPanel.CAMInterface.AcknowledgeAlert(alert);
                                if (AlarmPanel.TheAlarmPanel.BAMInterface != null)
                                    AlarmPanel.TheAlarmPanel.BAMInterface.SendALF(alert);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// False unless a subclass overrides GetCRCCheck.
        /// </summary>
        public virtual bool IsCRCCheckEnabled { get { return GetCRCCheck(); } }
        public virtual bool GetCRCCheck() { return false; }
        /// <summary>
        /// Hook for subclasses; the base always returns 0 and nothing shown here calls it.
        /// </summary>
        public virtual int GetPriority() 
        {
            return 0;
        }

        #region Security relevant
        /// <summary>
        /// These three convenience methods use the type-only key, so one entry per alert type
        /// exists for this handler.
        /// </summary>
        public virtual IAlert SetAlarm(AlertType alertType)
        {
            return SetAlert(alertType, global::Quamero.Data.IHO.AlertPriority.Alarm);
        }

        public virtual IAlert SetWarning(AlertType alertType)
        {
            return SetAlert(alertType, global::Quamero.Data.IHO.AlertPriority.Warning);
        }

        public virtual IAlert SetCaution(AlertType alertType)
        {
            return SetAlert(alertType, global::Quamero.Data.IHO.AlertPriority.Caution);
        }

        /// <summary>
        /// Fills Message only when it is empty. InCorrectNMEA gets fixed text. Other types get the
        /// object ID followed by the longer of the monitor's converted name and the enum display
        /// name; Trim drops the leading space when there is no object ID, giving, for example, just
        /// "Lost".
        /// </summary>
        private void SetDefaultMessage(Alert alert)
        {
            try
            {
                if (string.IsNullOrEmpty(alert.Message))
                {
                    if (alert.Type == AlertType.InCorrectNMEA)
                    {
                        alert.Message = "Invalid NMEA sentence received.";
                    }
                    else
                    {
                        string objectId = "";
                        if (!string.IsNullOrWhiteSpace(alert.ObjectID))
                        {
                            objectId = alert.ObjectID;
                        }

                        string alertString = "";
                        if (Monitor != null && Monitor.ConvertToString != null)
                        {
                            alertString = Monitor.ConvertToString(alert.Type);
                        }
                        string enumBasedString = Drasavo.Data.ValueConverters.ValueConverter.EnumToDisplayNameConverter(alert.Type, typeof(string));
                        if (!string.IsNullOrEmpty(enumBasedString) && enumBasedString.Length > alertString.Length)
                        {
                            alertString = enumBasedString;
                        }
                        alert.Message = $"{objectId} {alertString}".Trim();
                    }
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Repeated calls for an active alert change nothing; only a Rectified alert is raised
        /// again. The returned alert is the stored one, whether it is new or existing.
        /// </summary>
        public IAlert SetAlert(AlertType alertType, global::Quamero.Data.IHO.AlertPriority priority)
        {
            Alert alert = null;
            try
            {
                string key = alertType.ToString();
                if (!AlarmDictionary.TryGetValue(key, out alert))
                {
                    alert = new Alert(key)
                    {
                        Type = alertType,
                        Priority = priority,
                        DeviceName = Name
                    };
                    SetDefaultMessage(alert);
                    alert.Ack = this; //Enable acknowledgment feature by setting up callback object. (New design without acknowledge button in User control, acknowledge occurs in IAlert implementation)
                    AlarmDictionary[key] = alert;
                    // Status, revision and silence count are left for the monitor's
                    // LogStatusChange to manage; the else branch only sets them directly when
                    // there is no monitor.
                    if (Monitor != null)
                    {
                        // A false result means the monitor declined the change, and then neither
                        // CAM nor BAM hears about it.
                        if (Monitor.LogStatusChange(alert, AlertStatus.Set))
                        {
                            if (Monitor.CAMInterface != null)
                                Monitor.CAMInterface.SetAlert(alert);
                            if (Monitor.BAMInterface != null)
                                Monitor.BAMInterface.SendALF(alert);
                        }
                    }
                    else
                    {
                        alert.Status = AlertStatus.Set;
                        alert.IncrementRevision();
                        alert.SilenceCycleCount = 0;
                    }
                }
                else if (alert.Status == AlertStatus.Rectified)
                {
                    // Re-raising a Rectified alert logs Set on the same object, keeping its key,
                    // instance and counters.
                    if (Monitor != null)
                    {
                        if (Monitor.LogStatusChange(alert, AlertStatus.Set))
                        {
                            if (Monitor.CAMInterface != null)
                                Monitor.CAMInterface.SetAlert(alert);
                            if (Monitor.BAMInterface != null)
                                Monitor.BAMInterface.SendALF(alert);
                        }
                    }
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
            return alert;
        }

        /// <summary>
        /// The argument is cast to Alert, so an IAlert of another class throws here, and this
        /// method has no catch. A call with the same priority does nothing.
        /// </summary>
        public void ChangeAlertPriority(IAlert iAlert, global::Quamero.Data.IHO.AlertPriority priority)
        {
            Alert alert = (Alert)iAlert;
            if (alert != null && alert.Priority != priority)
            {
                global::Quamero.Data.IHO.AlertPriority oldPriority = alert.Priority;
                alert.Priority = priority;
                if (Monitor != null)
                {
                    if (Monitor.BAMInterface != null)
                    {
                        // BAM first gets a Clear copy under the old priority, which carries the
                        // same instance number and the next revision. The live alert's counters
                        // are then reset before it is re-logged as Set under the new priority.
                        Alert clearAlert = new Alert(alert)
                        {
                            Priority = oldPriority,
                            Status = AlertStatus.Clear
                        };
                        Monitor.BAMInterface.SendALF(clearAlert);
                        alert.ResetRevisionAndEscallationCounters();
                    }

                    // This Set logging happens even when there is no BAM interface, in which case
                    // no clear copy was sent and the counters were not reset.
                    if (Monitor.LogStatusChange(alert, AlertStatus.Set))
                    {
                        if (Monitor.CAMInterface != null)
                            Monitor.CAMInterface.SetAlert(alert);
                        if (Monitor.BAMInterface != null)
                            Monitor.BAMInterface.SendALF(alert);
                    }
                }
            }
        }

        /// <summary>
        /// Runs in two stages on one call: a Set alert is first logged Rectified, then CanClear is
        /// checked against its status at that point.
        /// </summary>
        public virtual void ResetAlert(AlertType alertType)
        {
            Alert alert = null;
            try
            {
                if (this.AlarmDictionary.TryGetValue(alertType.ToString(), out alert))
                {
                    if (alert.Status == AlertStatus.Set)
                    {
                        if (Monitor != null)
                        {
                            if (Monitor.LogStatusChange(alert, AlertStatus.Rectified))
                            {
                                if (Monitor.BAMInterface != null)
                                    Monitor.BAMInterface.SendALF(alert);
                            }
                        }
                    }

                    // Tracks whether CAM already got ClearAlert, so it does not also get
                    // ResetAlert for the same alert.
                    bool clearCAM = false;
                    if (CanClear(alertType, alert))
                    {
                        // Removal does not depend on Monitor; without one the entry still leaves
                        // the dictionary, with nothing logged.
                        if (AlarmDictionary.TryRemove(alertType.ToString(), out alert))
                        {
                            if (Monitor != null)
                            {
                                if (Monitor.LogStatusChange(alert, AlertStatus.Clear))
                                {
                                    if (Monitor.CAMInterface != null)
                                    {
                                        Monitor.CAMInterface.ClearAlert(alert);
                                        clearCAM = true;
                                    }
                                    if (Monitor.BAMInterface != null)
                                        Monitor.BAMInterface.SendALF(alert);
                                }
                            }
                        }
                    }
                    // When the alert stays in the dictionary, or when the Clear was not accepted,
                    // CAM is told to reset rather than clear.
                    if (Monitor != null && Monitor.CAMInterface != null && !clearCAM)
                        Monitor.CAMInterface.ResetAlert(alert);
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }


        /// <summary>
        /// Only a Set alert can be silenced. It is logged on the global panel, not on Monitor, and
        /// only BAM is notified.
        /// </summary>
        public void SilenceAlert(string alertKey)
        {
            Alert alert = null;
            try
            {
                if (this.AlarmDictionary.TryGetValue(alertKey, out alert))
                {
                    if (alert.Status == AlertStatus.Set)
                    {
                        if (AlarmPanel.TheAlarmPanel != null && AlarmPanel.TheAlarmPanel.LogStatusChange(alert, AlertStatus.Silence))
                        {
                            if (AlarmPanel.TheAlarmPanel.BAMInterface != null)
                                AlarmPanel.TheAlarmPanel.BAMInterface.SendALF(alert);
                        }
                    }
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }

        /// <summary>
        /// Caution and None alerts clear once Rectified, and TargetLost clears in any status.
        /// Alarms and warnings need Acknowledged or Transferred, so an unacknowledged alarm stays
        /// listed after being rectified.
        /// </summary>
        private bool CanClear(AlertType alertType, IAlert alert)
        {
            bool bReturn = false;
            try
            {
                if (alert.Priority == global::Quamero.Data.IHO.AlertPriority.Caution || alert.Priority == global::Quamero.Data.IHO.AlertPriority.None)
                    bReturn = alert.Status == AlertStatus.Rectified;
                else if (alertType == AlertType.TargetLost)
                    bReturn = true;
                else
                    bReturn = alert.Status == AlertStatus.Acknowledged || alert.Status == AlertStatus.Transferred;
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
            return bReturn;
        }
        #endregion

        /// <summary>
        /// Object-based overloads key each alert by type and object ID, so one type can have many
        /// live alerts, one per object. Only alarms can be flagged category A.
        /// </summary>
        public virtual IAlert SetAlarm(AlertType alertType, string objectID, string message = null, bool isCategoryA = false)
        {
            return SetAlert(alertType, global::Quamero.Data.IHO.AlertPriority.Alarm, objectID, message, isCatigeoryA: isCategoryA);
        }

        public virtual IAlert SetWarning(AlertType alertType, string objectID, string message = null)
        {
            return SetAlert(alertType, global::Quamero.Data.IHO.AlertPriority.Warning, objectID, message, isCatigeoryA: false);
        }

        public virtual IAlert SetCaution(AlertType alertType, string objectID, string message = null)
        {
            return SetAlert(alertType, global::Quamero.Data.IHO.AlertPriority.Caution, objectID, message, isCatigeoryA: false);
        }

        private IAlert SetAlert(AlertType alertType, global::Quamero.Data.IHO.AlertPriority priority, string objectID, string message = null, bool isCatigeoryA = false)
        {
            // A null objectID still gives a valid key, "type: " with nothing after it.
            string key = string.Format("{0}: {1}", alertType.ToString(), objectID);
            Alert alert = null;
            try
            {
                if (!AlarmDictionary.TryGetValue(key, out alert))
                {
                    alert = new Alert(key)
                    {
                        Type = alertType,
                        Priority = priority,
                        ObjectID = objectID,
                        DeviceName = Name,
                        Message = message,
                        IsCategoryA = isCatigeoryA
                    };
                    SetDefaultMessage(alert);
                    alert.Ack = this; //Enable acknowledgment feature by setting up callback object. (New design without acknowledge button in User control, acknowledge occurs in IAlert implementation)
                    AlarmDictionary[key] = alert;
                    if (Monitor != null)
                    {
                        if (Monitor.LogStatusChange(alert, AlertStatus.Set))
                        {
                            if (Monitor.CAMInterface != null)
                                Monitor.CAMInterface.SetAlert(alert);
                            if (Monitor.BAMInterface != null)
                                Monitor.BAMInterface.SendALF(alert);
                        }
                    }
                    else
                    {
                        alert.Status = AlertStatus.Set;
                        alert.IncrementRevision();
                        alert.SilenceCycleCount = 0;
                    }
                }
                else if (alert.Status == AlertStatus.Rectified)
                {
                    if (Monitor != null)
                    {
                        if (Monitor.LogStatusChange(alert, AlertStatus.Set))
                        {
                            if (Monitor.CAMInterface != null)
                                Monitor.CAMInterface.SetAlert(alert);
                            if (Monitor.BAMInterface != null)
                                Monitor.BAMInterface.SendALF(alert);
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(message) && !string.Equals(alert.Message, message))
                {
                    // An active alert that is neither new nor Rectified only has its text replaced
                    // when a non-blank, different message arrives; nothing is logged or sent for
                    // that change.
                    alert.Message = message;
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
            return alert;
        }

        /// <summary>
        /// Mirrors ResetAlert(AlertType), but works on the composite key so only that object's
        /// alert is affected.
        /// </summary>
        public virtual void ResetAlert(AlertType alertType, string objectID)
        {
            try
            {
                string key = string.Format("{0}: {1}", alertType.ToString(), objectID);
                Alert alert = null;
                if (this.AlarmDictionary.TryGetValue(key, out alert))
                {
                    if (alert.Status == AlertStatus.Set)
                    {
                        if (Monitor != null)
                            if (Monitor.LogStatusChange(alert, AlertStatus.Rectified))
                                if (Monitor.BAMInterface != null)
                                    Monitor.BAMInterface.SendALF(alert);
                    }


                    bool clearCAM = false;
                    // As in the type-only reset, removal needs the status CanClear accepts; a Set
                    // alarm reset here stays listed until it is acknowledged and reset again.
                    if (CanClear(alertType, alert))
                    {
                        if (AlarmDictionary.TryRemove(key, out alert))
                        {
                            if (Monitor != null)
                            {
                                if (Monitor.LogStatusChange(alert, AlertStatus.Clear))
                                {
                                    if (Monitor.CAMInterface != null)
                                    {
                                        Monitor.CAMInterface.ClearAlert(alert);
                                        clearCAM = true;
                                    }

                                    if (Monitor.BAMInterface != null)
                                        Monitor.BAMInterface.SendALF(alert);
                                }
                            }
                        }
                    }

                    // When the entry remains, or when the Clear was declined, CAM gets ResetAlert
                    // instead of ClearAlert.
                    if (Monitor != null && Monitor.CAMInterface != null && !clearCAM)
                        Monitor.CAMInterface.ResetAlert(alert);
                }
            }
            catch (Exception ex)
            { new ExceptionHandler(ex); }
        }
    }
}
